/*
 * Holds one named status entry: its label, current and previous value text, a change flag, a
 * color, a tab page index, an optional flag, a draw callback and a line count, which the
 * constructor starts as empty values, unchanged, no color and one line.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    public class VALNEVIODeviceStatus
    {
        public string Name;
        public string Label;
        public string Value;
        public string PrevValue;
        public bool HasChanged;
        public StatusColor Color;
        public int TabPage;
        public bool Optional;
        public Draw_Handler_Del draw_handler;
        public int NumOfLines;

        /// <summary>
        /// The option argument is stored as Optional and _handler as draw_handler, which is kept as
        /// given, even when it is null.
        /// </summary>
        public VALNEVIODeviceStatus(string Name, string Label, int TabPage, Draw_Handler_Del _handler, bool option)
        {
            this.Name = Name;
            this.Label = Label;
            this.Value = "";
            this.PrevValue = "";
            this.HasChanged = false;
            this.Color = StatusColor.none;
            this.TabPage = TabPage;
            this.Optional = option;
            this.draw_handler = _handler;
            this.NumOfLines = 1;
        }
    }
}

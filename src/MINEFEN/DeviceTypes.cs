/*
 * Shared declarations: delegate shapes for per-setting apply hooks and for status drawers that
 * return a vertical position, plus enums for entry control types and status colours.
 */
using System.Windows.Forms;

namespace MINEFEN
{
    public delegate string Apply_Handler_Del(string new_val, string old_val);

    public delegate int Draw_Handler_Del(Panel pnl, VALNEVIODeviceStatus status, int top, int height);

    public enum SelectionType
    {
        Button = 0,
        ComboBox = 1,
        ComboBoxSimple = 2,
        Text = 3
    }

    public enum StatusColor
    {
        green = 0,
        red = 1,
        yellow = 2,
        white = 3,
        blue = 4,
        none = 5,
        nochange = 6
    }
}

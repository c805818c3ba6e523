using System;

namespace MINEFEN
{
    /// <summary>
    /// The three constructors copy the same seven arguments unchanged and differ only in also
    /// setting ConfReadOnly or apply_handler.
    /// </summary>
    public class VALNEVIODeviceConfig
    {
        public string Name, Label;      //  Name = Command Name
        public SelectionType Selection; //  Type of Config
        /// <summary>
        /// No constructor assigns Value, so it stays an empty string until set after construction.
        /// </summary>
        public string Value = "";       //  Indicates default config value
        public string ValidationData;   //  Values depend on SelectionType
        /// <summary>
        /// Only the second constructor can make this true; entries from the other two stay
        /// editable.
        /// </summary>
        public bool ConfReadOnly = false;    //  True if config is read only
        public int TabPage;             //  Indicates cConfTab.TabPage where it should be placed
        public string SendFormat;       //  Indicates the sendEditBox length, type of Apply Button action and value to Sent

        public string SendCode;         //  Used as init Command when Applying, usually the same as Name
        /// <summary>
        /// Only the third constructor sets this handler; entries built with the other two keep it
        /// null.
        /// </summary>
        public Apply_Handler_Del apply_handler;
        
        public VALNEVIODeviceConfig(string Name, string Label, SelectionType Selection, string ValidationData, int TabPage, string SendFormat, string SendCode)
        {
            this.Name = Name;
            this.Label = Label;
            this.Selection = Selection;
            this.ValidationData = ValidationData;
            this.TabPage = TabPage;
            this.SendFormat = SendFormat;
            this.SendCode = SendCode;
        }

        public VALNEVIODeviceConfig(string Name, string Label, SelectionType Selection, string ValidationData, int TabPage, string SendFormat, string SendCode, bool ConfReadOnly)
        {
            this.Name = Name;
            this.Label = Label;
            this.Selection = Selection;
            this.ValidationData = ValidationData;
            this.TabPage = TabPage;
            this.SendFormat = SendFormat;
            this.SendCode = SendCode;
            this.ConfReadOnly = ConfReadOnly;
        }

        public VALNEVIODeviceConfig(string Name, string Label, SelectionType Selection, string ValidationData, int TabPage, string SendFormat, string SendCode, Apply_Handler_Del handler)
        {
            this.Name = Name;
            this.Label = Label;
            this.Selection = Selection;
            this.ValidationData = ValidationData;
            this.TabPage = TabPage;
            this.SendFormat = SendFormat;
            this.SendCode = SendCode;
            this.apply_handler = handler;
        }
    }
}

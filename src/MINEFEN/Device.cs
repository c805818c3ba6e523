using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace MINEFEN
{
    //This is the base class of a device that gets polled. It must be inherited from,
    //and that object is what gets placed into the devicestack variable.
    //
    public class Device
    {
        //These queues are used to store each type of polling
        //
        public Queue StatusList = new Queue();
        public Queue ConfigList = new Queue();
        public Queue GenInfoList = new Queue();
        public Queue EventsAlarmList = new Queue();
        public Queue StatList = new Queue();

        //Each queue is paired with a string array that holds the entire command to send to the device.
        //
        public string[] GeneralInfoPoll;
        public string[] ConfigPoll;
        public string[] MonitorStatusPoll;
        public string[] EventsAlarmsPoll;
        public string[] StatPoll;

        //The Tab arrays hold the tabs that the devices gets placed on.
        //
        public string[] ConfigTabPages;
        public string[] StatusTabPages;

        //The XXX_Poll arrays are arrays of strings that contain the request message
        //This request message should use placeholders for constants such as address
        //and data.  Such as "%a" for address and "%d" for data.  Do not use these
        //placeholders anywhere else in the message as they will be overwritten
        //by the main code.
        //
        //GeneralInfoPoll - should consist of all the request information such as versions
        //                  and operational state.
        //
        //MonitorStatusPoll - should consist of only requests for operational information
        //                    such as forward pwr, ref pwr, voltages, temperatures
        //
        //EventsAlarmsPoll - should consist of requests to retrieve the event log and 
        //                   alarm log.
        //
        //StatPoll - should consist of the statistics request if seperated from the
        //           normal operational information.
                
        protected bool link_color_stat = false;
        protected bool link_is_bold = false;

        //.............................
        //
        // GenInfoList functions
        //
        //.............................

        public void AddGenInfo(string Name, string Label, int TabPage)
        {
            // The queue keeps insertion order, and every lookup in this class scans it front to
            // back.
            GenInfoList.Enqueue(new VALNEVIODeviceStatus(Name, Label, TabPage, null, false));
        }

        public void SetGenInfo(string Name, string Value, StatusColor Color)
        {
            // Only the first entry with this name is updated, so an entry with a duplicate name is
            // never reached. An unknown name is ignored without error. The foreach casts every
            // element, and the queues are public, so an object of another type enqueued directly
            // throws InvalidCastException here.
            foreach (VALNEVIODeviceStatus e in GenInfoList)
            {
                if(e.Name == Name)
                {
                    e.Value = Value;
                    e.Color = Color;
                    break;
                }
            }
        }

        /// <summary>
        /// Same as the three-argument form but also sets NumOfLines.
        /// </summary>
        public void SetGenInfo(string Name, string Value, StatusColor Color, int NumOfLines)
        {
            foreach (VALNEVIODeviceStatus e in GenInfoList)
            {
                if (e.Name == Name)
                {
                    e.Value = Value;
                    e.Color = Color;
                    e.NumOfLines = NumOfLines;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when no entry has this name, so callers must check before using the result.
        /// </summary>
        public VALNEVIODeviceStatus GetGenInfo(string GenInfoName)
        {
            foreach (VALNEVIODeviceStatus e in GenInfoList)
            {
                if (e.Name == GenInfoName)
                    return e;
            }
            return null;
        }

        //.............................
        //
        // EventsAlarmList functions
        //
        //.............................

        public void AddEventsAlarm(string Name, string Label, int TabPage)
        {
            EventsAlarmList.Enqueue(new VALNEVIODeviceStatus(Name, Label, TabPage, null, false));
        }

        public void SetEventAlarm(string Name, string Value, StatusColor Color)
        {
            // First match only, as in SetGenInfo; unknown names are ignored.
            foreach (VALNEVIODeviceStatus e in EventsAlarmList)
            {
                if (e.Name == Name)
                {
                    e.Value = Value;
                    e.Color = Color;
                    break;
                }
            }
        }

        public VALNEVIODeviceStatus GetEventAlarm(string EventName)
        {
            foreach (VALNEVIODeviceStatus e in EventsAlarmList)
            {
                if (e.Name == EventName)
                    return e;
            }
            return null;
        }

        //.............................
        //
        // StatList functions
        //
        //.............................

        public void AddStat(string Name, string Label, int TabPage)
        {
            StatList.Enqueue(new VALNEVIODeviceStatus(Name, Label, TabPage, null, false));
        }

        public void SetStat(string Name, string Value, StatusColor Color)
        {
            // First match only, as in SetGenInfo; unknown names are ignored.
            foreach (VALNEVIODeviceStatus e in StatList)
            {
                if (e.Name == Name)
                {
                    e.Value = Value;
                    e.Color = Color;
                    break;
                }
            }
        }

        public VALNEVIODeviceStatus GetStat(string StatName)
        {
            foreach (VALNEVIODeviceStatus e in StatList)
            {
                if (e.Name == StatName)
                    return e;
            }
            return null;
        }


        //.............................
        //
        // StatusList functions
        //
        //.............................


        public void AddStatus(string Name, string Label, int TabPage)
        {
            StatusList.Enqueue(new VALNEVIODeviceStatus(Name, Label, TabPage, null,false));
        }

        public void AddStatus(string Name, string Label, int TabPage, Draw_Handler_Del _handler)
        {
            StatusList.Enqueue(new VALNEVIODeviceStatus(Name, Label, TabPage, _handler, false));
        }


        public void SetStatus(string Name, string Value, StatusColor Color)
        {
            // First match only, as in SetGenInfo; unknown names are ignored.
            foreach (VALNEVIODeviceStatus e in StatusList)
            {
                if(e.Name == Name)
                {
                    e.Value = Value;
                    e.Color = Color;
                    break;
                }
            }
        }

        public VALNEVIODeviceStatus GetStatus(string StatusName)
        {
            foreach (VALNEVIODeviceStatus e in StatusList)
            {
                if (e.Name == StatusName)
                    return e;
            }
            return null;
        }


        //.............................
        //
        // ConfigList functions
        //
        //.............................

        public void AddConfig(string Name, string Label, SelectionType Selection,
                              string ValidationData, int TabPage, string SendFormat, string SendCode)
        {
            ConfigList.Enqueue(new VALNEVIODeviceConfig(Name, Label, Selection, ValidationData, TabPage, SendFormat, SendCode));
        }

        public void AddConfig(string Name, string Label, SelectionType Selection,
                              string ValidationData, int TabPage, string SendFormat, string SendCode, bool ConfReadOnly)
        {
            ConfigList.Enqueue(new VALNEVIODeviceConfig(Name, Label, Selection, ValidationData, TabPage, SendFormat, SendCode, ConfReadOnly));
        }

        public void AddConfig(string Name, string Label, SelectionType Selection, 
                              string ValidationData, int TabPage, string SendFormat, string SendCode, Apply_Handler_Del handler)
        {
            ConfigList.Enqueue(new VALNEVIODeviceConfig(Name, Label, Selection, ValidationData, TabPage, SendFormat, SendCode, handler));
        }



        public void SetConfig(string Name, string Value)
        {
            // Only Value changes here; the entry's other fields keep what they had.
            foreach (VALNEVIODeviceConfig e in ConfigList)
            {
                if (e.Name == Name)
                {
                    e.Value = Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns null when no config entry has this name.
        /// </summary>
        public VALNEVIODeviceConfig GetConfig(string ConfigName)
        {
            foreach (VALNEVIODeviceConfig e in ConfigList)
            {
                if (e.Name == ConfigName)
                    return e;
            }
            return null;
        }

        //.............................
        //
        // Utility Functions
        //
        //.............................

        //This helper function takes the value that was typed in by the user
        //in the configuration tab, and formats it for the device.  If the first
        //character in the format string is a "T" (i.e. "T,8") then it treats
        //the user input as text, pads it on the right or cuts it to length.
        //Otherwise the user input is treated as a number and formatted with
        //the format string.
        //
        public string FormatConfig(string Value, string SendFormat)
        {
            if (Value != "")
            {
                // SendFormat must hold at least one character even for numeric values, or
                // Substring throws. An empty Value returns "" before this point, so SendFormat is
                // not read in that case.
                switch (SendFormat.Substring(0,1))
                {
                    case "T":
                        string[] format = SendFormat.Split(',');
                        // The text form must carry a length after the comma, as in "T,8". Without
                        // it format[1] is out of range, and a non-numeric length makes ToInt32
                        // throw; neither is caught here.
                        int FormatLength = Convert.ToInt32(format[1]);
                        if (Value.Length == FormatLength)
                            return Value;
                        // With "T,8", "ABCDEFGHIJ" is cut to "ABCDEFGH" and "AB" becomes "AB" plus
                        // six spaces, so the device always gets exactly eight characters.
                        if (Value.Length > FormatLength)
                            return Value.Remove(FormatLength, Value.Length - FormatLength);
                        else
                            return Value.PadRight(FormatLength, ' ');

                    default:
                        try
                        {
                            // The format string goes straight to double.ToString, so "0.00" turns
                            // "3.5" into "3.50". Parsing and formatting both follow the current
                            // culture.
                            return Convert.ToDouble(Value).ToString(SendFormat);
                        }
                        catch(Exception)
                        {
                            // A bad number is reported to the user here and "" is returned, so
                            // callers get the same result as for empty input.
                            MessageBox.Show("\"" + Value + "\" is not a valid numerical input.", "VALNEVIO");
                            return "";
                        }
                }
            }
            return "";
        }

        //
        //This helper function takes the string returned on the device status from
        //a transmitter.  It will check for the key ON/OFF/1/0 and return a 1 or a 0.
        //If it gets to this point and doesn't return a value, then it will return
        //an empty string.
        //
        public string DecodeONOFFstr(string str)
        {
            // The order of the tests decides the result: "ON" or "WRM" wins even when "OFF" is
            // also present. The tests are case-sensitive, so "on" falls through to the digit
            // checks.
            if (str.IndexOf("ON") >= 0 ||   //first try "ON"
                str.IndexOf("WRM") >= 0)    //or "WRM" for some transmitters "WRM" = ON
                return "1";
            else if (str.IndexOf("OFF") >= 0)               //or possibly "OFF" for this one
                return "0";
            else if (str.IndexOf("1") >= 0 && str.IndexOf("0") < 0)         // or "1" present but no "0"
                return "1";
            else if (str.IndexOf("0") >= 0 && str.IndexOf("1") < 0)         // or "0" present but no "1"
                return "0";
            else                                            // or nothing...
                return "";
        }

        //
        //This helper function takes the integer value of imporatance and converts it to
        //a color so that the deviceview function can display it appropriately.
        //
        //0 = green = normal
        //1 = red = fault
        //2 = yellow = alarm state
        //3 = white = power OFF
        //5 = NONE
        //anything else is blue, including 4 = cannot determine importance
        //
        public StatusColor DecodeColor(string str)
        {
            int num = 0;

            try
            {
                // Convert.ToInt32 returns 0 for a null string, so null shows green. Text that is
                // not a whole number, or is too large for an int, lands in the catch and shows
                // blue.
                num = Convert.ToInt32(str);
            }
            catch (Exception)
            {
                num = 4;        //4=cannot determine (when not numeric)
            }

            StatusColor color = StatusColor.none;

            switch (num)
            {
                case 0:
                    color = StatusColor.green;
                    break;
                case 1:
                    color = StatusColor.red;
                    break;
                case 2:
                    color = StatusColor.yellow;
                    break;
                case 3:
                    color = StatusColor.white;
                    break;
                case 5:
                    color = StatusColor.none;
                    break;
                // Values such as 4, 6 or -1 all show blue.
                default:
                    color = StatusColor.blue;
                    break;
            }

            return color;

        }
        // same as above but deals with strings instead of integer
        //
        public StatusColor DecodeColorStr(string str)
        {
            StatusColor color = StatusColor.none;

            // Matching is exact and case-sensitive. "ok", "2" or a null string leave the color as
            // none rather than blue, unlike DecodeColor.
            switch (str)
            {
                case "OK":
                case "0":
                    color = StatusColor.green;
                    break;
                case "FT":
                case "FLT":
                case "1":
                    color = StatusColor.red;
                    break;
            }

            return color;

        }

        //
        // Virtual Functions.
        // These are provided as helper functions to derived device definitions.
        // They fulfill the need of the system to keep the radio link up while
        // a device-specific operation is being performed (i.e. changing the address,
        // or changing the port format, etc).
        // Derived device definition classes will need to fulfill all of these in order
        // to support the modification dialog boxes.
        //
        public virtual void ConnChangeInit(ConnChange cc) { } 
        /// <summary>
        /// The base versions do nothing and return "Error", so a device that does not override them
        /// reports failure for every address, baud or port format change or read.
        /// </summary>
        public virtual string ChangeAddress(string current_address, string new_address) { return "Error"; }
        public virtual string GetAddress(string current_address) { return "Error"; }
        public virtual string ChangeBaud(string address, int baud_index) { return "Error"; }
        public virtual string GetBaud(string address) { return "Error"; }
        public virtual string ChangePortFormat(string address, int port_index) { return "Error"; }
        public virtual string GetPortFormat(string address) { return "Error"; }

        /// <summary>
        /// Without an override the link always shows red and not bold, and forward power is "".
        /// </summary>
        public virtual System.Drawing.Color GetLinkColor(string _address) { return System.Drawing.Color.Red; }
        public virtual bool GetLinkBold(string _address) { return false; }
        public virtual string GetForwardPower(string _address) { return ""; }

        /// <summary>
        /// The base version ignores every response; a derived device must override it to act on
        /// replies.
        /// </summary>
        public virtual void EvaluateDeviceResponse(string _request, string _response) { }


    }
}

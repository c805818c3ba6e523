/*
 * Describes one kind of serially addressed unit for a Windows Forms front end: the constructor
 * declares which query commands are polled and which configuration, info, status and alarm items
 * exist. EvaluateDeviceResponse routes each reply by its three-letter command stem into those
 * items. The show_ handlers lay out status replies as stacked labels on a panel. The overrides
 * send address, baud and link-health queries through VALNEVIOUtil. GetLinkColor and
 * EvaluateDeviceResponse share the inherited link_color_stat flag, and GetLinkColor reads it right
 * after each evaluation, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace MINEFEN
{
    public class MBT : Device
    {
        /// <summary>
        /// Baud rates as shown to the user; index i here pairs with index i in baud_cmd, so both
        /// arrays must keep the same length and order.
        /// </summary>
        string[] baud_list;
        /// <summary>
        /// Baud tokens sent to the unit; "19K2" is how 19200 is written on the wire, and GetBaud
        /// maps it back to the display form.
        /// </summary>
        string[] baud_cmd;

        public MBT()
        {
            baud_list = new string[2] { "9600",
                                    "19200" };

            baud_cmd = new string[2] { "9600",
                                    "19K2" };

            // Every stem in these four poll arrays (the command minus its trailing '?') has a
            // matching case in EvaluateDeviceResponse, so a new poll entry needs a new case there
            // or its reply is silently ignored.
            GeneralInfoPoll = new string[3] { "RET?", "RSN?", "CID?" };

            // Between them these replies fill every non-button configuration item: RCS supplies
            // frequencies, attenuations, mutes, AMP, CLD and AFR; RUS supplies REF, USA and DSA;
            // CLS supplies the three LNA items; the rest map one to one.
            ConfigPoll = new string[13]
                                {  "RCS?",
                                    "RUS?",
                                    "DSM?",
                                    "USM?",
                                    "UGO?",
                                    "DGO?",
                                    "XRF?",
                                    "CID?",
                                    "RAM?",
                                    "DAY?",
                                    "TIM?",
                                    "MUT?",
                                    "CLS?"};

            MonitorStatusPoll = new string[5] { "RCS?",
                                                    "SFS?",
                                                    "RAS?",
                                                    "RMS?",
                                                    "RRS?" };

            EventsAlarmsPoll = new string[2] { "TNA?",
                                                    "LNA?"};

            // Six config tabs, matching the group numbers 0 to 5 used in the AddConfig calls
            // below; four status tabs, matching groups 0 to 3 in AddStatus.
            ConfigTabPages = new string[6] { "TX", "RX", "Unit", "LNA", "Red", "Date" };
            StatusTabPages = new string[4] { "Unit", "Events", "Maintenance", "Redundancy" };

            // Each item's group number places it under the tab at that index, so the Up items sit
            // under 0 ("TX") and the Dn items under 1 ("RX").
            AddConfig("UFQ", "Up Frequency (MHz)", SelectionType.Text, "", 0, "0000.0", "UFQ");
            AddConfig("UAT", "Up Attenuation (db)", SelectionType.Text, "", 0, "00.00", "UAT");
            AddConfig("UMU", "Up Mute", SelectionType.ComboBox, "UnMute,Mute", 0, "0", "UMU");
            AddConfig("USM", "Up Slope Mode", SelectionType.ComboBox, "Manual,Calibrate", 0, "0", "USM");
            AddConfig("USA", "Up Slope Adjust", SelectionType.Text, "", 0, "0.0", "USA");
            AddConfig("UGO", "Up Gain Offset", SelectionType.Text, "", 0, "-0.00;-0.00", "UGO");
            AddConfig("AMP", "Amplifier", SelectionType.ComboBox, "Off,On", 0, "0", "AMP");

            AddConfig("DFQ", "Dn Frequency (MHz)", SelectionType.Text, "", 1, "0000.0", "DFQ");
            AddConfig("DAT", "Dn Attenuation (db)", SelectionType.Text, "", 1, "00.00", "DAT");
            AddConfig("DMU", "Dn Mute", SelectionType.ComboBox, "UnMute,Mute", 1, "0", "DMU");
            AddConfig("DSM", "Dn Slope Mode", SelectionType.ComboBox, "Manual,Calibrate", 1, "0", "DSM");
            AddConfig("DSA", "Dn Slope Adjust", SelectionType.Text, "", 1, "0.0", "DSA");
            AddConfig("DGO", "Dn Gain Offset", SelectionType.Text, "", 1, "-0.00;-0.00", "DGO");

            AddConfig("REF", "Ref Oscillator Adjust", SelectionType.Text, "", 2, "000", "REF");
            AddConfig("XRF", "Ext Flt Logic", SelectionType.ComboBox, "Disable,Enable", 2, "0", "XRF");
            AddConfig("AFR", "Auto Fault Recovery", SelectionType.ComboBox, "Disable,Enable", 2, "0", "AFR");
            AddConfig("CLD", "Cold Start", SelectionType.ComboBox, "Disable,Enable", 2, "0", "CLD");
            AddConfig("MUT", "Mute Mode After Freq Change", SelectionType.ComboBox, "UnMute,Mute", 2, "0", "MUT");
            AddConfig("CID", "Circuit ID", SelectionType.Text, "", 2, "TEXTU,24", "CID");

            AddConfig("LCW", "LNA Current Alarm Window", SelectionType.Text, "", 3, "00", "LCW");
            AddConfig("LCS", "LNA Current Source", SelectionType.ComboBox, "Disable,Enable", 3, "0", "LCS");
            AddConfig("LFL", "LNA Fault Logic", SelectionType.ComboBox, "Ignore,Monitor/Alarm", 3, "0", "LFL");
            // Button items give no format or command, and their label text carries a second
            // comma-separated part; CAL and RTG are never filled from poll replies.
            AddConfig("CAL", "LNA Current Alarm,Calibrate", SelectionType.Button, "", 3, "", "");

            AddConfig("RAM", "Redundancy Mode", SelectionType.ComboBox, "Manual,Auto", 4, "0", "RAM");
            AddConfig("RTG", "Redundancy Toggle,Switch", SelectionType.Button, "", 4, "", "");

            AddConfig("DAY", "Date (mmddyy)", SelectionType.Text, "", 5, "000000", "DAY");
            AddConfig("TIM", "Time (hhmmss)", SelectionType.Text, "", 5, "000000", "TIM");

            AddGenInfo("RET", "Model", 0);
            AddGenInfo("RSN", "Serial #", 0);
            // FWR is never polled on its own; EvaluateDeviceResponse fills it from the second or
            // third word of the RET reply.
            AddGenInfo("FWR", "Firmware", 0);
            AddGenInfo("CID", "Circuit Identification String", 0);

            // RCS, RAS, RMS and RRS get a draw handler that turns their multi-line reply into
            // labels; SFS has none and only carries the OK/FAULT text that EvaluateDeviceResponse
            // sets.
            AddStatus("RCS", "", 0, new Draw_Handler_Del(show_RCS));
            AddStatus("SFS", "Summary Status", 1);
            AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
            AddStatus("RMS", "", 2, new Draw_Handler_Del(show_RMS));
            AddStatus("RRS", "", 3, new Draw_Handler_Del(show_RRS));

            // CAA is not in EventsAlarmsPoll, so its reply only matters for the error check in
            // EvaluateDeviceResponse.
            AddEventsAlarm("TNA", "Total New Alarms,Get", 0);
            AddEventsAlarm("CAA", "Clear All Stored Alarms,Clear", 0);
            AddEventsAlarm("LNA", "List New Alarms,List", 0);

        }
        #region Handler functions
        /// <summary>
        /// Returns the y position just below the last label it added, so the caller can stack more
        /// controls; with top 10 and height 20, two matched lines leave 60.
        /// </summary>
        public static int show_RCS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[,] list = new string[5, 2]        
                    {   {"ONL",    "Online Status"}, 
                        {"AMP",    "Amplifier Status"}, 
                        {"XMT",    "Transmitter Status"}, 
                        {"RCV",    "Receiver Status"}, 
                        {"EXT",    "External Reference Present"} }; 

            // The reply is one "KEY=value" pair per carriage-return line; any line without exactly
            // one '=' stays blank and is skipped.
            string[] st = status.Value.Split('\r');
            for (int i = 0; i < st.Length; i++)
            {
                string s = st[i];
                Label lbl = new Label();
                lbl.Name = status.Name;
                string[] elements = s.Split('=');
                if (elements.Length == 2)
                {
                    // Matching is by substring, so a key matches if the table code appears
                    // anywhere in it; the first matching row wins.
                    for (int j = 0; j < list.Length / 2; j++)
                    {
                        if (elements[0].IndexOf(list[j, 0]) >= 0)
                        {
                            // The online line is rewritten to ONLINE when its value contains "YES"
                            // and to OFFLINE for any other value; the other rows show the raw
                            // value.
                            if (elements[0].IndexOf("ONL") >= 0 && elements[1].IndexOf("YES") >= 0)
                                lbl.Text = list[j, 1] + ":    ONLINE";
                            else if (elements[0].IndexOf("ONL") >= 0)
                                lbl.Text = list[j, 1] + ":    OFFLINE";
                            else
                                lbl.Text = list[j, 1] + ":    " + elements[1];
                            break;
                        }
                    }
                }

                lbl.Top = top;
                lbl.Left = 5;
                lbl.Width = 200;
                lbl.Height = height;
                // A label is added and top advanced only when a row matched, so unknown keys take
                // no space.
                if (lbl.Text != "")
                {
                    top += height + 5;
                    pnl.Controls.Add(lbl);
                }
            }
            return top;
        }
        /// <summary>
        /// Same layout as show_RCS, but each line is also coloured by its state text.
        /// </summary>
        public static int show_RAS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[,] list = new string[19, 2]        
                    {   {"24VLT",    "24V Power Supply"}, 
                        {"20VLT",    "20V Power Supply"}, 
                        {"12VLT",    "12V Power Supply"}, 
                        {"10VLT",    "10V Power Supply"}, 
                        {"P5VLT",    "+5V Power Supply"}, 
                        {"N5VLT",    "-5V Power Supply"}, 
                        {"USYNH",    "TX Synthesizer Lock Detect"}, 
                        {"UIFLO",    "TX IFLO Lock Detect"},  
                        {"DSYNH",    "RX Synthesizer Lock Detect"}, 
                        {"DIFLO",    "RX IFLO Lock Detect"}, 
                        {"REFLD",    "Reference Lock Detect"}, 
                        {"LNACR",    "LNA Current"}, 
                        {"FANMN",    "Fan Current"}, 
                        {"HSTMP",    "Temperature"}, 
                        {"SHTDN",    "HPA Thermal Shutdown"}, 
                        {"IICFT",    "Internal IIC-bus"}, 
                        {"CHKSM",    "EEPROM checksum"}, 
                        {"BATLW",    "NVRAM/RTC Low Battery"}, 
                        {"REDSW",    "Redundancy switch"} }; 

            string[] st = status.Value.Split('\r');
            for (int i = 0; i < st.Length; i++)
            {
                string s = st[i];
                Label lbl = new Label();
                lbl.Name = status.Name;
                string[] elements = s.Split('=');
                if (elements.Length == 2)
                {
                    for (int j = 0; j < list.Length / 2; j++)
                    {
                        if (elements[0].IndexOf(list[j, 0]) >= 0)
                        {
                            lbl.Text = list[j, 1] + ":    " + elements[1];
                            break;
                        }
                    }
                }

                lbl.Top = top;
                lbl.Left = 5;
                lbl.Width = 200;
                lbl.Height = height;
                // The colour test looks at the whole line, key included: any "OK" paints green,
                // otherwise "FLT" or "FT" paints red, and other lines keep the default colour.
                if (s.IndexOf("OK") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.green, lbl);
                else if (s.IndexOf("FLT") >= 0 || s.IndexOf("FT") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.red, lbl);

                if (lbl.Text != "")
                {
                    top += height + 5;
                    pnl.Controls.Add(lbl);
                }
            }

            return top;
        }
        /// <summary>
        /// Like show_RAS without colouring, but each row also names a unit that is appended after
        /// the value, e.g. "LNA Current:    120 mA".
        /// </summary>
        public static int show_RMS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[,] list = new string[16, 3]        
                    {   {"24VT",   "24V Power Supply",                   "V"}, 
                        {"20VT",   "20V Power Supply",                   "V"}, 
                        {"12VT",   "12V Power Supply",                   "V"}, 
                        {"10VT",   "10V Power Supply",                   "V"}, 
                        {"P5VT",   "+5V Power Supply",                   "V"}, 
                        {"N5VT",   "-5V Power Supply",                   "V"}, 
                        {"USYN",   "TX Synthesizer Tuning Volt",         "V"}, 
                        {"UIFL",   "TX IFLO Tuning Voltage",             "V"}, 
                        {"DSYN",   "RX Synthesizer Tuning Volt",         "V"}, 
                        {"DIFL",   "RX IFLO Tuning Voltage",             "V"}, 
                        {"REFV",   "Reference Tuning Voltage",           "V"}, 
                        {"LNAC",   "LNA Current",                        "mA"}, 
                        {"FANC",   "Fan Current",                        "mA"}, 
                        {"UTMP",   "Up Conv Heat Sink Temp",             "C"}, 
                        {"POWR",   "RF Output Power",                    "dBm"}, 
                        {"DTMP",   "Down Converter Temperature",         "C"} }; 

            string[] st = status.Value.Split('\r');
            for (int i = 0; i < st.Length; i++)
            {
                string s = st[i];
                Label lbl = new Label();
                lbl.Name = status.Name;
                string[] elements = s.Split('=');
                if (elements.Length == 2)
                {
                    // The table has three columns, so Length / 3 gives the 16 rows.
                    for (int j = 0; j < list.Length / 3; j++)
                    {
                        if (elements[0].IndexOf(list[j, 0]) >= 0)
                        {
                            lbl.Text = list[j, 1] + ":    " + elements[1] + " " + list[j, 2];
                            break;
                        }
                    }
                }

                lbl.Top = top;
                lbl.Left = 5;
                lbl.Width = 200;
                lbl.Height = height;
                if (lbl.Text != "")
                {
                    top += height + 5;
                    pnl.Controls.Add(lbl);
                }
            }

            return top;
        }
        /// <summary>
        /// Same layout as show_RMS, but an empty reply gets one explanatory label instead of
        /// nothing.
        /// </summary>
        public static int show_RRS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[,] list = new string[4, 3]        
                    {   {"R 5V",   "Redundancy 5V",                   "V"}, 
                        {"R 12V",  "Redundancy 12V",                  "V"}, 
                        {"TX SW",  "Redundancy TX SW",                ""}, 
                        {"RX SW",  "Redundancy RX SW",                ""}};

            // An empty value still advances top by one row, so the panel reserves space for the
            // message.
            if (status.Value == "")
            {
                Label lbl = new Label();
                lbl.Name = status.Name;
                lbl.Text = "Redundancy Status Not Applicable";
                lbl.Top = top;
                lbl.Left = 5;
                lbl.Width = 200;
                lbl.Height = height;
                top += height + 5;
                pnl.Controls.Add(lbl);
                return top;
            }

            string[] st = status.Value.Split('\r');
            for (int i = 0; i < st.Length; i++)
            {
                string s = st[i];
                Label lbl = new Label();
                lbl.Name = status.Name;
                string[] elements = s.Split('=');
                if (elements.Length == 2)
                {
                    for (int j = 0; j < list.Length / 3; j++)
                    {
                        if (elements[0].IndexOf(list[j, 0]) >= 0)
                        {
                            lbl.Text = list[j, 1] + ":    " + elements[1] + " " + list[j, 2];
                            break;
                        }
                    }
                }

                lbl.Top = top;
                lbl.Left = 5;
                lbl.Width = 200;
                lbl.Height = height;
                if (lbl.Text != "")
                {
                    top += height + 5;
                    pnl.Controls.Add(lbl);
                }
            }

            return top;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Sets up the connection dialog for this unit: an address of up to four characters, baud
        /// choices from baud_list, and no format selector.
        /// </summary>
        public override void ConnChangeInit(ConnChange cc)
        {
            cc.txtAddr.MaxLength = 4;
            cc.txtAddr.Enabled = true;
            cc.cBoxBR.Items.Clear();
            // Items are added in baud_list order, so the combo's selected index is the baud_index
            // that ChangeBaud uses to pick from baud_cmd.
            foreach (string s in baud_list)
                cc.cBoxBR.Items.Add(s);
            cc.cBoxBR.Enabled = true;
            cc.cBoxFmt.Visible = false;
            cc.lblFormat2.Visible = false;
        }
        /// <summary>
        /// The change command goes to the current address, because the unit only answers there
        /// until the change takes effect.
        /// </summary>
        public override string ChangeAddress(string current_address, string new_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA=",
                VALNEVIOUtil.SendSerialData("SPA=" + new_address,
                                    current_address),
                current_address);
        }
        public override string GetAddress(string current_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA?",
                   VALNEVIOUtil.SendSerialData("SPA?",
                   current_address),
                   current_address);
        }
        /// <summary>
        /// baud_index must be 0 or 1; any other value throws before anything is sent.
        /// </summary>
        public override string ChangeBaud(string address, int baud_index)
        {
            return VALNEVIOUtil.DecodeResponse("SBR=",
                VALNEVIOUtil.SendSerialData("SBR=" + baud_cmd[baud_index],
                                    address), address);
        }
        public override string GetBaud(string address)
        {
            string s = VALNEVIOUtil.DecodeResponse("SBR?",
                        VALNEVIOUtil.SendSerialData("SBR?",
                                            address),
                        address);

            // Converts the wire token back to the number shown in baud_list so the dialog can
            // match it; any other reply passes through unchanged.
            if (s == "19K2")
                return "19200";
            return s;
        }
        /// <summary>
        /// Checks health in priority order and stops at the first problem: a summary fault gives
        /// red; an amplifier not reporting "1", or either mute not reporting "0", gives yellow;
        /// otherwise green.
        /// </summary>
        public override Color GetLinkColor(string _address)
        {
            string s = VALNEVIOUtil.DecodeResponse("SFS?",
                        VALNEVIOUtil.SendSerialData("SFS?",
                                            _address),
                        _address);
            // link_color_stat is set inside EvaluateDeviceResponse; a null reply returns early
            // there, so the flag keeps its value from the previous evaluation.
            EvaluateDeviceResponse("SFS", s);
            if (link_color_stat)
                return Color.Red;

            // Only reached when the summary status is clear; this and the two mute queries cost
            // one serial round trip each.
            s = VALNEVIOUtil.DecodeResponse("AMP?",
                        VALNEVIOUtil.SendSerialData("AMP?",
                                            _address),
                        _address);
            EvaluateDeviceResponse("AMP", s);
            if (link_color_stat)
                return Color.Yellow;

            s = VALNEVIOUtil.DecodeResponse("UMU?",
                        VALNEVIOUtil.SendSerialData("UMU?",
                                            _address),
                        _address);
            EvaluateDeviceResponse("UMU", s);
            if (link_color_stat)
                return Color.Yellow;

            s = VALNEVIOUtil.DecodeResponse("DMU?",
                        VALNEVIOUtil.SendSerialData("DMU?",
                                            _address),
                        _address);
            EvaluateDeviceResponse("DMU", s);
            if (link_color_stat)
                return Color.Yellow;

            return Color.Green;
        }
        /// <summary>
        /// Parses one reply by its command stem and writes the result into the config, info, status
        /// or alarm items set up in the constructor. Some cases also set link_color_stat for
        /// GetLinkColor. The reply is trimmed first. Any exception in a case falls to the outer
        /// catch, which shows the request and raw reply in a message box.
        /// </summary>
        public override void EvaluateDeviceResponse(string _request, string _response)
        {
            // A null reply changes nothing, including link_color_stat.
            if (_response == null)
                return;

            {
                try
                {
                    _response = _response.Trim();
                    switch (_request)
                    {
                        // A toggle reply is only shown to the user when it contains "Error";
                        // otherwise nothing is stored.
                        case "RTG":
                            if (_response.IndexOf("Error") >= 0)
                                MessageBox.Show(_response);
                            break;
                        // For the mutes, "0" clears the flag and any other reply, even a blank
                        // after trimming, sets it.
                        case "UMU":
                        case "DMU":
                            if (_response == "0")
                                link_color_stat = false;
                            else
                                link_color_stat = true;
                            break;
                        // The amplifier check is the reverse: only "1" clears the flag.
                        case "AMP":
                            if (_response == "1")
                                link_color_stat = false;
                            else
                                link_color_stat = true;
                            break;
                        // The reply is split on single spaces, so runs of spaces give empty words:
                        // "M  1.2" becomes "M", "", "1.2" and FWR takes "1.2". A one-word reply
                        // throws on elements[1] and ends in the outer catch, after RET was already
                        // set.
                        case "RET":
                            string[] elements = _response.Split(" ".ToCharArray());
                            SetGenInfo("RET", elements[0], StatusColor.none);
                            if (elements[1] != "")
                            {
                                SetGenInfo("FWR", elements[1], StatusColor.none);
                            }
                            else if (elements[2] != "")
                            {
                                SetGenInfo("FWR", elements[2], StatusColor.none);
                            }
                            break;
                        case "RSN":
                            SetGenInfo("RSN", _response, StatusColor.none);
                            break;
                        case "CID":
                            // Only the first carriage return is removed; the ID then goes to both
                            // the config and info items.
                            if (_response.IndexOf("\r") >= 0)
                                _response = _response.Remove(_response.IndexOf('\r'), 1);
                            SetConfig("CID", _response);
                            SetGenInfo("CID", _response, StatusColor.none);
                            break;
                        // The full reply is stored for the status draw handler, and the same lines
                        // also seed the config items named in cmds.
                        case "RCS":
                            SetStatus("RCS", _response, StatusColor.none);
                            string[] lines = _response.Split('\r');
                            // Keys are matched by substring in this order, and the first match
                            // wins for each line.
                            string[] cmds = new string[] { "UFQ", "DFQ", "UAT", "DAT", "AMP", "UMU", "DMU", "CLD", "AFR" };
                            foreach (string s in lines)
                            {
                                string[] elements1 = s.Split('=');
                                if (elements1.Length == 2)
                                {
                                    foreach (string cmd in cmds)
                                    {
                                        if (elements1[0].IndexOf(cmd) >= 0)
                                        {
                                            // ON/OFF words become the "1"/"0" indexes used by the
                                            // two-choice combo boxes; any value containing "ON"
                                            // counts as on, and values without either word are
                                            // stored as is.
                                            if (elements1[1].IndexOf("ON") >= 0)
                                                SetConfig(cmd, "1");
                                            else if (elements1[1].IndexOf("OFF") >= 0)
                                                SetConfig(cmd, "0");
                                            else
                                                SetConfig(cmd, elements1[1]);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        // Only lines whose key contains REF, USA or DSA are used, checked in that
                        // order; other lines are ignored.
                        case "RUS":
                            string[] lines1 = _response.Split('\r');
                            foreach (string s in lines1)
                            {
                                string[] elements2 = s.Split('=');
                                if (elements2.Length == 2)
                                {
                                    if (elements2[0].IndexOf("REF") >= 0)
                                        SetConfig("REF", elements2[1]);
                                    else if (elements2[0].IndexOf("USA") >= 0)
                                        SetConfig("USA", elements2[1]);
                                    else if (elements2[0].IndexOf("DSA") >= 0)
                                        SetConfig("DSA", elements2[1]);
                                }
                            }
                            break;
                        // These replies are already in the form the config item holds, so they are
                        // stored under the request name itself.
                        case "DSM":
                        case "USM":
                        case "UGO":
                        case "DGO":
                        case "XRF":
                        case "RAM":
                        case "DAY":
                        case "TIM":
                        case "MUT":
                            SetConfig(_request, _response);
                            break;
                        // The reply is read by position: for "1051", LCS gets "1", LCW gets "05"
                        // and LFL gets "1".
                        case "CLS":
                            try
                            {
                                // A short reply throws partway through; the inner catch keeps the
                                // items already set and leaves the rest at their old values.
                                SetConfig("LCS", _response.Substring(0, 1));
                                SetConfig("LCW", _response.Substring(1, 2));
                                SetConfig("LFL", _response.Substring(3, 1));
                            }
                            catch (Exception) { };
                            break;
                        // Only "0" counts as OK; any other reply sets the fault flag and shows
                        // FAULT, with the colour taken from DecodeColor of the raw reply.
                        case "SFS":
                            string status = "";
                            if (_response == "0")
                            {
                                link_color_stat = false;
                                status = "OK";
                            }
                            else
                            {
                                link_color_stat = true;
                                status = "FAULT";
                            }
                            SetStatus("SFS", status, DecodeColor(_response));
                            break;
                        // These are stored raw; show_RAS, show_RMS and show_RRS parse them when
                        // drawing.
                        case "RAS":
                        case "RMS":
                        case "RRS":
                            SetStatus(_request, _response, StatusColor.none);
                            break;
                        case "TNA":
                            SetEventAlarm("TNA", _response, StatusColor.none);
                            break;
                        case "CAA":
                            if (_response.IndexOf("Error") >= 0)
                                MessageBox.Show(_response, "VALNEVIO");
                            break;
                        // Alarm lines end in bare carriage returns or in CR LF.
                        case "LNA":
                            // The first replace turns each "\r" into NewLine, so a CR LF pair
                            // becomes NewLine plus "\n"; the second replace folds that back into
                            // one NewLine, and both line-ending styles come out the same.
                            _response = _response.Replace("\r", VALNEVIOUtil.NewLine);
                            _response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                            SetEventAlarm("LNA", _response, StatusColor.none);
                            break;
                    }
                }
                catch (Exception) { MessageBox.Show("MBT answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO"); };
            }
        }
        #endregion Overrides
    }
}

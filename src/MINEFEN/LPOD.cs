/*
 * Describes one serial device type to the Device base class. The constructor fills the query lists
 * and tab page names, then registers every config, general-info, status, event and statistics
 * entry, each with a page index. Replies come back through EvaluateDeviceResponse, which routes
 * each one by its request code into SetConfig, SetGenInfo, SetStatus, SetEventAlarm or SetStat. It
 * also sets the shared link_color_stat and link_is_bold flags, which GetLinkColor and GetLinkBold
 * read right after their own queries. The five alarm-mask hooks share static state to build one
 * five-character value, and the show_ drawers turn multi-line KEY=VALUE replies into stacked
 * labels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace MINEFEN
{
    public class LPOD : Device                                      // LPOD class defines the specific items of the device.
    {                                                               // to include labels used on forms, commands sent.
        string[] baud_list =                                        // also the mapping of the device review dialog boxes commands.

            new string[] { "2400", "4800", "9600", "19200", "38400" };
        /// <summary>
        /// Parallel to baud_list: the same index gives the device's spelling of that rate, so the
        /// 19200 entry at index 3 is sent as "19K2".
        /// </summary>
        string[] baud_cmd =
            new string[] { "2400", "4800", "9600", "19K2", "38K4" };

        public LPOD()

        {
            // Each query here has a matching AddGenInfo key below and a matching case in
            // EvaluateDeviceResponse.
            GeneralInfoPoll = new string[] {"RET?",                 // my inquiry into general info.
                                                    "IMG?",
                                                    "SNO?",
                                                    "MAC?",
                                                    "CID?",
                                                    "FRW?",
                                                    "PNM?"};
            
            // ATT, AMP, MUT, ESW, AOF, AFR and XRF are not polled one by one; they all arrive in
            // the single RCS? reply, which the RCS case splits up. The MSK? reply feeds all five
            // alarm-mask entries.
            ConfigPoll = new string[] {     "ONL?",
                                            "CID?",                 // display / read boxes in the page
                                            "RCS?",
                                            "AUX?",
                                            "REF?",
                                            "XRM?",
                                            "LPT?",
                                            "MSK?",

                                            "DAY?",
                                            "TIM?",
                                            "IPA?",
                                            "IPG?",
                                            "IMG?",

                                            "LCS?",
                                            "CWE?",
                                            "LCW?",
                                            "CLC?",
                                            "RLC?",
                                            "SBT?",

                                            "ESL?",
                                            "ESA?",
                                            "SSI?"
                                            };
            MonitorStatusPoll = new string[] { "RMS?",              // read data from monitor.
                                                "SFS?",
                                                "RAS?",
                                                "RFS?"};
            EventsAlarmsPoll = new string[]{"IEP=",                 // send restart event log command, receive nothing.
                                             "LNA?"};               // read event log
            StatPoll = new string[]{    "ISP=",                     // send restart stat log command.
                                        "RNS?"};                    // read statistics

            // The position in this array is the page index that AddConfig takes as its fifth
            // argument: 0 RCS, 1 Config, 2 Utility, 3 LNB, 4 Statistics, 5 Alarm Mask.
            ConfigTabPages = new string[]{"RCS",                    // name the pages.
                                            "Config",
                                            "Utility",
                                            "LNB",
                                            "Statistics",
                                            "Alarm Mask"};
            // Indexes the page argument of AddStatus: RMS goes on 0, SFS and RAS on 1, RFS on 2.
            StatusTabPages = new string[]{"Status",
                                            "Events",
                                            "FETs"};

            // Entries on page 0 are filled from the RCS reply, not from a query of their own.
            AddConfig("ATT", "Attenuation (dB)",SelectionType.Text, "",0,"00.00","ATT");
            AddConfig("AMP", "Amplifier", SelectionType.ComboBox, "Off,On",0,"0","AMP");
            AddConfig("MUT", "Mute State", SelectionType.ComboBox, "Disabled,Enabled,Hardware Mute",0,"0","MUT");

            AddConfig("ONL", "Online Status", SelectionType.ComboBox, "Offline,Online",0,"0","ONL");
            // Text before the bar lists the shown options and text after it lists the device codes
            // in the same order; the RCS parser turns device code 5 into option index 3, "1:1
            // Manual".
            AddConfig("ESW", "Redundancy Mode", SelectionType.ComboBox, 
                "Off,1:1 Tx Only,1:1 Tx+Rx,1:1 Manual|0,1,2,5", 0, "CODE","ESW");
            AddConfig("AOF", "Attenuation Offset", SelectionType.Text, "",0,"00.00","AOF");
            AddConfig("AFR", "Fault Recovery", SelectionType.ComboBox, "Manual,Automatic",0,"0","AFR");
            AddConfig("XRF", "External Reference", SelectionType.Text, "",0,"TEXT,3","XRF", true);
            // For buttons the key is the full command, with its value, and the label holds two
            // comma-separated parts, as in "Reboot,Reboot"; the replies to LRS and RBT are checked
            // for "Error".
            AddConfig("LRS=1", "Remote Entry Mode,Set to Serial",SelectionType.Button, "",0,"","");

            AddConfig("AUX", "Auxiliary Mute", SelectionType.ComboBox, "Disabled,Enabled",1,"0","AUX");
            AddConfig("REF", "Reference Osc", SelectionType.Text, "",1,"000","REF");
            AddConfig("XRM", "Ext Ref Mute", SelectionType.ComboBox, "Disabled,Enabled",1,"0","XRM");
            AddConfig("LPT", "Low Power Threshold", SelectionType.Text,"",1,"00.00","LPT");

            AddConfig("DAY", "Date (ddmmyy)", SelectionType.Text, "",2,"TEXT,6","DAY");
            AddConfig("TIM", "Time (hhmmss)", SelectionType.Text, "",2,"TEXT,6","TIM");
            AddConfig("IPA", "IP Address", SelectionType.Text,"",2,"TEXT,18","IPA");
            AddConfig("IPG", "Gateway Address", SelectionType.Text, "",2,"TEXT,15","IPG");
            AddConfig("IMG", "Current Software Image", SelectionType.Text,"",2,"0","IMG");
            AddConfig("RBT=1", "Reboot,Reboot", SelectionType.Button,"",2,"","");
            AddConfig("CID", "Circuit ID", SelectionType.Text,"",2,"TEXT,48","CID");

            AddConfig("LCS", "LNB Current Source", SelectionType.ComboBox, "Disabled,Enabled",3,"0","LCS");
            AddConfig("CWE", "LNB Current Window", SelectionType.ComboBox,"Disabled,Enabled",3,"0","CWE");
            AddConfig("LCW", "Current Window Range", SelectionType.Text,"",3,"00","LCW");
            // CLC is registered twice on page 3: a text entry filled by the CLC? reply, and a
            // calibrate button with no query code.
            AddConfig("CLC", "LNB Cal Ref Point (mA)", SelectionType.Text,"",3,"000.0","CLC", true);
            AddConfig("CLC", "LNB Calibrate,Calibrate", SelectionType.Button, "",3,"","");
            AddConfig("SBT", "Switch Bias Tee", SelectionType.ComboBox,"Off State,Through State",3,"0","SBT");

            AddConfig("ESL", "Statistics Log", SelectionType.ComboBox,"Disabled,Enabled",4,"0","ESL");
            AddConfig("ESA", "Stat Averaging", SelectionType.ComboBox,"Disabled,Enabled",4,"0","ESA");
            AddConfig("SSI", "Stat Interval", SelectionType.Text,"",4,"00","SSI"); 

            // Each mask entry carries an apply hook; only MSK5 names the query code "MSK", whose
            // five-character reply EvaluateDeviceResponse splits across MSK1 to MSK5.
            AddConfig("MSK1", "Low Forward Power", SelectionType.ComboBox, "Fault,Alarm,Masked",5,
                "","", new Apply_Handler_Del(apply_MSK1));

            AddConfig("MSK2", "External Ref. LD", SelectionType.ComboBox, "Fault,Alarm,Masked",5,
                "", "", new Apply_Handler_Del(apply_MSK2));

            AddConfig("MSK3", "Fan Speed", SelectionType.ComboBox, "Fault,Alarm,Masked",5,
                "", "", new Apply_Handler_Del(apply_MSK3));

            AddConfig("MSK4", "LNB Current Detect", SelectionType.ComboBox, "Fault,Alarm,Masked",5,
                "", "", new Apply_Handler_Del(apply_MSK4));

            AddConfig("MSK5", "LNB Power Supply    ", SelectionType.ComboBox, "Fault,Alarm,Masked",
                5, "", "MSK", new Apply_Handler_Del(apply_MSK5));



            // All general-info entries sit on page 0 and are filled by the RET, IMG, SNO, MAC,
            // CID, FRW and PNM cases.
            AddGenInfo("RET", "Model Number",0);
            AddGenInfo("IMG", "Active Software Image",0);
            AddGenInfo("SNO", "Serial Number", 0);
            AddGenInfo("MAC", "MAC Address",0);
            AddGenInfo("CID", "Circuit Identification String",0);
            AddGenInfo("FRW", "Firmware Information",0);
            AddGenInfo("PNM", "Part Num", 0);

            AddStatus("RMS", "", 0,                             // page1, status RMS, 0 = status tab.
                new Draw_Handler_Del(show_RMS));
            // SFS has no drawer; the SFS case stores the text "OK" or "FAULT" with a colour
            // instead.
            AddStatus("SFS", "Summary Fault", 1);
            AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
            AddStatus("RFS", "", 2, new Draw_Handler_Del(show_RFS));

            AddEventsAlarm("CAE", "Clear Stored Events,Clear", 0);      //flag, label, page.
            AddEventsAlarm("LNA", "Stored Events,Get", 0);

            AddStat("CSL", "Clear Stored Statistics,Clear", 0);         // flag, label, page.
            AddStat("RNS", "Stored Statistics,Get", 0);
        }

        /// <summary>
        /// Static, so one copy is shared by every LPOD instance. Character positions 0 to 4 hold
        /// the MSK1 to MSK5 digits: new_MSK_val is the value being built and old_MSK_val is the
        /// value the controls held before.
        /// </summary>
        static string new_MSK_val = "00000";
        static string old_MSK_val = "00000";
        /// <summary>
        /// Counts the hooks that received a one-character new value since the last reset.
        /// </summary>
        static int MSK_updated = 0;



        /// <summary>
        /// Writes position 0 of both strings. Sets the counter to 1 rather than adding to it, so a
        /// pass that starts at MSK1 begins a fresh count. When old_val is not one character, "3" is
        /// stored in its place. Returns an empty string; only apply_MSK5 can return the combined
        /// value.
        /// </summary>
        public static string apply_MSK1(string new_val, string old_val)
        {
            if (new_val.Length == 1)
            {
                new_MSK_val = new_val[0] + new_MSK_val.Substring(1, 4);
                MSK_updated = 1;
            }

            if (old_val.Length == 1) old_MSK_val = old_val[0] + old_MSK_val.Substring(1, 4);
            else old_MSK_val = "3" + old_MSK_val.Substring(1, 4);
            return "";
        }

        /// <summary>
        /// Replaces position 1 and keeps the rest: with new_MSK_val "01234" and new_val "9", the
        /// result is "09234".
        /// </summary>
        public static string apply_MSK2(string new_val, string old_val)
        {
            if (new_val.Length == 1)
            {
                new_MSK_val = new_MSK_val.Substring(0, 1) + new_val[0] + new_MSK_val.Substring(2, 3);
                MSK_updated++;
            }
            if (old_val.Length == 1) old_MSK_val = old_MSK_val.Substring(0, 1) + old_val[0] + old_MSK_val.Substring(2, 3);
            else old_MSK_val = old_MSK_val.Substring(0, 1) + "3" + old_MSK_val.Substring(2, 3);
            return "";
        }

        /// <summary>
        /// Same pattern for position 2, keeping the first two and the last two characters.
        /// </summary>
        public static string apply_MSK3(string new_val, string old_val)
        {
            if (new_val.Length == 1)
            {
                new_MSK_val = new_MSK_val.Substring(0, 2) + new_val[0] + new_MSK_val.Substring(3, 2);
                MSK_updated++;
            }
            if (old_val.Length == 1) old_MSK_val = old_MSK_val.Substring(0, 2) + old_val[0] + old_MSK_val.Substring(3, 2);
            else old_MSK_val = old_MSK_val.Substring(0, 2) + "3" + old_MSK_val.Substring(3, 2);
            return "";
        }

        /// <summary>
        /// Same pattern for position 3, keeping the first three characters and the last one.
        /// </summary>
        public static string apply_MSK4(string new_val, string old_val)
        {
            if (new_val.Length == 1)
            {
                new_MSK_val = new_MSK_val.Substring(0, 3) + new_val[0] + new_MSK_val.Substring(4, 1);
                MSK_updated++;
            }
            if (old_val.Length == 1) old_MSK_val = old_MSK_val.Substring(0, 3) + old_val[0] + old_MSK_val.Substring(4, 1);
            else old_MSK_val = old_MSK_val.Substring(0, 3) + "3" + old_MSK_val.Substring(4, 1);
            return "";
        }

        /// <summary>
        /// Places position 4, then returns the five-character value only if all five hooks counted
        /// in this pass and the value differs from the old one. For example, with old "00000" and
        /// MSK3 changed to "2", applying MSK1 to MSK5 in order counts 1 to 5 and builds "00200",
        /// which is returned. The counter then resets to 0.
        /// </summary>
        public static string apply_MSK5(string new_val, string old_val)
        {
            if (new_val.Length == 1)
            {
                new_MSK_val = new_MSK_val.Substring(0, 4) + new_val[0];
                MSK_updated++;
            }
            if (old_val.Length == 1) old_MSK_val = old_MSK_val.Substring(0, 4) + old_val[0];
            else old_MSK_val = old_MSK_val.Substring(0, 4) + "3";

            // When nothing changed, an empty string is returned and the counter stays at 5 until
            // apply_MSK1 resets it.
            if ((new_MSK_val == old_MSK_val) || (MSK_updated != 5)) {
                return "";
            } else
            {
                MSK_updated = 0;
                return new_MSK_val;
            }
        }

        /// <summary>
        /// Turns a multi-line active-status reply into one label per recognised line, stacked
        /// downward from top, and returns the next free top so the caller can place what follows.
        /// </summary>
        public static int show_RAS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // Each row holds a code to look for and its display label; Length counts all 50 cells,
            // so Length / 2 gives the 25 rows.
            string[,] ras_scan = new string[25,2]{
                {"P24V1","+24V1 Power Supply"},
                {"P24V2","+24V2 Power Supply"},
                {"LNBVT","LNB Power Supply"},
                {"P13VT","+13.5V Power Supply"},
                {"P10V1","+10V Power Supply"},
                {"A10V1","+10V1 RF Supply"},
                {"A10V2","+10V2 RF Supply"},
                {"P7V8T","+7.8V Power Supply"},
                {"P5V8T","+5.8V Power Supply"},
                {"P2V5T","+2.5V Power Supply"},
                {"P1V2T","+1.2V Power Supply"},
                {"N5V8T","-5.8V Power Supply"},

                {"FANR1","Fan 1 Speed"},
                {"FANR2","Fan 2 Speed"},
                {"ATEMP","Amplifier Temp"},
                {"SHTDN","Over-temp Shutdown"},
                {"IICST","I2C Status"},
                {"FWPWR","Forward Power"},
                {"CHKSM","Flash Checksum"},
                {"FPGAD","FPGA Done"},
                {"BUCLD","BUC Lock Detect"},
                {"REFLD","Reference Lock Det"},
                {"LNBCS","LNB Current"},
                {"SWITC","Switch"},
                {"RDLNK","Redundant Link Stat"}
            };

            // Each line is expected as KEY=VALUE; a line with no '=' or with more than one yields
            // a parts count other than 2 and is skipped before a slot is taken.
            string[] resp = status.Value.Split('\r');

            foreach (string m in resp)
            {
                Label l = new Label();
                l.Name = status.Name;

                string[] parts = m.Split('=');
                if (parts.Length == 2)
                {
                    for (int i = 0; i < ras_scan.Length / 2; i++)
                    {
                        // Matches the code as a substring of the key; the first row in table order
                        // wins.
                        if (parts[0].IndexOf(ras_scan[i, 0]) >= 0)
                        {
                            // For example, "FWPWR=OK" becomes "Forward Power:    OK".
                            l.Text = ras_scan[i, 1] + ":    " + parts[1];
                            break;
                        }
                    }
                }
                else continue;
                // A two-part line whose key matches no row still takes a slot, with empty text.
                l.Top = top;
                l.Left = 5;
                l.Width = 200;
                l.Height = height;

                top += height + 5;  // place next label just below this one

                // Searches the whole line, key included: any "FT", which also covers "FLT", paints
                // red; otherwise "OK" paints green; otherwise the label keeps its default colour.
                if (!(m.IndexOf("FLT") < 0) || !(m.IndexOf("FT") < 0))
                {
                    DeviceInfo.PaintStatusColor(StatusColor.red, l);
                }
                else if (!(m.IndexOf("OK") < 0))
                {
                    DeviceInfo.PaintStatusColor(StatusColor.green, l);
                }
                pnl.Controls.Add(l);
            }
            return top;
        }

        /// <summary>
        /// Like show_RAS, but the third column adds a unit, and only lines that produce text take a
        /// slot.
        /// </summary>
        public static int show_RMS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // Length is 60 cells, so Length / 3 gives the 20 rows.
            string[,] rms_scan = new string[20, 3]{
                {"P24V1","+24V1 Power Supply", "V"},
                {"P24V2","+24V2 Power Supply", "V"},
                {"LNBVT","LNB Power Supply", "V"},
                {"P13VT","+13.5V Power Supply", "V"},
                {"P10V1","+10V1 Power Supply", "V"},
                {"A10V1","10V1 on RF Module", "V"},
                {"A10V2","10V2 on RF Module", "V"},
                {"P7V8T","+7.8V Power Supply", "V"},
                {"P5V8T","+5.8V Power Supply", "V"},
                {"P2V5T","+2.5V Power Supply", "V"},
                {"P1V2T","+1.2V Power Supply", "V"},
                {"N5V8T","-5.8V Power Supply", "V"},
                {"FANR1","Fan 1 speed", "%"},
                {"FANR2","Fan 2 speed", "%" },
                {"BUCVT","BUC Tuning Voltage", "%"},
                {"FWPWR", "Forward Power", "dBm"},
                {"REFVT","Ref Osc Tuning Volt", "V"},
                {"LNBCS","LNB Current Supplu", "mA"},
                {"ATEMP","Heatsink Temp", "C"},
                {"OTEMP","O Temperature", "C"}
            };

            string[] resp = status.Value.Split('\r');

            foreach (string m in resp)
            {
                Label l = new Label();
                l.Name = status.Name;
                string[] parts = m.Split('=');
                l.Text = "";
                if (parts.Length == 2)
                {
                    // A value containing "XX" is skipped entirely, with no label and no change to
                    // top.
                    if (parts[1].IndexOf("XX") >= 0) continue;
                    for (int i = 0; i < rms_scan.Length / 3; i++)
                    {
                        if (parts[0].IndexOf(rms_scan[i, 0]) >= 0)
                        {
                            // For example, "FWPWR=12.5" becomes "Forward Power:    12.5 dBm".
                            l.Text = rms_scan[i, 1] + ":    " + parts[1] + " " + rms_scan[i, 2];
                            break;
                        }
                    }
                }
                else continue;
                if (l.Text != "")                           // ignore commands that are not recognized
                {
                    l.Top = top;
                    l.Left = 5;
                    l.Width = 200;
                    l.Height = height;

                    top += height + 5;  // place next label just below this one
                    pnl.Controls.Add(l);
                }
            }
            return top;
        }

        /// <summary>
        /// Shows every KEY=VALUE line as it comes, with the key used as its own label and " A"
        /// appended; there is no lookup table and no colouring.
        /// </summary>
        public static int show_RFS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[] resp = status.Value.Split('\r');

            foreach (string m in resp)
            {
                Label l = new Label();
                l.Name = status.Name;
                string[] parts = m.Split('=');
                if (parts.Length == 2)
                {
                    l.Text = parts[0] + ":    " + parts[1] + " A";
                }
                else continue;
                l.Top = top;
                l.Left = 5;
                l.Width = 200;
                l.Height = height;

                top += height + 5;  // place next label just below this one

                pnl.Controls.Add(l);
            }
            return top;
        }


        public override void ConnChangeInit(ConnChange cc)             // make the field values 
        {                                                           // reflect the selected driver.

            // The address box takes at most 4 characters. The baud box is refilled from baud_list,
            // so its selected index lines up with baud_cmd in ChangeBaud. The format controls are
            // hidden.
            cc.txtAddr.MaxLength = 4;
            cc.txtAddr.Enabled = true;
            cc.cBoxBR.Items.Clear();
            foreach (string s in baud_list) cc.cBoxBR.Items.Add(s);
            cc.cBoxBR.Enabled = true;
            cc.cBoxFmt.Visible = false;
            cc.lblFormat2.Visible = false;
        }

        /// <summary>
        /// Sends SPA= with the new address to the current address and decodes the reply against the
        /// current address.
        /// </summary>
        public override string ChangeAddress(string current_address, string new_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA=",
                VALNEVIOUtil.SendSerialData("SPA=" + new_address, current_address), current_address);
        }

        public override string GetAddress(string current_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA?",
                VALNEVIOUtil.SendSerialData("SPA?", current_address), current_address);
        }

        /// <summary>
        /// baud_index is the position in the baud box, so 4 sends "SBR=38K4"; an index outside 0 to
        /// 4 throws IndexOutOfRangeException, which is not caught here.
        /// </summary>
        public override string ChangeBaud(string address, int baud_index)
        {
            return VALNEVIOUtil.DecodeResponse("SBR=",
                VALNEVIOUtil.SendSerialData("SBR=" + baud_cmd[baud_index], address), address);
        }

        public override string GetBaud(string address)
        {
            string ret_val = VALNEVIOUtil.DecodeResponse("SBR?",
                VALNEVIOUtil.SendSerialData("SBR?", address), address);

            // Maps the two abbreviated device spellings back to plain rates; 2400, 4800 and 9600
            // pass through unchanged.
            if (ret_val == "19K2") return "19200";
            else if (ret_val == "38K4") return "38400";
            else return ret_val;
        }

        // implementations of abstract functions from Device class

        public override Color GetLinkColor(string _address)
        {
            // Each query overwrites link_color_stat through EvaluateDeviceResponse, so the flag is
            // tested right after each one. The order decides precedence: a summary fault gives red
            // before the amplifier or mute checks can give yellow. A null reply leaves the flag as
            // the previous check set it.
            string RS = VALNEVIOUtil.DecodeResponse("SFS?", VALNEVIOUtil.SendSerialData("SFS?", _address), _address);
            EvaluateDeviceResponse("SFS", RS);
            if (link_color_stat) return Color.Red;              // SFS? active, flag red.

            RS = VALNEVIOUtil.DecodeResponse("AMP?", VALNEVIOUtil.SendSerialData("AMP?", _address), _address);
            EvaluateDeviceResponse("AMP", RS);                  // amp turned off yellow alarm
            if (link_color_stat) return Color.Yellow;

            RS = VALNEVIOUtil.DecodeResponse("MUT?", VALNEVIOUtil.SendSerialData("MUT?", _address), _address);
            EvaluateDeviceResponse("MUT", RS);
            if (link_color_stat) return Color.Yellow;

            return Color.Green;                                 // everything is ok.
        }

        public override bool GetLinkBold(string _address)
        {
            // ONL? sets link_is_bold through the ONL case, which marks the link bold only for the
            // reply "1".
            string RS = VALNEVIOUtil.DecodeResponse("ONL?", VALNEVIOUtil.SendSerialData("ONL?", _address), _address);
            EvaluateDeviceResponse("ONL", RS);
            return link_is_bold;
        }

        #region EvaluateDeviceResponse Function
        public override void EvaluateDeviceResponse(string _request, string _response)
        {                                                       // where and how to display the microwave device
            if (_response != null)                              // response to commands.
            {
                try
                {
                    // Trimming removes surrounding whitespace such as a trailing carriage return,
                    // so comparisons like == "1" can match; request codes with no case fall
                    // through with no effect.
                    _response = _response.Trim();
                    switch (_request)
                    {
                        case "AMP":
                            // Only "1" (the "On" index in the AMP options) counts as amplifier on;
                            // any other reply, empty included, sets the flag.
                            if (_response == "1")
                            {
                                link_color_stat = false;
                            }
                            else
                            {
                                link_color_stat = true;
                            }
                            break;
                        case "MUT":
                            // "1" and "2" are the indices of "Enabled" and "Hardware Mute" in the
                            // MUT options.
                            if (_response == "1" || _response == "2")
                            {
                                link_color_stat = true;
                            }
                            else
                            {
                                link_color_stat = false;
                            }
                            break;
                        case "RET":
                            // Keeps the text before the first space; an empty reply splits into
                            // one empty element, so ret[0] is "".
                            string[] ret = _response.Split(' ');
                            SetGenInfo("RET", ret[0], StatusColor.none);
                            break;
                        case "SWR":
                        case "SNO":
                        case "MAC":
                        case "PNM":
                            SetGenInfo(_request, _response, StatusColor.none);
                            break;
                        case "IMG":
                            SetGenInfo("IMG", _response, StatusColor.none);
                            SetConfig("IMG", _response);
                            break;
                        case "FRW":
                            // Rejoins the lines with CR LF and passes the line count: "a\rb"
                            // becomes "a\r\nb\r\n" with count 2.
                            string[] frw = _response.Split('\r');
                            _response = "";
                            foreach (string part in frw) _response = _response + part + "\r\n";
                            SetGenInfo(_request, _response, StatusColor.none, frw.Length);
                            break;
                        case "CID":
                            // Removes only the first carriage return, and the same text feeds both
                            // the config box and the info line.
                            if (_response.IndexOf('\r') >= 0) _response = _response.Remove(_response.IndexOf('\r'), 1);
                            SetConfig("CID", _response);
                            SetGenInfo("CID", _response, StatusColor.none);
                            break;
                        case "RCS":                     // response to rcs? query,
                            // Each line is KEY=VALUE. A value containing "ON" becomes "1" and one
                            // containing "OFF" becomes "0". The key is then matched by substring
                            // in the order ATT, AMP, MUT, ESW, AOF, AFR, XRF, and the first hit
                            // wins. For example, "AMP=ON" calls SetConfig("AMP", "1").
                            string[] rcs = _response.Split('\r');   // parse the queried inputs in RCS page.
                            foreach (string part in rcs)
                            {
                                string[] r = part.Split('=');
                                if (r.Length == 2)
                                {
                                    if (r[1].IndexOf("ON") >= 0) r[1] = "1";
                                    else if (r[1].IndexOf("OFF") >= 0) r[1] = "0";
                                    if (r[0].IndexOf("ATT") >= 0) SetConfig("ATT", r[1]);               // write it into the
                                    else if (r[0].IndexOf("AMP") >= 0) SetConfig("AMP", r[1]);          // associated controls.
                                    else if (r[0].IndexOf("MUT") >= 0)
                                    {
                                        SetConfig("MUT", r[1]);
                                    }
                                    else if (r[0].IndexOf("ESW") >= 0)
                                    {
                                        // Device code 5 is the fourth ESW option, so it becomes
                                        // index 3.
                                        if (r[1] == "5") r[1] = "3";
                                        SetConfig("ESW", r[1]);
                                    }
                                    else if (!(r[0].IndexOf("AOF") < 0)) SetConfig("AOF", r[1]);
                                    else if (!(r[0].IndexOf("AFR") < 0)) SetConfig("AFR", r[1]);
                                    else if (!(r[0].IndexOf("XRF") < 0)) SetConfig("XRF", r[1]);
                                }
                            }
                            break;
                        // Single-value replies are stored under their own request code.
                        case "AUX":                             // setup page
                        case "REF":
                        case "XRM":
                        case "LPT":
                        case "DAY":                             // utility page
                        case "TIM":
                        case "IPA":
                        case "IPG":
                        case "LCS":
                        case "CWE":
                        case "LCW":
                        case "CLC":
                        case "RLC":
                        case "SBT":

                        case "ESL":
                        case "ESA":
                        case "SSI":
                            SetConfig(_request, _response);
                            break;
                        case "ONL":
                            // Stores the value and also sets the bold flag that GetLinkBold
                            // returns.
                            SetConfig(_request, _response);
                            if (_response == "1")
                            {
                                link_is_bold = true;
                            }
                            else
                            {
                                link_is_bold = false;
                            }
                            break;
                        case "MSK":
                            // Replies of any other length are ignored; "01200" gives MSK1 "0",
                            // MSK2 "1", MSK3 "2", MSK4 "0", MSK5 "0".
                            if (_response.Length == 5)
                            {
                                SetConfig("MSK1", _response.Substring(0, 1));
                                SetConfig("MSK2", _response.Substring(1, 1));
                                SetConfig("MSK3", _response.Substring(2, 1));
                                SetConfig("MSK4", _response.Substring(3, 1));
                                SetConfig("MSK5", _response.Substring(4, 1));
                            }
                            break;

                        // Status tab pages
                        case "SFS":
                            // Only "0" counts as no summary fault; the colour for either text
                            // comes from DecodeColor of the raw reply.
                            if (_response == "0")
                            {
                                link_color_stat = false;
                                SetStatus("SFS", "OK", DecodeColor(_response));
                            }
                            else
                            {
                                link_color_stat = true;
                                SetStatus("SFS", "FAULT", DecodeColor(_response));
                            }
                            break;
                        case "RAS":                             // read active stat status
                        // The raw multi-line reply is stored as-is; the show_ drawers registered
                        // in the constructor parse it when the page is drawn.
                        case "RMS":                             // read monitor and control status.
                        case "RFS":
                            SetStatus(_request, _response, StatusColor.none);
                            break;

                        // Event page
                        case "NUE":
                            SetEventAlarm("NUE", _response, StatusColor.none);
                            break;

                        // Stats page
                        case "NUS":
                            SetStat("NUS", _response, StatusColor.none);
                            break;

                        // writing commands where response is just for completion.
                        case "CAE":
                        // These replies only acknowledge a command, so they are shown only when
                        // they contain "Error".
                        case "IEP":
                        case "ISP":
                        case "LRS":
                            if (_response.IndexOf("Error") >= 0) MessageBox.Show(_response, "VALNEVIO");
                            break;
                        // for reboot
                        case "RBT":
                            if (_response.IndexOf("Error") >= 0)
                            {
                                MessageBox.Show(_response, "VALNEVIO");
                            }
                            else
                            {
                                // DoEvents lets the label repaint before the 5000 ms sleep blocks
                                // the calling UI thread.
                                VALNEVIOUtil.PRB.lblDisplay.Text = "Rebooting. Wait at least 10 seconds please.";
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(5000);
                            }
                            break;
                        // the following cross multiple pages.

                        // Event page
                        case "RNE":                             // read and clear event log
                            // Carriage returns become VALNEVIOUtil.NewLine. A CR LF pair from the
                            // device would then read NewLine followed by LF, so the second Replace
                            // collapses that back to a single NewLine.
                            _response = _response.Replace("\r", VALNEVIOUtil.NewLine);
                            _response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                            SetEventAlarm("RNE", _response, StatusColor.none);
                            break;
                        case "LNA":         // read events log.
                            // Same line-ending handling as the RNE case.
                            _response = _response.Replace("\r", VALNEVIOUtil.NewLine);
                            _response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                            SetEventAlarm("LNA", _response, StatusColor.none);
                            break;
                        // Statistics page
                        case "RNS":       // read and clear stats
                            // Same line-ending handling, applied to the statistics text.
                            _response = _response.Replace("\r", VALNEVIOUtil.NewLine);
                            _response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                            SetStat("RNS", _response, StatusColor.none);
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception in the routing above, for example from Substring or an index,
                    // is shown here with the raw reply and is not rethrown.
                    MessageBox.Show("LPOD answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
                }
            }
        }
        #endregion
    }
}

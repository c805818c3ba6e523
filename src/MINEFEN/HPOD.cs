/*
 * Adapts the general Device framework to one amplifier model that is reached over a serial link
 * with text query commands. The constructor lists the queries polled for general information,
 * configuration, monitoring and events. It also registers the configuration, status and event
 * entries those answers fill. EvaluateDeviceResponse takes each answer, keyed by its request, and
 * writes it into those entries, or into the shared link_color_stat and link_is_bold flags.
 * GetLinkColor and GetLinkBold send a query, feed the answer through EvaluateDeviceResponse and
 * then read those flags. The static show_* handlers turn multi-line status answers into a column
 * of labels on a panel.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace MINEFEN
{
    public class HPOD : Device
    {
        /// <summary>
        /// Baud rates offered in the connection dialog, in the same order as baud_cmd, so one index
        /// selects both the shown rate and its command text.
        /// </summary>
        private string[] baud_list = { "9600", "19200"};
        /// <summary>
        /// The device's own spelling of each rate in SBR commands; index 1 sends "19K2" for 19200.
        /// </summary>
        private string[] baud_cmd = { "9600", "19K2" };
        
        public HPOD()
        {
            // FWR is not polled; its value is split out of the RET answer in
            // EvaluateDeviceResponse.
            GeneralInfoPoll = new string[] { "RET?", "RSN?", "CID?" };
            // "SBO?1" and "SBO?2" are matched as whole strings in EvaluateDeviceResponse and
            // stored under the keys SBO1 and SBO2. A single RCS answer carries several settings
            // (ATT, AMP, MUT, ONL, AFR), so those have no query of their own here.
            ConfigPoll = new string[] { "CID?", "RCS?", "AUX?", "REF?",
                        "DAT?", "TIM?", "RED?", "RAM?",
                        "SBO?1", "SBO?2", "RMS?", "CRA?", "GOF?","POW?"};
            // RCS also appears here so that the Online status entry, which only the RCS branch
            // sets, is refreshed with the other status values.
            MonitorStatusPoll = new string[] { "RCS?", "SFS?", "RAS?", "RMS?", "RFS?", "RLM?", "RLA?" };
            // Of these two, only the LNA answer has a branch in EvaluateDeviceResponse.
            EventsAlarmsPoll = new string[]
            {
                "IAP=", "LNA?"
            };
            
            // label text for the tabpages that hold the control controls
            ConfigTabPages = new string[] {"Amplifier","Utility","Redundancy"};

            // label text for the tabpages that hold the status display controls
            StatusTabPages = new string[] { "Status", "Events", "FETs","Low Power"};

            // config[] entries
            this.AddConfig("AMP", "Amplifier", SelectionType.ComboBox, "Off,On", 0, "0", "AMP");
            // In the combo box lists, an item's position is the value the device uses. For
            // example, Off,On maps "0" and "1", which is why the RCS branch turns ON and OFF into
            // "1" and "0".
            this.AddConfig("MUT", "Mute State", SelectionType.ComboBox, "Disabled,Enabled,Muted", 0, "0", "MUT");
            this.AddConfig("ATT", "Attenuation (dB)", SelectionType.Text, "", 0, "00.00", "ATT");
            this.AddConfig("AFR", "Fault Recovery", SelectionType.ComboBox, "Manual,Automatic", 0, "0", "AFR");
            this.AddConfig("AUX", "Auxiliary Mute", SelectionType.ComboBox, "Disabled,Enabled", 0, "0", "AUX");
            this.AddConfig("REF", "Reference Osc", SelectionType.Text, "", 0, "0000", "REF");
            // RMS and POW are also polled as status queries. The RMS branch of
            // EvaluateDeviceResponse stores only the forward power part of the RMS answer in this
            // entry.
            this.AddConfig("RMS", "Forward RF Power", SelectionType.Text, "", 0, "TEXT,20", "RMS",true);
            this.AddConfig("POW", "Forward RF Pwr (Watts)", SelectionType.Text, "", 0, "0000", "POW", true);

            // The entries numbered 0, 1 and 2 line up with the three ConfigTabPages names, so this
            // block forms the second group.
            this.AddConfig("DAT", "Date (mmddyy)", SelectionType.Text, "", 1, "TEXT,6", "DAT");
            this.AddConfig("TIM", "Time (hhmmss)", SelectionType.Text, "", 1, "TEXT,6", "TIM");
            this.AddConfig("CID", "Circuit ID", SelectionType.Text, "", 1, "TEXT,24", "CID");

            // ONL is not in ConfigPoll; its value comes from the ONL line inside the RCS answer.
            this.AddConfig("ONL", "Online Status", SelectionType.ComboBoxSimple, "Offline,Online", 2, "0", "ONL");
            this.AddConfig("RED", "Redundancy State", SelectionType.ComboBox, "Off,1:1,1:2", 2, "0", "RED");
            this.AddConfig("RAM", "Redundancy Mode", SelectionType.ComboBox, "Manual,Auto", 2, "0", "RAM");
            this.AddConfig("GOF", "Gain Offset", SelectionType.Text, "", 2, "00.00", "GOF");
            this.AddConfig("CRA", "Redun. Amp Mode", SelectionType.ComboBox, "Disabled,Enabled", 2, "0", "CRA");
            // For button entries the key is the whole command, such as SSW=1. The comma splits the
            // caption text into two parts.
            this.AddConfig("SSW=1", "Set Switch to put,SSPA#1 online", SelectionType.Button, "", 2, "", "");
            this.AddConfig("SSW=2", "Set Swtich to put,SSPA#2 online", SelectionType.Button, "", 2, "", "");
            this.AddConfig("FBU=0", "Remove Backup,Remove", SelectionType.Button, "", 2, "", "");
            this.AddConfig("FBU=1", "Force Backup SSPA#1,1:2 only", SelectionType.Button, "", 2, "", "");
            this.AddConfig("FBU=2", "Force Backup SSPA#2,1:2 only", SelectionType.Button, "", 2, "", "");
            // The key SBO1 differs from the last argument, SBO=1, which carries the unit number
            // and a trailing comma before the value.
            this.AddConfig("SBO1", "Backup Offset Unit 1", SelectionType.Text, "", 2, "00.00", "SBO=1,");
            this.AddConfig("SBO2", "Backup Offset Unit 2", SelectionType.Text, "", 2, "00.00", "SBO=2,");
            
            // gen[] entries
            this.AddGenInfo("RET", "Model", 0);
            // CID is stored both here and as a config entry by the CID branch of
            // EvaluateDeviceResponse.
            this.AddGenInfo("RSN", "Serial #", 0);
            // Filled from the last space-separated word of the RET answer.
            this.AddGenInfo("FWR", "Firmware", 0);
            this.AddGenInfo("CID", "Circuit Identification String", 0);

            // status entries
            this.AddStatus("ONL", "Online", 0);
            // Entries given a handler are drawn by that method instead of a plain label. Their
            // numbers 0 to 3 line up with the four StatusTabPages names.
            this.AddStatus("RMS", "", 0, new Draw_Handler_Del(show_RMS));
            this.AddStatus("SFS", "Summary Fault", 1);
            this.AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
            this.AddStatus("RFS", "", 2, new Draw_Handler_Del(show_RFS));
            this.AddStatus("RLM", "", 3, new Draw_Handler_Del(show_RLM));
            this.AddStatus("RLA", "", 3, new Draw_Handler_Del(show_RLA));

            // events, alarms
            this.AddEventsAlarm("CAA", "Clear Stored Events,Clear", 0);
            this.AddEventsAlarm("LNA", "Stored Events,Get", 0);
        }

        /// <summary>
        /// Draws one label per CR-separated NAME=VALUE line of the RAS answer, replacing the short
        /// name with its long text. It returns the Top to use for the next control. For example,
        /// with top 10, height 20 and the value "P24VT=OK\rFAN#1=FLT", it adds "+24V Power Supply:
        /// OK" in green at 10 and "Fan#1 State:    FLT" in red at 35, then returns 60.
        /// </summary>
        public static int show_RAS(System.Windows.Forms.Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // these are from the KBD manual, but that's the _long_ names. The response string only uses these
            string[,] rasKBD = new string[15, 2]
				{	{"P24VT","+24V Power Supply"},
					{"P15VT","+15V Power Supply"},
					{"P10V1","+10V-1 Power Supply"},
					{"P10V2","+10V-2 Power Supply"},
					{"P7V5T","+7.5V Power Supply"},
					{"P5VLT","+5V Power Supply"},
					{"N5VLT","-5V Power Supply"},
					{"FAN#1","Fan#1 State"},
					{"FAN#2","Fan#2 State"},
					{"HSTMP","Heatsink Temp"},
					{"SHTDN","Shutdown"},
					{"IICST","IIC Status"},
					{"FPOUT","Forward Power Alarm"},
					{"BUC","BUC"},
					{"REF","Reference"}
				};

            // these strings are what is used in the RAS response
            string[] temp, stats = status.Value.Split('\r');
            Label label;
            // Lines that do not split into exactly two parts on '=' are skipped and take no
            // vertical space.
            for (int i = 0; i < stats.Length; i++)
            {
                temp = stats[i].Split('=');

                label = new Label();
                label.Name = status.Name;

                // temp0 is the "RASKBD" name
                // temp1 is the replacement displayed string
                if (temp.Length == 2)
                {
                    // Length of a 2-D array counts every cell, so dividing by the column count
                    // gives the 15 rows. Matching is by substring, and the first row found wins.
                    for (int j = 0; j < rasKBD.Length / 2; j++)
                    {
                        // If no row matches, the label keeps an empty text but is still placed and
                        // added.
                        if (temp[0].IndexOf(rasKBD[j, 0]) >= 0)
                        {
                            label.Text = rasKBD[j, 1] + ":    " + temp[1];
                            break;
                        }
                    }
                }
                else
                    continue;

                label.Top = top;
                label.Left = 5;
                label.Width = 200;
                label.Height = height;
                // Each added label moves the next one down by its height plus a 5 pixel gap.
                // Colour is then chosen from the whole line: FLT or FT gives red, otherwise OK
                // gives green, and anything else gets no colour.
                top += height + 5;

                //Paint color to Label
                if (stats[i].IndexOf("FLT") >= 0 || stats[i].IndexOf("FT") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.red, label);
                else if (stats[i].IndexOf("OK") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.green, label);

                pnl.Controls.Add(label);
            }
            return top;
        }

        /// <summary>
        /// Works like show_RAS with the RLA name table. The red test here looks only at the value
        /// part, so a name containing FT, such as SMFT1, does not colour its own line red.
        /// </summary>
        public static int show_RLA(System.Windows.Forms.Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // these are from the KBD manual, but that's the _long_ names. The response string only uses these
            string[,] rlaKBD = new string[10, 2]
				{	
					{"P10VT","10V Power Supply"},
					{"N5VLT","-5V Power Supply"},
					{"P5VLT","+5V Power Supply"},
					{"SMFT1","Small FET 1"},
					{"SMFT2","Small FET 2"},
					{"2WTFT","2 Watt FET"},
					{"4WTFT","4 Watt FET"},
					{"16WFT","16 Watt FET"},
					{"35WF1","35 Watt FET 1"},
					{"35WF2","35 Watt FET 2"}
				};

            // these strings are what is used in the RAS response
            string[] temp, stats = status.Value.Split('\r');
            Label label;
            for (int i = 0; i < stats.Length; i++)
            {
                temp = stats[i].Split('=');

                label = new Label();
                label.Name = status.Name;

                // temp0 is the "RASKBD" name
                // temp1 is the replacement displayed string
                if (temp.Length == 2)
                {
                    // Ten rows, as the table has two columns.
                    for (int j = 0; j < rlaKBD.Length / 2; j++)
                    {
                        if (temp[0].IndexOf(rlaKBD[j, 0]) >= 0)
                        {
                            label.Text = rlaKBD[j, 1] + ":    " + temp[1];
                            break;
                        }
                    }
                }
                else
                    continue;

                label.Top = top;
                label.Left = 5;
                label.Width = 200;
                label.Height = height;
                // Same layout step as show_RAS: height plus a 5 pixel gap per label.
                top += height + 5;

                //Paint color to Label
                if (temp[1].IndexOf("FLT") >= 0 || temp[1].IndexOf("FT") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.red, label);
                else if (stats[i].IndexOf("OK") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.green, label);

                pnl.Controls.Add(label);
            }
            return top;
        }

        /// <summary>
        /// Builds one label per recognised NAME=VALUE line of the RMS answer and adds the unit from
        /// the table's third column. For example, "ATEMP=35" becomes "Temperature:    35 C". Lines
        /// with an unknown name are not added and do not move top.
        /// </summary>
        public static int show_RMS(System.Windows.Forms.Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // these are from the KBD manual, but that's the _long_ names. The response string only uses these
            string[,] rmsKBD = new string[14, 3]
				{	{"P24VT","+24V Power Supply","V"},
					{"P15VT","+15V Power Supply","V"},
					{"P10V1","+10V-1 Power Supply","V"},
					{"P10V2","+10V-2 Power Supply","V"},
					{"P7V5T","+7.5V Power Supply","V"},
					{"P5VLT","+5V Power Supply","V"},
					{"N5VLT","-5V Power Supply","V"},
					{"FANR1","Fan #1 speed","%"},
					{"FANR2","Fan #2 speed","%"},
					{"ATEMP","Temperature","C"},
					{"A10V1","Amplifier 10V1","V"},
					{"A10V2","Amplifier 10V2","V"},
					{"FWPWR","Forward RF Power","dBm"},
					{"REFVT","Reference Voltage","V"}
				};

            // these strings are what is used in the RMS response
            string[] temp, stats = status.Value.Split('\r');
            Label label;
            for (int i = 0; i < stats.Length; i++)
            {
                temp = stats[i].Split('=');

                label = new Label();
                label.Name = status.Name;

                // temp0 is the "RASKBD" name
                // temp1 is the replacement displayed string
                label.Text = "";
                if (temp.Length == 2)
                {
                    // Three columns, so Length / 3 gives the 14 rows.
                    for (int j = 0; j < rmsKBD.Length / 3; j++)
                    {
                        if (temp[0].IndexOf(rmsKBD[j, 0]) >= 0)
                        {
                            label.Text = rmsKBD[j, 1] + ":    " + temp[1] + " " + rmsKBD[j, 2];
                            break;
                        }
                    }
                }
                else
                    continue;

                // An empty text means no table row matched, so nothing is placed for that line.
                if (label.Text != "")
                {
                    label.Top = top;
                    label.Left = 5;
                    label.Width = 200;
                    label.Height = height;
                    top += height + 5;

                    pnl.Controls.Add(label);
                }
            }
            return top;
        }

        /// <summary>
        /// Same scheme as show_RMS with the five-row RLM table. Matching is by substring, so a name
        /// such as PWR is found inside any longer name that contains it.
        /// </summary>
        public static int show_RLM(System.Windows.Forms.Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // these are from the KBD manual, but that's the _long_ names. The response string only uses these
            string[,] rlmKBD = new string[5, 3]
				{	{"R10V5","+10V Power Supply","V"},
					{"RP5_V","+5V RF Power Supply","V"},
					{"RN5_V","-5V RF Power Supply","V"},
					{"ATEMP","A Temperature","C"},
					{"PWR","Power","dBm"}
				};

            // these strings are what is used in the RLM response
            string[] temp, stats = status.Value.Split('\r');
            Label label;
            for (int i = 0; i < stats.Length; i++)
            {
                temp = stats[i].Split('=');

                label = new Label();
                label.Name = status.Name;

                // temp0 is the "RASKBD" name
                // temp1 is the replacement displayed string
                label.Text = "";
                if (temp.Length == 2)
                {
                    for (int j = 0; j < rlmKBD.Length / 3; j++)
                    {
                        if (temp[0].IndexOf(rlmKBD[j, 0]) >= 0)
                        {
                            label.Text = rlmKBD[j, 1] + ":    " + temp[1] + " " + rlmKBD[j, 2];
                            break;
                        }
                    }
                }
                else
                    continue;

                if (label.Text != "")
                {
                    label.Top = top;
                    label.Left = 5;
                    label.Width = 200;
                    label.Height = height;
                    top += height + 5;

                    pnl.Controls.Add(label);
                }
            }
            return top;
        }

        /// <summary>
        /// Shows every NAME=VALUE line of the RFS answer with its own name. The position i chooses
        /// the unit: the first two lines are in mA and all later ones in A. Skipped lines still
        /// count, so "A=1\rB=2\rC=3" gives mA, mA, A.
        /// </summary>
        public static int show_RFS(System.Windows.Forms.Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // dive the response into the actual numbers
            string[] temp, stats = status.Value.Split('\r');
            Label label;

            for (int i = 0; i < stats.Length; i++)
            {
                temp = stats[i].Split('=');

                label = new Label();
                label.Name = status.Name;

                // temp0 is the "VFOR" name
                // temp1 is the replacement displayed string
                if (temp.Length == 2)
                {
                    if (i < 2)
                        label.Text = temp[0] + ":    " + temp[1] + " mA";
                    else
                        label.Text = temp[0] + ":    " + temp[1] + " A";
                }
                else
                    continue;

                label.Top = top;
                label.Left = 5;
                label.Width = 200;
                label.Height = height;
                top += height + 5;

                pnl.Controls.Add(label);
            }
            return top;
        }

        /// <summary>
        /// Sets up the shared connection dialog for this device: addresses of up to four
        /// characters, a baud list filled from baud_list, and the format controls hidden.
        /// </summary>
        public override void ConnChangeInit(ConnChange cc)
        {
            cc.txtAddr.MaxLength = 4;
            cc.txtAddr.Enabled = true;
            cc.cBoxBR.Items.Clear();
            foreach (string b in baud_list)
                cc.cBoxBR.Items.Add(b);
            cc.cBoxBR.Enabled = true;
            cc.cBoxFmt.Visible = false;
            cc.lblFormat2.Visible = false;
        }

        /// <summary>
        /// Sends the new address to the unit at its current address and decodes the reply against
        /// the "SPA=" request.
        /// </summary>
        public override string ChangeAddress(string current_address, string new_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA=", VALNEVIOUtil.SendSerialData("SPA=" + new_address, current_address),current_address);
        }

        public override string GetAddress(string current_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA?", VALNEVIOUtil.SendSerialData("SPA?",current_address),current_address);
        }

        /// <summary>
        /// baud_index must be a valid position in baud_cmd; an index outside 0..1 throws before
        /// anything is sent.
        /// </summary>
        public override string ChangeBaud(string address, int baud_index)
        {
            return VALNEVIOUtil.DecodeResponse("SBR=",VALNEVIOUtil.SendSerialData("SBR="+baud_cmd[baud_index],address), address);
        }

        public override string GetBaud(string address)
        {
            string s = VALNEVIOUtil.DecodeResponse("SBR?",VALNEVIOUtil.SendSerialData("SBR?",address), address);
            // Turns the device's spelling back into the value shown in baud_list; any other reply
            // is returned as it is.
            if (s == "19K2")
                return "19200";
            return s;
        }

        /// <summary>
        /// Chooses the link colour by checks in order of importance: a summary fault gives red, an
        /// amplifier that is not on gives yellow, an enabled mute gives yellow, and otherwise
        /// green. Each check depends on EvaluateDeviceResponse setting link_color_stat. A null
        /// answer leaves the flag as the previous check or call left it.
        /// </summary>
        public override Color GetLinkColor(string _address)
        {
            string resp;

            //check amp is faulted
            resp = VALNEVIOUtil.DecodeResponse("SFS?", VALNEVIOUtil.SendSerialData("SFS?", _address), _address);
            // The SFS branch sets link_color_stat true for any answer other than "0", and also
            // updates the Summary Fault status entry.
            EvaluateDeviceResponse("SFS", resp);
            if (link_color_stat)
                return Color.Red;

            resp = VALNEVIOUtil.DecodeResponse("AMP?", VALNEVIOUtil.SendSerialData("AMP?", _address), _address);
            // Here the flag means "not on": the AMP branch sets it false only for the answer "1".
            EvaluateDeviceResponse("AMP", resp);
            if (link_color_stat)
                return Color.Yellow;

            resp = VALNEVIOUtil.DecodeResponse("MUT?", VALNEVIOUtil.SendSerialData("MUT?", _address), _address);
            // Here the flag means "mute enabled": it is true only for the answer "1".
            EvaluateDeviceResponse("MUT", resp);
            if (link_color_stat)
                return Color.Yellow;

            return Color.Green;
        }

        /// <summary>
        /// The name is shown in bold when the unit reports ONL "1"; the flag is updated by
        /// EvaluateDeviceResponse.
        /// </summary>
        public override bool GetLinkBold(string _address)
        {
            string resp;

            resp = VALNEVIOUtil.DecodeResponse("ONL?", VALNEVIOUtil.SendSerialData("ONL?", _address), _address);
            EvaluateDeviceResponse("ONL", resp);

            return link_is_bold;
        }

        public override string GetForwardPower(string _address)
        {
            string resp, label;
            resp = VALNEVIOUtil.DecodeResponse("POW?", VALNEVIOUtil.SendSerialData("POW?", _address), _address);
            // Adds the watts unit. A null answer gives just " W", because C# concatenation treats
            // null as empty.
            label = resp + " W";
            return label;

        }
        /// <summary>
        /// Evaluate _response based on the type of _request
        /// </summary>
        /// <param name="_request">Query sent to the device</param>
        /// <param name="_response">Response returned by the device (can be null)</param>
        public override void EvaluateDeviceResponse(string _request, string _response)
        {
            // Any exception from parsing, indexing or a setter is caught below and shown to the
            // user, so one bad answer does not stop polling.
            try
            {
                if (_response == null) return;
                // Trimming removes CR and LF at the ends of the answer. The multi-line branches
                // then split only on CR characters inside it.
                _response = _response.Trim();

                string temp;
                double value;
                switch (_request)
                {
                    // Polled as "SBO?1" and "SBO?2", and stored under the shorter config keys.
                    case "SBO?1":
                        SetConfig("SBO1", _response);
                        break;
                    case "SBO?2":
                        SetConfig("SBO2", _response);
                        break;
                    // The AMP and MUT branches only set the link colour flag and do not touch the
                    // config entries. Those entries are filled from the RCS answer.
                    case "AMP":
                        if (_response == "1") //If On
                            link_color_stat = false;
                        else
                            link_color_stat = true;
                        break;
                    case "MUT":
                        if (_response == "1") //If Enabled
                            link_color_stat = true;
                        else
                            link_color_stat = false;
                        break;
                    case "ONL":
                        if (_response == "1")
                            link_is_bold = true;
                        else
                            link_is_bold = false;
                        break;
                    // The model is the first space-separated word and the firmware the last. A
                    // one-word answer gives both the same text.
                    case "RET":
                        string[] _responses = _response.Split(' ');
                        SetGenInfo("RET", _responses[0], StatusColor.none);
                        SetGenInfo("FWR", _responses[_responses.Length - 1], StatusColor.none);
                        break;
                    case "RSN":
                              SetGenInfo("RSN", _response, StatusColor.none);
                        break;
                    case "CID":
                        // Only the first CR left inside the trimmed answer is removed.
                        if (_response.IndexOf("\r") >= 0)
                            _response = _response.Remove(_response.IndexOf('\r'), 1);
                        SetConfig("CID", _response);
                        SetGenInfo("CID", _response, StatusColor.none);
                        break;
                    case "RCS":
                        // Each CR-separated NAME=VALUE line is checked against the setting names
                        // by substring, in the order ATT, AMP, MUT, ONL, AFR. The first match
                        // takes the value, and lines without exactly one '=' are ignored.
                        string[] stats = _response.Split('\r');
                        foreach (string s in stats)
                        {
                            string[] values = s.Split('=');
                            if (values.Length == 2)
                            {
                                // Converts the device's ON and OFF words to the positions used by
                                // the combo box lists. Other values, such as an attenuation
                                // number, pass through unchanged.
                                if (values[1].IndexOf("ON") >= 0)
                                    values[1] = "1";
                                else if (values[1].IndexOf("OFF") >= 0)
                                    values[1] = "0";
                                if (values[0].IndexOf("ATT") >= 0)
                                {
                                    SetConfig("ATT", values[1]);
                                }
                                else if (values[0].IndexOf("AMP") >= 0)
                                {
                                    SetConfig("AMP", values[1]);
                                    
                                }
                                else if (values[0].IndexOf("MUT") >= 0)
                                {
                                    SetConfig("MUT", values[1]);
                                    
                                }
                                else if (values[0].IndexOf("ONL") >= 0)
                                {
                                    // Only "0" means offline; any other value, including "1" from
                                    // an ON word, is treated as online.
                                    if (values[1] == "0")
                                    {
                                        SetStatus("ONL", "Offline", StatusColor.none);
                                        SetConfig("ONL", "0");
                                    }
                                    else
                                    {
                                        SetStatus("ONL", "Online", StatusColor.none);
                                        SetConfig("ONL", "1");
                                    }
                                }
                                else if (values[0].IndexOf("AFR") >= 0)
                                {
                                    SetConfig("AFR", values[1]);
                                }
                            }
                        }
                        break;
                    // These answers are already in the form the config entries use and are stored
                    // under the request name.
                    case "AUX":
                    case "REF":
                    case "DAT":
                    case "TIM":
                    case "RED":
                    case "RAM":
                        SetConfig(_request, _response);
                        break;
                    case "CRA":
                        SetConfig(_request, _response);
                        break;
                    case "GOF":
                        SetConfig(_request, _response);
                        break;
                    case "POW":
                        SetConfig(_request, _response);
                        break;
                    // "0" is the only answer counted as no fault. The colour for the status entry
                    // comes from DecodeColor with the raw answer.
                    case "SFS":
                        if (_response == "0") //If OK
                        {
                            link_color_stat = false;
                            SetStatus("SFS", "OK", DecodeColor(_response));
                        }
                        else //If Fault
                        {
                            link_color_stat = true;
                            SetStatus("SFS", "FAULT", DecodeColor(_response));
                        }
                        break;
                    case "RAS":
                        SetStatus(_request, _response, StatusColor.none);
                        break;
                    case "RFS":
                    case "RLM":
                    case "RLA":
                        SetStatus(_request, _response, StatusColor.none);
                        break;
                    // The full RMS answer goes to the status entry for show_RMS. The forward power
                    // part is also cut out for the Forward RF Power config entry.
                    case "RMS":
                        SetStatus(_request, _response, StatusColor.none);
                        // parse out FWR power and display that separately
                        int index = _response.IndexOf("FWPWR");
                        // Needs 11 characters from the name: 5 for FWPWR, 1 separator and 5 value
                        // characters. "FWPWR=12.34" gives the config text "12.34 dBm".
                        if (index >= 0 && _response.Length >= index + 11)
                        {
                            temp = _response.Substring(index + 6, 5) + " dBm";//6 is offset from "FWPWR;" in msg string
                            SetConfig(_request, temp);

                            if ("0" == temp.Substring(0,1))
                            {
                                string dbm_text = temp.Substring(0, 5);
                                value = double.Parse(dbm_text);
                                // Converts dBm to watts as 10^((dBm - 30) / 10); for example,
                                // 05.00 dBm gives 10^-2.5, about 0.0032 W.
                                value = (value - 30.0) / 10.0;
                                value = Math.Pow(10, value);
                            }
                            else if ("+" == temp.Substring(4,1))
                                temp = "over ";
                            else if ("-" == temp.Substring(4,1)) //If power seems negative (impossible), then it is corrupted.
                                temp = "under";
                            else
                                temp = "???.?";
                        }
                        else // serial error?
                        {
                            // If FWPWR is missing or cut short, the config entry is blanked with a
                            // space.
                            SetConfig(_request, " ");
                            temp = "???.?";
                        }
                        break;
                    case "TNA":
                        SetEventAlarm("TNA", _response, StatusColor.none);
                        break;
                    case "CAA":
                    case "FBU":
                        // These command replies are shown only when they contain the word Error;
                        // any other reply is ignored.
                        if (_response.IndexOf("Error") >= 0)
                            MessageBox.Show(_response, "VALNEVIO");
                        break;
                    case "LNA":
                        // Each CR becomes VALNEVIOUtil.NewLine. The second replace drops an LF
                        // that directly followed a CR, so both CR LF pairs and lone CRs end up as
                        // a single NewLine.
                        _response = _response.Replace("\r", VALNEVIOUtil.NewLine);
                        _response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
                        SetEventAlarm("LNA", _response, StatusColor.none);
                        break;
                }
            }
            catch (Exception)
            {
                // The answer shown here is the trimmed one if the failure came after the Trim
                // call.
                MessageBox.Show("HPOD answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
            }
        }
    }
}

/*
 * Describes a KST-2000 unit to the Device framework and talks to it over a serial link. The
 * constructor fills the inherited poll lists, tab page names and config, status and general-info
 * entries. The static show_* methods draw a stored status reply as rows of coloured labels on a
 * Panel. The overrides build request strings and send them through VALNEVIOUtil, then hand each
 * decoded reply to EvaluateDeviceResponse. That method parses the reply by request name into
 * config, status and general info, keeps event_list current and sets link_color_stat, which
 * GetLinkColor reads right after each call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms; //MessageBox, Panel, Label

namespace MINEFEN
{
    public class KST2000 : Device
    {
        /// <summary>
        /// The order of this array is the shared index: ConnChangeInit fills the baud combo box in
        /// this order, and ChangeBaud maps baud_index back through it. An index outside 0 to 6
        /// throws IndexOutOfRangeException.
        /// </summary>
        private string[] baud_list = { "300", "600", "1200", "2400", "4800", "9600", "19200" };
        /// <summary>
        /// Filled from the SFLT_ digit of HS, US, DS, AGS, RS, CES and LS replies. A key is present
        /// only while its digit is non-zero. For example, "SFLT_2" in a US reply stores US=2, and a
        /// later "SFLT_0" removes US.
        /// </summary>
        public Dictionary<string, int> event_list = new Dictionary<string, int>();
        public string event_txt = "";
        public KST2000()
        {

            // Poll strings end in an underscore, while EvaluateDeviceResponse branches on the bare
            // names such as "SNUM", "MCFI" and "HCL2".
            GeneralInfoPoll = new string[] { "ET_", "SNUM_", "ANUM_", "MCFI_", "UFI_", "DFI_", "HFI_", "HCL2_" };
            // UCF, DCF, RF, UCA and DCA have no poll command of their own. They are filled from
            // the combined OS_ reply, which the OS branch of EvaluateDeviceResponse splits by tag.
            ConfigPoll = new string[] { "OS_", "LM_", "RFJ_", "LFE_", "XFE_", "HPE_", "LPE_",
                                            "TXPU_", "HFP_", "UAGC_", "HTR_", "BCM_", "XFM_", "DT_" , "BACK_", "BM_" };
            MonitorStatusPoll = new string[] { "FS_", "HS_", "US_", "DS_", "AGS_", "RS_", "CES_", "MS_", "BS_", "SEL_" };
            // Every entry except CLSF_ is one of the status requests whose SFLT_ digit
            // EvaluateDeviceResponse copies into event_list.
            EventsAlarmsPoll = new string[] { "US_", "HS_", "DS_", "CES_", "RS_", "LS_", "AGS_", "CLSF_" };
            // Config entries below use tab numbers 0 to 5 and status entries 0 to 4. These match
            // the six ConfigTabPages and five StatusTabPages names.
            ConfigTabPages = new string[] { "Operating", "System", "Reset", "Backup", "Misc", "Preset" };
            StatusTabPages = new string[] { "Status1", "Status2", "Maintenance", "Backup", "Preset" };


            //KST-2000 Config Values

            AddConfig("UCF", "Up Frequency (MHz)", SelectionType.Text, "", 0, "00000.0", "UCF_");
            AddConfig("DCF", "Down Frequency (MHz)", SelectionType.Text, "", 0, "00000.0", "DCF_");

            // The value read back for RF comes from the OS reply through DecodeONOFFstr.
            // GetLinkColor separately sends RF_ to choose between yellow and green.
            AddConfig("RF", "RF Output", SelectionType.ComboBox, "OFF,ON,WRM", 0, "VALUE", "RF_");

            AddConfig("UCA", "Up Attenuation (dB)", SelectionType.Text, "", 0, "00.0", "UCA_");
            AddConfig("DCA", "Down Attenuation (dB)", SelectionType.Text, "", 0, "00.0", "DCA_");

            // Text after the pipe lists the device codes DS and LK for the two choices, and the
            // format argument is "CODE" here rather than "VALUE". On read, the LM branch stores
            // "0" when the reply contains DS and "1" otherwise.
            AddConfig("LM", "Lock Mode", SelectionType.ComboBox, "Disable,Lock|DS,LK", 1, "CODE", "LM_");
            AddConfig("RFJ", "Reference Freq Adjust", SelectionType.Text, "", 1, "000", "RFJ_");
            // Button entries carry no poll command. For CLNAB, RRF, ULR, DLR, TWTR and BMO,
            // EvaluateDeviceResponse only shows a message box when the reply contains "Error".
            AddConfig("CLNAB_", "LNA Calibration,Calibration", SelectionType.Button, "", 1, "", "");
            // For LFE through XFM, a reply containing "OFF" is stored as "0" and anything else as
            // "1". For TXPU, "1" therefore means LAST.
            AddConfig("LFE", "LNA Fault Enable", SelectionType.ComboBox, "OFF,ON", 1, "VALUE", "LFE_");
            AddConfig("XFE", "External Fault Enable", SelectionType.ComboBox, "OFF,ON", 1, "VALUE", "XFE_");
            AddConfig("HPE", "HPA Power Enable", SelectionType.ComboBox, "OFF,ON", 1, "VALUE", "HPE_");
            AddConfig("LPE", "LNA Power Enable", SelectionType.ComboBox, "OFF,ON", 1, "VALUE", "LPE_");
            AddConfig("TXPU", "TX if Powerup (TXPU)", SelectionType.ComboBox, "OFF,LAST", 1, "VALUE", "TXPU_");
            // HFP is stored as "0" when the reply contains "LO", otherwise "1".
            AddConfig("HFP", "HPA Fault Polarity", SelectionType.ComboBox, "LO,HI", 1, "VALUE", "HFP_");

            AddConfig("RRF_", "Redundancy Faults,Reset", SelectionType.Button, "", 2, "", "");
            AddConfig("ULR_RESET", "Up Converter Fault,Reset", SelectionType.Button, "", 2, "", "");
            AddConfig("DLR_RESET", "Down Converter Fault,Reset", SelectionType.Button, "", 2, "", "");
            // The doubled ampersand is needed because a WinForms Label treats a single & as a
            // mnemonic marker, so "M&&C" displays as "M&C".
            AddConfig("SRM_", "M&&C Soft Reset,Soft Reset", SelectionType.Button, "", 2, "", "");
            AddConfig("HRM_", "M&&C Hard Reset,Hard Reset", SelectionType.Button, "", 2, "", "");
            AddConfig("UAGC", "UC Auto Gain", SelectionType.ComboBox, "OFF,ON", 2, "VALUE", "UAGC_");

            // A reply containing "NO" stores "0", anything else "1".
            AddConfig("BACK", "Backup Operations", SelectionType.ComboBox, "NO,YES", 3, "VALUE", "BACK_");
            // MANUAL maps to "0", AUTO-IND to "1" and AUTO-DEP to "2". A reply matching none of
            // these leaves the stored value as it was.
            AddConfig("BM", "Backup Mode", SelectionType.ComboBox, "MANUAL,AUTO-IND,AUTO-DEP", 3, "VALUE", "BM_");
            AddConfig("BMO_UL", "Backup Manual Op,Only UL Online", SelectionType.Button, "", 3, "", "");
            AddConfig("BMO_DL", "Backup Manual Op,Only DL Online", SelectionType.Button, "", 3, "", "");
            AddConfig("BMO_DLUL", "Backup Manual Op,Both Online", SelectionType.Button, "", 3, "", "");

            // WRM maps to "0" and HOT to "1". Any other reply maps to "2", the N/A position.
            AddConfig("HTR", "TWTA Heater", SelectionType.ComboBox, "WRM,HOT,N/A", 4, "VALUE", "HTR_");
            AddConfig("TWTR_", "TWTA Fault,Reset", SelectionType.Button, "", 4, "", "");
            AddConfig("BCM", "Burst Control Mode", SelectionType.ComboBox, "OFF,ON", 4, "VALUE", "BCM_");
            AddConfig("XFM", "External Fault Mode", SelectionType.ComboBox, "OFF,ON", 4, "VALUE", "XFM_");
            AddConfig("DT", "Display Time", SelectionType.Text, "", 4, "000", "DT_");

            AddConfig("SEL_1", "Select Preset,1", SelectionType.Button, "", 5, "", "");
            AddConfig("SEL_2", "Select Preset,2", SelectionType.Button, "", 5, "", "");
            AddConfig("SEL_3", "Select Preset,3", SelectionType.Button, "", 5, "", "");
            AddConfig("PGM_1", "Program Preset,1", SelectionType.Button, "", 5, "", "");
            AddConfig("PGM_2", "Program Preset,2", SelectionType.Button, "", 5, "", "");
            AddConfig("PGM_3", "Program Preset,3", SelectionType.Button, "", 5, "", "");
            AddConfig("CPGM_1", "Clear Program Preset,1", SelectionType.Button, "", 5, "", "");
            AddConfig("CPGM_2", "Clear Program Preset,2", SelectionType.Button, "", 5, "", "");
            AddConfig("CPGM_3", "Clear Program Preset,3", SelectionType.Button, "", 5, "", "");


            // SFS has no draw handler. The FS branch of EvaluateDeviceResponse sets it to "FLT" or
            // "OK" with the colour DecodeColorStr gives for that word.
            AddStatus("SFS", "Summary Fault Status", 0);
            // Entries with a handler are drawn by the show_* method given here, which receives the
            // stored status and the current vertical position.
            AddStatus("FS", "", 0, new Draw_Handler_Del(show_FS));
            AddStatus("CES", "", 0, new Draw_Handler_Del(show_CES));
            AddStatus("RS", "", 1, new Draw_Handler_Del(show_RS));
            AddStatus("AGS", "", 1, new Draw_Handler_Del(show_AGS));
            AddStatus("US", "", 1, new Draw_Handler_Del(show_US));
            AddStatus("DS", "", 1, new Draw_Handler_Del(show_DS));
            AddStatus("HS", "", 1, new Draw_Handler_Del(show_HS));
            AddStatus("MS", "", 2, new Draw_Handler_Del(show_MS));
            AddStatus("BS", "", 3, new Draw_Handler_Del(show_BS));
            AddStatus("SEL", "", 4, new Draw_Handler_Del(show_SEL));

            // ET and HCL2 take the whole trimmed reply.
            AddGenInfo("ET", "Equipment Type", 0);
            // The SNUM and ANUM replies are split per module into slots 1 to 4: M&C to 1, UC to 2,
            // DC to 3 and HPA to 4.
            AddGenInfo("SNUM1", "M&&C Serial Number", 0);
            AddGenInfo("SNUM2", "Up Conv Serial Number", 0);
            AddGenInfo("SNUM3", "Dn Conv Serial Number", 0);
            AddGenInfo("SNUM4", "HPA Serial Number", 0);
            AddGenInfo("ANUM1", "M&&C Assembly Number", 0);
            AddGenInfo("ANUM2", "Up Conv Assembly Number", 0);
            AddGenInfo("ANUM3", "Dn Conv Assembly Number", 0);
            AddGenInfo("ANUM4", "HPA Assembly Number", 0);
            // For each of MCFI, UFI, DFI and HFI, slot 1 holds the FW/ line and slot 2 holds the
            // VER_ line.
            AddGenInfo("MCFI1", "M&&C Firmware Number", 0);
            AddGenInfo("MCFI2", "M&&C Firmware Version", 0);
            AddGenInfo("UFI1", "Up Conv Firmware Number", 0);
            AddGenInfo("UFI2", "Up Conv Firmware Version", 0);
            AddGenInfo("DFI1", "Dn Conv Firmware Number", 0);
            AddGenInfo("DFI2", "Dn Conv Firmware Version", 0);
            AddGenInfo("HFI1", "HPA Firmware Number", 0);
            AddGenInfo("HFI2", "HPA Firmware Version", 0);
            AddGenInfo("HCL2", "HPA Connector Location", 0);

            AddEventsAlarm("CLSF_", "Clear Stored Faults,Clear", 0);


            
        }

        /// <summary>
        /// Each row pairs a key with a caption. show_status looks for the key inside the text
        /// before the underscore of each reply line, so only substring matches are needed.
        /// </summary>
        public static int show_FS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "US", "Up Converter Faults" },
                { "HS", "HPA Faults" },
                { "DS", "Down Converter Faults" },
                { "RS", "Reference Faults" },
                { "AGS", "AGC Faults" },
                { "LS", "LNA Faults" },
                {"CES", "Common Equipment Faults"}
            };

            return show_status(pnl, status, top, height, labels);
        }

        /// <summary>
        /// A line such as "+12V_OK" becomes "+12 Volt Power Supply:    OK" painted green. "+17V"
        /// does not contain "+7V", so the keys here cannot capture each other's lines.
        /// </summary>
        public static int show_CES(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "-7V", "-7 Volt Power Supply" },
                { "+7V", "+7 Volt Power Supply" },
                { "+12V", "+12 Volt Power Supply" },
                { "+17V", "+17 Volt Power Supply" },
                { "TXS", "TX Redundancy Switch" },
                { "RXS", "RX Redundancy Switch" },
                { "IFS", "IF Redundancy Switch"},
                { "RFLC", "Redundancy Fault Line" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        /// <summary>
        /// Lines whose tag contains none of these three keys produce no label and take no vertical
        /// space.
        /// </summary>
        public static int show_RS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "REF", "Reference Source" },
                { "72MHz", "Reference 72 MHz Lock" },
                { "OSC", "Oscillator State" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        public static int show_AGS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "EIP", "AGC Excessive Input Power" },
                { "IIP", "AGC Insufficient Input Power" },
                { "LOOP", "AGC Loop Converge" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        public static int show_US(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "LSSYN", "Up Converter S-Band Lock" },
                { "LKSYN", "Up Converter Ku-Band Lock" },
                { "PROG", "Up Converter Communications" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        public static int show_DS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "LLSYN", "Down Converter L-Band Lock" },
                { "LKSYN", "Down Converter Ku-Band Lock" },
                { "PROG", "Dn Converter Communications" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        /// <summary>
        /// With twelve rows this is the tallest status block. Each matched line advances the layout
        /// by height plus 5 pixels.
        /// </summary>
        public static int show_HS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {

            String[,] labels =
            {
                { "BV1", "Bias Voltage #1" },
                { "BV2", "Bias Voltage #2" },
                { "BV3", "Bias Voltage #3" },
                { "BV4", "Bias Voltage #4" },
                { "BV5", "Bias Voltage #5" },
                { "BV6", "Bias Voltage #6" },
                { "BV7", "Bias Voltage #7" },
                { "BV8", "Bias Voltage #8" },
                { "BV9", "Bias Voltage #9" },
                { "+9.75V", "HPA +9.75V Power Supply"},
                { "-5V", "HPA –5V Power Supply" },
                { "PROG", "HPA Communications" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        /// <summary>
        /// The rows show whatever value follows the underscore. Colour comes only from FLT or OK
        /// appearing in the line.
        /// </summary>
        public static int show_MS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "UCT", "Up Converter Temperature" },
                { "HPT", "HPA Temperature" },
                { "DCT", "Down Converter Temperature" },
                { "MCT", "M&&C Temperature" },
                { "PRF", "HPA Corrected RF Power" },
                { "FTD", "Heater Timer Complete" },
                { "HV", "High Voltage Status" }
            };

            return show_status(pnl, status, top, height, labels);
        }

        public static int show_BS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            String[,] labels =
            {
                { "UL", "Backup Uplink Status" },
                { "DL", "Backup Downlink Status" }
            };

            return show_status(pnl, status, top, height, labels);
        }


        /// <summary>
        /// The SEL reply is shown as one multi-line label instead of per-line rows. Each carriage
        /// return becomes VALNEVIOUtil.NewLine, and a NewLine directly followed by a line feed is
        /// collapsed, so CR LF pairs do not gain an extra line feed.
        /// </summary>
        public static int show_SEL(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {

            String stat_value = status.Value.Replace("\r", VALNEVIOUtil.NewLine);
            stat_value = stat_value.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
            Label tmp_lbl = new Label();
            tmp_lbl.Name = status.Name;
            tmp_lbl.Text = "  " + stat_value;
            tmp_lbl.Top = top;
            tmp_lbl.Left = 5;
            tmp_lbl.Width = 200;
            tmp_lbl.Height = 240;
            // The label is added only when the reply was non-empty, since an empty value leaves
            // just the two-space prefix. top is returned as received rather than advanced.
            if (tmp_lbl.Text != "  ")
                pnl.Controls.Add(tmp_lbl);
            return top;
        }

        /// <summary>
        /// The status value is split on carriage returns, and each line is split on underscores.
        /// Only lines with exactly two parts are labelled, using the first table row whose key
        /// occurs in the first part. labels.Length / 2 is the row count because Length counts every
        /// cell of the two-column array.
        /// </summary>
        public static int show_status(Panel pnl, VALNEVIODeviceStatus status, int top, int height, String[,] labels)
        {
            string[] sts = status.Value.Split('\r');
            for (int i = 0; i < sts.Length; i++)
            {
                string my_stat = sts[i];
                Label tmp_lbl = new Label();
                tmp_lbl.Name = status.Name;

                string[] pair = my_stat.Split('_');
                if (pair.Length == 2)
                    for (int j = 0; j < labels.Length / 2; j++)
                        if (pair[0].IndexOf(labels[j, 0]) >= 0)
                        {
                            tmp_lbl.Text = labels[j, 1] + ":    " + pair[1];
                            break;
                        }

                // Colour is tested on the whole line, so FLT anywhere wins over OK. A line with
                // neither keeps the default Label colours.
                if (my_stat.IndexOf("FLT") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.red, tmp_lbl);
                else if (my_stat.IndexOf("OK") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.green, tmp_lbl);

                tmp_lbl.Top = top;
                tmp_lbl.Left = 5;
                tmp_lbl.Width = 200;
                tmp_lbl.Height = height;
                // Unmatched lines are dropped without moving top. For example, with top 10 and
                // height 20, three matched lines leave top at 85.
                if (tmp_lbl.Text != "")
                {
                    top += height + 5;
                    pnl.Controls.Add(tmp_lbl);
                }
            }
            return top;
        }

        /// <summary>
        /// The address box allows up to three characters. The baud list is rebuilt on each call, so
        /// repeated calls do not duplicate items.
        /// </summary>
        public override void ConnChangeInit(ConnChange cc)
        {
            cc.txtAddr.MaxLength = 3;
            cc.txtAddr.Enabled = true;
            cc.cBoxBR.Items.Clear();
            foreach (string BRstr in this.baud_list)
                cc.cBoxBR.Items.Add(BRstr);
            cc.cBoxBR.Enabled = true;
            cc.cBoxFmt.Visible = true;
            cc.lblFormat2.Visible = true;
        }

        /// <summary>
        /// The new address is sent to the unit at its current address. The reply is then decoded
        /// against that current address.
        /// </summary>
        public override string ChangeAddress(string current_address, string new_address)
        {
            return VALNEVIOUtil.DecodeResponse("AS_", VALNEVIOUtil.SendSerialData("AS_" + new_address, current_address), current_address);
        }

        /// <summary>
        /// The same AS_ prefix with no value is sent as the read request. GetBaud and GetPortFormat
        /// follow the same pattern.
        /// </summary>
        public override string GetAddress(string current_address)
        {
            return VALNEVIOUtil.DecodeResponse("AS_", VALNEVIOUtil.SendSerialData("AS_", current_address), current_address);
        }

        public override string ChangeBaud(string address, int baud_index)
        {
            // baud_index selects the text from baud_list, so index 5 sends "BR_9600".
            return VALNEVIOUtil.DecodeResponse("BR_", VALNEVIOUtil.SendSerialData("BR_" + this.baud_list[baud_index], address), address);
        }

        public override string GetBaud(string address)
        {
            return VALNEVIOUtil.DecodeResponse("BR_", VALNEVIOUtil.SendSerialData("BR_", address), address);
        }

        public override string ChangePortFormat(string address, int port_index)
        {
            // Index 0 sends PS_NO, 1 sends PS_EV and 2 sends PS_OD. Any other index returns
            // "Error" without sending anything.
            if (port_index == 0)
                return VALNEVIOUtil.DecodeResponse("PS_NO", VALNEVIOUtil.SendSerialData("PS_NO", address), address);
            else if (port_index == 1)
                return VALNEVIOUtil.DecodeResponse("PS_EV", VALNEVIOUtil.SendSerialData("PS_EV", address), address);
            else if (port_index == 2)
                return VALNEVIOUtil.DecodeResponse("PS_OD", VALNEVIOUtil.SendSerialData("PS_OD", address), address);
            return "Error";
        }

        public override string GetPortFormat(string address)
        {
            return VALNEVIOUtil.DecodeResponse("PS_", VALNEVIOUtil.SendSerialData("PS_", address), address);
        }

        /// <summary>
        /// Relies on EvaluateDeviceResponse setting link_color_stat as a side effect, so each query
        /// must be evaluated before the flag is read.
        /// </summary>
        public override System.Drawing.Color GetLinkColor(string _address)
        {
            string response;

            // Evaluating FS also refreshes the SFS and FS statuses. If the decoded reply is null,
            // EvaluateDeviceResponse does nothing and the flag keeps its previous value.
            response = VALNEVIOUtil.DecodeResponse("FS_", VALNEVIOUtil.SendSerialData("FS_", _address), _address);
            EvaluateDeviceResponse("FS", response);
            if (link_color_stat)
                return System.Drawing.Color.Red;
            else        // don't need to check status of other things if detect a FLT being returned 
            {
                // Reached only when FS held no FLT. The RF branch sets the flag when the reply
                // lacks "ON", so OFF or WRM gives yellow and ON gives green.
                response = VALNEVIOUtil.DecodeResponse("RF_", VALNEVIOUtil.SendSerialData("RF_", _address), _address);
                EvaluateDeviceResponse("RF", response);
                if (link_color_stat)
                    return System.Drawing.Color.Yellow;
                else
                    return System.Drawing.Color.Green;

            }
        }


        /// <summary>
        /// Dispatches on the exact request name, without a trailing underscore. Names with no
        /// branch are ignored.
        /// </summary>
        public override void EvaluateDeviceResponse(String _request, String _response)
        {
            if (_response != null)
            {
                try
                {
                    // Trimming first removes leading and trailing carriage returns, so arr has no
                    // empty first or last line from them. Inner empty lines are still skipped by
                    // the loops below.
                    _response = _response.Trim();

                    string[] arr = _response.Split("\r".ToCharArray());
                    if (_request == "RF")
                    {

                        // Any reply containing "ON" counts as on, so the flag is cleared.
                        if (_response.IndexOf("ON") >= 0)
                            link_color_stat = false;
                        else
                            link_color_stat = true;
                    }
                    else if (_request == "ET" || _request == "HCL2")   //General info without alarm flag
                        this.SetGenInfo(_request, _response, StatusColor.none);
                    else if (_request == "SNUM")
                    {
                        for (int i = 0; i <= arr.Length - 1; i++)
                            if (arr[i] != "")
                            {
                                // A line such as "UC_12345" gives tag "UC" and value "12345" for
                                // SNUM2. A line without an underscore makes tmp_arr[1] throw,
                                // which the catch below reports.
                                string[] tmp_arr = arr[i].Split("_".ToCharArray());
                                if (tmp_arr[0].IndexOf("UC") > -1)
                                    this.SetGenInfo("SNUM2", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("DC") > -1)
                                    this.SetGenInfo("SNUM3", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("HPA") > -1)
                                    this.SetGenInfo("SNUM4", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("M&C") > -1)
                                    this.SetGenInfo("SNUM1", tmp_arr[1], StatusColor.none);
                            }

                    }
                    else if (_request == "ANUM")
                    {
                        for (int i = 0; i <= arr.Length - 1; i++)
                            if (arr[i] != "")
                            {
                                string[] tmp_arr = arr[i].Split("_".ToCharArray());
                                // An "AS/" prefix is cut through the first slash, so "AS/1234" is
                                // stored as "1234".
                                if (tmp_arr[1].IndexOf("AS/") >= 0)
                                    tmp_arr[1] = tmp_arr[1].Substring(tmp_arr[1].IndexOf('/') + 1);
                                if (tmp_arr[0].IndexOf("UC") > -1)
                                    this.SetGenInfo("ANUM2", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("DC") > -1)
                                    this.SetGenInfo("ANUM3", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("HPA") > -1)
                                    this.SetGenInfo("ANUM4", tmp_arr[1], StatusColor.none);
                                else if (tmp_arr[0].IndexOf("M&C") > -1)
                                    this.SetGenInfo("ANUM1", tmp_arr[1], StatusColor.none);
                            }
                    }
                    else if (_request == "MCFI" || _request == "UFI" || _request == "DFI" || _request == "HFI")
                    {
                        for (int i = 0; i <= arr.Length - 1; i++)
                            if (arr[i] != "")
                            {
                                // "FW/ABC" stores "ABC" in slot 1 of the request, for example
                                // MCFI1. For a VER_ line, everything after the first underscore
                                // goes to slot 2.
                                if (arr[i].IndexOf("FW/") >= 0)
                                    this.SetGenInfo(_request + "1", arr[i].Substring(arr[i].IndexOf('/') + 1), StatusColor.none);
                                else if (arr[i].IndexOf("VER_") >= 0)
                                    this.SetGenInfo(_request + "2", arr[i].Substring(arr[i].IndexOf('_') + 1), StatusColor.none);
                            }
                    }
                    else if (_request == "OS")
                    {
                        for (int i = 0; i <= arr.Length - 1; i++)
                            if (arr[i] != "")
                            {
                                string[] tmp_arr = arr[i].Split("_".ToCharArray());
                                // The first tag test that matches wins. Each line fills at most
                                // one of UCF, DCF, RF, UCA or DCA.
                                if (tmp_arr[0].IndexOf("UCF") > -1)
                                    this.SetConfig("UCF", tmp_arr[1]);
                                else if (tmp_arr[0].IndexOf("DCF") > -1)
                                    this.SetConfig("DCF", tmp_arr[1]);
                                else if (tmp_arr[0].IndexOf("RF") > -1)
                                    this.SetConfig("RF", this.DecodeONOFFstr(tmp_arr[1]));
                                else if (tmp_arr[0].IndexOf("UCA") > -1)
                                    this.SetConfig("UCA", tmp_arr[1]);
                                else if (tmp_arr[0].IndexOf("DCA") > -1)
                                    this.SetConfig("DCA", tmp_arr[1]);
                            }
                    }
                    else if (_request == "LM")
                    {
                        if (_response.IndexOf("DS") >= 0)
                            this.SetConfig("LM", "0");
                        else
                            this.SetConfig("LM", "1");
                    }
                    else if (_request == "RFJ" || _request == "DT")
                        this.SetConfig(_request, _response);
                    else if (_request == "CLNAB" || _request == "RRF" || _request == "ULR" || _request == "DLR"
                        || _request == "TWTR" || _request == "BMO")
                    {
                        if (_response.IndexOf("Error") >= 0)
                            System.Windows.Forms.MessageBox.Show(_response);
                    }
                    else if (_request == "LFE" || _request == "XFE" || _request == "HPE" || _request == "LPE"
                        || _request == "TXPU" || _request == "UAGC" || _request == "BCM" || _request == "XFM")
                    {
                        if (_response.IndexOf("OFF") >= 0)
                            this.SetConfig(_request, "0");
                        else
                            this.SetConfig(_request, "1");
                    }
                    else if (_request == "HTR")
                    {
                        if (_response.IndexOf("WRM") >= 0)
                            this.SetConfig(_request, "0");
                        else if (_response.IndexOf("HOT") >= 0)
                            this.SetConfig(_request, "1");
                        else
                            this.SetConfig(_request, "2");
                    }
                    else if (_request == "BACK")
                    {
                        if (_response.IndexOf("NO") >= 0)
                            this.SetConfig(_request, "0");
                        else
                            this.SetConfig(_request, "1");
                    }
                    else if (_request == "BM")
                    {
                        if (_response.IndexOf("MANUAL") >= 0)
                            this.SetConfig(_request, "0");
                        else if (_response.IndexOf("AUTO-IND") >= 0)
                            this.SetConfig(_request, "1");
                        else if (_response.IndexOf("AUTO-DEP") >= 0)
                            this.SetConfig(_request, "2");
                    }
                    else if (_request == "HFP")
                    {
                        if (_response.IndexOf("LO") >= 0)
                            this.SetConfig(_request, "0");
                        else
                            this.SetConfig(_request, "1");
                    }
                    else if (_request == "FS")
                    {
                        // This branch sets the flag GetLinkColor reads for red. The full FS reply
                        // is stored uncoloured for show_FS to break into rows.
                        if (_response.IndexOf("FLT") >= 0)
                        {
                            this.link_color_stat = true;
                            this.SetStatus("SFS", "FLT", DecodeColorStr("FLT"));
                        }
                        else
                        {
                            this.link_color_stat = false;
                            this.SetStatus("SFS", "OK", DecodeColorStr("OK"));
                        }
                        this.SetStatus(_request, _response, StatusColor.none);
                    }
                    else if (_request == "HS" || _request == "US" || _request == "DS" ||
                        _request == "AGS" || _request == "RS" || _request == "CES" || _request == "LS")
                    {
                        if (_response.IndexOf("SFLT_") >= 0)
                        {
                            // Only the single character after "SFLT_" is read, so "SFLT_12" yields
                            // 1. A non-digit there throws FormatException, which the catch
                            // reports.
                            int tmp_flags = Convert.ToInt32(_response.Substring(_response.IndexOf("SFLT_") + 5, 1));
                            if (tmp_flags == 0)
                            {
                                if (this.event_list.ContainsKey(_request))
                                    this.event_list.Remove(_request);
                            }
                            else
                            {
                                if (this.event_list.ContainsKey(_request))
                                    this.event_list[_request] = tmp_flags;
                                else
                                    this.event_list.Add(_request, tmp_flags);
                            }
                        }
                        // The status text is stored whether or not an SFLT_ field was present.
                        this.SetStatus(_request, _response, StatusColor.none);
                    }
                    else if (_request == "MS" || _request == "BS")      //statuses without alarm flag
                        this.SetStatus(_request, _response, StatusColor.none);
                    else if (_request == "SEL")
                    {
                        // An error reply is shown to the user instead of replacing the stored SEL
                        // status.
                        if (_response.IndexOf("Error") >= 0)
                            System.Windows.Forms.MessageBox.Show(_response);
                        else
                            this.SetStatus(_request, _response, StatusColor.none);
                    }


                }
                catch (Exception)
                {
                    // Any parse failure, such as a missing underscore or a bad SFLT_ digit, is
                    // reported here with the request name and raw reply. Updates already made
                    // earlier in the same call are kept.
                    System.Windows.Forms.MessageBox.Show("KST answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
                }
            }

        }       // End of EvaluateDeviceResponse
    }
}

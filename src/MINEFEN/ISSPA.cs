/*
 * Describes one serial-polled unit to the MINEFEN front end. The constructor registers the poll
 * command lists, config and status fields, and tab names. The overrides talk to the unit through
 * VALNEVIOUtil.SendSerialData and DecodeResponse. Each reply comes back into
 * EvaluateDeviceResponse, which routes it by request name to SetConfig, SetGenInfo, SetStatus or
 * SetEventAlarm, or to the shared link_color_stat flag that GetLinkColor reads right after each
 * evaluation. The static show_ methods draw multi-line status values as stacked labels in a panel
 * and return the next free vertical position.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    public class ISSPA : Device
    {
        /// <summary>
        /// Baud rates offered in the connection dialog. ChangeBaud indexes this same array, so a
        /// combo index chosen in the dialog filled by ConnChangeInit maps to the same rate.
        /// </summary>
        private string[] baud_list = { "1200", "2400", "4800", "9600" };
       
        public ISSPA()
        {
            // Only "RET_" and "AID_" are polled for general info; the Firmware row is filled from
            // the RET reply rather than polled on its own.
            GeneralInfoPoll = new string[] {"RET_", "AID_"};
            ConfigPoll = new string[] {"AID_", "RCS_", "DAT_", "TIM_", "MUT_", "SAM_", "PRI_"};
            MonitorStatusPoll = new string[] {"RCS_", "SAS_", "RAS_", "RMS_", "RFS_"};
            EventsAlarmsPoll = new string[] { "TSA_", "LAA_" };

            //Config Tab
            ConfigTabPages = new string[] { "Amplifier", "Utility", "Redundancy" };
            StatusTabPages = new string[] { "Status", "Events", "FETs" };
            // The integer argument picks the page in ConfigTabPages (0 Amplifier, 1 Utility, 2
            // Redundancy), as the TabPage field of VALNEVIODeviceConfig describes; in ComboBox
            // data the labels before the pipe pair by position with the codes after it.
            AddConfig("AMP", "Amplifier", SelectionType.ComboBox, "Off,On|OFF,ON ", 0, "CODE", "AMP_");
            AddConfig("MUT", "Mute State", SelectionType.ComboBox, "Off,On|OFF,ON ", 0, "CODE", "MUT_");
            AddConfig("ATT", "Attenuation (dB)", SelectionType.Text, "", 0, "00.00", "ATT_"); 
            AddConfig("AFR", "Fault Recovery", SelectionType.ComboBox, "Manual,Automatic|OFF,ON ", 0, "CODE", "AFR_");
            AddConfig("LRS_1", "Remote Entry Mode,Set to Remote", SelectionType.Button, "", 0, "", "");
            AddConfig("DAT", "Date (mm/dd/yy)", SelectionType.Text, "", 1, "TEXT,8", "DAT_");
            AddConfig("TIM", "Time (hh:mm:ss)", SelectionType.Text, "", 1, "TEXT,8", "TIM_");
            AddConfig("AID", "Application ID", SelectionType.Text, "", 1, "TEXT,48", "AID_");
            // EvaluateDeviceResponse turns SAM and PRI replies into "0" or "1", following the
            // position of each code after the pipe in these entries.
            AddConfig("SAM", "Auto/Manual Mode", SelectionType.ComboBox, "Manual,Automatic|M,A", 2, "CODE", "SAM_");
            AddConfig("PRI", "Priority Select", SelectionType.ComboBox, "SSPA#1,SSPA#2|1,2", 2, "CODE", "PRI_");
            AddConfig("FBU_1_F", "Force Backup,SSPA#1", SelectionType.Button, "", 2, "", "");
            AddConfig("FBU_2_F", "Force Backup,SSPA#2", SelectionType.Button, "", 2, "", "");
            AddConfig("FBU_1_N", "Remove Backup,SSPA#1", SelectionType.Button, "", 2, "", "");
            AddConfig("FBU_2_N", "Remove Backup,SSPA#2", SelectionType.Button, "", 2, "", "");

            AddGenInfo("RET", "Model", 0);
            AddGenInfo("FWR", "Firmware", 0);
            AddGenInfo("AID", "Application Identification String", 0);

            //Status Tab
            AddStatus("ONL", "Online", 0);
            AddStatus("RED", "Redundancy", 0);
            // Entries with an empty label pass a draw handler instead; the matching show_ method
            // renders the whole multi-line value itself.
            AddStatus("RMS", "", 0, new Draw_Handler_Del(show_RMS));
            
            AddStatus("SAS", "Summary Status", 1);
            AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
            
            AddStatus("RFS", "", 2, new Draw_Handler_Del(show_RFS));

            //Events/Alarms
            AddEventsAlarm("TSA_", "Total Stored Alarms,Get", 0);
            AddEventsAlarm("CAA_YES", "Clear All Stored Alarms,Clear", 0);
            AddEventsAlarm("LAA", "List All Alarms,List", 0);
        }

        /// <summary>
        /// Splits the status value at carriage returns and adds one label per component shaped as
        /// key_value or key_n_value. It colors each label by the FLT or OK text it contains and
        /// returns the top position for whatever is drawn next.
        /// </summary>
        public static int show_RAS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // Keys match by substring and the first row wins, so "FAN12" must stay ahead of
            // "FAN1"; otherwise "FAN12_OK" would be labelled "Fan 1".
            string[,] Indexes =
            {
				{ "+28", "+28V Power Supply" },
				{ "+12", "+12V Power Supply" },
				{ "-12", "-12V Power Supply" },
				{ "+5",  "+5V Power Supply" },
                { "-5",  "-5V Power Supply" },
                { "+9",  "9V Power Supply" },
                { "10",  "10V Power Supply" },
                { "TEMP",  "Temperature" },
                { "TMP1",  "Temperature 1" },
                { "TMP2",  "Temperature 2" },
                { "LTMP",  "Isolator Load Temp" },
                { "SHTD",  "Shutdown" },
                { "FAN12",  "Fan 12" },
                { "FAN34",  "Fan 34" },
                { "FAN1",  "Fan 1" },
                { "FAN2",  "Fan 2" },
                { "PROC",  "Processor" },
			};
            
            // Three-part components such as "10_1_OK" are matched against the whole component,
            // giving "10V Power Supply 1:    OK".
            string[,] Indexes_redundant =
            {
				{ "10_1", "10V Power Supply 1" },
				{ "10_2", "10V Power Supply 2" },
				{ "9_1", "9V Power Supply 1" },
				{ "9_2", "9V Power Supply 2" },
            };

            string[] comps = status.Value.Split('\r');
            for (int i = 0; i < comps.Length; i++)
            {
                String comp = comps[i];
                Label newLabel = new Label();
                newLabel.Name = status.Name;
                string[] parts = comp.Split('_');
                if (parts.Length == 2)
                {
                    // Length of a two-dimensional array counts every cell, so dividing by the
                    // column count gives the row count: 34 cells / 2 = 17 rows.
                    for (int j = 0; j < Indexes.Length / 2; j++)
                    {
                        if (parts[0].IndexOf(Indexes[j, 0]) >= 0)
                        {
                            newLabel.Text = Indexes[j, 1] + ":    " + parts[1];
                            break;
                        }
                    }
                }
                else if (parts.Length == 3)
                {
                    for (int j = 0; j < Indexes_redundant.Length / 2; j++)
                    {
                        if (comp.IndexOf(Indexes_redundant[j, 0]) >= 0)
                        {
                            newLabel.Text = Indexes_redundant[j, 1] + ":    " + parts[2];
                            break;
                        }
                    }
                }
                else
                    continue;

                // Only components with two or three underscore-separated parts reach here. Each
                // label advances top by its height plus a 5-pixel gap: with top 10 and height 20,
                // three labels sit at 10, 35 and 60, and the method returns 85.
                newLabel.Top = top;
                newLabel.Left = 5;
                newLabel.Width = 200;
                newLabel.Height = height;
                top += height + 5;

                // FLT is tested before OK, so a component containing both is painted red; one
                // containing neither keeps the default colour.
                if (comp.IndexOf("FLT") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.red, newLabel);
                else if (comp.IndexOf("OK") >= 0)
                    DeviceInfo.PaintStatusColor(StatusColor.green, newLabel);

                pnl.Controls.Add(newLabel);
            }

            return top;
        }

        /// <summary>
        /// Uses the same layout as show_RAS, but appends the unit from each row's third column to
        /// the value and applies no colouring.
        /// </summary>
        public static int show_RMS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            // Keys match by substring against the part before the underscore, e.g. "V+28_27.5"
            // gives "+28V Power Supply:    27.5 V". Thirteen rows of three cells give a Length of
            // 39, so the loop bound is 13.
            string[,] Indexes =
            {
				{ "V+28", "+28V Power Supply", "V" },
				{ "V+12", "+12V Power Supply", "V" },
				{ "V-12", "-12V Power Supply", "V" },
				{ "+5", "+5V Power Supply", "V" },
                { "-5", "-5V Power Supply", "V" },
                { "+9", "9V Power Supply", "V" },
                { "10", "10V Power Supply", "V" },
                { "TEMP", "Temperature", "C" },
                { "TMP1", "Temperature 1", "C" },
                { "TMP2", "Temperature 2", "C" },
                { "LTMP", "Isolator Load Temp", "C" },
                { "FPWR", "Forward RF Power", "dBm" },
                { "RPWR", "Reverse RF Power", "dBm" },
			};

            // Redundant keys include the unit index, so "V+10_1_27.9" has three parts and yields
            // "10V Power Supply 1:    27.9 V".
            string[,] Indexes_redundant =
            {
				{ "V+10_1", "10V Power Supply 1", "V" },
				{ "V+10_2", "10V Power Supply 2", "V" },
				{ "+9_1", "9V Power Supply 1", "V" },
				{ "+9_2", "9V Power Supply 2", "V" },
            };

            string[] comps = status.Value.Split('\r');
            for (int i = 0; i < comps.Length; i++)
            {
                String comp = comps[i];
                Label newLabel = new Label();
                newLabel.Name = status.Name;
                string[] parts = comp.Split('_');
                if (parts.Length == 2)
                {
                    for (int j = 0; j < Indexes.Length / 3; j++)
                    {
                        if (parts[0].IndexOf(Indexes[j, 0]) >= 0)
                        {
                            newLabel.Text = Indexes[j, 1] + ":    " + parts[1] + " " + Indexes[j, 2];
                            break;
                        }
                    }
                }
                else if (parts.Length == 3)
                {
                    for (int j = 0; j < Indexes_redundant.Length / 3; j++)
                    {
                        if (comp.IndexOf(Indexes_redundant[j, 0]) >= 0)
                        {
                            newLabel.Text = Indexes_redundant[j, 1] + ":    " + parts[2] + " " + Indexes_redundant[j, 2];
                            break;
                        }
                    }
                }
                else
                    continue;

                newLabel.Top = top;
                newLabel.Left = 5;
                newLabel.Width = 200;
                newLabel.Height = height;
                top += height + 5;
                pnl.Controls.Add(newLabel);
            }

            return top;
        }

        /// <summary>
        /// Labels each component by its own key instead of a lookup table. The unit depends only on
        /// position: components at index 0 and 1 are shown in mA, all later ones in A.
        /// </summary>
        public static int show_RFS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
        {
            string[] comps = status.Value.Split('\r');
            for (int i = 0; i < comps.Length; i++)
            {
                String comp = comps[i];
                Label newLabel = new Label();
                newLabel.Name = status.Name;
                string[] parts = comp.Split('_');
                if (parts.Length == 2)
                {
                    // i counts every split component, including skipped ones, so a component that
                    // is skipped at position 0 still uses up one of the two mA slots.
                    if (i < 2)
                        newLabel.Text = parts[0] + ":    " + parts[1] + " mA";
                    else
                        newLabel.Text = parts[0] + ":    " + parts[1] + " A";
                }
                else if (parts.Length == 3)
                {
                    // Three-part keys are rejoined with their underscore, so "X_1_5" is shown as
                    // "X_1:    5" plus the unit.
                    if (i < 2)
                        newLabel.Text = parts[0] + "_" + parts[1] + ":    " + parts[2] + " mA";
                    else
                        newLabel.Text = parts[0] + "_" + parts[1] + ":    " + parts[2] + " A";
                }
                else
                    continue;

                newLabel.Top = top;
                newLabel.Left = 5;
                newLabel.Width = 200;
                newLabel.Height = height;
                top += height + 5;
                pnl.Controls.Add(newLabel);
            }

            return top;
        }

        /// <summary>
        /// Sets up the shared connection dialog: addresses of up to three characters, the four
        /// rates from baud_list in order, and no format selector.
        /// </summary>
        public override void ConnChangeInit(ConnChange cc)
        {
            cc.txtAddr.MaxLength = 3;
            cc.txtAddr.Enabled = true;

            cc.cBoxBR.Items.Clear();
		    foreach(string baud in baud_list)
			    cc.cBoxBR.Items.Add(baud);
			cc.cBoxBR.Enabled = true;

            cc.cBoxFmt.Visible = false;
            cc.lblFormat2.Visible = false;
        }

        /// <summary>
        /// Sends "SPA_" plus the new address to the unit at its current address, and decodes the
        /// reply against that current address.
        /// </summary>
        public override string ChangeAddress(string current_address, string new_address)
        {
            return VALNEVIOUtil.DecodeResponse("SPA_", VALNEVIOUtil.SendSerialData("SPA_" + new_address, current_address), current_address);
        }

        public override string GetAddress(string current_address)
        {
            // A bare "SPA_" with no argument reads the address instead of setting it; GetBaud uses
            // the same pattern with "SBR_".
            return VALNEVIOUtil.DecodeResponse("SPA_", VALNEVIOUtil.SendSerialData("SPA_", current_address), current_address);
        }

        public override string ChangeBaud(string address, int baud_index)
        {
            // baud_index must be 0 to 3, the positions ConnChangeInit fills into cBoxBR. The rate
            // string itself, not the index, is sent.
            return VALNEVIOUtil.DecodeResponse("SBR_", VALNEVIOUtil.SendSerialData("SBR_"+ baud_list[baud_index], address), address);
        }

        public override string GetBaud(string address)
        {
			return VALNEVIOUtil.DecodeResponse("SBR_", VALNEVIOUtil.SendSerialData("SBR_", address), address);
		}

		/// <summary>
		/// Checks three conditions in priority order and stops at the first that sets
		/// link_color_stat. A SAS reply without "OK" gives red, an AMP reply without "ON" gives
		/// yellow, and a MUT reply containing "ON" gives yellow; otherwise the result is green.
		/// Each query also updates the shown SAS status and AMP/MUT config.
		/// </summary>
		public override Color GetLinkColor(string _address)
		{
			string response;

            response = VALNEVIOUtil.DecodeResponse("SAS_", VALNEVIOUtil.SendSerialData("SAS_", _address), _address);
			EvaluateDeviceResponse("SAS", response);
			if (link_color_stat)
				return Color.Red;

            // link_color_stat is not reset between steps. If DecodeResponse yields null,
            // EvaluateDeviceResponse does nothing and the flag keeps the value left by the
            // previous step or call.
            response = VALNEVIOUtil.DecodeResponse("AMP_", VALNEVIOUtil.SendSerialData("AMP_", _address), _address);
			EvaluateDeviceResponse("AMP", response);
			if (link_color_stat)
				return Color.Yellow;

            response = VALNEVIOUtil.DecodeResponse("MUT_", VALNEVIOUtil.SendSerialData("MUT_", _address), _address);
			EvaluateDeviceResponse("MUT", response);
			if (link_color_stat)
				return Color.Yellow;

			return Color.Green;
		}

		/// <summary>
		/// Routes a decoded reply by request name. A null reply is ignored, and any exception while
		/// parsing is shown in a message box instead of propagating.
		/// </summary>
		public override void EvaluateDeviceResponse(string _request, string _response)
		{
			if (_response != null)
			{
				try
				{
					// Trim removes surrounding whitespace, including leading and trailing carriage
					// returns, so the later IndexOf('\r') checks only see separators inside the
					// reply.
					_response = _response.Trim();

					switch (_request)
					{
						case "AMP":
							if (_response.IndexOf("ON") >= 0)
								link_color_stat = false;
							else
								link_color_stat = true;
							break;
                        case "RET":
                            // Model and firmware are split on single spaces. Two spaces between
                            // them leave parts[1] empty, and the firmware is then taken from
                            // parts[2]: "A  B" splits to ["A", "", "B"].
                            String[] parts = _response.Split(' ');
							SetGenInfo("RET", parts[0], StatusColor.none);
                            if (parts[1] != "")
							    SetGenInfo("FWR", parts[1], StatusColor.none);
                            else if (parts[2] != "")
                                SetGenInfo("FWR", parts[2], StatusColor.none);

							break;
						case "AID":
                            // Only the first interior carriage return is removed. The result goes
                            // to both the config field and the general info row.
                            if (_response.IndexOf('\r') >= 0)
                                _response = _response.Remove(_response.IndexOf('\r'), 1);
							SetConfig("AID", _response);
							SetGenInfo("AID", _response, StatusColor.none);
							break;
                        case "RCS":
                            // Each carriage-return-separated component is routed by the key before
                            // its underscore, and AMP and AFR pass through DecodeONOFFstr. A
                            // three-part RED component is rejoined, so "RED_a_b" stores "a_b".
                            string[] comps = _response.Split('\r');
                            foreach (String comp in comps)
                            {
                                String[] parts2 = comp.Split('_');
                                if (parts2.Length == 2)
                                {
                                    if (parts2[0].IndexOf("ATT") >= 0)
                                        SetConfig("ATT", parts2[1]);
                                    else if (parts2[0].IndexOf("AMP") >= 0)
                                        SetConfig("AMP", DecodeONOFFstr(parts2[1]));
                                    else if (parts2[0].IndexOf("AFR") >= 0)
                                        SetConfig("AFR", DecodeONOFFstr(parts2[1]));
                                    else if (parts2[0].IndexOf("ONL") >= 0)
                                        SetStatus("ONL", parts2[1], StatusColor.none);
                                    else if (parts2[0].IndexOf("RED") >= 0)
                                        SetStatus("RED", parts2[1], StatusColor.none);
                                }
                                else if (parts2.Length == 3)
                                {
                                    if (parts2[0].IndexOf("RED") >= 0)
                                        SetStatus("RED", parts2[1] + '_' + parts2[2], StatusColor.none);
                                }
                            }
                            break;
						case "DAT":
						case "TIM":
							SetConfig(_request, _response);
							break;
						case "SAM":
							// Any reply other than the two known codes leaves the config
							// unchanged; PRI below follows the same rule.
							if (_response == "M")
								SetConfig(_request, "0");
							else if (_response == "A")
								SetConfig(_request, "1");
							break;
						case "PRI":
							if (_response == "1")
								SetConfig(_request, "0");
							else if (_response == "2")
								SetConfig(_request, "1");
							break;
						case "MUT":
							// The flag is true when muted, the opposite sense from AMP, because
							// GetLinkColor treats true as the yellow condition in both cases.
							if (_response.IndexOf("ON") >= 0)
							{
                                link_color_stat = true;
								SetConfig("MUT", "1");
							}
							else
							{
                                link_color_stat = false;
								SetConfig("MUT", "0");
							}
							break;
						case "SAS":
							// Any SAS reply without "OK" makes GetLinkColor return red, while the
							// status row gets its own colour from DecodeColorStr.
							if (_response.IndexOf("OK") >= 0)
								link_color_stat = false;
							else
								link_color_stat = true;
							SetStatus("SAS", _response, DecodeColorStr(_response));
							break;
						case "RAS":
						case "RMS":
						case "RFS":
							SetStatus(_request, _response, StatusColor.none);
							break;
						case "TSA":
							{
								// A count is stored only when the reply has a colon and an
								// interior carriage return: "X:5\rY" becomes "5\rY" and then "5".
								// A reply with no colon, or a colon but no carriage return, sets
								// nothing.
								bool no_err;
								if(_response.IndexOf(":")>=0)
									no_err=(_response.IndexOf('\r')<0);
								else
									no_err=true;
								if (!no_err)
								{
									_response = _response.Substring(_response.IndexOf(':') + 1);
									_response = _response.Substring(0, _response.IndexOf('\r'));
									SetEventAlarm("TSA_", _response, StatusColor.none);
								}
							}
							break;
						case "CAA":
						case "FBU":
						case "LRS":
							// These action replies appear only when they contain "Error"; a
							// successful reply shows nothing.
							if (_response.IndexOf("Error") >= 0)
								MessageBox.Show(_response, "VALNEVIO");
							break;
						case "LAA":
							// Carriage returns become VALNEVIOUtil.NewLine, and a NewLine followed
							// by "\n" then collapses to one NewLine, so each CR-LF pair ends up as
							// a single NewLine.
							_response = _response.Replace("\r", VALNEVIOUtil.NewLine);
							_response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);		// Remove extra newlines
							SetEventAlarm("LAA", _response, StatusColor.none);
							break;
						default:
							break;
					}
				}
				catch (Exception)
				{
					// The message shows the reply as modified so far, already trimmed and possibly
					// cut, not always the raw text received.
					MessageBox.Show("ISSPA answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
				}
			}
		}
	}
}

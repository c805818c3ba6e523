/*
 * Describes one serially polled amplifier model: which query commands to send, which
 * configuration, status and information fields to register, and how to parse and display the
 * replies. The constructor fills the inherited poll arrays and registers fields. Each reply
 * reaches EvaluateDeviceResponse with its request key, which stores values through SetConfig,
 * SetStatus, SetGenInfo and SetEventAlarm, or sets the link_color_stat and link_is_bold flags. The
 * static show_ methods turn a stored multi-line status value into stacked labels on a panel and
 * return the next free vertical position. GetLinkColor and GetLinkBold send their own queries and
 * then read those flags, which every evaluation overwrites.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
	public class SPOD : Device
	{
		/// <summary>
		/// baud_list and baud_cmd are parallel arrays. The combo box index chosen in the dialog
		/// filled by ConnChangeInit picks the command text that ChangeBaud sends, so index 1 shows
		/// "19200" but sends "19K2".
		/// </summary>
		string[] baud_list = {"9600", "19200"};
		string[] baud_cmd = {"9600", "19K2"};

		public SPOD()
		{
			GeneralInfoPoll = new string[] {"RET?", "RSN?", "CID?"};

			// The unit number for the SBO entries follows the question mark, and
			// EvaluateDeviceResponse has cases for the literal keys "SBO?1" and "SBO?2".
			ConfigPoll = new string[] {"CID?", "RCS?", "AUX?", "REF?",
									   "DAT?", "TIM?", "RED?", "RAM?",
									   "SBO?1", "SBO?2", "RMS?"};

			MonitorStatusPoll = new string[] { "RCS?", "SFS?", "RAS?", "RMS?", "RFS?",
											 "RLM?", "RLA?" };

			EventsAlarmsPoll = new string[] {"IAP=", "LNA?"};

			// The integer passed to AddConfig runs from 0 to 2 and the one passed to AddStatus
			// from 0 to 3, matching the positions in these two arrays.
			ConfigTabPages = new string[]{"Amplifier", "Utility", "Redundancy"};
			StatusTabPages = new string[]{"Status","Events", "FETs", "Low Power" };
			// ComboBox entries list their choices separated by commas, and the stored values are
			// "0", "1" and so on, as the parsing below writes them.
			AddConfig("AMP", "Amplifier",
					  SelectionType.ComboBox,"Off,On",
					  0, "0", "AMP");
			AddConfig("MUT", "Mute State",
					  SelectionType.ComboBox,"Disabled,Enabled,Muted",
					  0 , "0", "MUT");
			AddConfig("ATT", "Attenuation (dB)",
					  SelectionType.Text, "",
					  0 , "00.00", "ATT");
			AddConfig("AFR", "Fault Recovery",
					  SelectionType.ComboBox,"Manual,Automatic",
					  0 , "0", "AFR");
			AddConfig("AUX", "Auxiliary Mute",
					  SelectionType.ComboBox, "Disabled,Enabled",
					  0, "0", "AUX");
			AddConfig("REF", "Reference Osc",
					  SelectionType.Text ,"",
					  0, "0000", "REF");
			// RMS is the only entry given the extra true argument; EvaluateDeviceResponse fills
			// its value from the FWPWR part of the RMS reply.
			AddConfig("RMS", "Forward RF Power",
					  SelectionType.Text, "",
					  0, "TEXT,20", "RMS", true);
			AddConfig("DAT", "Date (mmddyy)",
					  SelectionType.Text, "",
					  1, "TEXT,6", "DAT");
			AddConfig("TIM", "Time (hhmmss)", 
					  SelectionType.Text, "",
					  1, "TEXT,6", "TIM");
			AddConfig("CID","Circuit ID",
					  SelectionType.Text, "",
					  1, "TEXT,48", "CID");
			AddConfig("ONL", "Online Status",
					  SelectionType.ComboBox, "Offline,Online",
					  2, "0", "ONL");
			AddConfig("RED", "Redundancy State",
					  SelectionType.ComboBox, "Off,1:1,1:2",
					  2, "0", "RED");
			AddConfig("RAM", "Redundancy Mode",
					  SelectionType.ComboBox,"Manual,Auto",
					  2, "0", "RAM");
			// Button entries use the full command, such as "FBU=1", as their key, with empty value
			// fields.
			AddConfig("FBU=1", "Force Backup,SSPA#1", 
				      SelectionType.Button, "",
					  2, "", "");
			AddConfig("FBU=2", "Force Backup,SSPA#2", 
					  SelectionType.Button, "",
					  2, "", "");
			AddConfig("FBU=0", "Remove Backup,Remove", 
					  SelectionType.Button, "",
					  2, "", "");
			AddConfig("SSW=1", "Set Switch to put,SSPA#1 online", 
					  SelectionType.Button, "",
					  2, "", "");
			AddConfig("SSW=2", "Set Swtich to put,SSPA#2 online",
					  SelectionType.Button, "",
					  2, "", "");
			// The reply to "SBO?1" is stored under this key SBO1 by EvaluateDeviceResponse.
			AddConfig("SBO1", "Backup Offset Unit 1", 
					  SelectionType.Text, "",
					  2, "00.00", "SBO=1,");
			AddConfig("SBO2", "Backup Offset Unit 2", 
					  SelectionType.Text, "",
					  2, "00.00", "SBO=2,");
			
			
			AddGenInfo("RET", "Model", 0);
			AddGenInfo("RSN", "Serial #", 0);
			// FWR is not polled on its own; the RET case stores the last space-separated word of
			// the model reply under this key.
			AddGenInfo("FWR", "Firmware", 0);
			AddGenInfo("CID", "Circuit Identification String", 0);
			AddStatus("ONL", "Online", 0);
			// Entries given an empty label and a Draw_Handler_Del are drawn by the matching show_
			// method.
			AddStatus("RMS", "", 0, new Draw_Handler_Del(show_RMS));
			AddStatus("SFS", "Summary Fault", 1);
			AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
			AddStatus("RFS", "", 2, new Draw_Handler_Del(show_RFS));
			AddStatus("RLM", "", 3, new Draw_Handler_Del(show_RLM));
			AddStatus("RLA", "", 3, new Draw_Handler_Del(show_RLA));
			AddEventsAlarm("CAA", "Clear Stored Events,Clear", 0);
			AddEventsAlarm("LNA", "Stored Events,Get", 0);
		}
		
		#region Draw Stuff

		/// <summary>
		/// Splits the stored value on carriage returns and handles each line of the form key=value.
		/// The key is matched by substring against the table, and each label is placed at top,
		/// which then grows by height plus 5. For example, "P24VT=OK" with top 10 and height 20
		/// gives "+24V Power Supply:    OK" painted green, and 35 is returned.
		/// </summary>
		static public int show_RAS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			string[,] rasLabels = {{"P24VT","+24V Power Supply"},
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
								   {"REF","Reference"}};

			string[] responses = status.Value.Split('\r');

			for (int i = 0; i < responses.Length; i++) 
			{
				string data = responses[i];
				Label lbl = new Label();
				lbl.Name = status.Name;
				string[] tmpText = data.Split('=');		
				// A line without exactly one '=' is skipped before top changes, so blank lines
				// take no space.
				if (tmpText.Length == 2) 
				{
					for (int j = 0; j < rasLabels.GetLength(0); j++) 
					{
						// Substring match, so the first table row whose code appears in the key
						// wins.
						if (tmpText[0].IndexOf(rasLabels[j, 0]) >= 0) 
						{
							lbl.Text = rasLabels[j, 1] + ":    " + tmpText[1];
							break;
						}
					}
				} 
				else
					continue;
					
				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				top += height + 5;
				// The fault test runs on the whole line before the OK test, so a line containing
				// both is painted red; lines with neither keep the default colour.
				if (data.IndexOf("FLT") >= 0 || data.IndexOf("FT") >= 0) 
				{
					DeviceInfo.PaintStatusColor(StatusColor.red, lbl);
				} 
				else if (data.IndexOf("OK") >= 0) 
				{
					DeviceInfo.PaintStatusColor(StatusColor.green, lbl);
				}
				pnl.Controls.Add(lbl);
			}
			return top;
		}

		/// <summary>
		/// Same layout as show_RAS, but the fault test looks only at the value part, while the OK
		/// test looks at the whole line.
		/// </summary>
		static public int show_RLA(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			string[,] rlaLabels = {{"P10VT","10V Power Supply"},
								   {"N5VLT","-5V Power Supply"},
								   {"P5VLT","+5V Power Supply"},
								   {"SMFT1","Small FET 1"},
								   {"SMFT2","Small FET 2"},
								   {"2WTFT","2 Watt FET"},
								   {"4WTFT","4 Watt FET"},
								   {"16WFT","16 Watt FET"},
								   {"35WF1","35 Watt FET 1"},
								   {"35WF2","35 Watt FET 2"}};

			string[] responses = status.Value.Split('\r');

			for (int i = 0; i < responses.Length; i++) 
			{
				string data = responses[i];
				Label lbl = new Label();
				lbl.Name = status.Name;
				string[] tmpText = data.Split('=');		
				if (tmpText.Length == 2) 
				{
					for (int j = 0; j < rlaLabels.GetLength(0); j++) 
					{
						if (tmpText[0].IndexOf(rlaLabels[j, 0]) >= 0) 
						{
							lbl.Text = rlaLabels[j, 1] + ":    " + tmpText[1];
							break;
						}
					}
				} 
				else
					continue;
					
				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				top += height + 5;
				if (tmpText[1].IndexOf("FLT") >= 0 || tmpText[1].IndexOf("FT") >= 0) 
				{
					DeviceInfo.PaintStatusColor(StatusColor.red, lbl);
				} 
				else if (data.IndexOf("OK") >= 0) 
				{
					DeviceInfo.PaintStatusColor(StatusColor.green, lbl);
				}
				pnl.Controls.Add(lbl);
			}

			return top;
		}

		/// <summary>
		/// Like show_RAS, but each table row also gives a unit, and no colour is painted. For
		/// example, "ATEMP=35" becomes "Temperature:    35 C".
		/// </summary>
		static public int show_RMS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			string[,] rmsLabels = {{"P24VT","+24V Power Supply", "V"},
								   {"P15VT","+15V Power Supply", "V"},
								   {"P10V1","+10V-1 Power Supply", "V"},
								   {"P10V2","+10V-2 Power Supply", "V"},
								   {"P7V5T","+7.5V Power Supply", "V"},
								   {"P5VLT","+5V Power Supply", "V"},
								   {"N5VLT","-5V Power Supply", "V"},
								   {"FANR1","Fan #1 speed", "%"},
								   {"FANR2","Fan #2 speed", "%"},
								   {"ATEMP","Temperature", "C"},
								   {"A10V1","Amplifier 10V1", "V"},
								   {"A10V2","Amplifier 10V2", "V"},
								   {"FWPWR","Forward RF Power", "dBm"},
								   {"REFVT","Reference Voltage", "V"}};
			string[] responses = status.Value.Split('\r');

			for (int i = 0; i < responses.Length; i++) 
			{
				string data = responses[i];
				Label lbl = new Label();
				lbl.Name = status.Name;
				string[] tmpText = data.Split('=');		
				lbl.Text = "";
				if (tmpText.Length == 2) 
				{
					for (int j = 0; j < rmsLabels.GetLength(0); j++) 
					{
						if (tmpText[0].IndexOf(rmsLabels[j, 0]) >= 0) 
						{
							lbl.Text = rmsLabels[j, 1] + ":    " + tmpText[1] + " " + rmsLabels[j, 2];
							break;
						}
					}
				} 
				else
					continue;
					
				// Lines whose key matches no row keep empty text and are neither added nor given
				// space.
				if (lbl.Text != "") {
					lbl.Top = top;
					lbl.Left = 5;
					lbl.Width = 200;
					lbl.Height = height;
					top += height + 5;
					pnl.Controls.Add(lbl);
				}
			}

			return top;
		}

		static public int show_RLM(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			// PWR is the last row, so a key containing PWR that no earlier row matches lands
			// there.
			string[,] rlmLabels = {{"R10V5","+10V Power Supply", "V"},
								   {"RP5_V","+5V RF Power Supply", "V"},
								   {"RN5_V","-5V RF Power Supply", "V"},
								   {"ATEMP","A Temperature", "C"},
								   {"PWR","Power", "dBm"}};
			string[] responses = status.Value.Split('\r');

			for (int i = 0; i < responses.Length; i++) 
			{
				string data = responses[i];
				Label lbl = new Label();
				lbl.Name = status.Name;
				string[] tmpText = data.Split('=');		
				lbl.Text = "";
				if (tmpText.Length == 2) 
				{
					for (int j = 0; j < rlmLabels.GetLength(0); j++) 
					{
						if (tmpText[0].IndexOf(rlmLabels[j, 0]) >= 0) 
						{
							lbl.Text = rlmLabels[j, 1] + ":    " + tmpText[1] + " " + rlmLabels[j, 2];
							break;
						}
					}
				} 
				else
					continue;
					
				if (lbl.Text != "") {
					lbl.Top = top;
					lbl.Left = 5;
					lbl.Width = 200;
					lbl.Height = height;
					top += height + 5;
					pnl.Controls.Add(lbl);
				}
			}
			return top;
		}

		static public int show_RFS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			string[] responses = status.Value.Split('\r');

			for (int i = 0; i < responses.Length; i++) 
			{
				string data = responses[i];

				Label lbl = new Label();
				lbl.Name = status.Name;
				string[] tmpText = data.Split('=');		

				if (tmpText.Length == 2) 
				{
					if (i < 2)
						lbl.Text = tmpText[0] + ":    " + tmpText[1] + " mA";
					else
						lbl.Text = tmpText[0] + ":    " + tmpText[1] + " A";
				} 
				else
					continue;
					
				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				top += height + 5;
				pnl.Controls.Add(lbl);
			}
			return top;
		}

		#endregion

		/// <summary>
		/// Sets up the connection dialog: a four-character address, baud choices from baud_list,
		/// and the format controls hidden.
		/// </summary>
		public override void ConnChangeInit( ConnChange cc )
		{
			cc.txtAddr.MaxLength = 4;
			cc.txtAddr.Enabled = true;
			cc.cBoxBR.Items.Clear();

			foreach(string tmpbaud in baud_list) cc.cBoxBR.Items.Add(tmpbaud);
			cc.cBoxBR.Enabled = true;
			cc.cBoxFmt.Visible = false;
			cc.lblFormat2.Visible = false;	
		}

		public override string ChangeAddress(string current_address, string new_address )
		{
			// The new address is sent to the device at its current address, and the reply is
			// decoded against that same current address.
			string response = VALNEVIOUtil.SendSerialData("SPA=" + new_address, current_address);
			return VALNEVIOUtil.DecodeResponse("SPA=", response, current_address);
		}

		public override string GetAddress(string current_address)
		{
			string response = VALNEVIOUtil.SendSerialData("SPA?", current_address);
			return VALNEVIOUtil.DecodeResponse("SPA?", response, current_address);
		}

		public override string ChangeBaud(string address, int baud_index)
		{
			// baud_index must be 0 or 1; any other value throws IndexOutOfRangeException.
			string _response = VALNEVIOUtil.SendSerialData("SBR=" + baud_cmd[baud_index], address);
			return VALNEVIOUtil.DecodeResponse("SBR=", _response, address);
		}

		public override string GetBaud(string address)
		{
			string _response = VALNEVIOUtil.SendSerialData("SBR?", address );
			string br = VALNEVIOUtil.DecodeResponse( "SBR?", _response, address );
			// Converts the device's "19K2" back to "19200" so the result matches baud_list; any
			// other reply is returned unchanged.
			return  ( br == "19K2" ) ? "19200" : br ;
		}
		
		/// <summary>
		/// Up to three round trips, stopping at the first flagged answer: a nonzero SFS gives red,
		/// AMP not "1" gives yellow, MUT "1" gives yellow, and otherwise green. If a decoded reply
		/// is null, evaluation returns early and link_color_stat keeps its previous value.
		/// </summary>
		public override Color GetLinkColor(string _address)
		{
			string _tmpResponse;
			_tmpResponse = VALNEVIOUtil.SendSerialData("SFS?", _address);
			_tmpResponse = VALNEVIOUtil.DecodeResponse("SFS?", _tmpResponse, _address);
			EvaluateDeviceResponse("SFS", _tmpResponse);
			if(link_color_stat == true) return Color.Red;
			
			_tmpResponse = VALNEVIOUtil.SendSerialData("AMP?", _address);
			_tmpResponse = VALNEVIOUtil.DecodeResponse("AMP?", _tmpResponse, _address);
			EvaluateDeviceResponse("AMP", _tmpResponse);
			if(link_color_stat == true) return Color.Yellow;
			
			_tmpResponse = VALNEVIOUtil.SendSerialData("MUT?", _address);
			_tmpResponse = VALNEVIOUtil.DecodeResponse("MUT?", _tmpResponse, _address);
			EvaluateDeviceResponse("MUT", _tmpResponse);
			if(link_color_stat == true) return Color.Yellow;
			
			
			return Color.Green;
		}

		public override bool GetLinkBold(string _address)
		{
			// Bold only when the ONL reply is exactly "1".
			string _tmpResponse = VALNEVIOUtil.SendSerialData("ONL?", _address);
			_tmpResponse = VALNEVIOUtil.DecodeResponse("ONL?", _tmpResponse, _address);
			EvaluateDeviceResponse("ONL", _tmpResponse);
			return link_is_bold;
		}

		/// <summary>
		/// Dispatches on the request key without its question mark (except for the SBO keys). A
		/// null reply is ignored, unknown keys do nothing, and any exception thrown while parsing,
		/// such as from indexing, is caught and reported with the raw reply.
		/// </summary>
		public override void EvaluateDeviceResponse(string _request, string _response)
		{
			if (_response == null) return;
			
			try
			{
				// Trim also removes leading and trailing carriage returns and line feeds; inner
				// carriage returns stay as line separators for the multi-line cases.
				_response = _response.Trim(); // remove any spaces
				string[] tmp_dim;
				switch(_request)
				{
					case "SBO?1": 
					{
						SetConfig("SBO1", _response);
						break;
					}
					case "SBO?2": 
					{
						SetConfig("SBO2", _response);
						break;
					}
					case "AMP":
					{
						// Only exactly "1" counts as amplifier on; any other reply flags the link.
						if(_response == "1")
						{
							link_color_stat = false;
						}
						else
						{
							link_color_stat = true;
						}
						break;
					}
					case "MUT":
					{
						if(_response == "1")
						{
							link_color_stat = true;
						}
						else
						{
							link_color_stat = false;
						}
						break;
					}
					case "ONL":
					{
						if(_response == "1")
						{
							link_is_bold = true;
						}
						else
						{
							link_is_bold = false;
						}
						break;
					}
					case "RET":
					{
						// For example, "ABC 1.2" stores RET "ABC" and FWR "1.2"; a one-word reply
						// stores the same word in both.
						tmp_dim = _response.Split(' ');
						SetGenInfo("RET", tmp_dim[0], StatusColor.none);
						SetGenInfo("FWR", tmp_dim[tmp_dim.Length - 1], StatusColor.none);
						break;
					}
					case "RSN":
					{
						SetGenInfo("RSN", _response, StatusColor.none);
						break;
					}
					case "CID":
					{
						// Only the first carriage return is removed.
						if(_response.IndexOf("\r") >= 0)
							_response = _response.Remove(_response.IndexOf('\r'), 1);	
						
						SetConfig("CID", _response);
						SetGenInfo("CID", _response, StatusColor.none);
						break;
					}
					case "RCS":
					{
						// Multi-line reply. A value containing ON becomes "1" and one containing
						// OFF becomes "0" before the key is matched by substring, in the order
						// ATT, AMP, MUT, ONL, AFR.
						tmp_dim = _response.Split('\r');
						foreach(string st in tmp_dim)
						{
							string[] tmp_keyVal = st.Split('=');
							if(tmp_keyVal.Length == 2)
							{
								if (tmp_keyVal[1].IndexOf("ON") >= 0)
									tmp_keyVal[1] = "1";
								else if (tmp_keyVal[1].IndexOf("OFF") >= 0)
									tmp_keyVal[1] = "0";
								
								if (tmp_keyVal[0].IndexOf("ATT") >= 0)
									SetConfig("ATT", tmp_keyVal[1]);
								else if (tmp_keyVal[0].IndexOf("AMP") >= 0)
									SetConfig("AMP", tmp_keyVal[1]);
								else if (tmp_keyVal[0].IndexOf("MUT") >= 0)
									SetConfig("MUT", tmp_keyVal[1]);
								else if (tmp_keyVal[0].IndexOf("ONL") >= 0)
								{
									// Any ONL value other than "0" counts as online.
									if(tmp_keyVal[1] == "0")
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
								else if (tmp_keyVal[0].IndexOf("AFR") >= 0)
									SetConfig("AFR", tmp_keyVal[1]);
							}
						}
						break;
					}
					// These keys store the trimmed reply unchanged under the request name.
					case "AUX":
					case "REF":
					case "DAT":
					case "TIM":
					case "RED":
					case "RAM":
					{
						SetConfig(_request, _response);
						break;
					}
					case "SFS":
					{
						// Only "0" means no summary fault; the status colour comes from
						// DecodeColor on the same reply.
						if(_response != "0")
						{
							link_color_stat = true;
							SetStatus("SFS", "FAULT", DecodeColor(_response));
						}
						else
						{
							link_color_stat = false;
							SetStatus("SFS", "OK", DecodeColor(_response));
						}
						break;
					}
					case "RAS":
					case "RFS":
					case "RLM":
					case "RLA":
					{
						SetStatus(_request, _response, StatusColor.none);
						break;
					}
					case "RMS":
					{
						int txt_index;
						string dbmTxt;
						// The whole reply is kept as the status for show_RMS. The five characters
						// starting 6 after FWPWR (past "FWPWR=") become the config text, so
						// "FWPWR=-12.3" gives "-12.3 dBm". The length check keeps Substring in
						// range; otherwise a single space is stored.
						SetStatus(_request, _response, StatusColor.none);
						txt_index = _response.IndexOf("FWPWR");
						if(((txt_index >= 0) && (_response.Length >= txt_index + 11)))
						{
							dbmTxt = _response.Substring(txt_index + 6, 5) + " dBm";
							SetConfig(_request, dbmTxt);
						}
						else
						{
							SetConfig(_request, " ");
						}
						break;
					}
					case "TNA":
					{
						SetEventAlarm("TNA", _response, StatusColor.none);
						break;
					}
					case "CAA": // clear stored alarms
					case "FBU":
					{
						// A reply is shown only when it contains "Error"; other replies are
						// dropped silently.
						if(_response.IndexOf("Error") >= 0)
						{
							MessageBox.Show(_response, "VALNEVIO");
						}
						break;
					}
					case "LNA": // get stored alarms
					{
						// Carriage returns become NewLine, and then NewLine followed by a line
						// feed collapses to one NewLine, so a device "\r\n" pair does not leave a
						// stray line feed.
						_response = _response.Replace("\r", VALNEVIOUtil.NewLine);
						_response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
						SetEventAlarm("LNA", _response, StatusColor.none);
						break;
					}
				}
			}
			catch(Exception)
			{
				MessageBox.Show("SPOD answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
			}
		}
	}
}

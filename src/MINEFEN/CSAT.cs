/*
 * Defines a CSAT device for a serial monitoring UI, building on the Device base class. The
 * constructor fills the poll command lists and tab names, and registers every configuration,
 * general info, status and event entry. The static show_* handlers split a stored status reply on
 * CR into key=value lines, turn known keys into labels stacked down a panel, and return the next
 * free top. The Device overrides send commands through VALNEVIOUtil and pass each decoded reply to
 * EvaluateDeviceResponse. That method updates config, status and info values and sets the shared
 * link_color_stat and link_is_bold flags, which GetLinkColor and GetLinkBold read right after each
 * query.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
	/// <summary>
	/// CSAT
	/// </summary>
	/// <remarks>
	/// Up Configuration
	/// Down Configuration
	/// Other Configuration
	/// LNA Configuration
	/// Redundancy Configuration
	/// </remarks>
	public class CSAT : Device
	{
		/// <summary>
		/// Display list of baud rates. ConnChangeInit loads it into the baud combo box, so a combo
		/// index is also an index into baud_cmd.
		/// </summary>
		private string[] baud_list;
		/// <summary>
		/// Same order as baud_list, but holds the text actually sent in the SBR= command.
		/// </summary>
		private string[] baud_cmd;

		public CSAT() : base()
		{
			baud_list = new string[]{"1200", "2400", "4800", "9600", "19200"};
			// Only index 4 differs from baud_list ("19K2" against "19200"), and GetBaud turns that
			// reply back into the display form.
			baud_cmd = new string[]{"1200", "2400", "4800", "9600", "19K2"};

			// CID is polled here and again in ConfigPoll; the CID case in EvaluateDeviceResponse
			// updates both the config entry and the general info entry either way.
			GeneralInfoPoll = new string[] {"RET?", "RSN?", "CID?"};
			ConfigPoll = new string[] { "RCS?", "RUS?", "DSM?", "USM?", "UGO?", "DGO?", "XRF?", "CID?", "RAM?", "DAY?", "TIM?", "MUT?", "CLS?"};
			MonitorStatusPoll = new string[] {"RCS?", "SFS?", "RAS?", "RMS?", "RRS?"};
			EventsAlarmsPoll = new string[]{"IAP=", "LNA?"};

			// The numeric argument of the AddConfig calls below runs 0 to 5, in the same order as
			// these six names.
			ConfigTabPages = new string[]{"TX", "RX", "Unit", "LNA", "Red", "Date"};
			StatusTabPages = new string[]{"Unit", "Events", "Maintenance", "Redundancy"};

			// TX Configuration
			AddConfig("UFQ", "Up Frequency (MHz)", SelectionType.Text, "", 0, "0000.0", "UFQ");
			AddConfig("UAT", "Up Attenuation (db)", SelectionType.Text, "", 0, "00.00", "UAT");
			AddConfig("UMU", "Up Mute", SelectionType.ComboBox, "UnMute,Mute", 0, "0", "UMU");
			AddConfig("USM", "Up Slope Mode", SelectionType.ComboBox, "Manual,Calibrate", 0, "0", "USM");
			AddConfig("USA", "Up Slope Adjust", SelectionType.Text, "", 0, "0.0", "USA");
			AddConfig("UGO", "Up Gain Offset", SelectionType.Text, "", 0, "-0.00;-0.00", "UGO");
			AddConfig("AMP", "Amplifier", SelectionType.ComboBox, "Off,On", 0, "0", "AMP");

			// RX Configuration
			AddConfig("DFQ", "Dn Frequency (MHz)", SelectionType.Text, "", 1, "0000.0", "DFQ");
			AddConfig("DAT", "Dn Attenuation (db)", SelectionType.Text, "", 1, "00.00", "DAT");
			AddConfig("DMU", "Dn Mute", SelectionType.ComboBox, "UnMute,Mute", 1, "0", "DMU");
			AddConfig("DSM", "Dn Slope Mode", SelectionType.ComboBox, "Manual,Calibrate", 1, "0", "DSM");
			AddConfig("DSA", "Dn Slope Adjust", SelectionType.Text, "", 1, "0.0", "DSA");
			AddConfig("DGO", "Dn Gain Offset", SelectionType.Text, "", 1, "-0.00;-0.00", "DGO");

			// Unit Configuration
			AddConfig("REF", "Ref Oscillator Adjust", SelectionType.Text, "", 2, "000", "REF");
			AddConfig("XRF", "Ext Flt Logic", SelectionType.ComboBox, "Disable,Enable", 2, "0", "XRF");
			AddConfig("AFR", "Auto Fault Recovery", SelectionType.ComboBox, "Disable,Enable", 2, "0", "AFR");
			AddConfig("CLD", "Cold Start", SelectionType.ComboBox, "Disable,Enable", 2, "0", "CLD");
			AddConfig("MUT", "Mute Mode After Freq Change", SelectionType.ComboBox, "UnMute,Mute", 2, "0", "MUT");
			AddConfig("CID", "Circuit ID", SelectionType.Text, "", 2, "TEXTU,24", "CID");

			// LNA Configuration
			AddConfig("LCW", "LNA Current Alarm Window", SelectionType.Text, "", 3, "00", "LCW");
			AddConfig("LCS", "LNA Current Source", SelectionType.ComboBox, "Disable,Enable", 3, "0", "LCS");
			AddConfig("LFL", "LNA Fault Logic", SelectionType.ComboBox, "Ignore,Monitor/Alarm", 3, "0", "LFL");
			// Button entries have an empty format and an empty last argument, and their label text
			// holds two comma-separated parts.
			AddConfig("CAL", "LNA Current Alarm,Calibrate", SelectionType.Button, "", 3, "", "");

			// Redundancy Configuration
			AddConfig("RAM", "Redundancy Mode", SelectionType.ComboBox, "Manual,Auto", 4, "0", "RAM");
			AddConfig("RTG", "Redundancy Toggle,Switch", SelectionType.Button, "", 4, "", "");

			// Date Configuration
			AddConfig("DAY", "Date (mmddyy)", SelectionType.Text, "", 5, "000000", "DAY");
			AddConfig("TIM", "Time (hhmmss)", SelectionType.Text, "", 5, "000000", "TIM");

			AddGenInfo("RET", "Model", 0);
			AddGenInfo("RSN", "Serial #", 0);
			// No FWR query is polled; this value is filled from the second or third word of the
			// RET reply.
			AddGenInfo("FWR", "Firmware", 0);
			AddGenInfo("CID", "Circuit Identification String", 0);

			// RCS, RAS, RMS and RRS get draw handlers that parse their multi-line replies. SFS is
			// shown as plain text, which EvaluateDeviceResponse sets to "OK" or "FAULT".
			AddStatus("RCS", "", 0, new Draw_Handler_Del(show_RCS));
			AddStatus("SFS", "Summary Status", 1);
			AddStatus("RAS", "", 1, new Draw_Handler_Del(show_RAS));
			AddStatus("RMS", "", 2, new Draw_Handler_Del(show_RMS));
			AddStatus("RRS", "", 3, new Draw_Handler_Del(show_RRS));
			
			// A CAA reply is only checked for "Error" in EvaluateDeviceResponse; LNA replies
			// become the stored event text.
			AddEventsAlarm("CAA", "Clear Stored Events,Clear", 0);
			AddEventsAlarm("LNA", "Stored Events,Get", 0);
		}

		#region Draw_Handler_Del Functions

		/// <summary>
		/// Device Status
		/// </summary>
		/// <remarks>
		/// 
		///	"ONL=YES"
		///		ONLINE Status
		///		RED=YES/NO	for redundant systems, indicates if red unit is online.
		///		MUT=YES/NO	MUTE Status
		///		AMP=YES/NO	Amplifier Status
		///
		///	"XMT=YES"
		///		TRANSMIT Status
		///
		///	"RCV=YES"
		///		RECEIVE Status
		///
		///	"EXT=YES"
		///		EXTERNAL REFERENCE Status
		///
		///	"ENF=    "
		///		
		///	"RFA=      "
		///		
		///	"DBL=YES/NO"
		///		Too much cable loss to close control loop
		///
		///</remarks>
		/// <returns></returns>
		public static int show_RCS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			// Each row is a key fragment and a display label. A line matches the first row whose
			// fragment occurs anywhere in the line's key, so line keys not in the table produce no
			// label.
			string[,] fault_label = new string[,]{
				{"ONL", "Online Status"},
				{"AMP", "Amplifier Status"},
				{"XMT", "Transmitter Status"},
				{"RCV", "Receiver Status"},
				{"EXT", "External Reference Present"},
			};

			string[] lines, param;
			
			// A reply ending in CR leaves an empty last piece. It has no '=' and is skipped like
			// any other line that does not split into exactly two parts.
			lines = status.Value.Split('\r');
			for(int i=0; i<lines.Length; i++)
			{
				string line = lines[i];
				Label lbl = new Label();
				lbl.Name = status.Name;

				param = line.Split('=');
				if(param.Length == 2)
				{
					// Length of a 2D array counts every cell, so 5 rows times 2 columns gives 10,
					// divided by 2 gives 5 rows.
					for(int j=0; j<fault_label.Length / 2; j++)
					{
						if(param[0].IndexOf(fault_label[j,0]) >= 0)
						{
							// ONL is tested before the generic case. "ONL=YES" gives "Online
							// Status:    ONLINE", and any other ONL value gives OFFLINE; other
							// keys show their raw value, e.g. "AMP=NO" gives "Amplifier Status:
							// NO".
							if(param[0].IndexOf("ONL") >= 0 && param[1].IndexOf("YES") >= 0)
								lbl.Text = fault_label[j,1] + ":    ONLINE";
							else if(param[0].IndexOf("ONL") >= 0)
								lbl.Text = fault_label[j,1] + ":    OFFLINE";
							else
								lbl.Text = fault_label[j,1] + ":    " + param[1];
							break;
						}
					}
				}
				else continue;

				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				// A new Label starts with empty Text, so a line that matched no row is dropped and
				// does not use any vertical space.
				if(lbl.Text != "")
				{
					// Each added label moves the cursor down by height plus a 5 pixel gap; with
					// top 10 and height 20 the next label starts at 35. The caller gets the final
					// value back so it can stack more content below.
					top = top + (height + 5);
					pnl.Controls.Add(lbl);
				}
			}			
			return top;
		}

		/// <summary>
		/// Front Panel Status
		/// </summary>
		/// <remarks>
		/// 
		///	"24VLT=OK/FLT"
		///		24V power supply
		///
		///	"20VLT=SD"
		///		20V power supply
		///		
		///	"10VLT=OK/FLT"
		///		10V power supply
		///		
		///	"12VLT=SD"
		///		12V power supply
		///		
		///	"P5VLT=OK/FLT"
		///		+5V power supply
		///		
		///	"N5VLT=OK/FLT"
		///		-5V power supply
		///		
		///	"USYNH=OK/FT"
		///		TX synthesizer lock detect
		///
		///	"UIFLO=OK/FT"
		///		TX IFLO lock detect
		///
		///	"DSYNH=OK/FT"
		///		RX synthesizer lock detect
		///
		///	"DIFLO=OK/FT"
		///		RX IFLO lock detect
		///
		///	"REFLD=OK/FT"
		///		Reference lock detect
		///
		///	"LNACR=OK/FLT"
		///		LNA current
		///
		///	"FANMN=OK/FLT"
		///		Fan current
		///
		///	"HSTMP=OK/FLT"
		///		Temperature
		///		
		///	"SHTDN=OK/FLT"
		///		HPA Thermal Shutdown
		///
		///	"IICFT=OK/FT"
		///		Internal IIC-bus fault
		///
		///	"CHKSM=OK/FT"
		///		EEPROM checksum
		///
		///	"BATLW=OK/FT"
		///		NVRAM/RTC low battery
		///
		///	"REDSW=OK/FT"
		///		Redundancy Switch
		///
		///</remarks>
		/// <returns></returns>
		public static int show_RAS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			// Same two-column layout as show_RCS, with 19 power, lock and fault rows.
			string[,] fault_label = new string[,]{
				{"24VLT", "24V Power Supply"},
				{"20VLT", "20V Power Supply"},
				{"12VLT", "12V Power Supply"},
				{"10VLT", "10V Power Supply"},
				{"P5VLT", "+5V Power Supply"},
				{"N5VLT", "-5V Power Supply"},
				{"USYNH", "TX Synthesizer Lock Detect"},
				{"UIFLO", "TX IFLO Lock Detect"},
				{"DSYNH", "RX Synthesizer Lock Detect"},
				{"DIFLO", "RX IFLO Lock Detect"},
				{"REFLD", "Reference Lock Detect"},
				{"LNACR", "LNA Current"},
				{"FANMN", "Fan Current"},
				{"HSTMP", "Temperature"},
				{"SHTDN", "HPA Thermal Shutdown"},
				{"IICFT", "Internal IIC-bus"},
				{"CHKSM", "EEPROM checksum"},
				{"BATLW", "NVRAM/RTC Low Battery"},
				{"REDSW", "Redundancy switch"},
			};

			string[] lines, param;
			
			lines = status.Value.Split('\r');
			for(int i=0; i<lines.Length; i++)
			{
				string line = lines[i];
				Label lbl = new Label();
				lbl.Name = status.Name;

				param = line.Split('=');
				if(param.Length == 2)
				{
					// Length / 2 gives the row count of the two-column table.
					for(int j=0; j<fault_label.Length / 2; j++)
					{
						if(param[0].IndexOf(fault_label[j,0]) >= 0)
						{
							lbl.Text = fault_label[j,1] + ":    " + param[1];
							break;
						}
					}
				}
				else continue;

				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				// The colour check looks at the whole line, key included, and "OK" wins over a
				// fault match. A line such as "20VLT=SD" holds none of the three strings, so its
				// label keeps its default colour. Colour is painted before the empty-text check,
				// so unmatched lines are coloured but never added.
				if(line.IndexOf("OK") >= 0)
					DeviceInfo.PaintStatusColor(StatusColor.green, lbl);
				else if(line.IndexOf("FLT") >= 0 || line.IndexOf("FT") >= 0)
					DeviceInfo.PaintStatusColor(StatusColor.red, lbl);
				if(lbl.Text != "")
				{
					top = top + (height + 5);
					pnl.Controls.Add(lbl);
				}
			}			
			return top;
		}

		/// <summary>
		/// Monitor Status
		/// </summary>
		/// <remarks>
		/// 
		///	"24VT=24.0 V"
		///		24V power supply
		///
		///	"20VT=20.0 V"
		///		20V power supply
		///		
		///	"10VT=10.0 V"
		///		10V power supply
		///		
		///	"12VT=12.0 V"
		///		12V power supply
		///		
		///	"P5VT=5.00 V"
		///		+5V power supply
		///		
		///	"N5VT=-5.00 V"
		///		-5V power supply
		///		
		///	"USYN=5.5 V"
		///		TX synthesizer tuning voltage
		///
		///	"UIFL=5.1 V"
		///		TX IFLO tuning voltage
		///
		///	"DSYN=5.5 V"
		///		RX synthesizer tuning voltage
		///
		///	"DIFL=5.1 V"
		///		RX IFLO tuning voltage
		///
		///	"REFV=4.5 V"
		///		Reference tuning voltage
		///		
		///	"LNAC=800 mA"
		///		LNA current
		///
		///	"FANC=500 mA"
		///		Fan current
		///
		///	"UTMP=25 C"
		///		Up converter heat sink temperature
		///		
		///	"POWR=-2.0 dBm"
		///		RF Output power
		///
		///	"DTMP=25 C"
		///		Down converter temperature
		///
		///</remarks>
		/// <returns></returns>
		public static int show_RMS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			// A third column holds the unit that is appended after the reported value, so the
			// division below uses 3.
			string[,] fault_label = new string[,]{
				{"24VT", "24V Power Supply", "V"},
				{"20VT", "20V Power Supply", "V"},
				{"12VT", "12V Power Supply", "V"},
				{"10VT", "10V Power Supply", "V"},
				{"P5VT", "+5V Power Supply", "V"},
				{"N5VT", "-5V Power Supply", "V"},
				{"USYN", "TX Synthesizer Tuning Volt", "V"},
				{"UIFL", "TX IFLO Tuning Voltage", "V"},
				{"DSYN", "RX Synthesizer Tuning Volt", "V"},
				{"DIFL", "RX IFLO Tuning Voltage", "V"},
				{"REFV", "Reference Tuning Voltage", "V"},
				{"LNAC", "LNA Current", "mA"},
				{"FANC", "Fan Current", "mA"},
				{"UTMP", "Up Conv Heat Sink Temp", "C"},
				{"POWR", "RF Output Power", "dBm"},
				{"DTMP", "Down Converter Temperature", "C"},
			};

			string[] lines, param;
			
			lines = status.Value.Split('\r');
			for(int i=0; i<lines.Length; i++)
			{
				string line = lines[i];
				Label lbl = new Label();
				lbl.Name = status.Name;

				param = line.Split('=');
				if(param.Length == 2)
				{
					for(int j=0; j<fault_label.Length / 3; j++)
					{
						if(param[0].IndexOf(fault_label[j,0]) >= 0)
						{
							// The label text is the display name, the raw value, a space and the
							// unit from the third column.
							lbl.Text = fault_label[j,1] + ":    " + param[1] + " " + fault_label[j,2];
							break;
						}
					}
				}
				else continue;

				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				if(lbl.Text != "")
				{
					top = top + (height + 5);
					pnl.Controls.Add(lbl);
				}
			}			
			return top;
		}

		/// <summary>
		/// Redundancy Status
		/// </summary>
		/// <remarks>
		/// 
		///	"Redundancy=FAULT"
		///		Non-Redundant system	
		///
		///	"R 5V=5.01 V"
		///		Redundancy 5V
		///		
		///	"R 12V=12.3 V"
		///		Redundancy 12V
		///		
		///	"TX SW=ONLINE"
		///		Redundancy TX switch
		///
		///	"RX SW=OFFLINE"
		///		Redundancy RX switch
		///</remarks>
		/// <returns></returns>
		public static int show_RRS(Panel pnl, VALNEVIODeviceStatus status, int top, int height)
		{
			// The switch rows have an empty unit, so their label text ends with a trailing space
			// after the value.
			string[,] fault_label = new string[,]{
				{"R 5V", "Redundancy 5V", "V"},
				{"R 12V", "Redundancy 12V", "V"},
				{"TX SW", "Redundancy TX SW", ""},
				{"RX SW", "Redundancy RX SW", ""},
			};

			Label lbl;
			string[] lines, param;
			// An empty stored reply produces a single "Not Applicable" label that still advances
			// top by height plus 5.
			if(status.Value == "")
			{
				lbl = new Label();
				lbl.Name = status.Name;
				lbl.Text = "Redundancy Status Not Applicable";
				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				top = top + (height + 5);
				pnl.Controls.Add(lbl);
				return top;
			}
			lines = status.Value.Split('\r');
			for(int i=0; i<lines.Length; i++)
			{
				string line = lines[i];
				lbl = new Label();
				lbl.Name = status.Name;

				// Lines such as "Redundancy=FAULT" split into two parts but match no row, so they
				// are dropped.
				param = line.Split('=');
				if(param.Length == 2)
				{
					for(int j=0; j<fault_label.Length / 3; j++)
					{
						if(param[0].IndexOf(fault_label[j,0]) >= 0)
						{
							lbl.Text = fault_label[j,1] + ":    " + param[1] + " " + fault_label[j,2];
							break;
						}
					}
				}
				else continue;

				lbl.Top = top;
				lbl.Left = 5;
				lbl.Width = 200;
				lbl.Height = height;
				if(lbl.Text != "")
				{
					top = top + (height + 5);
					pnl.Controls.Add(lbl);
				}
			}			
			return top;
		}
		#endregion

		#region Device Members

		public override void ConnChangeInit(ConnChange cc)
		{
			// The address box allows at most 4 characters. The baud list is reloaded from
			// baud_list so the chosen index lines up with baud_cmd in ChangeBaud.
			cc.txtAddr.MaxLength = 4;
			cc.txtAddr.Enabled = true;
			cc.cBoxBR.Items.Clear();
			foreach(string item in baud_list)
				cc.cBoxBR.Items.Add(item);
			cc.cBoxBR.Enabled = true;
			cc.cBoxFmt.Visible = false;
			cc.lblFormat2.Visible = false;
		}

		public override string ChangeAddress(string current_address, string new_address)
		{
			// The SPA= command goes to the current address, and that same address is passed when
			// decoding the reply.
			return VALNEVIOUtil.DecodeResponse("SPA=", VALNEVIOUtil.SendSerialData("SPA=" + new_address, current_address), current_address);
		}

		public override string GetAddress(string current_address)
		{
			return VALNEVIOUtil.DecodeResponse("SPA?", VALNEVIOUtil.SendSerialData("SPA?", current_address), current_address);
		}

		public override string ChangeBaud(string address, int baud_index)
		{
			// baud_index must be 0 to 4; any other value makes the baud_cmd lookup throw before
			// anything is sent.
			return VALNEVIOUtil.DecodeResponse("SBR=", VALNEVIOUtil.SendSerialData("SBR=" + baud_cmd[baud_index], address), address);
		}

		public override string GetBaud(string address)
		{
			string response = VALNEVIOUtil.DecodeResponse("SBR?", VALNEVIOUtil.SendSerialData("SBR?", address), address);
			// Maps the device's "19K2" back to "19200" so the result matches an entry in
			// baud_list.
			if(response == "19K2")
				return "19200";
			return response;
		}

		public override Color GetLinkColor(string _address)
		{
			string response;

			// Check Alarms
			response = VALNEVIOUtil.DecodeResponse("SFS?", VALNEVIOUtil.SendSerialData("SFS?", _address), _address);
			// Each query is followed at once by EvaluateDeviceResponse, which sets link_color_stat
			// for that key. A null reply leaves the flag as the previous check left it. Order sets
			// precedence: a nonzero SFS returns red before the AMP and mute queries are even sent.
			EvaluateDeviceResponse("SFS", response);
			if(link_color_stat)
				return Color.Red;

			// Check Status
			response = VALNEVIOUtil.DecodeResponse("AMP?", VALNEVIOUtil.SendSerialData("AMP?", _address), _address);
			// AMP sets the flag when the reply is anything other than "1", which gives yellow.
			EvaluateDeviceResponse("AMP", response);
			if(link_color_stat) 
				return Color.Yellow;

			// Check Muting
			response = VALNEVIOUtil.DecodeResponse("UMU?", VALNEVIOUtil.SendSerialData("UMU?", _address), _address);
			// UMU and DMU set the flag for any reply other than "0", so a muted up or down path
			// gives yellow. Green is returned only when all four checks pass.
			EvaluateDeviceResponse("UMU", response);
			if(link_color_stat) 
				return Color.Yellow;

			response = VALNEVIOUtil.DecodeResponse("DMU?", VALNEVIOUtil.SendSerialData("DMU?", _address), _address);
			EvaluateDeviceResponse("DMU", response);
			if(link_color_stat) 
				return Color.Yellow;

			return Color.Green;
		}

		public override bool GetLinkBold(string _address)
		{
			string response;

			// Check Online
			response = VALNEVIOUtil.DecodeResponse("ONL?", VALNEVIOUtil.SendSerialData("ONL?", _address), _address);
			// ONL sets link_is_bold only when the reply is "1"; a null reply keeps the previous
			// value.
			EvaluateDeviceResponse("ONL", response);
		
			return link_is_bold;
		}

		public override void EvaluateDeviceResponse(string _request, string _response)
		{
			// A null reply is ignored entirely. Any exception thrown while parsing is caught below
			// and reported in a message box instead of reaching the poller.
			if(_response != null)
			{
				try
				{
					_response = _response.Trim();
					string[] RCS_items;
					string[] item;
					switch(_request)
					{
						case "RTG":
							if(_response.IndexOf("Error") >= 0)
								MessageBox.Show(_response);
							break;
						case "UMU":
						case "DMU":
							if(_response == "0")
							{
								link_color_stat = false;
							}
							else 
							{
								link_color_stat = true;
							}
							break;
						case "ONL":
							if(_response == "1")
							{
								link_is_bold = true;
							}
							else 
							{
								link_is_bold = false;
							}
							break;
						// Normal Status or Event Alarm
						case "AMP":
							if(_response == "1")
							{
								link_color_stat = false;
							}
							else 
							{
								link_color_stat = true;
							}
							break;

						// General Info
						case "RET":
							// The first space-separated word is the model and the second is
							// firmware. If the second is empty because of a double space, the
							// third word is used. For example, "ABC  1.2" splits into "ABC", ""
							// and "1.2", giving firmware "1.2". A one-word reply throws on index 1
							// and is reported by the outer catch.
							string[] ret_items = _response.Split(' ');
							SetGenInfo("RET", ret_items[0], StatusColor.none);
							if(ret_items[1] != "")
							{
								SetGenInfo("FWR", ret_items[1], StatusColor.none);
							}
							else
							{
								// Old Firmware "RET Unit test 6.4.0 2006099"
								if(ret_items[2] != "")
									SetGenInfo("FWR", ret_items[2], StatusColor.none);
							}
							break;
						case "RSN":
							SetGenInfo("RSN", _response, StatusColor.none);
							break;
						case "CID":
							// Remove CR from CID string
							if(_response.IndexOf("\r") >= 0)
								_response = _response.Remove(_response.IndexOf('\r'),1);
							// Only the first CR is removed; Trim has already removed CRs at the
							// ends.
							SetConfig("CID", _response);
							SetGenInfo("CID", _response, StatusColor.none);
							break;

						// Configuration
						case "RCS":
							// This message can be huge, so instead of getting sent to a text box, instead 
							// we want to parse it and send it to individual boxes.
							SetStatus("RCS", _response, StatusColor.none);
							RCS_items = _response.Split('\r');
							string[] RCS_search_array = new string[]{"UFQ", "DFQ", "UAT", "DAT", "AMP", "UMU", "DMU", "CLD", "AFR"};
							for(int i=0; i<RCS_items.Length; i++)
							{
								string line = RCS_items[i];
								item = line.Split('=');
								if(item.Length == 2)
								{
									foreach(string search_item in RCS_search_array)
									{
										if(item[0].IndexOf(search_item) >= 0)
										{
											// ON and OFF become the combo indexes "1" and "0",
											// e.g. "UMU=ON" sets UMU to "1". The value is tested
											// for ON first. Other values, such as frequencies, are
											// copied as they are. The first search key found in
											// the line's key wins.
											if(item[1].IndexOf("ON") >= 0)
												SetConfig(search_item, "1");
											else if(item[1].IndexOf("OFF") >= 0)
												SetConfig(search_item, "0");
											else
												SetConfig(search_item, item[1]);
											break;
										}
									}
								}
							}
							break;

						case "RUS":
							// Upconverter Data
							RCS_items = _response.Split('\r');
							for(int i=0; i<RCS_items.Length; i++)
							{
								string line = RCS_items[i];
								item = line.Split('=');
								if(item.Length == 2)
								{
									if(item[0].IndexOf("REF") >= 0)
										SetConfig("REF", item[1]);
									else if(item[0].IndexOf("USA") >= 0)
										SetConfig("USA", item[1]);
									else if(item[0].IndexOf("DSA") >= 0)
										SetConfig("DSA", item[1]);
								}
							}
							break;

						case "DSM":
						case "USM":
						case "UGO":
						case "DGO":
						case "XRF":
						case "RAM":
						case "DAY":
						case "TIM":
						case "MUT":
							// These keys are copied straight into the config entry of the same
							// name.
							SetConfig(_request, _response);
							break;

						case "CLS":
							try
							{
								// The reply is fixed-width: character 0 is LCS, characters 1 and 2
								// are LCW, and character 3 is LFL. For example, "1050" gives LCS
								// "1", LCW "05" and LFL "0". A shorter reply throws in this block,
								// the inner catch swallows it, and any fields already set keep
								// their new values.
								SetConfig("LCS", _response.Substring(0,1));
								SetConfig("LCW", _response.Substring(1,2));
								SetConfig("LFL", _response.Substring(3,1));
							}
							catch(Exception)
							{
							}
							break;

						// Monitor Status
						case "SFS":
							// Only "0" counts as healthy. Any other reply sets the flag that
							// GetLinkColor turns into red and shows "FAULT".
							if(_response == "0")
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

						case "RAS":
						case "RMS":
						case "RRS":
							// This message can be huge, so instead of getting sent to a text box, instead 
							// we want to parse it and send it to individual boxes.
							SetStatus(_request, _response, StatusColor.none);
							break;
						

						// Events/Alarms
						case "TNA":
							SetEventAlarm("TNA", _response, StatusColor.none);
							break;
						case "CAA":
							if(_response.IndexOf("Error") >= 0)
								MessageBox.Show(_response, "VALNEVIO");
							break;

						case "LNA":
							// Each CR becomes VALNEVIOUtil.NewLine. The second Replace then folds
							// NewLine followed by "\n" back into one NewLine, so a CR LF pair from
							// the device does not leave an extra line feed behind.
							_response = _response.Replace("\r", VALNEVIOUtil.NewLine);
							_response = _response.Replace(VALNEVIOUtil.NewLine + "\n", VALNEVIOUtil.NewLine);
							SetEventAlarm("LNA", _response, StatusColor.none);
							break;

						default:
							break;
					}
				}
				catch(Exception)
				{
					// Reports the request key and the trimmed reply text, so a malformed answer
					// can be seen without stopping later polls.
					MessageBox.Show("CSAT answer to " + _request + " could not be read:\r\n" + _response, "VALNEVIO");
				}
			}
		}
		#endregion
	}
}

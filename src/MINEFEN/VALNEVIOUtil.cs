/*
 * Static helpers run a serial-line conversation with addressed devices and keep a progress window
 * in step with it. OpenSerialConn builds the one shared port that SendSerialData, SendFirmwareData
 * and SendBinaryFile write to. Each send calls PRB_increase, so PRB_show should come before any
 * send. SendSerialData frames a text command and reads one reply line; DecodeResponse turns that
 * reply into data or an "Error:" text; FindModelType chains such queries into a model name, which
 * create_device maps to a Device. Failures come back as strings starting with "Error" rather than
 * as exceptions, and callers test for them with IndexOf("Error").
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;

namespace MINEFEN
{
    public static class VALNEVIOUtil
    {
        /// <summary>
        /// SendBinaryFile appends block numbers here while debug is true; nothing in this class
        /// clears it.
        /// </summary>
        public static String debug_msg = "";
        public static bool debug = true;

        /// <summary>
        /// The single port used by every send method; each OpenSerialConn call assigns a new
        /// instance here.
        /// </summary>
        public static SerialPort myPort;
        public static ProgressVALNEVIO PRB;
        public static bool user_cancel = false;
        public static background bg;
        /// <summary>
        /// Hosts the form as an MDI child inside bg's panel1 and copies the form's caption to bg's
        /// title, so bg must be assigned first.
        /// </summary>
        public static void change_form(System.Windows.Forms.Form form_to_show)
        {
            form_to_show.MdiParent = bg;
            form_to_show.Parent = bg.panel1;
            bg.Text = form_to_show.Text;
            form_to_show.Show();
        }
        public static void PRB_increase()
        {
            try
            {
                // Once Value reaches Maximum, the next call resets it to Minimum, so the bar
                // cycles instead of going out of range. DoEvents lets the window repaint while the
                // UI thread is blocked in serial I/O.
                if (PRB.progressBar1.Value < PRB.progressBar1.Maximum)
                    PRB.progressBar1.Value += 1;
                else
                    PRB.progressBar1.Value = PRB.progressBar1.Minimum;
                Application.DoEvents();
            }
            catch (Exception) { System.Windows.Forms.MessageBox.Show("PRB_increase"); }
        }
        public static void PRB_set(int max)
        {
            try
            {
                // Maximum is clamped to at least 2, so PRB_set(0) gives a 0..2 bar. Value is
                // zeroed before Maximum changes, so it never exceeds the new maximum.
                if (max < 2)
                    max = 2;
                PRB.progressBar1.Value = 0;
                PRB.progressBar1.Maximum = max;
                Application.DoEvents();
            }
            catch (Exception) { System.Windows.Forms.MessageBox.Show("PRB_set"); }

        }
        /// <summary>
        /// Creates a new progress window on each call and overwrites the previous PRB reference.
        /// </summary>
        public static void PRB_show(Form hidden_this)
        {
            PRB = new ProgressVALNEVIO();
            PRB.Show();
            Application.DoEvents();
        }
        public static void PRB_close(Form show_this)
        {
            try
            {
                PRB.Close();
            }
            catch (Exception) { System.Windows.Forms.MessageBox.Show("PRB_close"); }

        }
        /// <summary>
        /// Format 1 gives 7 data bits, even parity and two stop bits; 2 gives 7 bits, odd parity
        /// and two stop bits; any other value gives 8 bits, no parity and one stop bit.
        /// </summary>
        public static void OpenSerialConn(int _BR, string _ComPort, int format)
        {
            if (format == 1)
                myPort = new SerialPort(_ComPort, _BR, Parity.Even, 7, StopBits.Two);
            else if (format == 2)
                myPort = new SerialPort(_ComPort, _BR, Parity.Odd, 7, StopBits.Two);
            else
                myPort = new SerialPort(_ComPort, _BR, Parity.None, 8, StopBits.One);

            myPort.RtsEnable = true;
            myPort.DtrEnable = true;
            myPort.WriteTimeout = 10000;
            myPort.ReadTimeout = 2000;
            // An open failure is only shown in a message box, so myPort stays assigned but closed;
            // the send methods then try to open it again themselves.
            try
            {
                myPort.Open();
                // Waits 100 ms after opening before any caller can write.
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Closes only an open port; any exception raised here just shows a message box.
        /// </summary>
        public static void CloseSerialConn()
        {
            try
            {
                if (myPort.IsOpen)
                {
                    myPort.Close();
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Serial Port Closed");
            }
        }
        public static String SendSerialData(string _Message, string _DeviceAdd)
        {
            string SendData;
            string RecD = "";
            if (myPort == null)
            {
                MessageBox.Show("Serial Port Not Open.");
                return "Error: Serial Port Not Open";
            }
            try
            {
                // The read timeout shrinks as the baud rate rises: 1200000 / BaudRate + 1000 ms,
                // so 9600 baud gives 1125 ms and 1200 baud gives 2000 ms. At 200 baud or less the
                // existing timeout is kept.
                if (myPort.BaudRate > 200)
                    myPort.ReadTimeout = 1200000 / myPort.BaudRate + 1000;
                // Any command containing "RFS" gets four times that timeout, e.g. 4500 ms at 9600
                // baud.
                if (_Message.IndexOf("RFS") >= 0)
                    myPort.ReadTimeout = myPort.ReadTimeout * 4;

                // The frame is "<", the address, "/", the message and CRLF, so address "0001" with
                // "RET?" sends "<0001/RET?\r\n".
                SendData = "<" + _DeviceAdd + "/" + _Message + "\r\n";

                if (!myPort.IsOpen)
                {
                    myPort.Open();
                    MessageBox.Show("Serial Port Opened.");
                }

                if (myPort.IsOpen)
                {
                    PRB_increase();
                    myPort.Write(SendData);
                    // ReadLine blocks until the port's NewLine or the timeout; a timeout becomes
                    // an exception caught below.
                    RecD = myPort.ReadLine();
                    System.Threading.Thread.Sleep(100);
                    return RecD;
                }
                else
                {
                    MessageBox.Show("Serial Port Cannot Open.");
                    return "Error: Serial Port Cannot Open";
                }
            }
            catch (Exception e)
            {

                // Exceptions, including read timeouts, become "Error: " plus the message. A reply
                // like this usually has no ">", so DecodeResponse reports the device as not
                // responding.
                return "Error: " + e.Message;
            }
        }
        /// <summary>
        /// Writes the message unframed, waits _Timeout ms and returns whatever has arrived by then;
        /// ReadExisting does not block, so the wait is what paces the exchange.
        /// </summary>
        public static String SendFirmwareData(string _Message, int _Timeout)
        {
            string RecD = "";

            if (myPort == null)
            {
                MessageBox.Show("Serial Port Not Open.");
                return "Error: Serial Port Not Open";
            }
            try
            {
                myPort.ReadTimeout = _Timeout;

                if (!myPort.IsOpen)
                {
                    myPort.Open();
                    MessageBox.Show("Serial Port Opened.");
                }

                if (myPort.IsOpen)
                {
                    PRB_increase();
                    myPort.Write(_Message);

                    while (true)
                    {
                        System.Threading.Thread.Sleep(_Timeout);
                        RecD = myPort.ReadExisting();
                        // Any message other than "GO\r" returns after a single wait.
                        if (_Message != "GO\r")
                            return RecD;

                        // For "GO\r", polling repeats while the latest chunk mentions "ERAS" but
                        // neither "SEND BLOCK" nor "ERASE ERROR". Each pass replaces RecD, so only
                        // the last chunk is returned.
                        if (RecD.IndexOf("SEND BLOCK") >= 0 || RecD.IndexOf("ERASE ERROR") >= 0)
                            return RecD;
                        if (RecD.IndexOf("ERAS") < 0)
                            return RecD;
                    }
                }
                else
                {
                    MessageBox.Show("Serial Port Cannot Open.");
                    return "Error: Serial Port Cannot Open";
                }
            }
            catch (Exception e)
            {

                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Writes the whole block, then polls up to nine times, appending whatever has arrived, and
        /// stops early on "RESEND", "FAILED" or "SEND BLOCK". The caller must judge the accumulated
        /// text, which may be empty.
        /// </summary>
        public static String SendBinaryFile(Byte[] byteData, int block_num)
        {
            string RecD = "";
            if (myPort == null)
            {
                MessageBox.Show("Serial Port Not Open.");
                return "Error: Serial Port Not Open";
            }
            try
            {
                if (!myPort.IsOpen)
                {
                    myPort.Open();
                    MessageBox.Show("Serial Port Opened.");
                }

                if (myPort.IsOpen)
                {
                    PRB_increase();
                    myPort.Write(byteData, 0, byteData.Length);
                    for (int attempt = 1; attempt < 10; attempt++)
                    {
                        // Block 2 waits 600 ms, other blocks below 3 wait 200 ms, and the rest
                        // wait 40 ms. With the 300 ms pause below, a silent block 5 takes 9 × 340
                        // ms, about 3.1 s.
                        if (block_num == 2)
                            System.Threading.Thread.Sleep(600);
                        else if (block_num < 3)
                            System.Threading.Thread.Sleep(200);
                        else
                            System.Threading.Thread.Sleep(40);

                        RecD += myPort.ReadExisting();

                        if (RecD.IndexOf("RESEND") >= 0 || RecD.IndexOf("FAILED") >= 0 || RecD.IndexOf("SEND BLOCK") >= 0)
                        {
                            break;
                        }

                        if(debug)
                            debug_msg = debug_msg + block_num.ToString() + " " ;

                        System.Threading.Thread.Sleep(300);
                    }
                    return RecD;
                }
                else
                {
                    MessageBox.Show("Serial Port Cannot Open.");
                    return "Error: Serial Port Cannot Open";
                }
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Left-pads with _padChar, so ("7", 4, '0') gives "0007". An input at least _length long
        /// comes back unchanged because padAmount is zero or negative.
        /// </summary>
        public static String FormatAddress(string _add, int _length, char _padChar)
        {
            string padString = "";
            int padAmount = _length - _add.Length;

            for (int i = 0; i < padAmount; i++)
            {
                padString = _padChar + padString;
            }

            padString += _add;

            return padString;
        }
        public static String DecodeResponse(string _request, string _response, string unused_address)
        {
            string RespData = "Error";
            try
            {
            
            // A reply without ">" counts as no answer. A reply with "?" but no "/" returns the
            // text after the "?".
            if (_response.IndexOf(">") < 0)
                return "Error: Device not responding.\r\n";
            if (_response.IndexOf("/") < 0 && _response.IndexOf("?") >= 0)
                return "Error: " + _response.Substring(_response.IndexOf("?") + 1);

            // Cuts through the first "/". If there is no "/" and no "?", IndexOf returns -1,
            // Substring throws, and the catch reports a wrong format.
            _response = _response.Substring(_response.IndexOf("/"));
            _response = _response.Substring(1);
            if (_response.Substring(0, 1) == "?")
                return "Error: " + _response.Substring(1);
            //break down response string to: 
            //      "=": "instruction answer" or "_": "command answer" or "+": "register data exchange"
            // or   "!": "invalid instruction or command" or "?": "instruction has bad argument" 
            // or   "*": "Instruction has been accepted" or "#": "Device not in remote mode" 
            // or   "~": "instruction timeout "
            // go to return RespData as inquiry response or verdict.
            if (_response.StartsWith("HCL2"))
                _response = _response.Substring(4);
            else
                while (_response.Length > 0)
                {
                    char[] letters = _response.Substring(0, 1).ToCharArray();
                    if (Char.IsLetter(letters[0]))
                        _response = _response.Substring(1);
                    else
                        break;
                }

            // If nothing is left after stripping, Substring throws and the catch reports a wrong
            // format.
            switch (_response.Substring(0, 1))
            {
                case "=":
                // register data exchange
                case "+":
                    RespData = "";
                    // "=" and "+" yield the value only when the request has "?" after its first
                    // character; otherwise they yield an empty string, which callers read as
                    // success.
                    if (_request.IndexOf("?") > 0)
                    {
                        if (_response.Length > 1)
                            RespData = _response.Substring(1).Trim();
                    }
                    break;
                case "_":
                    RespData = "";
                    // Continuing the example, "_ABC 1.0\r" yields "ABC 1.0".
                    if (_response.Length > 1)
                        RespData = _response.Substring(1).Trim();
                    break;
                case "!":
                    RespData = "Error: Device did not recognize the instruction.\r\n";
                    break;
                case "*":
                    // An "*" reply passes through as "*" only for these three inquiries; for any
                    // other request it becomes an error text.
                    switch (_request)
                    {
                        case "LNA?":
                        // inquiry for the EA and PA in live network.
                        case "RNE?":
                        // inquiry for EA, PA and RX only
                        case "RNS?":
                            // inquiry for the status: EA's mode? EA's sates? PA's sates? RX states?
                            RespData = "*";
                            break;
                        default:
                            RespData = "Error: This instruction is not allowed at this time.\r\n";
                            break;
                    }
                    break;
                case "?":
                    RespData = "Error: Instruction has bad argument.\r\n";
                    break;
                case "#":
                    RespData = "Error: Device is not in remote mode.\r\n";
                    break;
                case "~":
                    RespData = "Error: Instruction is timed out. Distant end device/ODU not responsive.\r\n";
                    break;
                // An unknown marker leaves RespData as "Error".
                default:
                    break;
            }
            }
            catch (Exception )
            {
                return "Error: Device responding with the wrong format.\r\n";
            }
            return RespData;
        }

        public static String FindModelType(string _address)
        {

            string ISSPA_ET;
            string RETData;
            bool is_PA = false;

            // Sets the bar to 3, roughly one step per query in the common path.
            PRB_set(3);
            
            RETData = DecodeResponse("RET?", SendSerialData("RET?", _address), _address);

            // The order of these substring tests matters: "PS" is tested before "PA", and "HPA"
            // before "SPA" and "PA", because "HPA" also contains "PA". BUC and BDC count only
            // within the first five characters. Any other successful reply is returned as raw
            // text. A failed RET? skips to the ET_ query.
            if (RETData.IndexOf("Error") < 0)
            {
                if (RETData.IndexOf("CSAT") >= 0)
                    return ("CSAT");

                if (RETData.IndexOf("PS") >= 0)
                    return ("LPOD");
                if (RETData.IndexOf("XSAT") >= 0)
                    return "XSAT";
                if (RETData.IndexOf("MBT") >= 0)
                    return "MBT";
                if (RETData.IndexOf("HPA") >= 0)
                    is_PA = true;
                else if (RETData.IndexOf("SPA") >= 0)
                    return "SPOD";
                else if (RETData.Substring(0, Math.Min(5, RETData.Length)).IndexOf("BUC") >= 0)
                    return "BUC";
                else if (RETData.Substring(0, Math.Min(5, RETData.Length)).IndexOf("BDC") >= 0)
                    return "BDC";
                else if (RETData.IndexOf("PA") >= 0)
                    is_PA = true;
                else
                    return RETData;
            }

            // For PA types, a successful SWR? reply means LPOD and any error means HPOD.
            if (is_PA == true)
            {
                string swrData = DecodeResponse("SWR?", SendSerialData("SWR?", _address), _address);
                if (swrData.IndexOf("Error") < 0)
                    return "LPOD";
                
                return "HPOD";
                
            }

            ISSPA_ET = DecodeResponse("ET_", SendSerialData("ET_", _address), _address);
            if (ISSPA_ET.IndexOf("Error") < 0)
            {
                if (ISSPA_ET.IndexOf("KST") >= 0)
                    return "KST";
            }

            // If ET_ does not name KST, a successful RET_ containing "PA" means ISSPA; other
            // successful text is returned raw, and a failure gives "".
            RETData = DecodeResponse("RET_", SendSerialData("RET_", _address), _address);
            if (RETData.IndexOf("Error") < 0)
            {
                if (RETData.IndexOf("PA") >= 0)
                    return "ISSPA";
                return RETData;
            }
            return "";

        }

        /// <summary>
        /// Cuts each of '_', '=' and '?', in that order, together with everything after it, so
        /// "RET?" becomes "RET" and "ABC=5" becomes "ABC".
        /// </summary>
        public static String remove_cmd_identify(String input_command)
        {
            if (input_command.IndexOf("_") >= 0)
                input_command = input_command.Remove(input_command.IndexOf('_'), input_command.Length - input_command.IndexOf('_'));
            if (input_command.IndexOf("=") >= 0)
                input_command = input_command.Remove(input_command.IndexOf('='), input_command.Length - input_command.IndexOf('='));
            if (input_command.IndexOf("?") >= 0)
                input_command = input_command.Remove(input_command.IndexOf('?'), input_command.Length - input_command.IndexOf('?'));
            return input_command;
        }

        /// <summary>
        /// Maps FindModelType names to Device objects, with "CSAT" and "XSAT" both giving CSAT. Raw
        /// text or "" lands in default, which returns null when allow_null is set and otherwise
        /// falls through to a CSAT.
        /// </summary>
        public static Device create_device(String _model, Boolean allow_null)
        {
            switch(_model)
            {
                case "LPOD":
                    return new LPOD();
                case "KST":
                    return new KST2000();
                case "MBT":
                    return new MBT();
                case "HPOD":
                    return new HPOD();
                case "SPOD":
                    return new SPOD();
                case "ISSPA":
                    return new ISSPA();
                case "CSAT":
                case "XSAT":
                    return new CSAT();
                default:
                    if (allow_null)
                        return null;
                    break;
            }
            return new CSAT();
        }
        /// <summary>
        /// Holds Environment.NewLine, read once when the class is initialised.
        /// </summary>
        public static String NewLine = System.Environment.NewLine;
    }
}

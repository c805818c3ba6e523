/*
 * Serial-link setup screen where the user picks baud rate, COM port, port format and an amplifier
 * and/or a transceiver with its address. From here the user can probe a device, upload firmware,
 * or hand the settings to the Redundancy form (Next) or the ConnChange form (Config). The two
 * device combo handlers keep the address boxes and the single-device buttons in step through
 * EnableSingleDeviceFeatures. Find and Test take a system-wide named mutex built from the port
 * name before using the serial port held in VALNEVIOUtil.myPort, so two running copies cannot use
 * one port at once. Each action opens and closes that shared port itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading; 

namespace MINEFEN
{
    public class ConnInfo : System.Windows.Forms.Form
    {
        /// <summary>
        /// Lists the ports the system reports and preselects the last one; with no ports the box
        /// stays at index -1 and ValidateForm rejects the form. Defaults are set after
        /// InitializeComponent so their change handlers run. Selecting SPOD first finds cBoxTrans
        /// still unselected, so EnableSingleDeviceFeatures skips its work. Selecting None for the
        /// transceiver then gives SPOD plus None, which enables the single-device buttons.
        /// </summary>
        public ConnInfo()
        {
            string[] comPorts = SerialPort.GetPortNames();
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();
            foreach (string s in comPorts)
            {
                this.cBoxCommPort.Items.Add( s );
            }

            if (this.cBoxCommPort.Items.Count >= 1)
                this.cBoxCommPort.SelectedIndex = this.cBoxCommPort.Items.Count - 1;

            this.cBoxBR.SelectedItem = "9600";
            
            this.cBoxFmt.SelectedIndex = 0;

            // Default Values
            this.cBoxAmp.SelectedItem = "SPOD";
            this.txtAmpAdd.Text = "001";
            this.cBoxTrans.SelectedItem = "None";
            this.txtTransAdd.Enabled = false;
        }

        /// <summary>
        /// Recomputes which buttons are usable from the two device combos, and is called after
        /// either combo changes.
        /// </summary>
        private void EnableSingleDeviceFeatures()
        {
            // During construction one combo can be selected while the other is still null.
            // Skipping that state avoids judging a half-initialised form.
            if (cBoxAmp.SelectedItem != null && cBoxTrans.SelectedItem != null)
            {
                // Exclusive-or is true only when exactly one side is "None". For example, SPOD
                // with None enables Find/Test/Config/Upload, while SPOD with CSAT, or None with
                // None, disables them.
                if (cBoxAmp.Text == "None" ^ cBoxTrans.Text == "None")
                {
                    this.btnFirmware.Enabled = true;
                    this.btnTest.Enabled = true;
                    this.btnSetAdd.Enabled = true;
                    this.btnFind.Enabled = true;
                }
                else
                {
                    this.btnFirmware.Enabled = false;
                    this.btnTest.Enabled = false;
                    this.btnSetAdd.Enabled = false;
                    this.btnFind.Enabled = false;
                }

                // Next needs at least one device, so only the None/None pair disables it.
                if (cBoxAmp.Text == "None" & cBoxTrans.Text == "None")
                    this.btnNext.Enabled = false;
                else
                    this.btnNext.Enabled = true;

                // These checks run after the general rule so they override it: ISSPA loses Upload
                // and Find, and LPOD loses only Upload.
                if (cBoxAmp.Text == "ISSPA")
                {
                    this.btnFirmware.Enabled = false;
                    this.btnFind.Enabled = false;
                }

                if (cBoxAmp.Text == "LPOD")
                    this.btnFirmware.Enabled = false;
            }
        }

        /// <summary>
        /// Returns false after showing a message and refocusing the form on the first failed rule.
        /// The rules are checked in order: every combo selected, at least one device other than
        /// "None", a non-empty address for each chosen device, and different addresses when both
        /// are chosen.
        /// </summary>
        private bool ValidateForm()
        {
            if ( cBoxAmp.SelectedIndex < 0 || cBoxTrans.SelectedIndex < 0 
                 || cBoxCommPort.SelectedIndex < 0 || cBoxBR.SelectedIndex < 0 )
            {
                MessageBox.Show("Please Select Items from the List.","ConnInfo");
                this.Focus();
                return false;
            }

            // Index 0 is "None" in both device lists, as set up in InitializeComponent, so this
            // branch means at least one real device is chosen.
            if (cBoxAmp.SelectedIndex != 0 || cBoxTrans.SelectedIndex != 0)
            {
                if (cBoxAmp.SelectedIndex != 0)
                {
                    if( txtAmpAdd.Text == "" )
                    {
                        MessageBox.Show("Please enter device address.","ConnInfo");
                        this.Focus();
                        return false;
                    }
                }
                if (cBoxTrans.SelectedIndex != 0)
                {
                    if (this.txtTransAdd.Text == "")
                    {
                        MessageBox.Show("Please enter device address.", "ConnInfo");
                        this.Focus();
                        return false;
                    }

                    if (cBoxAmp.SelectedIndex != 0)
                    {
                        // The addresses are compared as exact strings, so the check relies on both
                        // boxes holding text in the same form.
                        if (this.txtTransAdd.Text == this.txtAmpAdd.Text)
                        {
                            MessageBox.Show("The address must be unique.", "ConnInfo");
                            this.Focus();
                            return false;
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show(" Please select a device type.", "ConnInfo");
                this.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Puts a detected model name into whichever list holds it, together with its address.
        /// Setting SelectedItem fires the matching change handler, which enables the address box.
        /// Names not listed here leave the form unchanged.
        /// </summary>
        public void SetModelType(string _device_name, string _address)
        {
            switch (_device_name)
            {
                case "SPOD":
                case "HPOD":
                case "LPOD":
                case "ISSPA":
                    cBoxAmp.SelectedItem = _device_name;
                    txtAmpAdd.Text = _address;
                    break;
                case "CSAT":
                case "XSAT":
                case "MBT":
                case "KST":
                    cBoxTrans.SelectedItem = _device_name;
                    txtTransAdd.Text = _address;
                    break;
            }
        }

        /// <summary>
        /// Assigned from outside this form; btnBack_Click uses it without a null check, so it must
        /// be set before Back can be clicked.
        /// </summary>
        public StartUp frmStartUp;
        private Button btnSetAdd;
        private Button btnFirmware;
        private Button btnNext;
        private Button btnTest;
        private Button btnFind;
        public TextBox txtTransAdd;
        public ComboBox cBoxTrans;
        private Label lbltrans;
        public TextBox txtAmpAdd;
        private Label lblAmp;
        private Label lblDeviceType;
        public ComboBox cBoxCommPort;
        private Label lblCommPort;
        public ComboBox cBoxBR;
        private Label lblBR;
        private Button btnBack;
        public ComboBox cBoxAmp;
        private Label lblfmt;
        public ComboBox cBoxFmt;

        /// <summary>
        /// Closing this form ends the whole application instead of just hiding the window.
        /// </summary>
        private void ConnInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Choosing "None" both disables and empties the address box. ValidateForm and btnNext then
        /// see an empty address for an absent device.
        /// </summary>
        private void cBoxAmp_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cBoxAmp.Text != "None")
            {
                this.txtAmpAdd.Enabled = true;
            }
            else
            {
                this.txtAmpAdd.Enabled = false;
                this.txtAmpAdd.Text = "";
            }

            EnableSingleDeviceFeatures();
        }

        private void cBoxTrans_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cBoxTrans.Text != "None")
            {
                this.txtTransAdd.Enabled = true;
            }
            else
            {
                this.txtTransAdd.Enabled = false;
                this.txtTransAdd.Text = "";
            }

            EnableSingleDeviceFeatures();
        }

        /// <summary>
        /// Find handler: takes the port mutex, checks that the port can be opened at 9600, asks the
        /// user to confirm the reset warning, then runs find_device with the form disabled.
        /// </summary>
        private void btnFind_Click(object sender, System.EventArgs e)
        {
            // exclusive use of the COM port
            string mutex_name = "VALNEVIO_"+this.cBoxCommPort.Text;
            Boolean createdNew = false;
            // With initiallyOwned true, createdNew comes back true only if this call created the
            // mutex, and then this thread owns it. A false value means another holder exists, and
            // the user is told to close the other copy.
            System.Threading.Mutex Mutex1 = new System.Threading.Mutex(true, mutex_name, out createdNew);
            if( createdNew )
            {
                if( this.cBoxCommPort.SelectedItem == null )
                {
                    MessageBox.Show("Please select Comm port attached to device!", "ConnInfo");
                    this.cBoxCommPort.Focus();
                    // The mutex is owned in this branch, so it must be released before Close or
                    // other copies could not acquire it.
                    Mutex1.ReleaseMutex();
                    Mutex1.Close();
                    return;
                }

                int search_type;
                DialogResult answer;
                string CommPort = this.cBoxCommPort.Text;

                // A trial open at 9600 with the chosen format, closed straight away, so a port
                // that cannot be opened stops the action before the warning dialog.
                VALNEVIOUtil.OpenSerialConn(9600, CommPort, cBoxFmt.SelectedIndex );
                if (VALNEVIOUtil.myPort == null || !VALNEVIOUtil.myPort.IsOpen)
                {
                    cBoxCommPort.Focus();
                    Mutex1.ReleaseMutex();
                    Mutex1.Close();
                    return;
                }
                // Closed here because find_device opens the port again for each rate it tries.
                VALNEVIOUtil.CloseSerialConn();

                // The KST transceiver is checked first and maps to 1, SPOD and HPOD map to 2, and
                // everything else maps to 0. Because Find is enabled only for a single device,
                // normally just one of the two combos is set.
                if (this.cBoxTrans.Text == "KST")
                    search_type = 1;
                else if (this.cBoxAmp.Text == "SPOD")
                    search_type = 2;
                else if (this.cBoxAmp.Text == "HPOD")
                    search_type = 2;
                else
                    search_type = 0; // the device type is unknown

                if (search_type==1) 
                    answer = MessageBox.Show("This action will search for a KST device.\r\n"+
                                   "It will reset remote address to '001' and baud rate to '9600'",
                                  "VALNEVIO warning", MessageBoxButtons.OKCancel,
                             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                else if (search_type == 2)
                    answer = MessageBox.Show("This action will search for a SPOD or HPOD.\r\n"+
                                   "It will reset remote address to '001' and baud rate to '9600'",
                                  "VALNEVIO warning", MessageBoxButtons.OKCancel,
                             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                else
                    answer = MessageBox.Show("This action will reset remote address to '0001' and baud rate to '9600'",
                                  "VALNEVIO warning", MessageBoxButtons.OKCancel,
                             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (answer == DialogResult.OK)
                {
                    this.Enabled = false;
                    // find_device returns true when no model answered, which is why this branch
                    // reports "Device not found".
                    if( find_device(search_type) )
                    {
                        MessageBox.Show("Device not found.\r\nMake sure the device type is correct.\r\n"+
                                        "Try a different port format.", "ConnInfo");
                    }
                    this.Enabled = true;
                }
                // Released only in the branch where createdNew showed ownership. Close below runs
                // in both branches.
                Mutex1.ReleaseMutex();
            }
            else 
            {
                MessageBox.Show("Another VALNEVIO is using the COM port. Please close that VALNEVIO.", "VALNEVIO");
            }
            Mutex1.Close();
            this.Focus();
        }

        /// <summary>
        /// Tries each baud rate in turn and sends the address command, then the 9600 baud command
        /// for rates other than 9600. It leaves the port open at 9600 to ask for the model. It
        /// returns true when no model name came back; otherwise it loads the model into the form
        /// with address "001" and returns false.
        /// </summary>
        private bool find_device(int search_type)
        {
            int[] SPODrate  = { 300, 600, 1200, 2400, 4800, 19200,         9600 };
            int[] CSATrate  = { 1200, 2400, 4800, 19200, 38400, 9600            };

            int[] BR = CSATrate;
            string deviceFound = "";
            string Port = this.cBoxCommPort.Text;
            
            VALNEVIOUtil.PRB_show(this);
            VALNEVIOUtil.PRB_set(14);
            
            // Search type 1 uses the seven-rate list that starts at 300. Types 0 and 2 use the
            // six-rate list that starts at 1200. Both lists end with 9600.
            if (search_type==1) 
                BR = SPODrate;

            // Rates whose port fails to open are skipped. Because 9600 is last in both lists, the
            // loop ends at 9600 with the port still open, unless that last open also failed.
            foreach (int rate in BR)
            {
                VALNEVIOUtil.OpenSerialConn( rate, Port, cBoxFmt.SelectedIndex);
                if( VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen )
                {
                    // Set addresses to '1' and '0001' respectively
                    if( search_type == 1 )
                        VALNEVIOUtil.SendSerialData("AS_1", "0");
                    else if( search_type == 2 )
                        VALNEVIOUtil.SendSerialData("SPA=0001", "0");
                    else
                        VALNEVIOUtil.SendSerialData("SPA=0001", "0");

                    // At 9600 the loop breaks without closing, so the port is left open for
                    // FindModelType below. At other rates the port is closed so the next pass can
                    // reopen it at a new rate.
                    if (rate != 9600)
                    {
                        if (search_type == 1)
                            VALNEVIOUtil.SendSerialData("BR_9600", "1");
                        else
                            VALNEVIOUtil.SendSerialData("SBR=9600", "1");
                        
                        VALNEVIOUtil.CloseSerialConn();
                    }
                    else
                        break;
                }
            }
            
            // Resetting both devices to "None" fires their handlers, which clear the address boxes
            // and disable the device buttons. A found model then re-enables its own side through
            // SetModelType.
            cBoxBR.SelectedItem = "9600";
            cBoxTrans.SelectedItem = "None";
            cBoxAmp.SelectedItem = "None";

            // The model is queried at address "1" over the port left open at 9600. If no rate
            // opened, deviceFound stays empty and the method reports not found.
            if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
            {
                deviceFound = VALNEVIOUtil.FindModelType("1");
                VALNEVIOUtil.CloseSerialConn();
            }

            VALNEVIOUtil.PRB_close(this);
            if (deviceFound == "")
                return true;
            else
            {
                // For example, if "HPOD" comes back, the amplifier combo shows HPOD with "001" and
                // the transceiver stays None. This makes exactly one device active again, so the
                // single-device buttons are re-enabled.
                this.SetModelType(deviceFound, "001");
                MessageBox.Show("Found device " + deviceFound, "ConnInfo");
            }
            return false;
        }

        /// <summary>
        /// Test handler: probes whichever device is chosen, the amplifier taking priority, at the
        /// selected baud rate, port and format. It then compares the model the device reports with
        /// the chosen type.
        /// </summary>
        private void btnTest_Click(object sender, System.EventArgs e)
        {
            string Type, Addr, dev="";
            if (this.cBoxAmp.Text != "None")
            {
                Type = this.cBoxAmp.Text;
                Addr = this.txtAmpAdd.Text;
            }
            else
            {
                Type = cBoxTrans.Text;
                Addr = this.txtTransAdd.Text;
            }

            // This check runs before the form is disabled and the mutex is touched, so the early
            // return needs no clean-up.
            if (Addr == "")
            {
                MessageBox.Show("Please enter device address.", "ConnInfo");
                return;
            }

            this.Enabled = false;
            // exclusive use of the COM port
            string mutex_name = "VALNEVIO_"+this.cBoxCommPort.Text;
            Boolean createdNew = false;
            // If another holder has the mutex, the loop below waits for it with WaitOne. A
            // successful wait gives this thread ownership, which ReleaseMutex later requires.
            System.Threading.Mutex Mutex1 = new System.Threading.Mutex(true, mutex_name, out createdNew);
            if (!createdNew)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(10);
                VALNEVIOUtil.PRB.lblDisplay.Text = "Another VALNEVIO is using the COM port. Please Wait ...";
                // The counter runs from 10 down to 2, giving nine waits of up to one second each.
                // DoEvents keeps the progress window repainting between waits.
                for (int i = 10; i > 1; i--)
                {
                    VALNEVIOUtil.PRB_increase();
                    Application.DoEvents();
                    createdNew = Mutex1.WaitOne(1000); // try to acquire again in 1 second
                    {
                        if( createdNew)
                            break;
                    }
                }
                VALNEVIOUtil.PRB_close(this);
            }

            if (createdNew) // mutex acquired
            {
                try
                {
                    // Any exception from parsing the baud text or opening the port is swallowed.
                    // The IsOpen check below then skips the probe, and the mutex is still
                    // released.
                    VALNEVIOUtil.OpenSerialConn(int.Parse(this.cBoxBR.Text), this.cBoxCommPort.Text, this.cBoxFmt.SelectedIndex);
                }
                catch (Exception) { }

                if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
                {
                    VALNEVIOUtil.PRB_show(this);
                    dev = VALNEVIOUtil.FindModelType(Addr);
                    VALNEVIOUtil.PRB_close(this);
                    this.Enabled = true;
                    this.BringToFront();
                    VALNEVIOUtil.CloseSerialConn();

                    // LPOD counts as a mismatch for any other chosen type. Other POD names match
                    // each other, so a chosen SPOD with a detected HPOD reports success. An empty
                    // reply means no answer, and anything else, such as CSAT for a chosen KST, is
                    // a mismatch.
                    if( (dev != Type) && (dev == "LPOD") )
                        MessageBox.Show("Device Mismatch.\r\nDevice " + dev + " detected", "ConnInfo");
                    else if (dev == Type || ((dev.IndexOf("POD") >= 0) && (Type.IndexOf("POD") >= 0)) )
                        MessageBox.Show("Device connected successfully!", "ConnInfo");
                    else if (dev == "")
                        MessageBox.Show("Device connection failed!", "ConnInfo");
                    else
                        MessageBox.Show("Device Mismatch.\r\nDevice " + dev + " detected", "ConnInfo");
                }

                Mutex1.ReleaseMutex();
            }
            else
                MessageBox.Show("COM port is busy", "VALNEVIO");

            Mutex1.Close();
            this.Enabled = true;
            this.BringToFront();
        }

        /// <summary>
        /// Firmware upload: opens the port at 38400, lets the user pick an upload file, waits for
        /// the device to enter boot mode after a power cycle, then streams the file in 135-byte
        /// blocks while the device asks for each block.
        /// </summary>
        private void btnFirmware_Click(object sender, System.EventArgs e)
        {
            string Type, Addr;
            if (this.cBoxAmp.Text != "None")
            {
                Type = this.cBoxAmp.Text;
                Addr = this.txtAmpAdd.Text;
            }
            else
            {
                Type = this.cBoxTrans.Text;
                Addr = this.txtTransAdd.Text;
            }

            //Open serial conn for configuring
            VALNEVIOUtil.OpenSerialConn(38400, this.cBoxCommPort.Text, this.cBoxFmt.SelectedIndex);
            // The upload stops here without a message when the port did not open.
            if (!VALNEVIOUtil.myPort.IsOpen) return;

            string strFilename = "";
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Jalvevik Upload (*.ccc)|*.ccc";
            if (dialog.ShowDialog() != DialogResult.OK)
                    { VALNEVIOUtil.CloseSerialConn(); return; }
            
            strFilename = dialog.FileName;

            // open file for reading
            FileStream fileStream = new FileStream(strFilename, FileMode.Open, FileAccess.Read);
            BinaryReader binReader = new BinaryReader(fileStream);

            // Rounds the block count up: a 300-byte file gives (300+134)/135 = 3 blocks of 135,
            // 135 and 30 bytes, and a 270-byte file gives exactly 2.
            long num_blocks = (fileStream.Length + 134) / 135;  //135 bytes in size (block size used by Jalvevik when transmitting). Last block size reqd is <= 135 bytes
            int block_num = 0; //block counter for sequential positioning
            byte[] block = new byte[135];

            string result = "";
            
            MessageBox.Show("Power off the device.\r\nClick 'OK'.\r\nPower on the device within 30 seconds.", "ConnInfo");
            VALNEVIOUtil.PRB_show(this);
            VALNEVIOUtil.PRB.lblDisplay.Text = "Power on the device now. Connecting ... ";
            VALNEVIOUtil.user_cancel = false;
            VALNEVIOUtil.PRB_set(100);
            VALNEVIOUtil.PRB.btnCancel.Show();
            Application.DoEvents();
            this.Enabled = false; // Disable all other buttons
            // Sends "U" up to 200 times, stopping once a reply contains READY or the progress
            // window's Cancel sets user_cancel.
            for(int i=0; i<200; i++)
            {
                result = VALNEVIOUtil.SendFirmwareData("U", 150);
                if( result.IndexOf("READY") >= 0 || VALNEVIOUtil.user_cancel)
                    break;
            }
            VALNEVIOUtil.PRB.btnCancel.Hide();
            if( result.IndexOf("READY") >= 0 )
            {
                //device is in boot mode
                VALNEVIOUtil.PRB.lblDisplay.Text = "Connected. Please wait ... ";
                // Up to 20 "GO" commands, stopping when the device asks for the first block or
                // reports an erase error. Only SEND BLOCK lets the block loop start.
                for(int i=0; i<20; i++)
                {
                    result = VALNEVIOUtil.SendFirmwareData("GO\r", 1000);
                    if( result.IndexOf("SEND BLOCK") >= 0 || result.IndexOf("ERASE ERROR") >= 0 )
                        break;
                }
                // Each pass sends the next block only while the last reply still asked for one.
                // The loop therefore ends either after every block has been sent or at the first
                // reply that is not a block request.
                while(block_num != num_blocks && result.IndexOf("SEND BLOCK") >= 0)
                {
                    block = binReader.ReadBytes(135);
                    block_num++;
                    VALNEVIOUtil.PRB.lblDisplay.Text = "DO NOT INTERRUPT.\r\n"+"Sending: " + block_num + " / " + num_blocks;
                    // A block is resent while the reply contains RESEND, for at most five sends in
                    // total (i from 0 to 4).
                    for(int i=0; ; i++)
                    {
                        result = VALNEVIOUtil.SendBinaryFile(block,block_num);

                        if(!(result.IndexOf("RESEND") >= 0 && i < 4))
                            break;
                    }
                    // A RESEND after the last retry, or a FAILED reply, ends the while loop. The
                    // reply then goes into the failure message below.
                    if (result.IndexOf("RESEND") >= 0 || result.IndexOf("FAILED") >= 0 )
                        result += " Error message sent from device.";
                }
                // Success is judged from the last reply alone: after the final block the device
                // must still be answering SEND BLOCK. An empty file sends no blocks and is judged
                // the same way from the GO reply.
                if (result.IndexOf("SEND BLOCK") >= 0)
                {
                    result = VALNEVIOUtil.SendFirmwareData("UPLOAD DONE\r", 1000);
                    result = "Upload complete. Please recycle power.\r\n" + result;
                }
                else
                    result = "Firmware upload failed.\r\nError sent from device: " + result + VALNEVIOUtil.debug_msg;
            }
            else result = "Firmware upload failed.\r\nError unable to open device boot process for uploading firmware.\r\n" + result;

            VALNEVIOUtil.PRB_close(this);

            MessageBox.Show(result, "ConnInfo");

            // The file is closed only after the result has been shown, and the port is closed
            // last.
            fileStream.Close();
            VALNEVIOUtil.CloseSerialConn();
            this.Enabled = true; // Enable all buttons
            this.Focus();
        }

        /// <summary>
        /// Next handler: after ValidateForm passes, copies addresses, device labels and port
        /// settings into the shared Redundancy form, resets its side-B fields, link labels and poll
        /// button, then switches to that form and hides this one.
        /// </summary>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            if (this.ValidateForm() != false)
            {
                frmRed.frmConnInfo = this;

                //Send Amp and Trans Addreses to System Info Redundancy form
                frmRed.txtAmpAddUA.Text = this.txtAmpAdd.Text;
                frmRed.txtTransAddUA.Text = this.txtTransAdd.Text;
                
                //Send Amp and Trans Type to System Info Redundancy form
                if (this.cBoxAmp.SelectedIndex != 0)
                {
                    // With an amplifier chosen the label reads, for example, "SPOD Add". The
                    // side-B test below relies on only the "None" case producing the text "Amp
                    // Add".
                    frmRed.lblAmpUA.Text = this.cBoxAmp.Text + " Add";
                }
                else
                {
                    frmRed.lblAmpUA.Text = "Amp Add";
                }

                if (this.cBoxTrans.SelectedIndex != 0)
                {
                    frmRed.lblTransUA.Text = this.cBoxTrans.Text + " Add";
                }
                else
                {
                    frmRed.lblTransUA.Text = "Trans Add";
                }

                //Send Values to System Info Form
                
                frmRed.BR = System.Convert.ToInt32(this.cBoxBR.SelectedItem);
                // Convert.ToInt32 turns the selected item string, such as "9600", into the number;
                // ValidateForm has already ensured a selection exists.
                frmRed.CommPort = this.cBoxCommPort.Text;
                frmRed.PortFormat = this.cBoxFmt.SelectedIndex;
                
                frmRed.txtAmpAddUA.Enabled = false;
                frmRed.txtTransAddUA.Enabled = false;

                //Clean up the System Level Config page here if no redundancy type is selected
                if (frmRed.listSysType.SelectedIndex == 0 || frmRed.lblAmpUA.Text.IndexOf("Amp Add") > -1)
                {
                    // Side B is turned off when the system type is at index 0 or side A has no
                    // device. The Redundancy form is reused between visits, so this also clears
                    // values left from an earlier pass.
                    frmRed.txtAmpAddUB.Enabled = false;
                    frmRed.txtAmpAddUB.Text = "";
                    frmRed.lblAmpUB.Text = "Amp Add";
                } else
                {
                    frmRed.txtAmpAddUB.Enabled = true;
                    frmRed.lblAmpUB.Text = frmRed.lblAmpUA.Text;
                }

                if( frmRed.listSysType.SelectedIndex == 0 || frmRed.lblTransUA.Text.IndexOf("Trans Add") > -1)
                {
                    frmRed.txtTransAddUB.Enabled = false;
                    frmRed.txtTransAddUB.Text = "";
                    frmRed.lblTransUB.Text = "Trans Add";
                }else
                {
                    frmRed.txtTransAddUB.Enabled = true;
                    frmRed.lblTransUB.Text = frmRed.lblTransUA.Text; 
                }

                frmRed.lblAmpUA.BackColor = Color.Transparent;
                frmRed.lblTransUA.BackColor = Color.Transparent;
                frmRed.lblAmpUB.BackColor = Color.Transparent;
                frmRed.lblTransUB.BackColor = Color.Transparent;

                //Disable link labels until firmware versions have been detected
                frmRed.linkAmpA.Enabled = false;
                frmRed.linkAmpB.Enabled = false;

                frmRed.linkTransA.Enabled = false;
                frmRed.linkTransB.Enabled = false;

                frmRed.btnStopPoll.Enabled = false;
                
                frmRed.Enabled = true; // Enable all buttons

                // The new form is shown before this one hides, then brought to the front.
                VALNEVIOUtil.change_form(frmRed);
                this.Visible = false;

                frmRed.BringToFront();
            } else
                this.BringToFront();      
        }

        /// <summary>
        /// Config handler: passes the single chosen device, created through create_device, along
        /// with its address and port settings to the shared ConnChange form, then switches to it.
        /// </summary>
        private void btnSetAdd_Click(object sender, System.EventArgs e)
        {   
            if (this.ValidateForm() != false)
            {
                // Kludge to send address and type to the ConnChange form
                if (this.cBoxAmp.SelectedIndex > 0 && this.cBoxTrans.SelectedIndex <= 0)
                {
                    // Amp selected
                    frmConnChange.device1 = VALNEVIOUtil.create_device(this.cBoxAmp.Text, false);
                    frmConnChange.lblType.Text = "Device Type: " + this.cBoxAmp.Text;
                    frmConnChange.lblAddr.Text = "Device Address: " + this.txtAmpAdd.Text;
                }
                else if (this.cBoxAmp.SelectedIndex <= 0 && this.cBoxTrans.SelectedIndex > 0)
                {
                    // Trans selected
                    frmConnChange.device1 = VALNEVIOUtil.create_device(this.cBoxTrans.Text, false);
                    frmConnChange.lblType.Text = "Device Type: " + this.cBoxTrans.Text;
                    frmConnChange.lblAddr.Text = "Device Address: " + this.txtTransAdd.Text;
                }
                else
                {
                    // ValidateForm accepts two devices, but Config works with one only, so with
                    // both chosen it returns without a message.
                    return;
                }

                // create_device may return null, and ConnChangeInit is skipped in that case. The
                // labels and the form switch still go ahead.
                if( frmConnChange.device1 != null)
                    frmConnChange.device1.ConnChangeInit( frmConnChange );
                frmConnChange.frmConnInfo = this;

                frmConnChange.lblBaud.Text = "Baud Rate: " + this.cBoxBR.Text;
                frmConnChange.lblPort.Text = "Comm Port: " + this.cBoxCommPort.Text;
                frmConnChange.lblFormat.Text = "Port Format: " + this.cBoxFmt.Text;

                VALNEVIOUtil.change_form(frmConnChange);
                this.Visible = false;

                frmConnChange.BringToFront();
            }
            else
                this.BringToFront();
        }

                
        /// <summary>
        /// The start-up form is set to manual positioning before the switch so change_form can
        /// place it.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
            frmStartUp.StartPosition = FormStartPosition.Manual;
            VALNEVIOUtil.change_form(frmStartUp);
            this.Hide();
            frmStartUp.BringToFront();
        }
        /// <summary>
        /// Shared KeyPress handler for both address boxes: marking a key handled drops every
        /// character that is neither a digit nor a control key, so Backspace still works.
        /// </summary>
        private void textbox_num_only(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                e.Handled = true;
        }
        
        /// <summary>
        /// Only non-empty text is reformatted to three places, so an empty box stays empty and
        /// ValidateForm still catches it.
        /// </summary>
        private void txtAmpAdd_Leave(object sender, EventArgs e)
        {
            if( txtAmpAdd.Text != "")
                txtAmpAdd.Text = VALNEVIOUtil.FormatAddress(txtAmpAdd.Text, 3, '0');
        }
        private void txtTransAdd_Leave(object sender, EventArgs e)
        {
            if (txtTransAdd.Text != "")
                txtTransAdd.Text = VALNEVIOUtil.FormatAddress(txtTransAdd.Text, 3, '0');
        }

        /// <summary>
        /// Both follow-on forms are created once with this form and reused on every Next or Config.
        /// This is why btnNext resets their state each time.
        /// </summary>
        public Redundancy frmRed = new Redundancy();
        public ConnChange frmConnChange = new ConnChange();
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        


        #region Windows Form Designer generated code
        /// <summary>
        /// Item order here matters to the code above: index 0 of both device lists is "None", and
        /// the index of cBoxFmt is passed as the port format. The four device buttons and Next
        /// start disabled until EnableSingleDeviceFeatures turns them on.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSetAdd = new System.Windows.Forms.Button();
            this.btnFirmware = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnFind = new System.Windows.Forms.Button();
            this.txtTransAdd = new System.Windows.Forms.TextBox();
            this.cBoxTrans = new System.Windows.Forms.ComboBox();
            this.lbltrans = new System.Windows.Forms.Label();
            this.txtAmpAdd = new System.Windows.Forms.TextBox();
            this.cBoxAmp = new System.Windows.Forms.ComboBox();
            this.lblAmp = new System.Windows.Forms.Label();
            this.lblDeviceType = new System.Windows.Forms.Label();
            this.cBoxCommPort = new System.Windows.Forms.ComboBox();
            this.lblCommPort = new System.Windows.Forms.Label();
            this.cBoxBR = new System.Windows.Forms.ComboBox();
            this.lblBR = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.lblfmt = new System.Windows.Forms.Label();
            this.cBoxFmt = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // btnSetAdd
            // 
            this.btnSetAdd.Enabled = false;
            this.btnSetAdd.Location = new System.Drawing.Point(188, 250);
            this.btnSetAdd.Name = "btnSetAdd";
            this.btnSetAdd.Size = new System.Drawing.Size(74, 21);
            this.btnSetAdd.TabIndex = 40;
            this.btnSetAdd.Text = "Config";
            this.btnSetAdd.Click += new System.EventHandler(this.btnSetAdd_Click);
            // 
            // btnFirmware
            // 
            this.btnFirmware.Enabled = false;
            this.btnFirmware.Location = new System.Drawing.Point(92, 280);
            this.btnFirmware.Name = "btnFirmware";
            this.btnFirmware.Size = new System.Drawing.Size(110, 21);
            this.btnFirmware.TabIndex = 39;
            this.btnFirmware.Text = "Upload Firmware";
            this.btnFirmware.Click += new System.EventHandler(this.btnFirmware_Click);
            // 
            // btnNext
            // 
            this.btnNext.Enabled = false;
            this.btnNext.Location = new System.Drawing.Point(206, 280);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(56, 21);
            this.btnNext.TabIndex = 38;
            this.btnNext.Text = "Next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnTest
            // 
            this.btnTest.Enabled = false;
            this.btnTest.Location = new System.Drawing.Point(32, 250);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(74, 21);
            this.btnTest.TabIndex = 37;
            this.btnTest.Text = "TestConn";
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnFind
            // 
            this.btnFind.Enabled = false;
            this.btnFind.Location = new System.Drawing.Point(110, 250);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(74, 21);
            this.btnFind.TabIndex = 36;
            this.btnFind.Text = "Find Device";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // txtTransAdd
            // 
            this.txtTransAdd.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtTransAdd.Location = new System.Drawing.Point(209, 205);
            this.txtTransAdd.MaxLength = 4;
            this.txtTransAdd.Name = "txtTransAdd";
            this.txtTransAdd.Size = new System.Drawing.Size(53, 20);
            this.txtTransAdd.TabIndex = 35;
            this.txtTransAdd.Leave += new System.EventHandler(this.txtTransAdd_Leave);
            this.txtTransAdd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textbox_num_only);
            // 
            // cBoxTrans
            // 
            this.cBoxTrans.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxTrans.Items.AddRange(new object[] {
            "None",
            "CSAT",
            "XSAT",
            "KST",
            "MBT"});
            this.cBoxTrans.Location = new System.Drawing.Point(103, 205);
            this.cBoxTrans.Name = "cBoxTrans";
            this.cBoxTrans.Size = new System.Drawing.Size(100, 21);
            this.cBoxTrans.TabIndex = 34;
            this.cBoxTrans.SelectedIndexChanged += new System.EventHandler(this.cBoxTrans_SelectedIndexChanged);
            // 
            // lbltrans
            // 
            this.lbltrans.Location = new System.Drawing.Point(32, 208);
            this.lbltrans.Name = "lbltrans";
            this.lbltrans.Size = new System.Drawing.Size(74, 20);
            this.lbltrans.TabIndex = 41;
            this.lbltrans.Text = "Transceiver:";
            // 
            // txtAmpAdd
            // 
            this.txtAmpAdd.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtAmpAdd.Location = new System.Drawing.Point(209, 170);
            this.txtAmpAdd.MaxLength = 4;
            this.txtAmpAdd.Name = "txtAmpAdd";
            this.txtAmpAdd.Size = new System.Drawing.Size(53, 20);
            this.txtAmpAdd.TabIndex = 33;
            this.txtAmpAdd.Leave += new System.EventHandler(this.txtAmpAdd_Leave);
            this.txtAmpAdd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textbox_num_only);
            // 
            // cBoxAmp
            // 
            this.cBoxAmp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxAmp.Items.AddRange(new object[] {
            "None",
            "HPOD",
            "LPOD",
            "SPOD",
            "ISSPA"});
            this.cBoxAmp.Location = new System.Drawing.Point(103, 170);
            this.cBoxAmp.Name = "cBoxAmp";
            this.cBoxAmp.Size = new System.Drawing.Size(100, 21);
            this.cBoxAmp.TabIndex = 32;
            this.cBoxAmp.SelectedIndexChanged += new System.EventHandler(this.cBoxAmp_SelectedIndexChanged);
            // 
            // lblAmp
            // 
            this.lblAmp.Location = new System.Drawing.Point(32, 173);
            this.lblAmp.Name = "lblAmp";
            this.lblAmp.Size = new System.Drawing.Size(65, 20);
            this.lblAmp.TabIndex = 42;
            this.lblAmp.Text = "Amplifier:";
            // 
            // lblDeviceType
            // 
            this.lblDeviceType.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblDeviceType.Location = new System.Drawing.Point(32, 145);
            this.lblDeviceType.Name = "lblDeviceType";
            this.lblDeviceType.Size = new System.Drawing.Size(100, 20);
            this.lblDeviceType.TabIndex = 43;
            this.lblDeviceType.Text = "Device Type:";
            // 
            // cBoxCommPort
            // 
            this.cBoxCommPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxCommPort.Location = new System.Drawing.Point(162, 60);
            this.cBoxCommPort.Name = "cBoxCommPort";
            this.cBoxCommPort.Size = new System.Drawing.Size(100, 21);
            this.cBoxCommPort.TabIndex = 31;
            // 
            // lblCommPort
            // 
            this.lblCommPort.Location = new System.Drawing.Point(32, 63);
            this.lblCommPort.Name = "lblCommPort";
            this.lblCommPort.Size = new System.Drawing.Size(100, 20);
            this.lblCommPort.TabIndex = 44;
            this.lblCommPort.Text = "Comm Port:";
            // 
            // cBoxBR
            // 
            this.cBoxBR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxBR.Items.AddRange(new object[] {
            "300",
            "600",
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400"});
            this.cBoxBR.Location = new System.Drawing.Point(162, 25);
            this.cBoxBR.Name = "cBoxBR";
            this.cBoxBR.Size = new System.Drawing.Size(100, 21);
            this.cBoxBR.TabIndex = 30;
            // 
            // lblBR
            // 
            this.lblBR.Location = new System.Drawing.Point(32, 28);
            this.lblBR.Name = "lblBR";
            this.lblBR.Size = new System.Drawing.Size(100, 20);
            this.lblBR.TabIndex = 45;
            this.lblBR.Text = "Baud Rate:";
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(32, 280);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(56, 21);
            this.btnBack.TabIndex = 46;
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // lblfmt
            // 
            this.lblfmt.Location = new System.Drawing.Point(32, 98);
            this.lblfmt.Name = "lblfmt";
            this.lblfmt.Size = new System.Drawing.Size(65, 20);
            this.lblfmt.TabIndex = 47;
            this.lblfmt.Text = "Port Format:";
            // 
            // cBoxFmt
            // 
            this.cBoxFmt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxFmt.Items.AddRange(new object[] {
            "8 Data, No Parity, 1 Stop",
            "7 Data, Even Parity, 2 Stop",
            "7 Data, Odd Parity, 2 Stop"});
            this.cBoxFmt.Location = new System.Drawing.Point(102, 95);
            this.cBoxFmt.Name = "cBoxFmt";
            this.cBoxFmt.Size = new System.Drawing.Size(160, 21);
            this.cBoxFmt.TabIndex = 48;
            // 
            // ConnInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 343);
            this.Controls.Add(this.cBoxFmt);
            this.Controls.Add(this.lblfmt);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnSetAdd);
            this.Controls.Add(this.btnFirmware);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.txtTransAdd);
            this.Controls.Add(this.cBoxTrans);
            this.Controls.Add(this.lbltrans);
            this.Controls.Add(this.txtAmpAdd);
            this.Controls.Add(this.cBoxAmp);
            this.Controls.Add(this.lblAmp);
            this.Controls.Add(this.lblDeviceType);
            this.Controls.Add(this.cBoxCommPort);
            this.Controls.Add(this.lblCommPort);
            this.Controls.Add(this.cBoxBR);
            this.Controls.Add(this.lblBR);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ConnInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Connection Info";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnInfo_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


    }
}

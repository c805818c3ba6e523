/*
 * Lets the user give one connected device a new address, baud rate and port format over the serial
 * port chosen in the linked ConnInfo form. Apply takes a named mutex for that COM port and opens
 * the port with ConnInfo's current settings. It then sends each requested change in a fixed order
 * (address, baud, format), and reads each one back. Every accepted change is written back into
 * ConnInfo's controls, and the port is reopened after baud and format changes, so later steps and
 * later screens use the new settings. Back returns to ConnInfo, and closing the form ends the
 * application.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    /// <summary>
    /// Changes one device's address, baud rate and (KST-2000) port format.
    /// </summary>
    public class ConnChange : Form
    {
        /// <summary>
        /// Used without a null check by Apply, so it must be assigned before Apply is pressed.
        /// </summary>
        public Device device1;
        /// <summary>
        /// Source of the port name, baud, format and current addresses, and the place where
        /// accepted changes are stored.
        /// </summary>
        public ConnInfo frmConnInfo;
        public Label lblType;
        public Label lblAddr;
        public Label lblBaud;
        public Label lblPort;
        public Label lblFormat;
        private Label lblNewSettings;
        private Label lblNewAddr;
        public TextBox txtAddr;
        private Label lblNewBR;
        public ComboBox cBoxBR;
        public Label lblFormat2;
        /// <summary>
        /// Its selected index is passed as the format number to both ChangePortFormat and
        /// OpenSerialConn, so the item order matters.
        /// </summary>
        public ComboBox cBoxFmt;
        private Button btnBack;
        private Button btnApply;
        private System.ComponentModel.IContainer components = null;

        public ConnChange()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Index 0 or no selection means the transceiver address is used.
            bool is_amp = frmConnInfo.cBoxAmp.SelectedIndex > 0;
            string address = is_amp ? frmConnInfo.txtAmpAdd.Text : frmConnInfo.txtTransAdd.Text;
            // A selection left in a hidden combo box is ignored.
            bool change_fmt = cBoxFmt.Visible && cBoxFmt.SelectedIndex >= 0;
            // With nothing requested, the handler returns before it touches the mutex or the port.
            if (txtAddr.Text == "" && cBoxBR.SelectedIndex < 0 && !change_fmt)
                return;

            // exclusive use of the COM port
            string mutex_name = "VALNEVIO_" + frmConnInfo.cBoxCommPort.Text;
            Boolean createdNew = false;
            // The mutex name includes the port name, so only instances on the same port block each
            // other. A mutex that already exists is not owned here, so it is only closed and never
            // released.
            System.Threading.Mutex Mutex1 = new System.Threading.Mutex(true, mutex_name, out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Another VALNEVIO is using the COM port. Please close that VALNEVIO.", "VALNEVIO");
                Mutex1.Close();
                return;
            }

            string port = frmConnInfo.cBoxCommPort.Text;
            int baud = int.Parse(frmConnInfo.cBoxBR.Text);
            int format = frmConnInfo.cBoxFmt.SelectedIndex;
            string answer, result = "";
            // The form stays disabled during the exchange and is re-enabled at the end, whether or
            // not the port opened.
            this.Enabled = false;
            VALNEVIOUtil.OpenSerialConn(baud, port, format);
            // If the port did not open, no command is sent and no message is shown.
            if (VALNEVIOUtil.myPort != null && VALNEVIOUtil.myPort.IsOpen)
            {
                VALNEVIOUtil.PRB_show(this);
                VALNEVIOUtil.PRB_set(6);
                if (txtAddr.Text != "")
                {
                    // The change is sent to the old address. An answer without "Error" counts as
                    // success.
                    answer = device1.ChangeAddress(address, txtAddr.Text);
                    if (answer.IndexOf("Error") < 0)
                    {
                        // The baud and format steps below use this new address.
                        address = VALNEVIOUtil.FormatAddress(txtAddr.Text, 3, '0');
                        if (is_amp)
                            frmConnInfo.txtAmpAdd.Text = address;
                        else
                            frmConnInfo.txtTransAdd.Text = address;
                        answer = device1.GetAddress(address);
                    }
                    // The answer is added to the report even when it carries an error.
                    result += "Device Address: " + answer + "\r\n";
                }
                if (cBoxBR.SelectedIndex >= 0)
                {
                    answer = device1.ChangeBaud(address, cBoxBR.SelectedIndex);
                    if (answer.IndexOf("Error") < 0)
                    {
                        frmConnInfo.cBoxBR.SelectedItem = cBoxBR.Text;
                        VALNEVIOUtil.CloseSerialConn();
                        // The port is reopened at the new rate, so the read-back checks that the
                        // device really answers at that rate.
                        VALNEVIOUtil.OpenSerialConn(int.Parse(cBoxBR.Text), port, format);
                        answer = device1.GetBaud(address);
                    }
                    result += "Baud Rate: " + answer + "\r\n";
                }
                if (change_fmt)
                {
                    answer = device1.ChangePortFormat(address, cBoxFmt.SelectedIndex);
                    if (answer.IndexOf("Error") < 0)
                    {
                        frmConnInfo.cBoxFmt.SelectedIndex = cBoxFmt.SelectedIndex;
                        VALNEVIOUtil.CloseSerialConn();
                        // This reads ConnInfo's baud, which the baud step above may already have
                        // changed, so both changes apply together.
                        VALNEVIOUtil.OpenSerialConn(int.Parse(frmConnInfo.cBoxBR.Text), port, cBoxFmt.SelectedIndex);
                        answer = device1.GetPortFormat(address);
                    }
                    result += "Port Format: " + answer + "\r\n";
                }
                VALNEVIOUtil.CloseSerialConn();
                VALNEVIOUtil.PRB_close(this);

                // These labels are built from ConnInfo's values, so they show only the changes
                // that succeeded.
                lblAddr.Text = "Device Address: " + address;
                lblBaud.Text = "Baud Rate: " + frmConnInfo.cBoxBR.Text;
                lblFormat.Text = "Port Format: " + frmConnInfo.cBoxFmt.Text;
                // Clearing the inputs means a second Apply with no new choices returns early.
                txtAddr.Text = "";
                cBoxBR.SelectedIndex = -1;
                cBoxFmt.SelectedIndex = -1;
                MessageBox.Show(result, "ConnChange");
            }
            Mutex1.ReleaseMutex();
            Mutex1.Close();
            this.Enabled = true;
            this.BringToFront();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            VALNEVIOUtil.change_form(frmConnInfo);
            this.Hide();
            frmConnInfo.BringToFront();
        }

        private void textbox_num_only(object sender, KeyPressEventArgs e)
        {
            // Digits and control keys such as Backspace are let through.
            if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        private void ConnChange_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing this form closes the whole application.
            Application.Exit();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// txtAddr is upper-cased and limited to 4 characters, and its KeyPress handler accepts
        /// digits only.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblType = new System.Windows.Forms.Label();
            this.lblAddr = new System.Windows.Forms.Label();
            this.lblBaud = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblFormat = new System.Windows.Forms.Label();
            this.lblNewSettings = new System.Windows.Forms.Label();
            this.lblNewAddr = new System.Windows.Forms.Label();
            this.txtAddr = new System.Windows.Forms.TextBox();
            this.lblNewBR = new System.Windows.Forms.Label();
            this.cBoxBR = new System.Windows.Forms.ComboBox();
            this.lblFormat2 = new System.Windows.Forms.Label();
            this.cBoxFmt = new System.Windows.Forms.ComboBox();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblType
            // 
            this.lblType.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblType.Location = new System.Drawing.Point(32, 25);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(230, 20);
            this.lblType.TabIndex = 10;
            this.lblType.Text = "Device Type:";
            // 
            // lblAddr
            // 
            this.lblAddr.Location = new System.Drawing.Point(32, 50);
            this.lblAddr.Name = "lblAddr";
            this.lblAddr.Size = new System.Drawing.Size(230, 20);
            this.lblAddr.TabIndex = 11;
            this.lblAddr.Text = "Device Address:";
            // 
            // lblBaud
            // 
            this.lblBaud.Location = new System.Drawing.Point(32, 72);
            this.lblBaud.Name = "lblBaud";
            this.lblBaud.Size = new System.Drawing.Size(230, 20);
            this.lblBaud.TabIndex = 12;
            this.lblBaud.Text = "Baud Rate:";
            // 
            // lblPort
            // 
            this.lblPort.Location = new System.Drawing.Point(32, 94);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(230, 20);
            this.lblPort.TabIndex = 13;
            this.lblPort.Text = "Comm Port:";
            // 
            // lblFormat
            // 
            this.lblFormat.Location = new System.Drawing.Point(32, 116);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(230, 20);
            this.lblFormat.TabIndex = 14;
            this.lblFormat.Text = "Port Format:";
            // 
            // lblNewSettings
            // 
            this.lblNewSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblNewSettings.Location = new System.Drawing.Point(32, 150);
            this.lblNewSettings.Name = "lblNewSettings";
            this.lblNewSettings.Size = new System.Drawing.Size(230, 20);
            this.lblNewSettings.TabIndex = 15;
            this.lblNewSettings.Text = "New Settings:";
            // 
            // lblNewAddr
            // 
            this.lblNewAddr.Location = new System.Drawing.Point(32, 178);
            this.lblNewAddr.Name = "lblNewAddr";
            this.lblNewAddr.Size = new System.Drawing.Size(100, 20);
            this.lblNewAddr.TabIndex = 16;
            this.lblNewAddr.Text = "Address:";
            // 
            // txtAddr
            // 
            this.txtAddr.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtAddr.Location = new System.Drawing.Point(162, 175);
            this.txtAddr.MaxLength = 4;
            this.txtAddr.Name = "txtAddr";
            this.txtAddr.Size = new System.Drawing.Size(100, 20);
            this.txtAddr.TabIndex = 1;
            this.txtAddr.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textbox_num_only);
            // 
            // lblNewBR
            // 
            this.lblNewBR.Location = new System.Drawing.Point(32, 208);
            this.lblNewBR.Name = "lblNewBR";
            this.lblNewBR.Size = new System.Drawing.Size(100, 20);
            this.lblNewBR.TabIndex = 17;
            this.lblNewBR.Text = "Baud Rate:";
            // 
            // cBoxBR
            // 
            this.cBoxBR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxBR.Location = new System.Drawing.Point(162, 205);
            this.cBoxBR.Name = "cBoxBR";
            this.cBoxBR.Size = new System.Drawing.Size(100, 21);
            this.cBoxBR.TabIndex = 2;
            // 
            // lblFormat2
            // 
            this.lblFormat2.Location = new System.Drawing.Point(32, 238);
            this.lblFormat2.Name = "lblFormat2";
            this.lblFormat2.Size = new System.Drawing.Size(65, 20);
            this.lblFormat2.TabIndex = 18;
            this.lblFormat2.Text = "Port Format:";
            // 
            // cBoxFmt
            // 
            this.cBoxFmt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxFmt.Items.AddRange(new object[] {
            "8 Data, No Parity, 1 Stop",
            "7 Data, Even Parity, 2 Stop",
            "7 Data, Odd Parity, 2 Stop"});
            this.cBoxFmt.Location = new System.Drawing.Point(102, 235);
            this.cBoxFmt.Name = "cBoxFmt";
            this.cBoxFmt.Size = new System.Drawing.Size(160, 21);
            this.cBoxFmt.TabIndex = 3;
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(32, 280);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(56, 21);
            this.btnBack.TabIndex = 5;
            this.btnBack.Text = "Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(206, 280);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(56, 21);
            this.btnApply.TabIndex = 4;
            this.btnApply.Text = "Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // ConnChange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 343);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.cBoxFmt);
            this.Controls.Add(this.lblFormat2);
            this.Controls.Add(this.cBoxBR);
            this.Controls.Add(this.lblNewBR);
            this.Controls.Add(this.txtAddr);
            this.Controls.Add(this.lblNewAddr);
            this.Controls.Add(this.lblNewSettings);
            this.Controls.Add(this.lblFormat);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.lblBaud);
            this.Controls.Add(this.lblAddr);
            this.Controls.Add(this.lblType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ConnChange";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Connection Change";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnChange_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

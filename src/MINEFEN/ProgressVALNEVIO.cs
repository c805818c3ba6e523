/*
 * A small top-most window without a taskbar entry, holding a progress bar, a status label and a
 * Cancel button that starts hidden. Its controls are public so that other code can drive them. Its
 * only behaviour of its own is raising the shared cancel flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    /// <summary>
    /// Progress window shown around every serial exchange.
    /// </summary>
    public class ProgressVALNEVIO : Form
    {
        public ProgressBar progressBar1;
        public Label lblDisplay;
        public Button btnCancel;
        private System.ComponentModel.IContainer components = null;

        public ProgressVALNEVIO()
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

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblDisplay = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(236, 20);
            this.progressBar1.TabIndex = 0;
            // 
            // lblDisplay
            // 
            this.lblDisplay.Location = new System.Drawing.Point(12, 40);
            this.lblDisplay.Name = "lblDisplay";
            this.lblDisplay.Size = new System.Drawing.Size(236, 32);
            this.lblDisplay.TabIndex = 1;
            this.lblDisplay.Text = "Please wait ...";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(93, 76);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(74, 21);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ProgressVALNEVIO
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(260, 120);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblDisplay);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ProgressVALNEVIO";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VALNEVIO";
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The form takes no other action here. The flag stays set until something else clears
            // it.
            VALNEVIOUtil.user_cancel = true;
        }
    }
}

/*
 * First screen: the constructor builds one ConnInfo and links it back to this form. Start passes
 * that same instance to VALNEVIOUtil.change_form and hides this screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    /// <summary>
    /// First screen of VALNEVIO: leads to Connection Info.
    /// </summary>
    public class StartUp : Form
    {
        public ConnInfo frmConnInfo;
        private Label lblTitle;
        private Label lblDescription;
        private Button btnStart;
        private System.ComponentModel.IContainer components = null;

        public StartUp()
        {
            InitializeComponent();
            // It is created once per StartUp, so every press of Start reuses the same ConnInfo and
            // keeps its entries.
            frmConnInfo = new ConnInfo();
            frmConnInfo.frmStartUp = this;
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
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(32, 60);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(230, 30);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "VALNEVIO";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(32, 110);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(230, 80);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Test, find, configure, monitor and update satellite RF equipment over one RS-232/RS-485 port.";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(110, 280);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(74, 21);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // StartUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 343);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StartUp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "VALNEVIO";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StartUp_FormClosing);
            this.ResumeLayout(false);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            VALNEVIOUtil.change_form(frmConnInfo);
            // The screen is hidden rather than closed, because closing it would exit the
            // application.
            this.Visible = false;
            frmConnInfo.BringToFront();
        }

        private void StartUp_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.Exit();
        }
    }
}

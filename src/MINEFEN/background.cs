/*
 * Main window. It registers itself in VALNEVIOUtil.bg when constructed and, on Load, passes a new
 * StartUp screen to VALNEVIOUtil.change_form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MINEFEN
{
    /// <summary>
    /// Main window of VALNEVIO. Every screen is shown whole in panel1.
    /// </summary>
    public class background : Form
    {
        public Panel panel1;
        private System.ComponentModel.IContainer components = null;

        public background()
        {
            InitializeComponent();
            // This is assigned in the constructor, so it is already set when background_Load calls
            // change_form.
            VALNEVIOUtil.bg = this;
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(292, 343);
            this.panel1.TabIndex = 0;
            // 
            // background
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 343);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.IsMdiContainer = true;
            this.MaximizeBox = false;
            this.Name = "background";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VALNEVIO";
            this.Load += new System.EventHandler(this.background_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.background_FormClosing);
            this.ResumeLayout(false);
        }

        private void background_Load(object sender, EventArgs e)
        {
            VALNEVIOUtil.change_form(new StartUp());
        }

        private void background_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the main window ends the application.
            Application.Exit();
        }
    }
}

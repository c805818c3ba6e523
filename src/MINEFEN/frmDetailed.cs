using System.Media;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;

namespace MINEFEN
{
    /// <summary>
    /// Simple UI wrapper window for MINEFEN.
    /// </summary>
    public class frmDetailed : Form
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(292, 343);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmDetailed";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "VALNEVIO";
            this.FormClosing += new FormClosingEventHandler(this.frmDetailed_FormClosing);
            this.ControlAdded += new ControlEventHandler(this.frmDetailed_ControlAdded);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Simple constructor, just builds the components
        /// </summary>
        public frmDetailed()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The pages are built after InitializeComponent: scale them as the designer's controls are
        /// </summary>
        private void frmDetailed_ControlAdded(object sender, ControlEventArgs e)
        {
            // The factor is the current font size over the designer's 6x13; at 8x16 it is 1.33 by
            // 1.23. Each control is scaled once, when it is added.
            e.Control.Scale(new SizeF(this.CurrentAutoScaleDimensions.Width / 6F, this.CurrentAutoScaleDimensions.Height / 13F));
        }

        /// <summary>
        /// Shut down the entire app if the UI gets closed
        /// </summary>
        private void frmDetailed_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.Exit();
        }
    }
}

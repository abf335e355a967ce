/*
 * A fixed-size help window whose read-only rich text box is filled, when the form loads, with RTF
 * content taken from the embedded Help resource.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CYVENIA.Chart.Properties;
using System.IO;

namespace CYVENIA.Chart
{
    public class HelpForm : Form
    {
        private System.ComponentModel.IContainer components;

        private RichTextBox richTextBox1;

        public HelpForm()
        {
            InitializeComponent();
        }

        private void HelpForm_Load(object sender, EventArgs e)
        {
            MemoryStream memStream = new MemoryStream(Resources.Help);
            // RichText mode requires the resource to be valid RTF; otherwise LoadFile throws an
            // ArgumentException.
            richTextBox1.LoadFile(memStream, RichTextBoxStreamType.RichText);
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
            this.richTextBox1 = new RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = Color.White;
            this.richTextBox1.Cursor = Cursors.Default;
            this.richTextBox1.Dock = DockStyle.Fill;
            this.richTextBox1.Location = new Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ShowSelectionMargin = true;
            this.richTextBox1.Size = new Size(784, 562);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // HelpForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.richTextBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpForm";
            this.Text = "Справка";
            this.Load += new EventHandler(this.HelpForm_Load);
            this.ResumeLayout(false);
        }
    }
}

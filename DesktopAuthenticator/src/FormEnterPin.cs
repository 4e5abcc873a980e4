/*
 * Prompts for a PIN in a masked text box. OK copies the typed text into Pin and closes the dialog
 * with DialogResult.OK only when that text is non-empty. FriendlyName must be set before the form
 * loads, because Load builds the window title from it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DesktopAuthenticator
{
    public class FormEnterPin : Form
    {
        private string _mFriendlyName = string.Empty;

        private string _mPin = string.Empty;
        private IContainer components;
        private TextBox textBoxPIN;
        private Button buttonOK;

        public FormEnterPin()
        {
            InitializeComponent();
        }

        public string Pin {
            get { return _mPin; }
            set { _mPin = value; }
        }

        public string FriendlyName {
            get { return _mFriendlyName; }
            set { _mFriendlyName = value; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Pin is assigned before the empty check, so after a rejected attempt it reads as the
            // empty string.
            _mPin = textBoxPIN.Text;
            if (string.IsNullOrEmpty(_mPin))
            {
                MessageBox.Show("This device is PIN enabled. Please enter the valid PIN or you will not be permitted to login.");
                return;
            }

            DialogResult = DialogResult.OK;
        }

        private void frmEnterPIN_Load(object sender, EventArgs e)
        {
            // Replaces the designer title. For example, a FriendlyName of "Laptop" gives "Enter
            // PIN for Laptop".
            Text = "Enter PIN for " + _mFriendlyName;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormEnterPin));
            this.textBoxPIN = new TextBox();
            this.buttonOK = new Button();
            this.SuspendLayout();
            // 
            // textBoxPIN
            // 
            this.textBoxPIN.Font = new Font("Verdana", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.textBoxPIN.Location = new Point(17, 28);
            this.textBoxPIN.Name = "textBoxPIN";
            this.textBoxPIN.Size = new Size(108, 31);
            this.textBoxPIN.TabIndex = 1;
            this.textBoxPIN.UseSystemPasswordChar = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Font = new Font("Verdana", 14.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonOK.Location = new Point(138, 28);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(92, 34);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += buttonOK_Click;
            // 
            // frmEnterPIN
            // 
            this.AutoScaleDimensions = new SizeF(18F, 35F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(250, 86);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxPIN);
            this.Font = new Font("Verdana", 21.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(9, 8, 9, 8);
            this.Name = "frmEnterPIN";
            this.ShowInTaskbar = false;
            this.Text = "Enter Your PIN";
            this.Load += frmEnterPIN_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

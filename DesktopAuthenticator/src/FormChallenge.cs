/*
 * Asks the user for a server code and checks that its length matches MOtpLength. A code of the
 * right length goes to MFormMain.VerifyServerChallenge, and a confirmed code closes the dialog
 * with OK. Cancel closes it with Cancel. Callers must set MOtpLength before the form loads,
 * because Load sizes the box and the label from it, and MFormMain must be set before OK is
 * pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DesktopAuthenticator
{
    public class FormChallenge : Form
    {
        public FormMain MFormMain;
        public string MServerCode = "";
        public short MOtpLength;
        private IContainer components;
        private Label label1;
        private TextBox textBoxServerCode;
        private Button buttonOK;
        private Button button1;
        private Label labelOTPDigits;

        public FormChallenge()
        {
            InitializeComponent();
            // Clears the sample text that InitializeComponent puts in the box.
            textBoxServerCode.Text = string.Empty;
        }

        private void frmChallenge_Load(object sender, EventArgs e)
        {
            // A MaxLength of 0 means no limit, so if MOtpLength stays 0 the box is unbounded and
            // only an empty entry passes the OK length check.
            textBoxServerCode.MaxLength = MOtpLength;
            labelOTPDigits.Text = "(" + MOtpLength + " digits)";
        }

        private void button1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Stored before any check, so MServerCode holds the last entry even when that entry is
            // rejected.
            MServerCode = textBoxServerCode.Text;
            if (textBoxServerCode.Text.Length != MOtpLength)
            {
                MessageBox.Show("The Server Code you entered is not " + MOtpLength + " digits");
                return;
            }
            // A failed verification leaves DialogResult unset, so the dialog stays open for
            // another try.
            if (MFormMain.VerifyServerChallenge(MServerCode))
            {
                MessageBox.Show("Server has been confirmed.", "Server Authentication", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                DialogResult = DialogResult.OK;
            }
            else
                MessageBox.Show("Server has been NOT confirmed. Try again.", "Server Authentication", MessageBoxButtons.OK, MessageBoxIcon.Hand);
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormChallenge));
            this.label1 = new Label();
            this.textBoxServerCode = new TextBox();
            this.buttonOK = new Button();
            this.button1 = new Button();
            this.labelOTPDigits = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Verdana", 21.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(12, 28);
            this.label1.Name = "label1";
            this.label1.Size = new Size(206, 35);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server Code:";
            // 
            // textBoxServerCode
            // 
            this.textBoxServerCode.Font = new Font("Verdana", 21.75F);
            this.textBoxServerCode.Location = new Point(224, 25);
            this.textBoxServerCode.Name = "textBoxServerCode";
            this.textBoxServerCode.Size = new Size(188, 43);
            this.textBoxServerCode.TabIndex = 2;
            this.textBoxServerCode.Text = "1234567890";
            // 
            // buttonOK
            // 
            this.buttonOK.Font = new Font("Verdana", 21.75F);
            this.buttonOK.Location = new Point(191, 91);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(106, 44);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += buttonOK_Click;
            // 
            // button1
            // 
            this.button1.Font = new Font("Verdana", 21.75F);
            this.button1.Location = new Point(303, 91);
            this.button1.Name = "button1";
            this.button1.Size = new Size(134, 44);
            this.button1.TabIndex = 1;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += button1_Click;
            // 
            // labelOTPDigits
            // 
            this.labelOTPDigits.AutoSize = true;
            this.labelOTPDigits.BackColor = Color.White;
            this.labelOTPDigits.Font = new Font("Verdana", 21.75F);
            this.labelOTPDigits.Location = new Point(418, 28);
            this.labelOTPDigits.Name = "labelOTPDigits";
            this.labelOTPDigits.Size = new Size(103, 35);
            this.labelOTPDigits.TabIndex = 3;
            this.labelOTPDigits.Text = "label2";
            // 
            // frmChallenge
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(588, 158);
            this.Controls.Add(this.labelOTPDigits);
            this.Controls.Add(this.textBoxServerCode);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "frmChallenge";
            this.ShowInTaskbar = false;
            this.Text = "Verify Server Identity";
            this.Load += frmChallenge_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

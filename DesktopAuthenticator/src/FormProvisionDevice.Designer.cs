namespace DesktopAuthenticator
{
    partial class FormProvisionDevice
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProvisionDevice));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxProvisionServer = new System.Windows.Forms.ComboBox();
            this.textBoxDeviceCode = new System.Windows.Forms.TextBox();
            this.textBoxFriendlyName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.labelAuthServer = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxProvisionServer);
            this.groupBox1.Controls.Add(this.textBoxDeviceCode);
            this.groupBox1.Controls.Add(this.textBoxFriendlyName);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.labelAuthServer);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(21, 20);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(577, 122);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Token Settings";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // comboBoxProvisionServer
            // 
            this.comboBoxProvisionServer.FormattingEnabled = true;
            this.comboBoxProvisionServer.Location = new System.Drawing.Point(156, 82);
            this.comboBoxProvisionServer.Name = "comboBoxProvisionServer";
            this.comboBoxProvisionServer.Size = new System.Drawing.Size(403, 26);
            this.comboBoxProvisionServer.TabIndex = 5;
            // 
            // textBoxDeviceCode
            // 
            this.textBoxDeviceCode.Location = new System.Drawing.Point(156, 53);
            this.textBoxDeviceCode.Name = "textBoxDeviceCode";
            this.textBoxDeviceCode.Size = new System.Drawing.Size(353, 27);
            this.textBoxDeviceCode.TabIndex = 3;
            this.textBoxDeviceCode.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
            // 
            // textBoxFriendlyName
            // 
            this.textBoxFriendlyName.Location = new System.Drawing.Point(156, 24);
            this.textBoxFriendlyName.Name = "textBoxFriendlyName";
            this.textBoxFriendlyName.Size = new System.Drawing.Size(210, 27);
            this.textBoxFriendlyName.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(21, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(142, 20);
            this.label4.TabIndex = 0;
            this.label4.Text = "Friendly Name:";
            // 
            // labelAuthServer
            // 
            this.labelAuthServer.AutoSize = true;
            this.labelAuthServer.Location = new System.Drawing.Point(22, 88);
            this.labelAuthServer.Name = "labelAuthServer";
            this.labelAuthServer.Size = new System.Drawing.Size(178, 20);
            this.labelAuthServer.TabIndex = 0;
            this.labelAuthServer.Text = "ExampleAuth Server:";
            this.labelAuthServer.Click += new System.EventHandler(this.label2_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 20);
            this.label3.TabIndex = 0;
            this.label3.Text = "Token Id:";
            this.label3.Click += new System.EventHandler(this.label2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(255, 158);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(90, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Activate";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FormProvisionDevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(620, 196);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormProvisionDevice";
            this.ShowInTaskbar = false;
            this.Text = "Activate Token";
            this.Load += new System.EventHandler(this.frmProvisionDevice_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBoxDeviceCode;
        private System.Windows.Forms.Label labelAuthServer;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxFriendlyName;
        private System.Windows.Forms.ComboBox comboBoxProvisionServer;
    }
}

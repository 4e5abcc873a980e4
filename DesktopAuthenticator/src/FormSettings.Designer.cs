namespace DesktopAuthenticator
{
    partial class FormSettings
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxLabelColor = new System.Windows.Forms.ComboBox();
            this.comboBoxCountdownColor = new System.Windows.Forms.ComboBox();
            this.comboBoxCountdownWaitColor = new System.Windows.Forms.ComboBox();
            this.checkBoxStartMinimized = new System.Windows.Forms.CheckBox();
            this.labelLabelColor = new System.Windows.Forms.Label();
            this.labelCountdownColor = new System.Windows.Forms.Label();
            this.labelCountdownWaitColor = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBoxLabelColor);
            this.groupBox1.Controls.Add(this.comboBoxCountdownColor);
            this.groupBox1.Controls.Add(this.comboBoxCountdownWaitColor);
            this.groupBox1.Controls.Add(this.checkBoxStartMinimized);
            this.groupBox1.Controls.Add(this.labelLabelColor);
            this.groupBox1.Controls.Add(this.labelCountdownColor);
            this.groupBox1.Controls.Add(this.labelCountdownWaitColor);
            this.groupBox1.Location = new System.Drawing.Point(21, 20);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(420, 150);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings";
            // 
            // labelLabelColor
            // 
            this.labelLabelColor.AutoSize = true;
            this.labelLabelColor.Location = new System.Drawing.Point(21, 31);
            this.labelLabelColor.Name = "labelLabelColor";
            this.labelLabelColor.Text = "Text Color:";
            // 
            // comboBoxLabelColor
            // 
            this.comboBoxLabelColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLabelColor.Location = new System.Drawing.Point(200, 24);
            this.comboBoxLabelColor.Name = "comboBoxLabelColor";
            this.comboBoxLabelColor.Size = new System.Drawing.Size(200, 26);
            this.comboBoxLabelColor.TabIndex = 1;
            // 
            // labelCountdownColor
            // 
            this.labelCountdownColor.AutoSize = true;
            this.labelCountdownColor.Location = new System.Drawing.Point(21, 61);
            this.labelCountdownColor.Name = "labelCountdownColor";
            this.labelCountdownColor.Text = "Countdown Color:";
            // 
            // comboBoxCountdownColor
            // 
            this.comboBoxCountdownColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCountdownColor.Location = new System.Drawing.Point(200, 54);
            this.comboBoxCountdownColor.Name = "comboBoxCountdownColor";
            this.comboBoxCountdownColor.Size = new System.Drawing.Size(200, 26);
            this.comboBoxCountdownColor.TabIndex = 2;
            // 
            // labelCountdownWaitColor
            // 
            this.labelCountdownWaitColor.AutoSize = true;
            this.labelCountdownWaitColor.Location = new System.Drawing.Point(21, 91);
            this.labelCountdownWaitColor.Name = "labelCountdownWaitColor";
            this.labelCountdownWaitColor.Text = "Wait Color:";
            // 
            // comboBoxCountdownWaitColor
            // 
            this.comboBoxCountdownWaitColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCountdownWaitColor.Location = new System.Drawing.Point(200, 84);
            this.comboBoxCountdownWaitColor.Name = "comboBoxCountdownWaitColor";
            this.comboBoxCountdownWaitColor.Size = new System.Drawing.Size(200, 26);
            this.comboBoxCountdownWaitColor.TabIndex = 3;
            // 
            // checkBoxStartMinimized
            // 
            this.checkBoxStartMinimized.AutoSize = true;
            this.checkBoxStartMinimized.Location = new System.Drawing.Point(24, 118);
            this.checkBoxStartMinimized.Name = "checkBoxStartMinimized";
            this.checkBoxStartMinimized.TabIndex = 4;
            this.checkBoxStartMinimized.Text = "Start Minimized";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(130, 185);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 30);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(240, 185);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(90, 30);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(462, 230);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FormSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox comboBoxLabelColor;
        private System.Windows.Forms.ComboBox comboBoxCountdownColor;
        private System.Windows.Forms.ComboBox comboBoxCountdownWaitColor;
        private System.Windows.Forms.CheckBox checkBoxStartMinimized;
        private System.Windows.Forms.Label labelLabelColor;
        private System.Windows.Forms.Label labelCountdownColor;
        private System.Windows.Forms.Label labelCountdownWaitColor;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}

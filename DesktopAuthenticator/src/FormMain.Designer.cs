namespace DesktopAuthenticator
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.labelOTP = new System.Windows.Forms.Label();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.linkSetUp = new System.Windows.Forms.LinkLabel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.labelCountdown = new System.Windows.Forms.Label();
            this.labelTimeCounter = new System.Windows.Forms.Label();
            this.labelUnixTime = new System.Windows.Forms.Label();
            this.linkLabelValidateServerCode = new System.Windows.Forms.LinkLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabelSite = new System.Windows.Forms.ToolStripLabel();
            this.toolStripCurrentDevice = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButtonAddDevice = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonNewEventOTP = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonCopyOTP = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabelServerCode = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxServerCode = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonValidateServerCode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripCompanyName = new System.Windows.Forms.ToolStripLabel();
            this.labelReverseCountDown = new System.Windows.Forms.Label();
            this.labelRealCountdown = new System.Windows.Forms.Label();
            this.lblUnixLocalTime = new System.Windows.Forms.Label();
            this.contextMenuTray.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipText = "PelreZa Desktop Authenticator";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuTray;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "PelreZa Desktop Authenticator";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuTray
            // 
            this.contextMenuTray.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripClose,
            this.toolStripRestore});
            this.contextMenuTray.Name = "contextMenuStrip1";
            this.contextMenuTray.Size = new System.Drawing.Size(129, 52);
            this.contextMenuTray.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTray_Opening);
            // 
            // toolStripClose
            // 
            this.toolStripClose.Name = "toolStripClose";
            this.toolStripClose.Size = new System.Drawing.Size(128, 24);
            this.toolStripClose.Text = "Close";
            this.toolStripClose.Click += new System.EventHandler(this.toolStripClose_Click);
            // 
            // toolStripRestore
            // 
            this.toolStripRestore.Name = "toolStripRestore";
            this.toolStripRestore.Size = new System.Drawing.Size(128, 24);
            this.toolStripRestore.Text = "Restore";
            this.toolStripRestore.Click += new System.EventHandler(this.toolStripRestore_Click);
            // 
            // labelOTP
            // 
            this.labelOTP.BackColor = System.Drawing.Color.Transparent;
            this.labelOTP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.labelOTP.Font = new System.Drawing.Font("Verdana", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOTP.ForeColor = System.Drawing.Color.Black;
            this.labelOTP.Location = new System.Drawing.Point(227, 55);
            this.labelOTP.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.labelOTP.MaximumSize = new System.Drawing.Size(2399, 538);
            this.labelOTP.Name = "labelOTP";
            this.labelOTP.Size = new System.Drawing.Size(311, 38);
            this.labelOTP.TabIndex = 2;
            this.labelOTP.Text = "12345678";
            this.labelOTP.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.buttonRefresh.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRefresh.Location = new System.Drawing.Point(388, 211);
            this.buttonRefresh.Margin = new System.Windows.Forms.Padding(8);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(99, 76);
            this.buttonRefresh.TabIndex = 3;
            this.buttonRefresh.Text = "Next Code";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Visible = false;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 147);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(754, 26);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.statusStrip1_ItemClicked);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.BackColor = System.Drawing.Color.Transparent;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(151, 20);
            this.toolStripStatusLabel2.Text = "toolStripStatusLabel2";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripStatusLabel1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 2);
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(84, 17);
            this.toolStripStatusLabel1.Text = "Connecting.....";
            // 
            // linkSetUp
            // 
            this.linkSetUp.AutoSize = true;
            this.linkSetUp.BackColor = System.Drawing.Color.Transparent;
            this.linkSetUp.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkSetUp.Location = new System.Drawing.Point(12, 264);
            this.linkSetUp.Name = "linkSetUp";
            this.linkSetUp.Size = new System.Drawing.Size(105, 29);
            this.linkSetUp.TabIndex = 5;
            this.linkSetUp.TabStop = true;
            this.linkSetUp.Text = "Options";
            this.linkSetUp.Visible = false;
            this.linkSetUp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSetUp_LinkClicked);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel1.Location = new System.Drawing.Point(112, 264);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(129, 29);
            this.linkLabel1.TabIndex = 5;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Copy OTP";
            this.linkLabel1.Visible = false;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkCopy_LinkClicked);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // labelCountdown
            // 
            this.labelCountdown.BackColor = System.Drawing.Color.Transparent;
            this.labelCountdown.Font = new System.Drawing.Font("Verdana", 27.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelCountdown.ForeColor = System.Drawing.Color.White;
            this.labelCountdown.Location = new System.Drawing.Point(303, 96);
            this.labelCountdown.Name = "labelCountdown";
            this.labelCountdown.Size = new System.Drawing.Size(156, 51);
            this.labelCountdown.TabIndex = 6;
            this.labelCountdown.Text = "3";
            this.labelCountdown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelCountdown.Click += new System.EventHandler(this.labelCountdown_Click);
            // 
            // labelTimeCounter
            // 
            this.labelTimeCounter.AutoSize = true;
            this.labelTimeCounter.Location = new System.Drawing.Point(430, 165);
            this.labelTimeCounter.Name = "labelTimeCounter";
            this.labelTimeCounter.Size = new System.Drawing.Size(345, 45);
            this.labelTimeCounter.TabIndex = 7;
            this.labelTimeCounter.Text = "labelTimeCounter";
            // 
            // labelUnixTime
            // 
            this.labelUnixTime.AutoSize = true;
            this.labelUnixTime.Location = new System.Drawing.Point(12, 55);
            this.labelUnixTime.Name = "labelUnixTime";
            this.labelUnixTime.Size = new System.Drawing.Size(236, 45);
            this.labelUnixTime.TabIndex = 7;
            this.labelUnixTime.Text = "lblUnixTime";
            // 
            // linkLabelValidateServerCode
            // 
            this.linkLabelValidateServerCode.AutoSize = true;
            this.linkLabelValidateServerCode.BackColor = System.Drawing.Color.Transparent;
            this.linkLabelValidateServerCode.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelValidateServerCode.Location = new System.Drawing.Point(221, 265);
            this.linkLabelValidateServerCode.Name = "linkLabelValidateServerCode";
            this.linkLabelValidateServerCode.Size = new System.Drawing.Size(192, 29);
            this.linkLabelValidateServerCode.TabIndex = 5;
            this.linkLabelValidateServerCode.TabStop = true;
            this.linkLabelValidateServerCode.Text = "Validate Server";
            this.linkLabelValidateServerCode.Visible = false;
            this.linkLabelValidateServerCode.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelValidateServerCode_LinkClicked);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelSite,
            this.toolStripCurrentDevice,
            this.toolStripButtonAddDevice,
            this.toolStripButtonEdit,
            this.toolStripButtonDelete,
            this.toolStripSeparator1,
            this.toolStripButtonNewEventOTP,
            this.toolStripSeparator2,
            this.toolStripButtonCopyOTP,
            this.toolStripSeparator3,
            this.toolStripLabelServerCode,
            this.toolStripTextBoxServerCode,
            this.toolStripButtonValidateServerCode,
            this.toolStripSeparator4,
            this.toolStripCompanyName});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(754, 28);
            this.toolStrip1.TabIndex = 8;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabelSite
            // 
            this.toolStripLabelSite.Name = "toolStripLabelSite";
            this.toolStripLabelSite.Size = new System.Drawing.Size(37, 25);
            this.toolStripLabelSite.Text = "Site:";
            // 
            // toolStripCurrentDevice
            // 
            this.toolStripCurrentDevice.Name = "toolStripCurrentDevice";
            this.toolStripCurrentDevice.Size = new System.Drawing.Size(250, 28);
            this.toolStripCurrentDevice.Sorted = true;
            this.toolStripCurrentDevice.SelectedIndexChanged += new System.EventHandler(this.toolStripCurrentDevice_SelectedIndexChanged);
            // 
            // toolStripButtonAddDevice
            // 
            this.toolStripButtonAddDevice.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddDevice.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonAddDevice.Image")));
            this.toolStripButtonAddDevice.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAddDevice.Name = "toolStripButtonAddDevice";
            this.toolStripButtonAddDevice.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonAddDevice.Text = "Add";
            this.toolStripButtonAddDevice.Click += new System.EventHandler(this.toolStripButtonAddDevice_Click);
            // 
            // toolStripButtonEdit
            // 
            this.toolStripButtonEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonEdit.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonEdit.Image")));
            this.toolStripButtonEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonEdit.Name = "toolStripButtonEdit";
            this.toolStripButtonEdit.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonEdit.Text = "toolStripButton1";
            this.toolStripButtonEdit.ToolTipText = "Edit ";
            this.toolStripButtonEdit.Click += new System.EventHandler(this.toolStripButtonEdit_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonDelete.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonDelete.Image")));
            this.toolStripButtonDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonDelete.Text = "toolStripButton2";
            this.toolStripButtonDelete.ToolTipText = "Delete ";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripButtonNewEventOTP
            // 
            this.toolStripButtonNewEventOTP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonNewEventOTP.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNewEventOTP.Image")));
            this.toolStripButtonNewEventOTP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonNewEventOTP.Name = "toolStripButtonNewEventOTP";
            this.toolStripButtonNewEventOTP.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonNewEventOTP.Text = "toolStripButton3";
            this.toolStripButtonNewEventOTP.ToolTipText = "Get A New Event Password";
            this.toolStripButtonNewEventOTP.Click += new System.EventHandler(this.toolStripButtonNewEventOTP_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripButtonCopyOTP
            // 
            this.toolStripButtonCopyOTP.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonCopyOTP.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCopyOTP.Image")));
            this.toolStripButtonCopyOTP.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonCopyOTP.Name = "toolStripButtonCopyOTP";
            this.toolStripButtonCopyOTP.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonCopyOTP.Text = "toolStripButton3";
            this.toolStripButtonCopyOTP.ToolTipText = "Copy Password To Clipboard";
            this.toolStripButtonCopyOTP.Click += new System.EventHandler(this.toolStripButtonCopyOTP_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripLabelServerCode
            // 
            this.toolStripLabelServerCode.Name = "toolStripLabelServerCode";
            this.toolStripLabelServerCode.Size = new System.Drawing.Size(88, 25);
            this.toolStripLabelServerCode.Text = "ServerCode:";
            // 
            // toolStripTextBoxServerCode
            // 
            this.toolStripTextBoxServerCode.Name = "toolStripTextBoxServerCode";
            this.toolStripTextBoxServerCode.Size = new System.Drawing.Size(100, 28);
            this.toolStripTextBoxServerCode.TextBox.MinimumSize = new System.Drawing.Size(100, 0);
            // 
            // toolStripButtonValidateServerCode
            // 
            this.toolStripButtonValidateServerCode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonValidateServerCode.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonValidateServerCode.Image")));
            this.toolStripButtonValidateServerCode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonValidateServerCode.Name = "toolStripButtonValidateServerCode";
            this.toolStripButtonValidateServerCode.Size = new System.Drawing.Size(29, 25);
            this.toolStripButtonValidateServerCode.Text = "toolStripButton3";
            this.toolStripButtonValidateServerCode.ToolTipText = "Validate Server Code";
            this.toolStripButtonValidateServerCode.Click += new System.EventHandler(this.toolStripButtonValidateServerCode_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
            // 
            // toolStripCompanyName
            // 
            this.toolStripCompanyName.Name = "toolStripCompanyName";
            this.toolStripCompanyName.Size = new System.Drawing.Size(134, 20);
            this.toolStripCompanyName.Text = "PelreZa Security";
            // 
            // labelReverseCountDown
            // 
            this.labelReverseCountDown.AutoSize = true;
            this.labelReverseCountDown.Location = new System.Drawing.Point(12, 162);
            this.labelReverseCountDown.Name = "labelReverseCountDown";
            this.labelReverseCountDown.Size = new System.Drawing.Size(468, 45);
            this.labelReverseCountDown.TabIndex = 7;
            this.labelReverseCountDown.Text = "labelReverseCountDown";
            // 
            // labelRealCountdown
            // 
            this.labelRealCountdown.AutoSize = true;
            this.labelRealCountdown.Location = new System.Drawing.Point(12, 108);
            this.labelRealCountdown.Name = "labelRealCountdown";
            this.labelRealCountdown.Size = new System.Drawing.Size(393, 45);
            this.labelRealCountdown.TabIndex = 7;
            this.labelRealCountdown.Text = "labelRealCountdown";
            // 
            // lblUnixLocalTime
            // 
            this.lblUnixLocalTime.AutoSize = true;
            this.lblUnixLocalTime.Location = new System.Drawing.Point(478, 55);
            this.lblUnixLocalTime.Name = "lblUnixLocalTime";
            this.lblUnixLocalTime.Size = new System.Drawing.Size(330, 45);
            this.lblUnixLocalTime.TabIndex = 7;
            this.lblUnixLocalTime.Text = "lblUnixLocalTime";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(18F, 35F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(754, 173);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.labelUnixTime);
            this.Controls.Add(this.lblUnixLocalTime);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.labelReverseCountDown);
            this.Controls.Add(this.labelTimeCounter);
            this.Controls.Add(this.linkSetUp);
            this.Controls.Add(this.linkLabelValidateServerCode);
            this.Controls.Add(this.labelRealCountdown);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.labelCountdown);
            this.Controls.Add(this.labelOTP);
            this.Font = new System.Drawing.Font("Verdana", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(8);
            this.Name = "FormMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "PelreZa Desktop Authenticator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.contextMenuTray.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
  
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuTray;
        private System.Windows.Forms.ToolStripMenuItem toolStripClose;
        private System.Windows.Forms.ToolStripMenuItem toolStripRestore;
        private System.Windows.Forms.Label labelOTP;
        private System.Windows.Forms.Button buttonRefresh;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.LinkLabel linkSetUp;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelCountdown;
        private System.Windows.Forms.Label labelTimeCounter;
        private System.Windows.Forms.Label labelUnixTime;
        private System.Windows.Forms.LinkLabel linkLabelValidateServerCode;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox toolStripCurrentDevice;
        private System.Windows.Forms.ToolStripButton toolStripButtonAddDevice;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButtonNewEventOTP;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabelServerCode;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxServerCode;
        private System.Windows.Forms.ToolStripButton toolStripButtonValidateServerCode;
        private System.Windows.Forms.ToolStripButton toolStripButtonCopyOTP;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        internal System.Windows.Forms.ToolStripButton toolStripButtonEdit;
        private System.Windows.Forms.ToolStripLabel toolStripLabelSite;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripLabel toolStripCompanyName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.Label labelReverseCountDown;
        private System.Windows.Forms.Label labelRealCountdown;
        private System.Windows.Forms.Label lblUnixLocalTime;
    }
}

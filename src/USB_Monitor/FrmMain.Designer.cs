namespace USB_Monitor
{
    partial class FrmMain
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.Btn_Clear = new System.Windows.Forms.Button();
            this.Txt_Read = new System.Windows.Forms.TextBox();
            this.Btn_Send = new System.Windows.Forms.Button();
            this.Txt_Send = new System.Windows.Forms.TextBox();
            this.Txt_USBPrinter = new System.Windows.Forms.TextBox();
            this.Btn_SendFile = new System.Windows.Forms.Button();
            this.Cbo_Cmd = new System.Windows.Forms.ComboBox();
            this.Grp_UsbStr = new System.Windows.Forms.GroupBox();
            this.Btn_Net_Scan = new System.Windows.Forms.Button();
            this.Btn_Net_Connect = new System.Windows.Forms.Button();
            this.Num_Port = new System.Windows.Forms.NumericUpDown();
            this.Lbl_Port = new System.Windows.Forms.Label();
            this.Txt_IP = new System.Windows.Forms.TextBox();
            this.Lbl_BaudRate = new System.Windows.Forms.Label();
            this.Cbo_BaudRate = new System.Windows.Forms.ComboBox();
            this.Cbo_COM = new System.Windows.Forms.ComboBox();
            this.Rbtn_NET = new System.Windows.Forms.RadioButton();
            this.Rbtn_COM = new System.Windows.Forms.RadioButton();
            this.Rbtn_USB = new System.Windows.Forms.RadioButton();
            this.Btn_FindPrinter = new System.Windows.Forms.Button();
            this.Grp_Send = new System.Windows.Forms.GroupBox();
            this.Grp_Read = new System.Windows.Forms.GroupBox();
            this.Lbl_DataRead = new System.Windows.Forms.Label();
            this.Chk_ShowReply = new System.Windows.Forms.CheckBox();
            this.Btn_ChangeLogName = new System.Windows.Forms.Button();
            this.Btn_Log = new System.Windows.Forms.Button();
            this.Timer_ReadData = new System.Windows.Forms.Timer(this.components);
            this.mMenu = new System.Windows.Forms.MenuStrip();
            this.mi_Lang = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Lang_English = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Lang_Cht = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Lang_Chs = new System.Windows.Forms.ToolStripMenuItem();
            this.Grp_BurnIn = new System.Windows.Forms.GroupBox();
            this.Num_BurnIn_Time = new System.Windows.Forms.NumericUpDown();
            this.Lbl_BurnIn_Time = new System.Windows.Forms.Label();
            this.Lbl_BurnIn_Msg = new System.Windows.Forms.Label();
            this.Btn_BurnIn_Stop = new System.Windows.Forms.Button();
            this.Btn_BurnIn_Start = new System.Windows.Forms.Button();
            this.Grp_UsbStr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Num_Port)).BeginInit();
            this.Grp_Send.SuspendLayout();
            this.Grp_Read.SuspendLayout();
            this.mMenu.SuspendLayout();
            this.Grp_BurnIn.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Num_BurnIn_Time)).BeginInit();
            this.SuspendLayout();
            // 
            // Btn_Clear
            // 
            resources.ApplyResources(this.Btn_Clear, "Btn_Clear");
            this.Btn_Clear.Name = "Btn_Clear";
            this.Btn_Clear.UseVisualStyleBackColor = true;
            this.Btn_Clear.Click += new System.EventHandler(this.Btn_Clear_Click);
            // 
            // Txt_Read
            // 
            resources.ApplyResources(this.Txt_Read, "Txt_Read");
            this.Txt_Read.Name = "Txt_Read";
            // 
            // Btn_Send
            // 
            resources.ApplyResources(this.Btn_Send, "Btn_Send");
            this.Btn_Send.Name = "Btn_Send";
            this.Btn_Send.UseVisualStyleBackColor = true;
            this.Btn_Send.Click += new System.EventHandler(this.Btn_Send_Click);
            // 
            // Txt_Send
            // 
            resources.ApplyResources(this.Txt_Send, "Txt_Send");
            this.Txt_Send.Name = "Txt_Send";
            // 
            // Txt_USBPrinter
            // 
            resources.ApplyResources(this.Txt_USBPrinter, "Txt_USBPrinter");
            this.Txt_USBPrinter.BackColor = System.Drawing.SystemColors.Info;
            this.Txt_USBPrinter.Name = "Txt_USBPrinter";
            this.Txt_USBPrinter.ReadOnly = true;
            // 
            // Btn_SendFile
            // 
            resources.ApplyResources(this.Btn_SendFile, "Btn_SendFile");
            this.Btn_SendFile.Name = "Btn_SendFile";
            this.Btn_SendFile.UseVisualStyleBackColor = true;
            this.Btn_SendFile.Click += new System.EventHandler(this.Btn_SendFile_Click);
            // 
            // Cbo_Cmd
            // 
            resources.ApplyResources(this.Cbo_Cmd, "Cbo_Cmd");
            this.Cbo_Cmd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Cbo_Cmd.FormattingEnabled = true;
            this.Cbo_Cmd.Items.AddRange(new object[] {
            resources.GetString("Cbo_Cmd.Items"),
            resources.GetString("Cbo_Cmd.Items1"),
            resources.GetString("Cbo_Cmd.Items2"),
            resources.GetString("Cbo_Cmd.Items3"),
            resources.GetString("Cbo_Cmd.Items4"),
            resources.GetString("Cbo_Cmd.Items5"),
            resources.GetString("Cbo_Cmd.Items6"),
            resources.GetString("Cbo_Cmd.Items7"),
            resources.GetString("Cbo_Cmd.Items8"),
            resources.GetString("Cbo_Cmd.Items9")});
            this.Cbo_Cmd.Name = "Cbo_Cmd";
            this.Cbo_Cmd.SelectedIndexChanged += new System.EventHandler(this.Cbo_Cmd_SelectedIndexChanged);
            // 
            // Grp_UsbStr
            // 
            resources.ApplyResources(this.Grp_UsbStr, "Grp_UsbStr");
            this.Grp_UsbStr.Controls.Add(this.Btn_Net_Scan);
            this.Grp_UsbStr.Controls.Add(this.Btn_Net_Connect);
            this.Grp_UsbStr.Controls.Add(this.Num_Port);
            this.Grp_UsbStr.Controls.Add(this.Lbl_Port);
            this.Grp_UsbStr.Controls.Add(this.Txt_IP);
            this.Grp_UsbStr.Controls.Add(this.Lbl_BaudRate);
            this.Grp_UsbStr.Controls.Add(this.Cbo_BaudRate);
            this.Grp_UsbStr.Controls.Add(this.Cbo_COM);
            this.Grp_UsbStr.Controls.Add(this.Rbtn_NET);
            this.Grp_UsbStr.Controls.Add(this.Rbtn_COM);
            this.Grp_UsbStr.Controls.Add(this.Rbtn_USB);
            this.Grp_UsbStr.Controls.Add(this.Btn_FindPrinter);
            this.Grp_UsbStr.Controls.Add(this.Txt_USBPrinter);
            this.Grp_UsbStr.Name = "Grp_UsbStr";
            this.Grp_UsbStr.TabStop = false;
            // 
            // Btn_Net_Scan
            // 
            resources.ApplyResources(this.Btn_Net_Scan, "Btn_Net_Scan");
            this.Btn_Net_Scan.Name = "Btn_Net_Scan";
            this.Btn_Net_Scan.UseVisualStyleBackColor = true;
            this.Btn_Net_Scan.Click += new System.EventHandler(this.Btn_Net_Scan_Click);
            // 
            // Btn_Net_Connect
            // 
            resources.ApplyResources(this.Btn_Net_Connect, "Btn_Net_Connect");
            this.Btn_Net_Connect.Name = "Btn_Net_Connect";
            this.Btn_Net_Connect.UseVisualStyleBackColor = true;
            this.Btn_Net_Connect.Click += new System.EventHandler(this.Btn_Net_Connect_Click);
            // 
            // Num_Port
            // 
            resources.ApplyResources(this.Num_Port, "Num_Port");
            this.Num_Port.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.Num_Port.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Num_Port.Name = "Num_Port";
            this.Num_Port.Value = new decimal(new int[] {
            9100,
            0,
            0,
            0});
            this.Num_Port.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Num_Port_KeyDown);
            // 
            // Lbl_Port
            // 
            resources.ApplyResources(this.Lbl_Port, "Lbl_Port");
            this.Lbl_Port.Name = "Lbl_Port";
            // 
            // Txt_IP
            // 
            resources.ApplyResources(this.Txt_IP, "Txt_IP");
            this.Txt_IP.Name = "Txt_IP";
            this.Txt_IP.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Txt_IP_KeyDown);
            // 
            // Lbl_BaudRate
            // 
            resources.ApplyResources(this.Lbl_BaudRate, "Lbl_BaudRate");
            this.Lbl_BaudRate.Name = "Lbl_BaudRate";
            // 
            // Cbo_BaudRate
            // 
            this.Cbo_BaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Cbo_BaudRate.FormattingEnabled = true;
            this.Cbo_BaudRate.Items.AddRange(new object[] {
            resources.GetString("Cbo_BaudRate.Items"),
            resources.GetString("Cbo_BaudRate.Items1"),
            resources.GetString("Cbo_BaudRate.Items2"),
            resources.GetString("Cbo_BaudRate.Items3"),
            resources.GetString("Cbo_BaudRate.Items4"),
            resources.GetString("Cbo_BaudRate.Items5")});
            resources.ApplyResources(this.Cbo_BaudRate, "Cbo_BaudRate");
            this.Cbo_BaudRate.Name = "Cbo_BaudRate";
            this.Cbo_BaudRate.SelectedIndexChanged += new System.EventHandler(this.Cbo_BaudRate_SelectedIndexChanged);
            // 
            // Cbo_COM
            // 
            this.Cbo_COM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Cbo_COM.FormattingEnabled = true;
            resources.ApplyResources(this.Cbo_COM, "Cbo_COM");
            this.Cbo_COM.Name = "Cbo_COM";
            this.Cbo_COM.SelectedIndexChanged += new System.EventHandler(this.Cbo_COM_SelectedIndexChanged);
            // 
            // Rbtn_NET
            // 
            resources.ApplyResources(this.Rbtn_NET, "Rbtn_NET");
            this.Rbtn_NET.Name = "Rbtn_NET";
            this.Rbtn_NET.UseVisualStyleBackColor = true;
            this.Rbtn_NET.Click += new System.EventHandler(this.Rbtn_NET_Click);
            // 
            // Rbtn_COM
            // 
            resources.ApplyResources(this.Rbtn_COM, "Rbtn_COM");
            this.Rbtn_COM.Name = "Rbtn_COM";
            this.Rbtn_COM.UseVisualStyleBackColor = true;
            this.Rbtn_COM.Click += new System.EventHandler(this.Rbtn_COM_Click);
            // 
            // Rbtn_USB
            // 
            resources.ApplyResources(this.Rbtn_USB, "Rbtn_USB");
            this.Rbtn_USB.Checked = true;
            this.Rbtn_USB.Name = "Rbtn_USB";
            this.Rbtn_USB.TabStop = true;
            this.Rbtn_USB.UseVisualStyleBackColor = true;
            this.Rbtn_USB.Click += new System.EventHandler(this.Rbtn_USB_Click);
            // 
            // Btn_FindPrinter
            // 
            resources.ApplyResources(this.Btn_FindPrinter, "Btn_FindPrinter");
            this.Btn_FindPrinter.Name = "Btn_FindPrinter";
            this.Btn_FindPrinter.UseVisualStyleBackColor = true;
            this.Btn_FindPrinter.Click += new System.EventHandler(this.Btn_FindPrinter_Click);
            // 
            // Grp_Send
            // 
            resources.ApplyResources(this.Grp_Send, "Grp_Send");
            this.Grp_Send.Controls.Add(this.Cbo_Cmd);
            this.Grp_Send.Controls.Add(this.Txt_Send);
            this.Grp_Send.Controls.Add(this.Btn_Send);
            this.Grp_Send.Controls.Add(this.Btn_SendFile);
            this.Grp_Send.Name = "Grp_Send";
            this.Grp_Send.TabStop = false;
            // 
            // Grp_Read
            // 
            resources.ApplyResources(this.Grp_Read, "Grp_Read");
            this.Grp_Read.Controls.Add(this.Lbl_DataRead);
            this.Grp_Read.Controls.Add(this.Chk_ShowReply);
            this.Grp_Read.Controls.Add(this.Btn_ChangeLogName);
            this.Grp_Read.Controls.Add(this.Btn_Log);
            this.Grp_Read.Controls.Add(this.Btn_Clear);
            this.Grp_Read.Controls.Add(this.Txt_Read);
            this.Grp_Read.Name = "Grp_Read";
            this.Grp_Read.TabStop = false;
            // 
            // Lbl_DataRead
            // 
            resources.ApplyResources(this.Lbl_DataRead, "Lbl_DataRead");
            this.Lbl_DataRead.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Lbl_DataRead.Name = "Lbl_DataRead";
            // 
            // Chk_ShowReply
            // 
            resources.ApplyResources(this.Chk_ShowReply, "Chk_ShowReply");
            this.Chk_ShowReply.Checked = true;
            this.Chk_ShowReply.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Chk_ShowReply.Name = "Chk_ShowReply";
            this.Chk_ShowReply.UseVisualStyleBackColor = true;
            this.Chk_ShowReply.CheckedChanged += new System.EventHandler(this.Chk_ShowReply_CheckedChanged);
            // 
            // Btn_ChangeLogName
            // 
            resources.ApplyResources(this.Btn_ChangeLogName, "Btn_ChangeLogName");
            this.Btn_ChangeLogName.Name = "Btn_ChangeLogName";
            this.Btn_ChangeLogName.UseVisualStyleBackColor = true;
            this.Btn_ChangeLogName.Click += new System.EventHandler(this.Btn_ChangeLogName_Click);
            // 
            // Btn_Log
            // 
            resources.ApplyResources(this.Btn_Log, "Btn_Log");
            this.Btn_Log.Name = "Btn_Log";
            this.Btn_Log.UseVisualStyleBackColor = true;
            this.Btn_Log.Click += new System.EventHandler(this.Btn_Log_Click);
            // 
            // Timer_ReadData
            // 
            this.Timer_ReadData.Interval = 250;
            this.Timer_ReadData.Tick += new System.EventHandler(this.Timer_ReadData_Tick);
            // 
            // mMenu
            // 
            resources.ApplyResources(this.mMenu, "mMenu");
            this.mMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Lang});
            this.mMenu.Name = "mMenu";
            // 
            // mi_Lang
            // 
            this.mi_Lang.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Lang_English,
            this.mi_Lang_Cht,
            this.mi_Lang_Chs});
            this.mi_Lang.Name = "mi_Lang";
            resources.ApplyResources(this.mi_Lang, "mi_Lang");
            // 
            // mi_Lang_English
            // 
            this.mi_Lang_English.Name = "mi_Lang_English";
            resources.ApplyResources(this.mi_Lang_English, "mi_Lang_English");
            this.mi_Lang_English.Click += new System.EventHandler(this.mi_Lang_Click);
            // 
            // mi_Lang_Cht
            // 
            this.mi_Lang_Cht.Name = "mi_Lang_Cht";
            resources.ApplyResources(this.mi_Lang_Cht, "mi_Lang_Cht");
            this.mi_Lang_Cht.Tag = "zh-TW";
            this.mi_Lang_Cht.Click += new System.EventHandler(this.mi_Lang_Click);
            // 
            // mi_Lang_Chs
            // 
            this.mi_Lang_Chs.Name = "mi_Lang_Chs";
            resources.ApplyResources(this.mi_Lang_Chs, "mi_Lang_Chs");
            this.mi_Lang_Chs.Tag = "zh-CN";
            this.mi_Lang_Chs.Click += new System.EventHandler(this.mi_Lang_Click);
            // 
            // Grp_BurnIn
            // 
            resources.ApplyResources(this.Grp_BurnIn, "Grp_BurnIn");
            this.Grp_BurnIn.Controls.Add(this.Num_BurnIn_Time);
            this.Grp_BurnIn.Controls.Add(this.Lbl_BurnIn_Time);
            this.Grp_BurnIn.Controls.Add(this.Lbl_BurnIn_Msg);
            this.Grp_BurnIn.Controls.Add(this.Btn_BurnIn_Stop);
            this.Grp_BurnIn.Controls.Add(this.Btn_BurnIn_Start);
            this.Grp_BurnIn.Name = "Grp_BurnIn";
            this.Grp_BurnIn.TabStop = false;
            // 
            // Num_BurnIn_Time
            // 
            resources.ApplyResources(this.Num_BurnIn_Time, "Num_BurnIn_Time");
            this.Num_BurnIn_Time.Maximum = new decimal(new int[] {
            300,
            0,
            0,
            0});
            this.Num_BurnIn_Time.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.Num_BurnIn_Time.Name = "Num_BurnIn_Time";
            this.Num_BurnIn_Time.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // Lbl_BurnIn_Time
            // 
            resources.ApplyResources(this.Lbl_BurnIn_Time, "Lbl_BurnIn_Time");
            this.Lbl_BurnIn_Time.Name = "Lbl_BurnIn_Time";
            // 
            // Lbl_BurnIn_Msg
            // 
            resources.ApplyResources(this.Lbl_BurnIn_Msg, "Lbl_BurnIn_Msg");
            this.Lbl_BurnIn_Msg.Name = "Lbl_BurnIn_Msg";
            // 
            // Btn_BurnIn_Stop
            // 
            resources.ApplyResources(this.Btn_BurnIn_Stop, "Btn_BurnIn_Stop");
            this.Btn_BurnIn_Stop.Name = "Btn_BurnIn_Stop";
            this.Btn_BurnIn_Stop.UseVisualStyleBackColor = true;
            this.Btn_BurnIn_Stop.Click += new System.EventHandler(this.Btn_BurnIn_Stop_Click);
            // 
            // Btn_BurnIn_Start
            // 
            resources.ApplyResources(this.Btn_BurnIn_Start, "Btn_BurnIn_Start");
            this.Btn_BurnIn_Start.Name = "Btn_BurnIn_Start";
            this.Btn_BurnIn_Start.UseVisualStyleBackColor = true;
            this.Btn_BurnIn_Start.Click += new System.EventHandler(this.Btn_BurnIn_Start_Click);
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Grp_BurnIn);
            this.Controls.Add(this.Grp_Read);
            this.Controls.Add(this.Grp_Send);
            this.Controls.Add(this.Grp_UsbStr);
            this.Controls.Add(this.mMenu);
            this.KeyPreview = true;
            this.MainMenuStrip = this.mMenu;
            this.Name = "FrmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FrmMain_KeyPress);
            this.Grp_UsbStr.ResumeLayout(false);
            this.Grp_UsbStr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Num_Port)).EndInit();
            this.Grp_Send.ResumeLayout(false);
            this.Grp_Send.PerformLayout();
            this.Grp_Read.ResumeLayout(false);
            this.Grp_Read.PerformLayout();
            this.mMenu.ResumeLayout(false);
            this.mMenu.PerformLayout();
            this.Grp_BurnIn.ResumeLayout(false);
            this.Grp_BurnIn.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Num_BurnIn_Time)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button Btn_Clear;
        private System.Windows.Forms.TextBox Txt_Read;
        private System.Windows.Forms.Button Btn_Send;
        private System.Windows.Forms.TextBox Txt_Send;
        private System.Windows.Forms.TextBox Txt_USBPrinter;
        private System.Windows.Forms.Button Btn_SendFile;
        private System.Windows.Forms.ComboBox Cbo_Cmd;
        private System.Windows.Forms.GroupBox Grp_UsbStr;
        private System.Windows.Forms.GroupBox Grp_Send;
        private System.Windows.Forms.GroupBox Grp_Read;
        private System.Windows.Forms.Button Btn_FindPrinter;
        private System.Windows.Forms.Button Btn_Log;
        private System.Windows.Forms.Button Btn_ChangeLogName;
        private System.Windows.Forms.CheckBox Chk_ShowReply;
        private System.Windows.Forms.Label Lbl_DataRead;
        private System.Windows.Forms.Timer Timer_ReadData;
        private System.Windows.Forms.MenuStrip mMenu;
        private System.Windows.Forms.ToolStripMenuItem mi_Lang;
        private System.Windows.Forms.ToolStripMenuItem mi_Lang_English;
        private System.Windows.Forms.ToolStripMenuItem mi_Lang_Cht;
        private System.Windows.Forms.ToolStripMenuItem mi_Lang_Chs;
        private System.Windows.Forms.ComboBox Cbo_COM;
        private System.Windows.Forms.RadioButton Rbtn_NET;
        private System.Windows.Forms.RadioButton Rbtn_COM;
        private System.Windows.Forms.RadioButton Rbtn_USB;
        private System.Windows.Forms.Label Lbl_BaudRate;
        private System.Windows.Forms.ComboBox Cbo_BaudRate;
        private System.Windows.Forms.Label Lbl_Port;
        private System.Windows.Forms.TextBox Txt_IP;
        private System.Windows.Forms.NumericUpDown Num_Port;
        private System.Windows.Forms.Button Btn_Net_Connect;
        private System.Windows.Forms.Button Btn_Net_Scan;
        private System.Windows.Forms.GroupBox Grp_BurnIn;
        private System.Windows.Forms.Label Lbl_BurnIn_Msg;
        private System.Windows.Forms.Button Btn_BurnIn_Stop;
        private System.Windows.Forms.Button Btn_BurnIn_Start;
        private System.Windows.Forms.NumericUpDown Num_BurnIn_Time;
        private System.Windows.Forms.Label Lbl_BurnIn_Time;
    }
}

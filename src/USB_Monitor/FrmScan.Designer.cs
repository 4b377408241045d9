namespace USB_Monitor
{
    partial class FrmScan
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
            this.Lv_Printer = new System.Windows.Forms.ListView();
            this.Col_IP = new System.Windows.Forms.ColumnHeader();
            this.Col_Port = new System.Windows.Forms.ColumnHeader();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.Timer_Scan = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // Lv_Printer
            // 
            this.Lv_Printer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Lv_Printer.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Col_IP,
            this.Col_Port});
            this.Lv_Printer.FullRowSelect = true;
            this.Lv_Printer.HideSelection = false;
            this.Lv_Printer.Location = new System.Drawing.Point(12, 12);
            this.Lv_Printer.MultiSelect = false;
            this.Lv_Printer.Name = "Lv_Printer";
            this.Lv_Printer.Size = new System.Drawing.Size(360, 200);
            this.Lv_Printer.TabIndex = 0;
            this.Lv_Printer.UseCompatibleStateImageBehavior = false;
            this.Lv_Printer.View = System.Windows.Forms.View.Details;
            // 
            // Col_IP
            // 
            this.Col_IP.Text = "IP";
            this.Col_IP.Width = 220;
            // 
            // Col_Port
            // 
            this.Col_Port.Text = "Port";
            this.Col_Port.Width = 100;
            // 
            // Btn_OK
            // 
            this.Btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_OK.Location = new System.Drawing.Point(216, 222);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new System.Drawing.Size(75, 26);
            this.Btn_OK.TabIndex = 1;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            this.Btn_OK.Click += new System.EventHandler(this.Btn_OK_Click);
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Btn_Cancel.Location = new System.Drawing.Point(297, 222);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(75, 26);
            this.Btn_Cancel.TabIndex = 2;
            this.Btn_Cancel.Text = "Cancel";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            this.Btn_Cancel.Click += new System.EventHandler(this.Btn_Cancel_Click);
            // 
            // Timer_Scan
            // 
            this.Timer_Scan.Interval = 100;
            this.Timer_Scan.Tick += new System.EventHandler(this.Timer_Scan_Tick);
            // 
            // FrmScan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 260);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_OK);
            this.Controls.Add(this.Lv_Printer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmScan";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scan";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmScan_FormClosed);
            this.Load += new System.EventHandler(this.FrmScan_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView Lv_Printer;
        private System.Windows.Forms.ColumnHeader Col_IP;
        private System.Windows.Forms.ColumnHeader Col_Port;
        private System.Windows.Forms.Button Btn_OK;
        private System.Windows.Forms.Button Btn_Cancel;
        private System.Windows.Forms.Timer Timer_Scan;
    }
}

/*
 * Runs a monitor window that talks to one printer at a time, held in mPrinter, over USB, a serial
 * port or a TCP socket. Text commands, whole files and repeated burn-in files are queued on
 * SendByteList, and Thread_Send writes them to the device in order. Bytes from the device go
 * through DataReceiveCallback into ReadByteList, and Thread_Read appends them to the read pane
 * through the Invoke helpers. A 250 ms timer blinks an activity label. Changing the interface
 * closes the old device on a side thread before a new one is opened, and bLoad keeps this idle
 * until Load has finished.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceCtrl;
using LogCtrl;

namespace USB_Monitor
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Resource manager for FrmMain's localized strings; SetTextID hands it to LanguageCtrl
        /// after each culture change.
        /// </summary>
        public static System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(FrmMain));



        /// <summary>
        /// Current device. The UI thread reads and replaces it, Thread_Send writes through it, and
        /// PrinterClose clears it on its own thread, so it can be null at any point after a close
        /// until a Find or Use method assigns a new one.
        /// </summary>
        private IDev mPrinter { get; set; }

        /// <summary>
        /// Shown in the window title beside the build date computed in FrmMain_Load.
        /// </summary>
        private string Version = "V1.0.6";

        /// <summary>
        /// Set only at the end of FrmMain_Load. Until then StopInterface and the UsePrinter methods
        /// return at once, so selection events fired while Load fills the combo boxes neither open
        /// nor close devices.
        /// </summary>
        private bool bLoad = false;
        /// <summary>
        /// Set while the form closes; both worker loops test it on each pass and end once it is
        /// true.
        /// </summary>
        private bool bStop = false;
        /// <summary>
        /// Copy of Chk_ShowReply.Checked, read by DataReceiveCallback on whatever thread delivers
        /// data, so that thread never touches the check box.
        /// </summary>
        private bool bShowReply;

        /// <summary>
        /// Starts three minutes in the past so the activity label stays dark until the first bytes
        /// arrive.
        /// </summary>
        private DateTime LastReadTime = DateTime.Now.AddMinutes(-3);
        /// <summary>
        /// Blink phase for Lbl_DataRead, flipped on every timer tick while data is recent.
        /// </summary>
        private static bool bLedFlash = true;


        private Thread ReadThread;
        private object ReadLock = new object();
        /// <summary>
        /// Received chunks waiting to be shown. DataReceiveCallback appends and Thread_Read removes
        /// from the front, both under ReadLock.
        /// </summary>
        private List<byte[]> ReadByteList = new List<byte[]>();

        private Thread SendThread;
        private object SendLock = new object();
        /// <summary>
        /// Outgoing chunks in send order. Producers on the UI thread append under SendLock, and
        /// Thread_Send removes the head under the same lock.
        /// </summary>
        private List<byte[]> SendByteList = new List<byte[]>();


        public FrmMain()
        {
            InitializeComponent();

            // Mono records the window's thread only after Load when the handle is made by Show, so
            // InvokeRequired is false there and Thread_Read would append the USB banner off the UI
            // thread. Creating the handle here records it first.
            CreateHandle();

            // The log is set up before the worker threads start and before Load opens any device
            // whose data DataReceiveCallback logs.
            Log.Init();

            // Subscribes to the static ErrorCallback on clsDevBase; each message is appended to
            // the read pane.
            clsDevBase.ErrorCallback += this.ErrorCallback;


            // Both workers start before Load runs. With empty queues they only wait, so mPrinter
            // may still be null here.
            SendThread = new Thread(Thread_Send);
            SendThread.Start();

            ReadThread = new Thread(Thread_Read);
            ReadThread.Start();
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            Grp_Send.Width = Grp_UsbStr.Width;

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // The build number counts days since 2000-01-01 and the revision counts two-second
            // steps within that day, as in wildcard assembly versions. For example, Build 100
            // gives 2000-04-10, and only the date part is printed.
            DateTime buildDateTime = new DateTime(2000, 1, 1).Add(new TimeSpan(TimeSpan.TicksPerDay * version.Build + TimeSpan.TicksPerSecond * 2 * version.Revision));
            this.Text += " - " + Version + " (" + buildDateTime.ToString("yyyy-MM-dd") + ")";

            // Syncs the flag with the designer default before any device can deliver data.
            bShowReply = Chk_ShowReply.Checked;

            GetDefaultLang();


            // USB is probed first because Rbtn_USB starts checked. The COM scan only fills the
            // port and baud lists, since their selection handlers return early while bLoad is
            // false.
            FindPrinter_USB();
            FindPrinter_COM();

            // Discards any LastReadTime set by data received while the printer was being opened,
            // so the label starts dark.
            LastReadTime = DateTime.Now.AddMinutes(-3);
            Timer_ReadData.Enabled = true;

            RefreshUI();

            // Set last, so only user actions from here on switch interfaces.
            bLoad = true;
        }

        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A final command string is queued before the device is closed, and the first pump of
            // about 300 ms gives Thread_Send time to write it.
            lock (SendLock)
            {
                SendByteList.Add(Encoding.ASCII.GetBytes("~S,DUMP0\r\n"));
            }


            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

            // The close runs on its own thread while the UI pumps messages for roughly another 300
            // ms; only then is the log flushed.
            new Thread(PrinterClose).Start();

            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

            Log.Flush();

            GC.Collect();
            GC.WaitForPendingFinalizers();

            // bStop ends both worker loops, and Environment.Exit then ends the process even if a
            // worker is still inside a device call.
            bStop = true;

            try
            {
                Environment.Exit(0);
            }
            catch (Exception)
            {


            }
        }

        private void FindPrinter_USB()
        {
            //尋找 USB 印表機
            List<string> UsbArray = PrinterControl.GetUsbPrinter();
            // With no USB printer listed, the current device is left untouched and Txt_USBPrinter
            // keeps its old text.
            if (UsbArray == null || UsbArray.Count < 1)
            {
                return;
            }

            if (mPrinter != null)
            {
                mPrinter.Close();
                mPrinter = null;
            }

            string sErr = "";


            // One clsDevUSB object is reused for every Open attempt below; if no attempt succeeds,
            // it stays in mPrinter unopened.
            mPrinter = new clsDevUSB(true);


            //取一台非 ECHO 的機器
            for (int i = 0; i < UsbArray.Count; i++)
            {
                // First pass: only entries whose hardware string holds VID_195F are tried, and
                // among them a display name containing ECHO and ending in 0001 is skipped. For a
                // list of such an ECHO unit followed by another VID_195F unit, the second one is
                // opened.
                if (UsbArray[i].Contains("VID_195F"))
                {
                    //利用硬體序號當成 key , 取得顯示字串
                    string ModelName = PrinterControl.UsbStrHash_To_Disp[UsbArray[i]].ToString();
                    if (ModelName.Contains("ECHO") && ModelName.EndsWith("0001"))
                    {
                        continue;
                    }

                    mPrinter.bUseReadCallBack = true;
                    // Removing before adding keeps repeated attempts on the same object from
                    // subscribing the handler twice.
                    mPrinter.DataReceiveCallback -= new Action<byte[]>(DataReceiveCallback);
                    mPrinter.DataReceiveCallback += new Action<byte[]>(DataReceiveCallback);
                    if (mPrinter.Open(UsbArray[i], out sErr))
                    {
                        Txt_USBPrinter.Text = PrinterControl.UsbStrHash_To_Disp[UsbArray[i]].ToString();
                        Txt_USBPrinter.SelectionStart = 0;

                        return;
                    }
                }
            }

            //沒有找到,使用第一台
            for (int i = 0; i < UsbArray.Count; i++)
            {
                // Second pass: every listed printer in order, including any skipped above; the
                // first one that opens is kept.
                mPrinter.bUseReadCallBack = true;
                mPrinter.DataReceiveCallback -= new Action<byte[]>(DataReceiveCallback);
                mPrinter.DataReceiveCallback += new Action<byte[]>(DataReceiveCallback);
                if (mPrinter.Open(UsbArray[i], out sErr))
                {
                    Txt_USBPrinter.Text = PrinterControl.UsbStrHash_To_Disp[UsbArray[i]].ToString();
                    Txt_USBPrinter.SelectionStart = 0;
                    return;
                }
            }
        }

        private void FindPrinter_COM()
        {
            string[] strPorts = SerialPort.GetPortNames();
            // No ports: both combo boxes are left as they are.
            if (strPorts == null || strPorts.Length == 0)
            {
                return;
            }

            List<string> ComList = strPorts.ToList();

            // Default string sort, so COM10 comes before COM3 in the list.
            ComList.Sort();

            Cbo_COM.Items.Clear();

            for (int i = 0; i < ComList.Count; i++)
            {
                Cbo_COM.Items.Add(ComList[i]);
            }
            // Selects the first port and the second baud entry; the SelectedIndexChanged handlers
            // this fires do nothing while bLoad is false.
            Cbo_COM.SelectedIndex = 0;
            Cbo_BaudRate.SelectedIndex = 1;
        }

        /// <summary>
        /// 設定使用 COM port
        /// </summary>
        private void UsePrinter_COM()
        {
            if (bLoad == false) return;


            if (mPrinter != null)
            {
                mPrinter.Close();
                mPrinter = null;
            }

            // Without a port or a baud rate, mPrinter stays null, and Thread_Send reports an error
            // for anything queued.
            if (Cbo_COM.SelectedItem == null || Cbo_BaudRate.SelectedItem == null) return;


            mPrinter = new clsDevComPort();
            mPrinter.bUseReadCallBack = true;
            mPrinter.DataReceiveCallback -= new Action<byte[]>(DataReceiveCallback);
            mPrinter.DataReceiveCallback += new Action<byte[]>(DataReceiveCallback);

            mPrinter.ComInfo.ComName = Cbo_COM.SelectedItem.ToString();
            // int.Parse throws if the chosen baud entry is not a plain integer.
            mPrinter.ComInfo.BaudRate = int.Parse(Cbo_BaudRate.SelectedItem.ToString());

            string sErr = "";
            mPrinter.Open(out sErr);
        }

        /// <summary>
        /// 設定使用網路
        /// </summary>
        private void UsePrinter_NET()
        {
            if (bLoad == false) return;


            if (mPrinter != null)
            {
                mPrinter.Close();
                mPrinter = null;
            }


            // The IP text is passed as typed; the port comes from Num_Port, which the designer
            // limits to 1..65535.
            mPrinter = new clsDevSocket(Txt_IP.Text, (int)Num_Port.Value);
            mPrinter.bUseReadCallBack = true;
            mPrinter.DataReceiveCallback -= new Action<byte[]>(DataReceiveCallback);
            mPrinter.DataReceiveCallback += new Action<byte[]>(DataReceiveCallback);

            string sErr = "";
            mPrinter.Open(out sErr);
        }

        /// <summary>
        /// Started on its own thread by FrmMain_FormClosing and StopInterface, so the close does
        /// not block the UI thread.
        /// </summary>
        private void PrinterClose()
        {
            try
            {
                // Any exception is swallowed, including the one from a null mPrinter. The device
                // is taken off mPrinter before Close, so a slow Close cannot clear a device that
                // is opened meanwhile.
                IDev mDev = mPrinter;
                mPrinter = null;
                mDev.Close();
            }
            catch (Exception)
            {

            }
        }


        private void Btn_FindPrinter_Click(object sender, EventArgs e)
        {
            FindPrinter_USB();
        }

        private void Cbo_Cmd_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only fills Txt_Send; nothing is sent until Btn_Send is clicked.
            SetText(Txt_Send, Cbo_Cmd.SelectedItem.ToString());
        }

        private void Btn_Send_Click(object sender, EventArgs e)
        {
            lock (SendLock)
            {
                Log.Debug("==> " + Txt_Send.Text);
                // Encoding.ASCII turns any non-ASCII character into '?', so only ASCII text
                // reaches the device unchanged.
                SendByteList.Add(Encoding.ASCII.GetBytes(Txt_Send.Text + "\r\n"));//target 沒資料要求回應時,傳送字串,需要加入 換行
            }
        }

        private void Btn_SendFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog frm = new OpenFileDialog();
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // The whole file is read into memory and queued as a single chunk, so it goes out in
            // one WriteByte call.
            byte[] MyByte = File.ReadAllBytes(frm.FileName);

            gInfo.SentSzie = 0;
            gInfo.ReturnSzie = 0;
            gInfo.FileTotalSzie = MyByte.Length;

            Log.Debug("==> " + frm.FileName);
            lock (SendLock)
            {
                SendByteList.Add(MyByte);
            }
        }

        private void Thread_Send()
        {
            while (bStop == false)
            {
                try
                {
                    // The count is peeked without the lock. Only this thread removes items, so a
                    // list seen as non-empty stays non-empty until the head is taken below.
                    if (SendByteList == null || SendByteList.Count == 0)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    byte[] SendByte = null;
                    lock (SendLock)
                    {
                        // The head is removed before writing, so a chunk whose write throws is
                        // dropped, not retried.
                        SendByte = SendByteList[0];
                        SendByteList.RemoveAt(0);
                    }

                    // With mPrinter null this throws NullReferenceException, which lands in the
                    // catch below.
                    mPrinter.WriteByte(SendByte);

                }
                catch (Exception ex)
                {
                    // Errors go through the receive path, so they are logged raw and shown only
                    // while bShowReply is true.
                    DataReceiveCallback(Encoding.ASCII.GetBytes("[Send Data Error]\r\n" + ex.ToString()));
                }

            }
        }

        private void Chk_ShowReply_CheckedChanged(object sender, EventArgs e)
        {
            bShowReply = Chk_ShowReply.Checked;
        }

        private void DataReceiveCallback(byte[] ReadData)
        {
            // Every chunk is logged, even while display is off.
            Log.RawByte(ReadData);

            lock (ReadLock)
            {
                // Updated before the bShowReply test, so the activity label keeps blinking while
                // display is turned off.
                LastReadTime = DateTime.Now;

                if (bShowReply == false)
                {
                    return;
                }

                // Only queued here; Thread_Read does the UI update, so this callback does not wait
                // on the UI thread.
                ReadByteList.Add(ReadData);
            }
        }

        private void ErrorCallback(string Msg)
        {
            // AddText marshals to the UI thread, so this may be called from any thread.
            AddText(Txt_Read, Msg);
        }

        private void Thread_Read()
        {
            while (bStop == false)
            {
                // As in Thread_Send, only this thread removes items, so a non-empty count cannot
                // turn empty before the lock is taken.
                if (ReadByteList == null || ReadByteList.Count == 0)
                {
                    continue;
                }

                byte[] ReadData = null;
                lock (ReadLock)
                {
                    ReadData = ReadByteList[0];
                    ReadByteList.RemoveAt(0);
                }

                try
                {
                    // ASCII decoding turns bytes above 0x7F into '?'. Failures while appending are
                    // ignored so the loop keeps running.
                    AddText(Txt_Read, Encoding.ASCII.GetString(ReadData));
                }
                catch (Exception)
                {


                }


            }
        }

        private void Btn_Clear_Click(object sender, EventArgs e)
        {
            SetText(Txt_Read, "");
        }

        private void Btn_Log_Click(object sender, EventArgs e)
        {
            // The Log folder under the application base directory is created if absent, so the
            // shell always has a folder to open.
            string sFolder = AppDomain.CurrentDomain.BaseDirectory + @"Log";
            if (!Directory.Exists(sFolder))
            {
                Directory.CreateDirectory(sFolder);
            }

            Process pa = new Process();
            pa.StartInfo.FileName = sFolder;
            // Mono's shell execute never falls back to xdg-open for a folder, so it is named here.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                pa.StartInfo.FileName = "xdg-open";
                pa.StartInfo.Arguments = "\"" + sFolder + "\"";
            }
            pa.Start();
        }

        private void Btn_ChangeLogName_Click(object sender, EventArgs e)
        {
            // Flushed first, so pending entries are written before the file name changes.
            Log.Flush();
            Log.ChangeFileName();
        }

        /// <summary>
        /// Ticks every 250 ms. Once more than a second has passed since the last chunk, the label
        /// is held at the control color; otherwise it alternates green and plain each tick, a 500
        /// ms blink. Data at t=0 gives green, plain, green, plain until about t=1 s, then steady
        /// plain.
        /// </summary>
        private void Timer_ReadData_Tick(object sender, EventArgs e)
        {
            //超過1秒沒接收到資料 , 閃爍停止
            if ((DateTime.Now - LastReadTime).TotalSeconds > 1)
            {
                SetBkColor(Lbl_DataRead, SystemColors.Control);
                return;
            }

            if (bLedFlash)
            {
                SetBkColor(Lbl_DataRead, Color.Green);
            }
            else
            {
                SetBkColor(Lbl_DataRead, SystemColors.Control);
            }
            bLedFlash = !bLedFlash;
        }


        /// <summary>
        /// 切換語系
        /// </summary>
        private void mi_Lang_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem)
            {
                if (((ToolStripMenuItem)sender).Tag == null)
                {
                    // The English item has no Tag and maps to the invariant culture; tagged items
                    // use their culture names. The choice changes only the UI thread's culture and
                    // the check marks, and is not written to Settings.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("");
                }
                else
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(((ToolStripMenuItem)sender).Tag.ToString());
                }

                // Runs after the culture change, so it sees the new CurrentUICulture.
                SetTextID();

                string CultureName = "";
                if (((ToolStripMenuItem)sender).Tag != null)
                {
                    CultureName = ((ToolStripMenuItem)sender).Tag.ToString();
                }

                // An empty CultureName stands for the untagged item.
                SetLanguageChecked(mi_Lang.DropDownItems, CultureName);
            }
        }

        /// <summary>
        /// 取得設定檔的語系
        /// </summary>
        private void GetDefaultLang()
        {
            string CultureName = USB_Monitor.Properties.Settings.Default.CultureName;

            // The value XXX is replaced by the thread's current UI culture name.
            if (CultureName == "XXX")
            {
                CultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            }

            string tmpStr = "";
            // tmpStr stays empty unless a tagged item matches exactly, in which case the English
            // item gets the check. For example, zh-TW checks the Cht item, while fr-FR leaves
            // English checked. The culture itself is not changed here.
            foreach (ToolStripMenuItem item in mi_Lang.DropDownItems)
            {
                if (item.Tag == null)
                {
                    continue;
                }

                if (item.Tag.ToString() == CultureName)
                {
                    tmpStr = CultureName;

                    break;
                }
            }

            SetTextID();
            SetLanguageChecked(mi_Lang.DropDownItems, tmpStr);

            // Saves Settings without changing CultureName.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// 依語系轉換為對應字串
        /// </summary>
        private void SetTextID()
        {
            // Gives LanguageCtrl this form's resource manager and its top-level controls.
            LanguageCtrl tmp = new LanguageCtrl(rm);
            tmp.SetText_Controls(this.Controls);
        }

        /// <summary>
        /// 依 mDropDownItems 上的設定 TagData , 設定選取狀態
        /// </summary>
        private void SetLanguageChecked(ToolStripItemCollection DropDownItems, string TagData)
        {
            // Every drop-down item must be a ToolStripMenuItem, since the foreach casts each one.
            // Afterwards only the item whose Tag equals TagData is checked, with a null Tag
            // matching an empty TagData.
            foreach (ToolStripMenuItem item in DropDownItems)
            {
                if (item.Tag == null)
                {
                    if (string.IsNullOrEmpty(TagData))
                    {
                        //與給定選項相同, 設定選取
                        item.Checked = true;
                    }
                    else
                    {
                        //與給定選項不同, 設定取消
                        if (item.Checked)
                        {
                            item.Checked = false;
                        }
                    }

                    continue;
                }

                if (item.Tag.ToString() == TagData)
                {
                    //與給定選項相同, 設定選取
                    if (item.Checked == false)
                    {
                        item.Checked = true;
                    }
                }
                else
                {
                    //與給定選項不同, 設定取消
                    if (item.Checked)
                    {
                        item.Checked = false;
                    }
                }
            }
        }




        private void Rbtn_USB_Click(object sender, EventArgs e)
        {
            // The device is closed before the USB search; FindPrinter_USB itself has no bLoad
            // guard.
            StopInterface();
            FindPrinter_USB();
        }

        private void Rbtn_COM_Click(object sender, EventArgs e)
        {
            StopInterface();
            UsePrinter_COM();
        }

        private void Cbo_COM_SelectedIndexChanged(object sender, EventArgs e)
        {
            StopInterface();
            // Any change of port reopens the serial device with the current baud rate.
            UsePrinter_COM();
        }

        private void Cbo_BaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            StopInterface();
            // Any change of baud rate reopens the serial device on the selected port.
            UsePrinter_COM();
        }

        private void Rbtn_NET_Click(object sender, EventArgs e)
        {
            StopInterface();
            UsePrinter_NET();
        }

        private void Btn_Net_Connect_Click(object sender, EventArgs e)
        {
            StopInterface();
            UsePrinter_NET();
        }

        private void Txt_IP_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter in the IP box acts like clicking Connect.
                Btn_Net_Connect.PerformClick();
            }
        }

        private void Num_Port_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                Btn_Net_Connect.PerformClick();
            }
        }

        private void Btn_Net_Scan_Click(object sender, EventArgs e)
        {
            FrmScan frm = new FrmScan();
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            Txt_IP.Text = frm.IP;
            // Assigning a port outside 1..65535 makes NumericUpDown throw
            // ArgumentOutOfRangeException.
            Num_Port.Value = frm.Port;

            // Runs Rbtn_NET_Click, which reopens the device with the scanned address and port.
            Rbtn_NET.PerformClick();
        }

        private void StopInterface()
        {
            if (bLoad == false) return;

            // The controls are updated for the newly checked radio button before the close starts.
            RefreshUI();

            // The close runs on a separate thread while the UI pumps messages for about 300 ms.
            new Thread(PrinterClose).Start();

            for (int i = 0; i < 30; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }

        }

        /// <summary>
        /// Enables only the controls that belong to the checked interface.
        /// </summary>
        private void RefreshUI()
        {
            Btn_FindPrinter.Enabled = Rbtn_USB.Checked;

            Cbo_COM.Enabled = Rbtn_COM.Checked;
            Cbo_BaudRate.Enabled = Rbtn_COM.Checked;

            Txt_IP.Enabled = Rbtn_NET.Checked;
            Num_Port.Enabled = Rbtn_NET.Checked;
            Btn_Net_Connect.Enabled = Rbtn_NET.Checked;
        }

        /// <summary>
        /// From a worker thread, it re-enters itself on the UI thread via Invoke, which waits until
        /// the UI thread is done. On the UI thread, it appends to the control, which must be a
        /// TextBox. Any exception is shown in a message box.
        /// </summary>
        public void AddText(Control mControl, string mData)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    TextChange_CallBack mDelegate = new TextChange_CallBack(AddText);
                    object[] args = { mControl, mData };
                    this.Invoke(mDelegate, args);
                }
                else
                {
                    ((TextBox)mControl).AppendText(mData);

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Same marshaling as AddText, but it replaces Text on any Control.
        /// </summary>
        public void SetText(Control mControl, string mData)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    TextChange_CallBack mDelegate = new TextChange_CallBack(SetText);
                    object[] args = { mControl, mData };
                    this.Invoke(mDelegate, args);
                }
                else
                {
                    mControl.Text = mData;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// 設定背景顏色
        /// </summary>
        public void SetBkColor(Control mControl, Color mColor)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    ColorChange_CallBack mDelegate = new ColorChange_CallBack(SetBkColor);
                    object[] args = { mControl, mColor };
                    this.Invoke(mDelegate, args);
                }
                else
                {
                    // Skipping an equal color avoids repainting on every tick while the label
                    // stays dark.
                    if (mControl.BackColor != mColor)
                    {
                        mControl.BackColor = mColor;
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Runs entirely on the UI thread. DoEvents keeps the window responsive so a Stop click can
        /// set bStopBurnIn, which is checked only between sends.
        /// </summary>
        private void Btn_BurnIn_Start_Click(object sender, EventArgs e)
        {
            OpenFileDialog frm = new OpenFileDialog();
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                bStopBurnIn = false;
                Btn_BurnIn_Start.Enabled = false;
                Btn_BurnIn_Stop.Enabled = true;
                Num_BurnIn_Time.Enabled = false;

                ManualResetEvent mreWait = new ManualResetEvent(false);
                // Example: Num_BurnIn_Time 5 gives 5000 ms and 25 inner loops, each a 10 ms sleep
                // plus a 200 ms wait, so files are queued about 5.25 s apart. The minimum of 1
                // gives 5 loops, about 1.05 s.
                int iSleepTime = (int)Num_BurnIn_Time.Value * 1000;

                int iWaitTime = 200;
                int iLoopCount = iSleepTime / iWaitTime;

                decimal iTestCount = 0;
                DateTime dtStart = DateTime.Now;
                while (bStopBurnIn == false)
                {
                    // The file is re-read on every pass, so changes made to it between sends take
                    // effect.
                    byte[] MyByte = File.ReadAllBytes(frm.FileName);

                    gInfo.SentSzie = 0;
                    gInfo.ReturnSzie = 0;
                    gInfo.FileTotalSzie = MyByte.Length;

                    Log.Debug("==> " + frm.FileName);
                    lock (SendLock)
                    {
                        SendByteList.Add(MyByte);
                    }
                    iTestCount += 1;
                    Lbl_BurnIn_Msg.Text = Btn_BurnIn_Start.Text + " = " + dtStart.ToString("HH:mm:ss") + "\r\nTest Count = " + iTestCount;

                    for (int i = 0; i < iLoopCount; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);

                        // mreWait is local and never set, so this wait always runs its full 200 ms
                        // timeout.
                        mreWait.WaitOne(iWaitTime, false);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any error, such as the file no longer being readable, ends the test with a
                // message box; finally re-enables the controls either way.
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            finally
            {
                Btn_BurnIn_Start.Enabled = true;
                Btn_BurnIn_Stop.Enabled = false;
                Num_BurnIn_Time.Enabled = true;
            }
        }

        /// <summary>
        /// Cleared when a burn-in starts and set by Btn_BurnIn_Stop_Click.
        /// </summary>
        private bool bStopBurnIn = false;
        private void Btn_BurnIn_Stop_Click(object sender, EventArgs e)
        {
            bStopBurnIn = true;

        }

        /// <summary>
        /// Sequence that, typed while the form has focus (KeyPreview is on), shows the burn-in
        /// group.
        /// </summary>
        private string PasswordStr = "GRID";
        private string InputStr = "";
        private void FrmMain_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Each character is upper-cased and appended. When InputStr stops being a prefix of
            // PasswordStr, it is cleared, including the character that broke the match. So typing
            // the first two letters and then a wrong one leaves it empty, and the whole sequence
            // must be typed again.
            InputStr += e.KeyChar.ToString().ToUpper();

            if (PasswordStr.StartsWith(InputStr) == false)
            {
                InputStr = "";
            }

            if (InputStr == PasswordStr)
            {
                // Load made Grp_Send as wide as Grp_UsbStr; here it gives up the burn-in group's
                // width plus 16 pixels before that group is shown.
                Grp_Send.Width = Grp_UsbStr.Width - Grp_BurnIn.Width - 16;
                Grp_BurnIn.Visible = true;
            }
        }
    }
}

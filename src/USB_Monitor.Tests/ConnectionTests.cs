using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DeviceCtrl;
using Microsoft.Win32;
using Xunit;

namespace USB_Monitor.Tests
{
    /// <summary>
    /// The start, and the three ways to a printer: network (with the scan), USB and COM.
    /// </summary>
    [Collection("App")]
    public class ConnectionTests
    {
        private AppFixture m_App;

        public ConnectionTests(AppFixture App)
        {
            m_App = App;
        }

        [Fact]
        public void Start_OpensFromResources_WithVersionAndBuildDate_BurnInHidden()
        {
            string strBuildDate = System.IO.File.GetLastWriteTime(System.IO.Path.Combine(m_App.AppDir, "USB_Monitor.exe")).ToString("yyyy-MM-dd");
            Assert.Equal("USB Monitor - V1.0.6 (" + strBuildDate + ")", m_App.LoadTitle);
            Assert.False(m_App.LoadBurnInVisible);
            Assert.Equal(10, m_App.Ui(() => m_App.Get<ComboBox>("Cbo_Cmd").Items.Count));
        }

        [Fact]
        public void Network_Connects_SendsTypedText_PicksPreset_ShowsReply()
        {
            TcpListener mListener = AppFixture.Listen();
            TcpClient mClient = m_App.ConnectNet(mListener);

            m_App.Send("hello");
            AppFixture.ReadUntil(mClient, "hello\r\n");

            m_App.Ui(() => m_App.Get<ComboBox>("Cbo_Cmd").SelectedIndex = 2);
            Assert.Equal(m_App.Ui(() => m_App.Get<ComboBox>("Cbo_Cmd").Items[2].ToString()), m_App.Ui(() => m_App.Get<TextBox>("Txt_Send").Text));

            mClient.GetStream().Write(Encoding.ASCII.GetBytes("net-reply"), 0, 9);
            AppFixture.WaitUntil(() => m_App.ReadBox.Contains("net-reply"), "the reply in the read box");
        }

        [Fact]
        public void Network_PrinterAcceptsAfterASecond_StillConnects()
        {
            // With a backlog of 0 and one connection waiting, the kernel drops the program's first
            // SYN and takes the one resent a second later, once the waiting one has been accepted.
            TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start(0);
            TcpClient mWaiting = new TcpClient();
            mWaiting.Connect((IPEndPoint)mListener.LocalEndpoint);
            Task.Delay(800).ContinueWith(t => mListener.AcceptTcpClient());

            TcpClient mClient = m_App.ConnectNet(mListener);
            m_App.Send("late-accept");
            AppFixture.ReadUntil(mClient, "late-accept\r\n");
        }

        [Fact]
        public void Network_PrinterClosesConnection_ReadingStops()
        {
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());
            Func<double> Cpu = () => Process.GetCurrentProcess().TotalProcessorTime.TotalSeconds;
            double dStart = Cpu();
            Thread.Sleep(1000);
            double dOpen = Cpu() - dStart;

            mClient.Close();
            Thread.Sleep(200);
            dStart = Cpu();
            Thread.Sleep(1000);
            double dClosed = Cpu() - dStart;
            Assert.True(dClosed < dOpen + 0.4, "CPU seconds in one second: " + dOpen + " open, " + dClosed + " after the printer closed");
        }

        private FrmScan WaitScanDialog(Func<FrmScan, bool> cond, string strWhat)
        {
            FrmScan frm = null;
            AppFixture.WaitUntil(() => m_App.Ui(() =>
            {
                frm = Application.OpenForms.OfType<FrmScan>().FirstOrDefault();
                return frm != null && cond(frm);
            }), strWhat);
            return frm;
        }

        [Fact]
        public void Scan_ListsAnsweringPrinter_OkFillsAddressAndConnects()
        {
            TcpListener mListener = AppFixture.Listen();
            int nPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
            m_App.Ui(() => m_App.Get<TextBox>("Txt_IP").Text = "");

            using (UdpClient mPrinter = new UdpClient(new IPEndPoint(IPAddress.Loopback, FrmScan.SEARCH_PORT)))
            {
                mPrinter.Client.ReceiveTimeout = 10000;
                m_App.Click("Btn_Net_Scan", true);
                IPEndPoint Requester = null;
                Assert.Equal(FrmScan.SEARCH_REQUEST, Encoding.UTF8.GetString(mPrinter.Receive(ref Requester)));
                byte[] Answer = Encoding.UTF8.GetBytes(nPort.ToString());
                mPrinter.Send(Answer, Answer.Length, new IPEndPoint(IPAddress.Loopback, FrmScan.REPLY_PORT));

                FrmScan frm = WaitScanDialog(f => ((ListView)AppFixture.Field(f, "Lv_Printer")).Items.Count > 0, "the answering printer");
                m_App.Ui(() =>
                {
                    ListView mList = (ListView)AppFixture.Field(frm, "Lv_Printer");
                    Assert.Equal(new[] { "127.0.0.1", nPort.ToString() }, mList.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                    mList.Items[0].Selected = true;
                    ((Button)AppFixture.Field(frm, "Btn_OK")).PerformClick();
                });
            }

            Assert.True(mListener.AcceptTcpClientAsync().Wait(10000), "no connection");
            AppFixture.WaitUntil(() => m_App.ReadBox.Contains("[Connect Network] 127.0.0.1 : " + nPort), "the network banner");
            Assert.Equal("127.0.0.1", m_App.Ui(() => m_App.Get<TextBox>("Txt_IP").Text));
            Assert.Equal(nPort, m_App.Ui(() => m_App.Get<NumericUpDown>("Num_Port").Value));
        }

        [Fact]
        public void Scan_OkWithoutSelection_StaysOpen_CancelKeepsAddress()
        {
            m_App.Ui(() => m_App.Get<TextBox>("Txt_IP").Text = "127.0.0.7");
            m_App.Click("Btn_Net_Scan", true);
            FrmScan frm = WaitScanDialog(f => f.Visible, "the scan dialog");

            m_App.Ui(() => ((Button)AppFixture.Field(frm, "Btn_OK")).PerformClick());
            Assert.True(m_App.Ui(() => Application.OpenForms.OfType<FrmScan>().Any()));

            m_App.Ui(() => ((Button)AppFixture.Field(frm, "Btn_Cancel")).PerformClick());
            AppFixture.WaitUntil(() => m_App.Ui(() => !Application.OpenForms.OfType<FrmScan>().Any()), "the dialog to close");
            Assert.Equal("127.0.0.7", m_App.Ui(() => m_App.Get<TextBox>("Txt_IP").Text));
        }

        [Fact]
        public void Scan_BadBroadcastAddress_ShowsError()
        {
            m_App.SetBroadcastIP("127.0.0.1234");
            try
            {
                m_App.Click("Btn_Net_Scan", true);
                Form mBox = null;
                AppFixture.WaitUntil(() => (mBox = m_App.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null, "the error");
                Assert.Equal("Error", m_App.Ui(() => mBox.Text));
            }
            finally
            {
                m_App.SetBroadcastIP("127.0.0.1");
                AppFixture.WaitUntil(() => m_App.Ui(() =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != m_App.Form).Reverse().ToList())
                    {
                        f.Close();
                    }
                    return Application.OpenForms.Count == 1;
                }), "the dialogs to close");
            }
        }

        [Fact]
        public void Usb_FoundAtLoad_SendReachesDevice_AnswerShows()
        {
            Assert.StartsWith("Stand-in Printer@USB001#standin01", m_App.LoadUsbPrinter);
            Assert.Contains("[Connect USB] \\\\?\\usb#vid_1234&pid_5678#standin01#", m_App.LoadRead);

            m_App.Click("Rbtn_USB");
            int nMark = m_App.PrinterMark();
            m_App.Send("usb-ping");
            m_App.WaitPrinter("usb", nMark, "usb-ping\r\n");
            AppFixture.WaitUntil(() => m_App.ReadBox.Contains("usb-ping\r\n"), "the device's answer");
        }

        [Fact]
        public void Usb_FindPrinterWithoutEntries_KeepsOpenDevice()
        {
            m_App.Click("Rbtn_USB");
            string strKey = @"SYSTEM\CurrentControlSet\services\usbprint\Enum";
            object oCount, oId;
            using (RegistryKey mKey = Registry.LocalMachine.OpenSubKey(strKey))
            {
                oCount = mKey.GetValue("Count");
                oId = mKey.GetValue("0");
            }
            Registry.LocalMachine.DeleteSubKeyTree(strKey);
            try
            {
                m_App.Click("Btn_FindPrinter");
                int nMark = m_App.PrinterMark();
                m_App.Send("still-open");
                m_App.WaitPrinter("usb", nMark, "still-open\r\n");
            }
            finally
            {
                using (RegistryKey mKey = Registry.LocalMachine.CreateSubKey(strKey))
                {
                    mKey.SetValue("Count", oCount);
                    mKey.SetValue("0", oId);
                    mKey.Flush();
                }
            }
        }

        [DllImport("libc")]
        private static extern int readlink(string strPath, byte[] Buf, int nSize);

        private static string LinkTarget(string strPath)
        {
            byte[] Buf = new byte[256];
            int n = readlink(strPath, Buf, Buf.Length);
            return n < 0 ? "" : Encoding.UTF8.GetString(Buf, 0, n);
        }

        /// <summary>
        /// This process's descriptors on the stand-in USB printer's pty.
        /// </summary>
        private int UsbHandles()
        {
            string strPty = LinkTarget(Path.Combine(m_App.AppDir, m_App.Ui(() => new clsDevBase().GetUsbDevice()[0])));
            return Directory.GetFiles("/proc/self/fd").Count(f => LinkTarget(f) == strPty);
        }

        /// <summary>
        /// Threads of this process waiting in the kernel32 stand-in's ReadFile, which polls one
        /// descriptor for 100 ms at a time: on x86_64 poll (syscall 7) with 0x64 ms; on aarch64,
        /// which has no poll, glibc enters ppoll (syscall 73) with a pointer to its timeout and no
        /// signal mask.
        /// </summary>
        private static int UsbReaders()
        {
            int nMax = 0;
            for (int i = 0; i < 5; i++, Thread.Sleep(20))
            {
                nMax = Math.Max(nMax, Directory.GetDirectories("/proc/self/task").Count(t =>
                {
                    string[] Fields = File.Exists(t + "/syscall") ? File.ReadAllText(t + "/syscall").Split(' ') : new string[0];
                    return Fields.Length > 4 && Fields[2] == "0x1"
                        && (Fields[0] == "7" && Fields[3] == "0x64" || Fields[0] == "73" && Fields[3] != "0x0" && Fields[4] == "0x0");
                }));
            }
            return nMax;
        }

        /// <summary>
        /// One of the program's device classes, which are internal, made and called by reflection.
        /// </summary>
        private static clsDevBase Device(string strClass, params object[] Args)
        {
            return (clsDevBase)Activator.CreateInstance(typeof(FrmMain).Assembly.GetType("DeviceCtrl." + strClass), Args);
        }

        private static object Call(clsDevBase mDev, string strMethod, params object[] Args)
        {
            return mDev.GetType().GetMethods().First(m => m.Name == strMethod && m.GetParameters().Length == Args.Length).Invoke(mDev, Args);
        }

        [Fact]
        public void Usb_FindPrinterAgain_ReleasesEarlierHandles()
        {
            m_App.Click("Rbtn_USB");
            int nHandles = UsbHandles();
            m_App.Click("Btn_FindPrinter");
            m_App.Click("Btn_FindPrinter");
            Assert.Equal(nHandles, UsbHandles());

            int nMark = m_App.PrinterMark();
            m_App.Send("after-find");
            m_App.WaitPrinter("usb", nMark, "after-find\r\n");
            AppFixture.WaitUntil(() => m_App.ReadBox.Contains("after-find\r\n"), "the device's answer");
        }

        [Fact]
        public void Usb_OpenAgain_LeavesOneReader_CloseEndsIt()
        {
            clsDevBase mUsb = Device("clsDevUSB", true);
            mUsb.bUseReadCallBack = true;
            string strPath = mUsb.GetUsbDevice()[0];
            int nReaders = UsbReaders();
            Assert.True((bool)Call(mUsb, "Open", strPath, null));
            Assert.True((bool)Call(mUsb, "Open", strPath, null));
            Assert.Equal(nReaders + 1, UsbReaders());
            Call(mUsb, "Close");
            Assert.Equal(nReaders, UsbReaders());
        }

        [Fact]
        public void ReadContinue_ComAndNetwork_ReturnWhatCameOnceThePrinterStops()
        {
            Func<clsDevBase, Task<byte[]>> ReadContinue = mDev => Task.Run(() => (byte[])Call(mDev, "ReadByte_Continue", 3, 100, ""));

            clsDevBase mCom = Device("clsDevComPort");
            mCom.ComInfo.ComName = "/dev/ttyACM0";
            Assert.True((bool)Call(mCom, "Open", new object[] { null }));
            try
            {
                int nMark = m_App.PrinterMark();
                Call(mCom, "WriteByte", Encoding.ASCII.GetBytes("com-continue"));
                m_App.WaitPrinter("com", nMark, "com-continue");
                Task<byte[]> Com = ReadContinue(mCom);
                Assert.True(Com.Wait(5000), "COM read still waiting");
                Assert.EndsWith("com-continue", AppFixture.Latin1(Com.Result, Com.Result.Length));
            }
            finally
            {
                Call(mCom, "Close");
            }

            TcpListener mListener = AppFixture.Listen();
            clsDevBase mNet = Device("clsDevSocket", "127.0.0.1", ((IPEndPoint)mListener.LocalEndpoint).Port);
            Assert.True((bool)Call(mNet, "Open", new object[] { null }));
            try
            {
                mListener.AcceptTcpClient().GetStream().Write(Encoding.ASCII.GetBytes("net-continue"), 0, 12);
                Task<byte[]> Net = ReadContinue(mNet);
                Assert.True(Net.Wait(5000), "network read still waiting");
                Assert.Equal("net-continue", AppFixture.Latin1(Net.Result, Net.Result.Length));
            }
            finally
            {
                Call(mNet, "Close");
            }
        }

        [Fact]
        public void Com_OpensTtyAcm0At9600_SendReachesPty()
        {
            // Only the stand-in's port may be opened, never a port of this machine.
            Assert.Equal("/dev/ttyACM0", m_App.Ui(() => m_App.Get<ComboBox>("Cbo_COM").SelectedItem));
            Assert.Equal("9600", m_App.Ui(() => m_App.Get<ComboBox>("Cbo_BaudRate").SelectedItem));

            m_App.Click("Rbtn_COM");
            AppFixture.WaitUntil(() => m_App.ReadBox.Contains("[Connect COM] /dev/ttyACM0 : 9600"), "the COM banner");
            int nMark = m_App.PrinterMark();
            m_App.Send("com-ping");
            m_App.WaitPrinter("com", nMark, "com-ping\r\n");
        }

        [Fact]
        public void Language_MenuRelabelsControls_AndChecksOnlyThatItem()
        {
            string[] Items = { "mi_Lang_English", "mi_Lang_Cht", "mi_Lang_Chs" };
            Func<string> Checked = () => m_App.Ui(() => string.Join(",", Items.Where(s => m_App.Get<ToolStripMenuItem>(s).Checked)));
            Func<string> SendText = () => m_App.Ui(() => m_App.Get<Button>("Btn_Send").Text);
            try
            {
                m_App.Click("mi_Lang_Cht");
                Assert.Equal("傳送", SendText());
                Assert.Equal("mi_Lang_Cht", Checked());
                Assert.Equal("繁體中文 (繁體中文)", m_App.Ui(() => m_App.Get<ToolStripMenuItem>("mi_Lang_Cht").Text));

                m_App.Click("mi_Lang_Chs");
                Assert.Equal("发送", SendText());
                Assert.Equal("mi_Lang_Chs", Checked());
            }
            finally
            {
                m_App.Click("mi_Lang_English");
            }
            Assert.Equal("Send", SendText());
            Assert.Equal("mi_Lang_English", Checked());
            Assert.Equal("Traditional Chinese (繁體中文)", m_App.Ui(() => m_App.Get<ToolStripMenuItem>("mi_Lang_Cht").Text));
        }
    }
}

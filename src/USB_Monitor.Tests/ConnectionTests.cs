using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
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

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace USB_Monitor.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    /// <summary>
    /// Starts the stand-in printer (serial and USB) and then the program through its own entry
    /// point on a UI thread, once for all tests. The window is never closed here, because closing
    /// ends the process (JobTests.Closing_SendsDump0ToOpenPrinter_AndExitsWithZero runs that in a
    /// child process).
    /// </summary>
    public class AppFixture : IDisposable
    {
        public readonly string AppDir = AppDomain.CurrentDomain.BaseDirectory;
        public FrmMain Form;

        /// <summary>
        /// What the window showed once it had loaded.
        /// </summary>
        public string LoadTitle, LoadRead, LoadUsbPrinter;
        public bool LoadBurnInVisible;

        private Process m_Printer;
        private List<string> m_PrinterLines = new List<string>();

        public AppFixture()
        {
            string strRoot = AppDir;
            while (!File.Exists(Path.Combine(strRoot, "stubs", "printer.py")))
            {
                strRoot = Path.GetDirectoryName(strRoot.TrimEnd('/'));
            }
            m_Printer = Process.Start(new ProcessStartInfo("python3", "-u \"" + strRoot + "/stubs/printer.py\" --com --usb --dir \"" + AppDir + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            m_Printer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_PrinterLines) m_PrinterLines.Add(e.Data); };
            m_Printer.BeginOutputReadLine();
            WaitUntil(() => PrinterMark() > 0, "the stand-in printer");

            // The network scan must ask this machine only.
            SetBroadcastIP("127.0.0.1");

            Thread UiThread = new Thread(() => typeof(FrmMain).Assembly.EntryPoint.Invoke(null, null));
            UiThread.IsBackground = true;
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            WaitUntil(() => Application.OpenForms.Count > 0 && (bool)Field(Application.OpenForms[0], "bLoad"), "the main window");
            Form = (FrmMain)Application.OpenForms[0];

            WaitUntil(() => ReadBox != "", "the load's banner");
            Ui(() =>
            {
                LoadTitle = Form.Text;
                LoadRead = Get<TextBox>("Txt_Read").Text;
                LoadUsbPrinter = Get<TextBox>("Txt_USBPrinter").Text;
                LoadBurnInVisible = Get<GroupBox>("Grp_BurnIn").Visible;
            });
        }

        public void Dispose()
        {
            // SIGTERM lets the stand-in remove its links and registry entries.
            Process.Start("kill", "-TERM " + m_Printer.Id).WaitForExit();
            m_Printer.WaitForExit(5000);
        }

        public void SetBroadcastIP(string strIP)
        {
            Type tSettings = typeof(FrmMain).Assembly.GetType("USB_Monitor.Properties.Settings");
            tSettings.GetProperty("BroadcastIP").SetValue(tSettings.GetProperty("Default").GetValue(null), strIP);
        }

        #region UI

        public static object Field(object obj, string strName)
        {
            return obj.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        public T Get<T>(string strName)
        {
            return (T)Field(Form, strName);
        }

        public T Ui<T>(Func<T> func)
        {
            return (T)Form.Invoke(func);
        }

        public void Ui(Action action)
        {
            Form.Invoke(action);
        }

        /// <summary>
        /// Types the text into the send box and clicks Send.
        /// </summary>
        public void Send(string strText)
        {
            Ui(() => Get<TextBox>("Txt_Send").Text = strText);
            Click("Btn_Send");
        }

        public string ReadBox
        {
            get { return Ui(() => Get<TextBox>("Txt_Read").Text); }
        }

        /// <summary>
        /// Clicks a button, radio button or menu item of the main window. A click that opens a
        /// dialog is posted, so that the test can drive the dialog.
        /// </summary>
        public void Click(string strName, bool bOpensDialog = false)
        {
            object mControl = Field(Form, strName);
            Action action = () => mControl.GetType().GetMethod("PerformClick", Type.EmptyTypes).Invoke(mControl, null);
            if (bOpensDialog)
            {
                Form.BeginInvoke(action);
            }
            else
            {
                Ui(action);
            }
        }

        /// <summary>
        /// Picks a file in Mono's open-file dialog, which is a form of its own.
        /// </summary>
        public void ChooseFile(string strPath)
        {
            WaitUntil(() => Ui(() =>
            {
                Form mDialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                if (mDialog == null)
                {
                    return false;
                }
                List<Control> AllList = All(mDialog).ToList();
                AllList.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = strPath;
                AllList.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                return true;
            }), "the file dialog");
        }

        private static IEnumerable<Control> All(Control mParent)
        {
            foreach (Control mChild in mParent.Controls)
            {
                yield return mChild;
                foreach (Control mGrandChild in All(mChild))
                {
                    yield return mGrandChild;
                }
            }
        }

        /// <summary>
        /// Connects the program to the test's listener through the NET radio button, as a user
        /// does, and returns the accepted connection.
        /// </summary>
        public TcpClient ConnectNet(TcpListener mListener)
        {
            int nPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
            Ui(() =>
            {
                Get<TextBox>("Txt_IP").Text = "127.0.0.1";
                Get<NumericUpDown>("Num_Port").Value = nPort;
            });
            Click("Rbtn_NET");
            var accept = mListener.AcceptTcpClientAsync();
            Assert.True(accept.Wait(10000), "no connection");
            WaitUntil(() => ReadBox.Contains("[Connect Network] 127.0.0.1 : " + nPort), "the network banner");
            return accept.Result;
        }

        public static TcpListener Listen()
        {
            TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            mListener.Start();
            return mListener;
        }

        /// <summary>
        /// Reads from the connection until the text has arrived.
        /// </summary>
        public static string ReadUntil(TcpClient mClient, string strExpected)
        {
            mClient.ReceiveTimeout = 10000;
            StringBuilder sb = new StringBuilder();
            byte[] buf = new byte[65536];
            while (!sb.ToString().Contains(strExpected))
            {
                int n = mClient.GetStream().Read(buf, 0, buf.Length);
                Assert.True(n > 0, "connection closed before " + strExpected);
                sb.Append(Latin1(buf, n));
            }
            return sb.ToString();
        }

        /// <summary>
        /// One char a byte, so that any bytes compare as text.
        /// </summary>
        public static string Latin1(byte[] Data, int nCount)
        {
            return Encoding.GetEncoding(28591).GetString(Data, 0, nCount);
        }

        public static void WaitUntil(Func<bool> cond, string strWhat, int nTimeout_ms = 10000)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeout_ms);
            while (!cond())
            {
                if (DateTime.Now > dtEnd)
                {
                    throw new TimeoutException("Timed out waiting for " + strWhat);
                }
                Thread.Sleep(50);
            }
        }

        #endregion

        #region Stand-in printer

        public int PrinterMark()
        {
            lock (m_PrinterLines)
            {
                return m_PrinterLines.Count;
            }
        }

        /// <summary>
        /// What the stand-in printer received on one way ("usb", "com") since the mark, one
        /// char a byte.
        /// </summary>
        public string PrinterReceived(string strWay, int nMark)
        {
            StringBuilder sb = new StringBuilder();
            lock (m_PrinterLines)
            {
                foreach (string strLine in m_PrinterLines.Skip(nMark).Where(l => l.StartsWith("[" + strWay + "] ")))
                {
                    string strHex = strLine.Split(' ')[1];
                    for (int i = 0; i < strHex.Length; i += 2)
                    {
                        sb.Append((char)Convert.ToByte(strHex.Substring(i, 2), 16));
                    }
                }
            }
            return sb.ToString();
        }

        public void WaitPrinter(string strWay, int nMark, string strExpected)
        {
            WaitUntil(() => PrinterReceived(strWay, nMark).Contains(strExpected), strExpected + " at the " + strWay + " printer");
        }

        #endregion
    }
}

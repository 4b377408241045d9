using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DeviceCtrl;
using Xunit;

namespace USB_Monitor.Tests
{
    /// <summary>
    /// Files, replies, logs, burn-in and closing.
    /// </summary>
    [Collection("App")]
    public class JobTests
    {
        private AppFixture m_App;

        public JobTests(AppFixture App)
        {
            m_App = App;
        }

        private string LogDir
        {
            // As the program builds it: the test host's base directory has no closing slash.
            get { return AppDomain.CurrentDomain.BaseDirectory + "Log"; }
        }

        private static string ReadShared(string strPath)
        {
            using (StreamReader sr = new StreamReader(new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return sr.ReadToEnd();
            }
        }

        [Fact]
        public void SendFile_ChosenFileReachesPrinterUnchanged()
        {
            byte[] Data = Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray();
            string strPath = Path.Combine(Path.GetTempPath(), "usb-monitor-send.bin");
            File.WriteAllBytes(strPath, Data);
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());

            m_App.Click("Btn_SendFile", true);
            m_App.ChooseFile(strPath);
            Assert.Equal(AppFixture.Latin1(Data, Data.Length), AppFixture.ReadUntil(mClient, AppFixture.Latin1(Data, Data.Length)));
        }

        [Fact]
        public void Replies_ShowReplyOff_AnswerGoesToRawLogOnly()
        {
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());
            m_App.Ui(() => m_App.Get<CheckBox>("Chk_ShowReply").Checked = false);
            try
            {
                mClient.GetStream().Write(Encoding.ASCII.GetBytes("quiet-reply"), 0, 11);
                AppFixture.WaitUntil(() => Directory.GetFiles(LogDir, "Raw_*.log").Any(f => ReadShared(f).Contains("quiet-reply")), "the reply in the Raw log");
                Thread.Sleep(300);
                Assert.DoesNotContain("quiet-reply", m_App.ReadBox);
            }
            finally
            {
                m_App.Ui(() => m_App.Get<CheckBox>("Chk_ShowReply").Checked = true);
            }
        }

        [Fact]
        public void Replies_DataLight_GreenWhileDataArrives_IdleAfter()
        {
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());
            Func<Color> Light = () => m_App.Ui(() => m_App.Get<Label>("Lbl_DataRead").BackColor);
            bool bGreen = false;
            for (int i = 0; i < 15 && !bGreen; i++)
            {
                mClient.GetStream().Write(new byte[] { 0x2E }, 0, 1);
                for (int j = 0; j < 4; j++)
                {
                    bGreen |= Light() == Color.Green;
                    Thread.Sleep(25);
                }
            }
            Assert.True(bGreen, "the light never turned green");
            AppFixture.WaitUntil(() => Light() == SystemColors.Control, "the light to go idle", 2000);
        }

        [Fact]
        public void Replies_Clear_EmptiesReadBox()
        {
            m_App.Ui(() => m_App.Get<TextBox>("Txt_Read").AppendText("something\r\n"));
            m_App.Click("Btn_Clear");
            Assert.Equal("", m_App.ReadBox);
        }

        [Fact]
        public void Replies_DeviceError_ShowsWithTime()
        {
            Thread mDevice = new Thread(() => clsDevBase.LogError("USB Write Error. Code = 5"));
            mDevice.Start();
            mDevice.Join();
            Assert.Matches(new Regex(@"(^|\n)\d\d:\d\d:\d\d USB Write Error\. Code = 5\r\n"), m_App.ReadBox);
        }

        [Fact]
        public void Logs_ChangeLogName_NextRawAndDebugLinesGoToNewFiles()
        {
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());
            string[] OldFiles = Directory.GetFiles(LogDir);
            // File names carry the second they were made in.
            Thread.Sleep(1100);

            m_App.Click("Btn_ChangeLogName");
            m_App.Send("after-change");
            AppFixture.ReadUntil(mClient, "after-change");
            mClient.GetStream().Write(Encoding.ASCII.GetBytes("raw-after-change"), 0, 16);

            Func<string, string, bool> InNewFile = (strPattern, strText) =>
                Directory.GetFiles(LogDir, strPattern).Except(OldFiles).Any(f => ReadShared(f).Contains(strText));
            AppFixture.WaitUntil(() => InNewFile("Debug_*.log", "==> after-change"), "the Debug line in a new file");
            AppFixture.WaitUntil(() => InNewFile("Raw_*.log", "raw-after-change"), "the Raw line in a new file");
        }

        [Fact]
        public void Logs_LogButton_OpensLogFolder()
        {
            // xdg-open hands a folder to the desktop's default application for inode/directory:
            // here a script of the test's that notes the folder.
            string strXdg = Path.Combine(Path.GetTempPath(), "usb-monitor-xdg");
            string strOpened = Path.Combine(strXdg, "opened");
            Directory.CreateDirectory(Path.Combine(strXdg, "applications"));
            File.Delete(strOpened);
            File.WriteAllText(Path.Combine(strXdg, "opener.sh"), "#!/bin/sh\necho \"$1\" > '" + strOpened + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(strXdg, "opener.sh")).WaitForExit();
            File.WriteAllText(Path.Combine(strXdg, "applications", "folder-opener.desktop"),
                "[Desktop Entry]\nType=Application\nName=Folder opener\nExec=" + strXdg + "/opener.sh %f\nMimeType=inode/directory;\n");
            File.WriteAllText(Path.Combine(strXdg, "mimeapps.list"), "[Default Applications]\ninode/directory=folder-opener.desktop\n");

            string strDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string strConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", strXdg);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strXdg);
            try
            {
                m_App.Click("Btn_Log");
                AppFixture.WaitUntil(() => File.Exists(strOpened) && ReadShared(strOpened).Trim() == LogDir, "the Log folder to be opened");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", strDataHome);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strConfigHome);
            }
        }

        [Fact]
        public void BurnIn_GridShowsGroup_StartQueuesFileEachInterval_StopReturnsIdle()
        {
            string strCopy = "burn-in-copy\r\n";
            string strPath = Path.Combine(Path.GetTempPath(), "usb-monitor-burnin.txt");
            File.WriteAllText(strPath, strCopy);
            TcpClient mClient = m_App.ConnectNet(AppFixture.Listen());
            try
            {
                // Typed into the send box: KeyPreview hands every key to the window first.
                string strWindow = XWindows().Single();
                Xdotool("mousemove --window " + strWindow + " 300 215 click 1");
                Xdotool("type grid");
                AppFixture.WaitUntil(() => m_App.Ui(() => m_App.Get<GroupBox>("Grp_BurnIn").Visible), "the burn-in group");
                m_App.Ui(() =>
                {
                    GroupBox Grp_Send = m_App.Get<GroupBox>("Grp_Send"), Grp_BurnIn = m_App.Get<GroupBox>("Grp_BurnIn");
                    Assert.Equal(m_App.Get<GroupBox>("Grp_UsbStr").Width - Grp_BurnIn.Width - 16, Grp_Send.Width);
                    Assert.True(Grp_Send.Right < Grp_BurnIn.Left);
                    m_App.Get<NumericUpDown>("Num_BurnIn_Time").Value = 1;
                });

                m_App.Click("Btn_BurnIn_Start", true);
                m_App.ChooseFile(strPath);
                AppFixture.ReadUntil(mClient, strCopy);
                Stopwatch sw = Stopwatch.StartNew();
                AppFixture.ReadUntil(mClient, strCopy);
                Assert.InRange(sw.ElapsedMilliseconds, 700, 3000);
                AppFixture.WaitUntil(() => m_App.Ui(() => m_App.Get<Label>("Lbl_BurnIn_Msg").Text).Contains("Test Count = 2"), "the count");
                Assert.False(m_App.Ui(() => m_App.Get<Button>("Btn_BurnIn_Start").Enabled));

                m_App.Click("Btn_BurnIn_Stop");
                AppFixture.WaitUntil(() => m_App.Ui(() => m_App.Get<Button>("Btn_BurnIn_Start").Enabled
                    && !m_App.Get<Button>("Btn_BurnIn_Stop").Enabled && m_App.Get<NumericUpDown>("Num_BurnIn_Time").Enabled), "the idle buttons");
            }
            finally
            {
                m_App.Ui(() =>
                {
                    m_App.Get<GroupBox>("Grp_BurnIn").Visible = false;
                    m_App.Get<GroupBox>("Grp_Send").Width = m_App.Get<GroupBox>("Grp_UsbStr").Width;
                });
            }
        }

        #region Closing

        [Fact]
        public void Closing_SendsDump0ToOpenPrinter_AndExitsWithZero()
        {
            string[] OldWindows = XWindows();
            int nMark = m_App.PrinterMark();
            Process mChild = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(m_App.AppDir, "USB_Monitor.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = m_App.AppDir,
                RedirectStandardError = true,
            });
            StringBuilder sbErr = new StringBuilder();
            mChild.ErrorDataReceived += (s, e) => { lock (sbErr) sbErr.AppendLine(e.Data); };
            mChild.BeginErrorReadLine();
            try
            {
                string strWindow = null;
                AppFixture.WaitUntil(() => (strWindow = XWindows().Except(OldWindows).FirstOrDefault()) != null || mChild.HasExited, "the program's window", 30000);
                Assert.False(mChild.HasExited, sbErr.ToString());
                // The program opens the USB printer while it loads.
                Thread.Sleep(2000);
                SendCloseRequest(long.Parse(strWindow));

                Assert.True(mChild.WaitForExit(20000), "the program did not exit");
                Assert.Equal(0, mChild.ExitCode);
                m_App.WaitPrinter("usb", nMark, "~S,DUMP0\r\n");
            }
            finally
            {
                if (!mChild.HasExited)
                {
                    mChild.Kill();
                }
            }
        }

        private static string Xdotool(string strArgs)
        {
            Process p = Process.Start(new ProcessStartInfo("xdotool", strArgs) { UseShellExecute = false, RedirectStandardOutput = true });
            string strOut = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return strOut;
        }

        private static string[] XWindows()
        {
            return Xdotool("search --name \"^USB Monitor - \"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string strName);

        [DllImport("libX11.so.6")]
        private static extern long XInternAtom(IntPtr hDisplay, string strName, bool bOnlyIfExists);

        [DllImport("libX11.so.6")]
        private static extern int XSendEvent(IntPtr hDisplay, long hWindow, bool bPropagate, long nMask, long[] Event);

        [DllImport("libX11.so.6")]
        private static extern int XCloseDisplay(IntPtr hDisplay);

        /// <summary>
        /// Asks the window to close, as a window manager does when its close button is clicked.
        /// </summary>
        private static void SendCloseRequest(long hWindow)
        {
            IntPtr hDisplay = XOpenDisplay(null);
            // XClientMessageEvent: type, serial, send_event, display, window, message_type, format,
            // data.
            long[] Event = new long[24];
            Event[0] = 33;
            Event[3] = (long)hDisplay;
            Event[4] = hWindow;
            Event[5] = XInternAtom(hDisplay, "WM_PROTOCOLS", false);
            Event[6] = 32;
            Event[7] = XInternAtom(hDisplay, "WM_DELETE_WINDOW", false);
            XSendEvent(hDisplay, hWindow, false, 0, Event);
            XCloseDisplay(hDisplay);
        }

        #endregion
    }
}

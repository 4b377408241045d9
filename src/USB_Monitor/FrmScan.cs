using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace USB_Monitor
{
    /// <summary>
    /// Finds the printers on the network: sends the search request on every network card and lists
    /// each printer that answers with its TCP port.
    /// </summary>
    public partial class FrmScan : Form
    {
        #region 常數
        /// <summary>
        /// Search request text; a printer answers it with its TCP port as text.
        /// </summary>
        public const string SEARCH_REQUEST = "PRINTER_SEARCH";

        /// <summary>
        /// UDP port that the printers listen on for the search request.
        /// </summary>
        public const int SEARCH_PORT = 9110;

        /// <summary>
        /// UDP port on this machine that the printers send their answers to.
        /// </summary>
        public const int REPLY_PORT = 9111;

        private const int m_nScanSeconds = 3;
        #endregion

        public string IP { get; set; }

        public int Port { get; set; }

        private UdpClient m_Listener;
        private DateTime m_dtScanEnd;
        private HashSet<string> m_FoundList = new HashSet<string>();

        public FrmScan()
        {
            InitializeComponent();
        }

        private void FrmScan_Load(object sender, EventArgs e)
        {
            try
            {
                // Bound before the request goes out, so that no answer is missed.
                m_Listener = new UdpClient(REPLY_PORT);

                // Local port 0: each send binds a free port, which cannot clash with a printer
                // listening on this machine.
                UDP_Client mUdp = new UDP_Client(SEARCH_PORT, 0);
                foreach (string strIP in mUdp.GetNetCardList())
                {
                    mUdp.Send(SEARCH_REQUEST, strIP);
                }

                m_dtScanEnd = DateTime.Now.AddSeconds(m_nScanSeconds);
                Timer_Scan.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Timer_Scan_Tick(object sender, EventArgs e)
        {
            while (m_Listener != null && m_Listener.Available > 0)
            {
                IPEndPoint RemoteIP = null;
                string strPort = Encoding.UTF8.GetString(m_Listener.Receive(ref RemoteIP)).Trim();

                int nPort;
                if (!int.TryParse(strPort, out nPort) || nPort < 1 || nPort > 65535)
                {
                    continue;
                }

                // A printer reached through two network cards answers twice but is listed once.
                string strIP = RemoteIP.Address.ToString();
                if (m_FoundList.Add(strIP + ":" + nPort))
                {
                    Lv_Printer.Items.Add(new ListViewItem(new string[] { strIP, nPort.ToString() }));
                }
            }

            if (DateTime.Now >= m_dtScanEnd)
            {
                StopScan();
            }
        }

        private void StopScan()
        {
            Timer_Scan.Enabled = false;
            if (m_Listener != null)
            {
                m_Listener.Close();
                m_Listener = null;
            }
        }

        private void Btn_OK_Click(object sender, EventArgs e)
        {
            // OK returns only with a printer selected.
            if (Lv_Printer.SelectedItems.Count == 0)
            {
                return;
            }

            IP = Lv_Printer.SelectedItems[0].SubItems[0].Text;
            Port = int.Parse(Lv_Printer.SelectedItems[0].SubItems[1].Text);
            DialogResult = DialogResult.OK;
        }

        private void Btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void FrmScan_FormClosed(object sender, FormClosedEventArgs e)
        {
            StopScan();
        }
    }
}

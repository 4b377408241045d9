/*
 * Sends a text string as one UTF-8 UDP datagram to the broadcast address held in application
 * settings. It also lists the machine's IPv4 addresses for choosing which local address to send
 * from. Each Send opens a fresh socket bound to the local port, sends, and closes it, so no socket
 * is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace USB_Monitor
{
    public class UDP_Client 
    {        
        private int LocalPort { get; set; }
        private int RemotePort { get; set; }

        public UDP_Client( int nPort )
        {
            // The one-argument form uses the same port for both the local binding and the
            // destination.
            this.RemotePort = nPort;
            this.LocalPort = nPort;
        }

        public UDP_Client(int nRemotePort, int nLocalPort)
        {
            this.RemotePort = nRemotePort;
            this.LocalPort = nLocalPort;
        }

        public void Send(string SendData, string NetworkCard_IP = "")
        {
            UdpClient UdpClient_Sender = null;
            try
            {
                IPEndPoint LocalIP;

                if (string.IsNullOrEmpty(NetworkCard_IP))
                {
                    LocalIP = new IPEndPoint(IPAddress.Any, this.LocalPort);
                }
                else
                {
                    LocalIP = new IPEndPoint(IPAddress.Parse(NetworkCard_IP), this.LocalPort);
                }

                // Binding throws a SocketException if another socket already holds this port. That
                // exception, and one from IPAddress.Parse, are not caught here and reach the
                // caller, while the finally block still closes any socket that was created.
                UdpClient_Sender = new UdpClient(LocalIP); //將UDP 以LocalIP綁定
                IPEndPoint RemoteIpPort = new IPEndPoint(IPAddress.Parse(Properties.Settings.Default.BroadcastIP), RemotePort); //建立遠端UDP端點
                Byte[] bt_SendData = System.Text.Encoding.UTF8.GetBytes(SendData); //將字串轉成byte資料

                UdpClient_Sender.Send(bt_SendData, bt_SendData.Length, RemoteIpPort);

            }
            finally
            {
                if (UdpClient_Sender != null)
                    UdpClient_Sender.Close();
            }
        }
  

        public List<string> GetNetCardList()
        {
            List<string> IPList = new List<string>();

            try
            {
                // Only IPv4 addresses are kept. Any lookup failure is swallowed, so the caller
                // then gets an empty list.
                foreach (IPAddress IPADR in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (IPADR.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {                       
                        IPList.Add(IPADR.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            return IPList;
        }
    }
}

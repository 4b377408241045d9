/*
 * Wraps a TCP client socket to a device at NetworkIP and NetworkPort, with the same Open, Close,
 * Write and Read calls as the other device classes. Open connects in non-blocking mode so it can
 * wait at most Timeout_Connect seconds, then switches back to blocking for later sends and
 * receives. When bUseReadCallBack is set, Open starts a chain of asynchronous receives; each
 * completion forwards its bytes to DataReceiveCallback and posts the next receive until the peer
 * closes or an error occurs. Otherwise callers pull data with the Read methods.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace DeviceCtrl
{
    /// <summary>
    /// Per-receive state handed through BeginReceive: the socket, a 256-byte buffer that every
    /// completion reuses, and a text log of what has arrived.
    /// </summary>
    public class StateObject
    {
        // Client Socket.
        public Socket workSocket = null;
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Receive buffer.
        public byte[] buffer = new byte[BufferSize];
        // Received data String.
        public StringBuilder sb = new StringBuilder();
    }

    /// <summary>
    /// Network TCP/IP
    /// </summary>
    class clsDevSocket : clsDevBase, IDev
    {
        #region Private
        /// <summary>
        /// Socket
        /// </summary>
        private Socket mSocket { get; set; }
        #endregion
        #region 外部變數
        /// <summary>
        /// 連線Timeout(Sec)
        /// </summary>
        public static int Timeout_Connect = 5;
        #endregion
        #region 內部變數

        #endregion
        #region 繼承自 clsDevBase

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public clsDevSocket()
        {
            // Defaults to the local machine on port 9100; Open(DeviceName) also forces port 9100.
            NetworkIP = "127.0.0.1";
            NetworkPort = 9100;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mIP"></param>
        /// <param name="nPort"></param>
        public clsDevSocket(String mIP, int nPort)
        {
            NetworkIP = mIP;
            NetworkPort = nPort;
        }
        #endregion
        #region Open

        /// <summary>
        /// Open Socket
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool Open(out String ErrMsg)
        {
            // Close runs before the try, so an earlier socket is shut down even if building the
            // new one throws.
            Close();
            try
            {
                LogCtrl.Log.Debug(String.Format("[Open] {0} : {1}", NetworkIP, NetworkPort));
                // Establish the remote endpoint for the socket.
                mSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
                if (mSocket == null)
                {
                    ErrMsg = "Create Socket Fail";
                    return false;
                }

                IPAddress ipAddress;
                // IPAddress.Parse accepts only a literal address, not a host name; a bad string
                // throws and the outer catch reports it.
                ipAddress = IPAddress.Parse(NetworkIP);

                if (ipAddress == null)
                {
                    ErrMsg = "Invalid IP Address (" + NetworkIP + ")";
                    return false;
                }

                IPEndPoint remoteEP = new IPEndPoint(ipAddress, NetworkPort);

                if (remoteEP == null)
                {
                    ErrMsg = "Invalid IP Address or Port (" + NetworkIP + ")";
                    return false;
                }

                //連線
                try
                {
                    // A non-blocking Connect returns at once: an immediate success falls through
                    // to the end, while the usual pending case throws WSAEWOULDBLOCK and is
                    // finished in the catch.
                    mSocket.Blocking = false;
                    mSocket.Connect(remoteEP);

                    mSocket.Blocking = true;
                    bOpen = true;
                    if (bUseReadCallBack)
                    {
                        // In this immediate-success path no connection banner is sent to
                        // DataReceiveCallback before the receive chain starts.
                        Receive(mSocket);
                    }
                }
                catch (SocketException se)
                {
                    //10035 = WSAEWOULDBLOCK
                    if (se.ErrorCode != 10035)
                    {
                        // Close clears bOpen and drops the socket, so a later Write sees the
                        // device as closed.
                        Close();
                        ErrMsg = "Connect Fail !! Error Code = " + se.ErrorCode.ToString() + " Error Message = " + se.Message;
                        return false;
                    }
                    else
                    {
                        //Wait for timeout (Poll takes microseconds)
                        if (mSocket.Poll(Timeout_Connect * 1000000, SelectMode.SelectWrite) == false)
                        {
                            // Poll with SelectWrite turns true once the connection is made; with
                            // the default of 5 seconds it waits up to 5,000,000 microseconds
                            // before giving up.
                            mSocket.Close();
                            ErrMsg = "Timeout Reach";
                            return false;
                        }

                        //Connect OK!
                        mSocket.Blocking = true;
                        // Back in blocking mode, later Send and Receive calls wait instead of
                        // throwing WSAEWOULDBLOCK.
                        ErrMsg = "Connect OK";
                        bOpen = true;


                        if (DataReceiveCallback != null)
                        {
                            String msg = "".PadLeft(20, '-') + "\r\n" +
                                "[Connect Network] " + NetworkIP + " : " + NetworkPort.ToString() + "\r\n" +
                                "".PadLeft(20, '-') + "\r\n";
                            DataReceiveCallback(Encoding.ASCII.GetBytes(msg));
                        }

                        if (bUseReadCallBack)
                        {
                            // The receive chain starts only after bOpen is set and the banner is
                            // sent, so the banner reaches the callback before any device data.
                            Receive(mSocket);
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                ErrMsg = "[Exception] " + e.ToString();
                LogCtrl.Log.Error(e.ToString());
                return false;
            }

            ErrMsg = "Connect OK";

            return true;
        }


        /// <summary>
        /// Port = 9100
        /// </summary>
        /// <param name="DeviceName"></param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool Open(String DeviceName, out String ErrMsg)
        {
            NetworkIP = DeviceName;
            // Only the IP is taken from DeviceName; the port is reset to 9100, replacing any port
            // given to the constructor.
            NetworkPort = 9100;
            return Open(out ErrMsg);
        }



        #endregion

        #region Close

        /// <summary>
        /// Close DevCom
        /// </summary>
        public void Close()
        {
            // Cleared first so Write and Read refuse the socket while it is being torn down, even
            // if the calls below throw.
            bOpen = false;

            if (mSocket == null)
            {
                return;
            }

            try
            {
                // Shutdown throws on a socket that never connected; the empty catch lets Close go
                // on and release it.
                mSocket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            }
            catch (Exception)
            {
            }

            try
            {
                // Closing the socket makes a pending BeginReceive complete with an exception,
                // which ReceiveCallback logs, ending the chain.
                mSocket.Close();
            }
            catch (Exception)
            {
            }

            mSocket = null;
        }

        #endregion

        #region Write

        /// <summary>
        /// Write String
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public bool Write(String strData)
        {
            if (!bOpen || mSocket == null)
                return false;

            return WriteByte(Encoding.Default.GetBytes(strData));
        }

        /// <summary>
        /// 分段送出
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nBlockSize"></param>
        /// <returns></returns>
        public bool Write(String strData, int nBlockSize)
        {
            if (!bOpen || mSocket == null)
                return false;

            return WriteByte(Encoding.Default.GetBytes(strData), nBlockSize);
        }

        /// <summary>
        /// Write Byte
        /// </summary>
        /// <param name="byteData"></param>
        /// <returns></returns>
        public bool WriteByte(Byte[] byteData)
        {
            try
            {
                //檢查連線狀態
                if (!bOpen || mSocket == null)
                    return false;

                // In blocking mode Send normally queues all bytes before it returns; a shorter
                // count is reported as failure rather than retried.
                int nSend = mSocket.Send(byteData);

                if (nSend != byteData.Length)
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogCtrl.Log.Error(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 分段送出
        /// </summary>
        /// <param name="byteData"></param>
        /// <param name="nBlockSize"></param>
        /// <returns></returns>
        public bool WriteByte(Byte[] byteData, int nBlockSize)
        {
            //檢查連線狀態
            if (!bOpen || mSocket == null)
                return false;

            for (int idx = 0; idx < byteData.Length; idx += nBlockSize)
            {
                // Example: 2500 bytes with nBlockSize 1024 are sent as 1024, 1024 and 452, each
                // through WriteByte, stopping at the first piece that fails.
                int nSize = ((idx + nBlockSize) <= byteData.Length) ? nBlockSize : (byteData.Length - idx);
                Byte[] btaTemp = new Byte[nSize];
                Array.Copy(byteData, idx, btaTemp, 0, nSize);

                if (!WriteByte(btaTemp))
                    return false;
            }
            return true;
        }

        #endregion

        #region Read

        public String Read()
        {
            if (!bOpen || mSocket == null)
                return "";

            Byte[] btaData = ReadByte();
            if (btaData == null)
                return "";

            // Decoded as ASCII, unlike the Default encoding used by the writes and Read_Continue,
            // so bytes above 127 do not come back as written.
            return Encoding.ASCII.GetString(btaData);
        }

        /// <summary>
        /// 讀取資料
        /// </summary>
        /// <returns></returns>
        public Byte[] ReadByte()
        {
            try
            {
                //檢查連線狀態
                if (!bOpen || mSocket == null)
                    return null;

                const int nRecieveBuf = 1024;
                Byte[] btaRecive = new Byte[nRecieveBuf];
                // Receive blocks until at least one byte arrives; 0 means the peer closed the
                // connection, which is reported as null.
                int nRead = mSocket.Receive(btaRecive);
                if (nRead == 0)
                    return null;

                Byte[] btaTout = new Byte[nRead];
                Array.Copy(btaRecive, 0, btaTout, 0, nRead);
                return btaTout;
            }
            catch (Exception e)
            {
                LogCtrl.Log.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 讀取資料
        /// </summary>
        /// <param name="nMaxTimes"></param>
        /// <param name="nDelayTime_ms"></param>
        /// <returns></returns>
        public byte[] ReadByte_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            if (!bOpen || mSocket == null)
                return null;
            // nCounter counts empty polls since the last data; with nMaxTimes 5 and the default
            // 100 ms delay, five sleeps follow the last data and the sixth empty poll ends the
            // loop, about half a second of silence.
            int nCounter = 1;
            Byte[] bytAllBuffer = new Byte[0];
            while (true)
            {
                // Only data already received is read, so a device that stops sending gives
                // empty reads.
                Byte[] bytData = (mSocket.Available > 0) ? ReadByte() : null;
                if (bytData != null && bytData.Length != 0)
                {
                    bytAllBuffer = AppendByte(bytAllBuffer, bytData);
                    if (!String.IsNullOrEmpty(KeyWord))
                    {
                        // The full buffer is decoded on every pass, so a keyword split across two
                        // receives still matches.
                        string strReceive = Encoding.Default.GetString(bytAllBuffer);
                        if (strReceive.Contains(KeyWord))
                        {
                            break;
                        }
                    }
                    // Any data resets the count, so a device that keeps sending keeps the loop
                    // going with no overall limit.
                    nCounter = 1;
                }
                else
                {
                    //超過 Retry 次數
                    if (nCounter++ > nMaxTimes)
                        break;

                    //暫停接收時間
                    if (nDelayTime_ms > 0)
                        Thread.Sleep(nDelayTime_ms);
                }
            }

            return bytAllBuffer;
        }

        /// <summary>
        /// 讀取資料
        /// </summary>
        /// <param name="nMaxTimes"></param>
        /// <param name="nDelayTime_ms"></param>
        /// <returns></returns>
        public String Read_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            if (!bOpen || mSocket == null)
                return "";

            // The checks above match those in ReadByte_Continue, so it returns an array here
            // unless the state changes between the two calls.
            return Encoding.Default.GetString(ReadByte_Continue(nMaxTimes, nDelayTime_ms, KeyWord));
        }

        #endregion

        #region ReadCallBack
        private void Receive(Socket ClientSocket)
        {
            try
            {
                // A fresh StateObject carries the socket into the callback; the chain reuses it
                // for every later receive.
                StateObject state = new StateObject();
                state.workSocket = ClientSocket;

                // Begin receiving the data from the remote device.
                ClientSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                LogCtrl.Log.Error(ex.ToString());
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread for each completed receive and re-arms itself, so only one
        /// receive is pending at a time.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);
                //讀到資料 送出顯示
                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    state.sb.Append(Encoding.ASCII.GetString(state.buffer, 0, bytesRead));

                    // A copy is forwarded because the next BeginReceive overwrites the shared
                    // 256-byte buffer.
                    Byte[] byteTmp = new Byte[bytesRead];
                    Array.Copy(state.buffer, 0, byteTmp, 0, bytesRead);
                    if (DataReceiveCallback != null)
                    {
                        DataReceiveCallback(byteTmp);
                    }
                }

                // Zero bytes: the peer closed the connection, so the chain ends here.
                if (bytesRead == 0)
                    return;

                // Get the rest of the data.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                // Any exception, including the one from a socket closed by Close, ends the chain,
                // since no further BeginReceive is posted.
                LogCtrl.Log.Error(ex.ToString());
            }
        }
        #endregion

    }
}

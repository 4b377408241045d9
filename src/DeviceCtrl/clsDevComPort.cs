/*
 * Drives a serial port built from the settings in ComInfo, through the same Open, Close, Write and
 * Read calls as the other device classes. Open closes any earlier port first and, when
 * bUseReadCallBack is set, hooks the DataReceived event so incoming bytes are pushed to
 * DataReceiveCallback; otherwise callers pull data with Read, ReadByte or the polling
 * Read_Continue loop. String overloads encode with Encoding.Default and hand off to the byte
 * methods, and block overloads send the data piece by piece. bOpen, set by Open and cleared by
 * Close, gates the writes and reads.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace DeviceCtrl
{
    /// <summary>
    /// COM Port
    /// </summary>
    class clsDevComPort : clsDevBase, IDev
    {
        #region Private
        /// <summary>
        /// SerialPort
        /// </summary>
        private System.IO.Ports.SerialPort m_SerialPort { get; set; }
        #endregion
        #region 外部變數
        #endregion
        #region 內部變數
        /// <summary>
        /// Size of the shared receive buffer, which caps each ReadByte call at 1024 bytes; the
        /// buffer is reused, so callers get copies.
        /// </summary>
        private const int m_nReadBufSize = 1024;    //m_ReadBuf大小
        private byte[] m_ReadBuf = new byte[m_nReadBufSize];
        #endregion
        #region 繼承自 clsDevBase
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public clsDevComPort()
        {
            // A new instance starts with COM1 at 9600 baud, 8 data bits, no parity and one stop
            // bit until ComInfo is changed.
            ComInfo = new ParaComPort();
        }
        #endregion
        #region Open

        /// <summary>
        /// Open ComPort
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool Open(out String ErrMsg)
        {
            ErrMsg = "";
            try
            {
                LogCtrl.Log.Debug(String.Format("[Open] {0}, {1}", ComInfo.ComName, ComInfo.BaudRate));

                // Closing first releases any port this object already holds, so calling Open twice
                // does not leave the first port open with its handler attached.
                Close();

                m_SerialPort = new SerialPort(ComInfo.ComName, ComInfo.BaudRate, ComInfo.Parity, ComInfo.DataBits, ComInfo.StopBits);

                m_SerialPort.Open();

                // The banner goes to the same callback as received data, so a display sees the
                // connection line before any device output.
                if (DataReceiveCallback != null)
                {
                    //Show Connection Message
                    String msg = "".PadLeft(20, '-') + "\r\n" +
                    "[Connect COM] " + ComInfo.ComName + " : " + ComInfo.BaudRate.ToString() + "\r\n" +
                    "".PadLeft(20, '-') + "\r\n";
                    DataReceiveCallback(Encoding.ASCII.GetBytes(msg));
                }

                // The handler is attached only after the port has opened; if opening throws, bOpen
                // stays false and the catch reports the exception text.
                if (bUseReadCallBack)
                {
                    //註冊接收Callback
                    m_SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                }
                bOpen = true;
            }
            catch (Exception e)
            {
                ErrMsg = e.ToString();
                LogCtrl.Log.Error(e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Open ComPort
        /// </summary>
        /// <param name="DeviceName"></param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool Open(String DeviceName, out String ErrMsg)
        {
            if (String.IsNullOrEmpty(DeviceName))
            {
                ErrMsg = "Invalid ComInfo.ComName";
                return false;
            }

            ComInfo.ComName = DeviceName;
            return Open(out ErrMsg);
        }

        #endregion

        #region Close

        /// <summary>
        /// Close DevCom
        /// </summary>
        public void Close()
        {
            try
            {
                //Close SerialPort
                if (m_SerialPort != null)
                {
                    m_SerialPort.Close();

                    //移除接收Callback
                    if (bUseReadCallBack)
                    {
                        // Removing a newly built delegate works because delegates compare equal by
                        // target and method.
                        m_SerialPort.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_DataReceived);
                    }
                    m_SerialPort = null;
                }
            }
            catch (Exception)
            {
            }
            // Set after the try, so a failing Close still marks the device closed.
            bOpen = false;
        }

        #endregion

        #region Write

        /// <summary>
        /// Write Byte
        /// </summary>
        /// <param name="byteData"></param>
        /// <returns></returns>
        public bool WriteByte(Byte[] byteData)
        {
            try
            {
                if (!bOpen)
                    return false;

                // Any exception from the port, such as one from a port closed underneath, is
                // logged and becomes false.
                m_SerialPort.Write(byteData, 0, byteData.Length);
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
            if (!bOpen)
                return false;

            for (int idx = 0; idx < byteData.Length; idx += nBlockSize)
            {
                // Example: 2500 bytes with nBlockSize 1024 go out as 1024, 1024 and 452; the first
                // failed piece stops the rest. nBlockSize must be positive for idx to advance.
                int nSize = ((idx + nBlockSize) <= byteData.Length) ? nBlockSize : (byteData.Length - idx);
                Byte[] btaTemp = new Byte[nSize];
                Array.Copy(byteData, idx, btaTemp, 0, nSize);

                if (!WriteByte(btaTemp))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Write String
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public bool Write(String strData)
        {
            if (!bOpen)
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
            if (!bOpen)
                return false;

            return WriteByte(Encoding.Default.GetBytes(strData), nBlockSize);
        }


        #endregion

        #region Receive Callback

        /// <summary>
        /// Serial Receive Callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (!bUseReadCallBack)
                    return;

                // Runs on a secondary thread chosen by SerialPort, not the caller's; it takes
                // exactly the bytes reported as waiting, so one burst may arrive over several
                // callbacks.
                SerialPort mSerialPort = (SerialPort)sender;
                int n = mSerialPort.BytesToRead;
                byte[] buf = new byte[n];
                mSerialPort.Read(buf, 0, n);

                if (DataReceiveCallback != null)
                {
                    DataReceiveCallback(buf);
                }
            }
            catch (Exception ex)
            {
                LogCtrl.Log.Error(ex.ToString());
                return;
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Read Byte
        /// </summary>
        /// <returns></returns>
        public Byte[] ReadByte()
        {
            // This has no bOpen check. Only bytes already received are read, so an idle device
            // gives an empty array, which ReadByte_Continue counts as an empty read; at most 1024
            // bytes come back per call, copied out of the shared buffer.
            if (m_SerialPort.BytesToRead == 0)
                return new Byte[0];
            int nSize = m_SerialPort.Read(m_ReadBuf, 0, m_nReadBufSize);
            Byte[] byteTout = new Byte[nSize];
            Array.Copy(m_ReadBuf, 0, byteTout, 0, nSize);
            return byteTout;
        }

        /// <summary>
        /// 不斷接收直到收不到資料, by 等待時間
        /// </summary>
        /// <param name="nMaxTimes"></param>
        /// <param name="nDelayTime_ms"></param>
        /// <returns></returns>
        public byte[] ReadByte_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            if (!bOpen)
                return null;
            // nCounter counts empty reads since the last data. With nMaxTimes 3 and a 100 ms
            // delay, empty reads at counts 1, 2 and 3 each sleep and the fourth breaks, so about
            // 300 ms of silence ends the loop; with nMaxTimes 0 the first empty read ends it.
            int nCounter = 1;
            Byte[] bytAllBuffer = new Byte[0];
            while (true)
            {
                Byte[] bytData = ReadByte();
                if (bytData.Length != 0)
                {
                    bytAllBuffer = AppendByte(bytAllBuffer, bytData);

                    if (!String.IsNullOrEmpty(KeyWord))
                    {
                        // The whole buffer is decoded each time, so a keyword split across two
                        // reads is still found.
                        string strReceive = Encoding.Default.GetString(bytAllBuffer);
                        if (strReceive.Contains(KeyWord))
                        {
                            break;
                        }
                    }

                    // Any data resets the count, so the loop runs as long as the device keeps
                    // sending and has no overall time limit.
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

        public String Read()
        {
            if (!bOpen)
                return "";

            Byte[] btaData = ReadByte();
            if (btaData == null || btaData.Length == 0)
                return "";

            return Encoding.Default.GetString(btaData);
        }

        /// <summary>
        /// 不斷接收直到收不到資料, by 等待時間
        /// </summary>
        /// <param name="nMaxTimes"></param>
        /// <param name="nDelayTime_ms"></param>
        /// <returns></returns>
        public String Read_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            if (!bOpen)
                return "";

            // ReadByte_Continue returns null only when the device is closed, which the check above
            // rules out.
            return Encoding.Default.GetString(ReadByte_Continue(nMaxTimes, nDelayTime_ms, KeyWord));
        }

        #endregion
    }
}

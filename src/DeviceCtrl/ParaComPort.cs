/*
 * Holds the serial-line settings (port name, baud rate, parity, data bits, stop bits) that a
 * serial device object reads when it builds its port. Both constructors route through Init, and
 * the parameterless one fills in COM1 at 9600 baud, no parity, 8 data bits and one stop bit.
 */
using System;
using System.IO.Ports;

namespace DeviceCtrl
{
    public class ParaComPort
    {
        /// <summary>
        /// COM名稱 (COM1, COM2...)
        /// </summary>
        public String ComName
        {
            get;
            set;
        }

        /// <summary>
        /// Baud rate in bits per second, passed as given to the serial port; nothing here checks
        /// its range.
        /// </summary>
        public int BaudRate
        {
            get;
            set;
        }

        /// <summary>
        /// 奇偶位設定
        /// </summary>
        public Parity Parity
        {
            get;
            set;
        }

        /// <summary>
        /// 資料位元
        /// </summary>
        public int DataBits
        {
            get;
            set;
        }

        /// <summary>
        /// 停止位
        /// </summary>
        public StopBits StopBits
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ParaComPort()
        {
            Init("COM1", 9600, Parity.None, 8, StopBits.One);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mComName"></param>
        /// <param name="nBaudRate"></param>
        /// <param name="nParity"></param>
        /// <param name="nDataBits"></param>
        /// <param name="nStopBits"></param>
        public ParaComPort(String mComName, int nBaudRate, System.IO.Ports.Parity nParity, int nDataBits, StopBits nStopBits)
        {
            Init(mComName, nBaudRate, nParity, nDataBits, nStopBits);
        }

        /// <summary>
        /// Shared by both constructors so that every instance starts with all five settings
        /// assigned; the setters stay public and can change them later.
        /// </summary>
        private void Init(String mComName, int nBaudRate, System.IO.Ports.Parity nParity, int nDataBits, StopBits nStopBits)
        {
            ComName = mComName;
            BaudRate = nBaudRate;
            Parity = nParity;
            DataBits = nDataBits;
            StopBits = nStopBits;
        }
    }
}

/*
 * Holds the connection settings that device classes share: serial parameters, USB name, network
 * address and port, plus an open flag and a data-received callback. It also supplies helpers to
 * join byte arrays, list USB printers and report errors. Errors go to the log and, through one
 * static callback shared by every instance, to whoever registered it.
 */
using System;
using System.Collections.Generic;

namespace DeviceCtrl
{
    public class clsDevBase
    {
        #region 欄位定義
        public bool bAutoReply { get; set; }
        public bool bUseReadCallBack { get; set; }
        public ParaComPort ComInfo { get; set; }
        public string UsbName { get; set; }
        public string NetworkIP { get; set; }
        public int NetworkPort { get; set; }

        public bool bOpen;
        #endregion

        public Action<byte[]> DataReceiveCallback { get; set; }

        public static Action<string> ErrorCallback { get; set; }

        /**********************************************/
        /***************基礎工具********************/
        /**********************************************/
        #region 基礎工具

        /// <summary>將新傳入的資料加到舊資料內</summary> 
        protected byte[] AppendByte(byte[] OldByteData, byte[] AppendByteData)
        {
            try
            {
                // The result length is the sum of both lengths. For example, 3 old bytes plus 2
                // new bytes gives 5, with the new bytes copied in starting at index 3.
                int nTotalLength = OldByteData.Length + AppendByteData.Length;
                byte[] bNew = new byte[nTotalLength];

                OldByteData.CopyTo(bNew, 0);
                AppendByteData.CopyTo(bNew, OldByteData.Length);

                return bNew;
            }
            catch (Exception ex)
            {
                // A null argument ends up here as an exception, which is logged, and null is
                // returned, so callers must check the result.
                LogCtrl.Log.Error(ex.ToString());

                return null;
            }
        }


        #endregion

        /**********************************************/
        /***************USB探索裝置********************/
        /**********************************************/
        #region USB探索裝置

        /// <summary>取得裝置列表</summary>  
        public List<string> GetUsbDevice()
        {
            try
            {
                return PrinterControl.GetUsbPrinter();
            }
            catch (Exception ex)
            {
                LogCtrl.Log.Error(ex.ToString());
                return null;
            }

        }
        #endregion


        public static void LogError( string Msg )
        {
            LogCtrl.Log.Error( Msg );

            if( ErrorCallback != null )
            {
                // Each message gets a local-time prefix and a CRLF, e.g. "14:05:09 Port
                // closed\r\n", so a text box can append it as it stands.
                ErrorCallback.Invoke( DateTime.Now.ToString( "HH:mm:ss " ) + Msg + "\r\n" );
            }
        }
    }
}

/*
 * Talks to a USB device opened by path through Win32 CreateFile, keeping separate read and write
 * handles. Each successful Open starts a reader thread that, while bUseReadCallBack is set, calls
 * ReadByte in a loop and forwards non-empty results to DataReceiveCallback; with it clear, the
 * thread only idles and callers pull data through the Read methods. Writes go through WriteFile
 * with a pinned OVERLAPPED whose event is waited on while the write is pending. Close clears
 * bOpen, closes the write handle, releases the reader's blocked ReadFile and closes the read
 * handle.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceCtrl
{
    /// <summary>
    /// USB
    /// </summary>
    class clsDevUSB : clsDevBase, IDev
    {
        #region 外部變數
        #endregion
        #region 內部變數

        /// <summary>
        /// Chooses between the overlapped and blocking forms of CreateFile, ReadFile and the
        /// ReadByte_Continue loop; it is private and assigned only in the constructor.
        /// </summary>
        private bool m_bOverlapped;

        /// <summary>
        /// Largest count a single ReadFile requests, so one ReadByte returns at most 32767 bytes.
        /// </summary>
        private const uint m_nReadBufSize = 0x7FFF;

        /// <summary>
        /// Two handles on the same device path, one for reading and one for writing; IntPtr.Zero
        /// means not open, and Close tests for both zero and INVALID_HANDLE_VALUE.
        /// </summary>
        private IntPtr m_hFile_Read = IntPtr.Zero;
        private IntPtr m_hFile_Write = IntPtr.Zero;

        /// <summary>
        /// The reader thread, and its own handle, which CancelSynchronousIo takes to release the
        /// ReadFile that it waits in.
        /// </summary>
        private Thread m_ReadThread;
        private IntPtr m_hThread_Read = IntPtr.Zero;

        private byte[] m_ReadBuf = new byte[m_nReadBufSize + 1];// One More
        #endregion
        #region 繼承自 clsDevBase
        #endregion
        #region Constructor
        public clsDevUSB(bool bOverlapped)
        {
            m_bOverlapped = false;
        }
        /// <summary>
        /// Runs Close when the object is finalized, giving the native handles a last chance to be
        /// closed.
        /// </summary>
        ~clsDevUSB()
        {
            Close();
        }
        #endregion

        #region Open

        /// <summary>
        /// Open USB
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool Open(out string ErrMsg)
        {
            LogCtrl.Log.Debug("[Open] " + UsbName);
            return Open(UsbName, out ErrMsg);
        }

        /// <summary>
        /// Open USB
        /// </summary>
        /// <param name="DeviceName"></param>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool Open(string DeviceName, out string ErrMsg)
        {
            ErrMsg = "";
            try
            {
                // Close comes first so a second Open releases the earlier handles and ends the
                // earlier reader thread before new ones are made.
                Close();

                //Invalid DeviceName
                if (string.IsNullOrEmpty(DeviceName))
                {
                    ErrMsg = "Invalid UsbName";
                    return false;
                }

                //ReadFile() ReadFileEx() 須分開控制
                //讀取還是需要檔案
                if (m_bOverlapped)
                    m_hFile_Read = WinAPI.CreateFile(DeviceName, WinAPI.GENERIC_READ, WinAPI.FILE_SHARE_READ,
                                                     IntPtr.Zero, WinAPI.OPEN_EXISTING, WinAPI.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
                else
                    m_hFile_Read = WinAPI.CreateFile(DeviceName, WinAPI.GENERIC_READ, WinAPI.FILE_SHARE_READ,
                                                             IntPtr.Zero, WinAPI.OPEN_EXISTING, WinAPI.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
                // The write handle uses FILE_FLAG_OVERLAPPED or no flags, matching the read
                // handle's mode.
                m_hFile_Write = WinAPI.CreateFile(DeviceName, WinAPI.GENERIC_WRITE, WinAPI.FILE_SHARE_WRITE,
                                                      IntPtr.Zero, WinAPI.OPEN_EXISTING, m_bOverlapped ? WinAPI.FILE_FLAG_OVERLAPPED : 0, IntPtr.Zero);
                // Both handles are checked only after both CreateFile calls, and either failure
                // leaves bOpen false, so no reader thread starts.
                if (m_hFile_Read == (IntPtr)WinAPI.INVALID_HANDLE_VALUE)
                {
                    ErrMsg = "READ INVALID_HANDLE_VALUE (" + WinAPI.INVALID_HANDLE_VALUE.ToString() + ")";
                    return false;
                }
                if (m_hFile_Write == (IntPtr)WinAPI.INVALID_HANDLE_VALUE)
                {
                    ErrMsg = "WRITE INVALID_HANDLE_VALUE (" + WinAPI.INVALID_HANDLE_VALUE.ToString() + ")";
                    return false;
                }

                if (DataReceiveCallback != null)
                {
                    //Show Connection Message
                    String msg = "".PadLeft(20, '-') + "\r\n" +
                        "[Connect USB] " + DeviceName + "\r\n" +
                        "".PadLeft(20, '-') + "\r\n";
                    DataReceiveCallback(Encoding.ASCII.GetBytes(msg));
                }

                // bOpen must be true before the thread starts, because the reader loop exits as
                // soon as it sees it false.
                bOpen = true;

                // A new reader thread starts on every successful Open; the previous one has ended
                // in the Close above.
                m_ReadThread = new Thread(new ThreadStart(USB_DataReceived));
                m_ReadThread.Start();

                return bOpen;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                ErrMsg = e.ToString();
                return false;
            }
        }

        #endregion

        #region Close

        /// <summary>
        /// Close USB
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Close()
        {
            // Cleared first, so the reader thread leaves its loop once its ReadFile is released.
            bOpen = false;
            try
            {
                // Each handle is reset to IntPtr.Zero after closing, so a repeated Close, as Open
                // and the finalizer make, skips it.
                if (m_hFile_Write != IntPtr.Zero && m_hFile_Write != (IntPtr)WinAPI.INVALID_HANDLE_VALUE)
                {
                    WinAPI.CancelIo(m_hFile_Write);
                    WinAPI.CloseHandle(m_hFile_Write);
                    m_hFile_Write = IntPtr.Zero;
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
            try
            {
                if (m_hFile_Read != IntPtr.Zero && m_hFile_Read != (IntPtr)WinAPI.INVALID_HANDLE_VALUE)
                {
                    // CancelSynchronousIo is needed to release a ReadFile call that is blocked in
                    // another thread, such as the reader thread. It takes that thread's handle and
                    // is repeated until the reader has ended, because a cancel that comes before
                    // its ReadFile starts releases nothing.
                    WinAPI.CancelIo(m_hFile_Read);
                    //https://forums.codeguru.com/showthread.php?444049-closehandle-is-not-closing
                    while (m_ReadThread != null && !m_ReadThread.Join(0))
                    {
                        WinAPI.CancelSynchronousIo(m_hThread_Read);
                        m_ReadThread.Join(100);
                    }
                    // The thread handle came from OpenThread in the reader and is closed only
                    // here, after the reader has ended.
                    WinAPI.CloseHandle(m_hThread_Read);
                    m_hThread_Read = IntPtr.Zero;

                    // With the reader gone, the read handle is closed in either mode.
                    WinAPI.CloseHandle(m_hFile_Read);
                    m_hFile_Read = IntPtr.Zero;
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
        }

        #endregion

        #region Write

        /// <summary>
        /// WriteByte
        /// </summary>
        /// <param name="byteData"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool WriteByte(Byte[] byteData)
        {
            try
            {
                if (!bOpen)
                    return false;

                uint nWritten = 0;

                // The event is signalled when an overlapped write completes; the OVERLAPPED is
                // pinned so its address stays fixed while Windows may still write into it.
                ManualResetEvent mreOverlap = new ManualResetEvent(false);
                System.Runtime.InteropServices.GCHandle hOverlapped = GCHandle.Alloc
                (
                    new NativeOverlapped(){ EventHandle = mreOverlap.SafeWaitHandle.DangerousGetHandle(),},
                    GCHandleType.Pinned
                );

                //Sent
                try
                {
                    LogError(">>> Send Start");

                    //Start Send To Port
                    if (WinAPI.WriteFile(m_hFile_Write, byteData, (uint)byteData.Length, ref nWritten, hOverlapped.AddrOfPinnedObject()) == 0)
                    {
                        // A zero return from WriteFile means the write failed or is still pending;
                        // on a non-overlapped handle the write completes before the call returns,
                        // so success skips this branch.
                        int nError = Marshal.GetLastWin32Error();

                        //Code = 0 OK, Code = 997 Sending
                        if (nError == 0 || nError == 997)
                        {
                            // The wait loop sleeps on the event in one-second steps, at most 60 of
                            // them, and leaves early once GetOverlappedResult reports every byte
                            // written.
                            LogError(">>> Send Wait (Up to 60 seconds)");

                            //Wait For Write File Complete
                            for (int wait = 0; wait < 60; wait++)
                            {
                                mreOverlap.WaitOne(1000);
                                // GetOverlappedResult is called without waiting, so it only reads
                                // how many bytes have gone so far; the event wait above supplies
                                // the delay.
                                WinAPI.GetOverlappedResult(m_hFile_Write, hOverlapped.AddrOfPinnedObject(), ref nWritten, false);
                                if (nWritten == byteData.Length)
                                {
                                    break;
                                }

                                //Code = 0 OK, Code = 997 Sending
                                if (nError == 0 || nError == 997)
                                {
                                    continue;
                                }
                                //Error Code
                                LogError("USB Write Error. Code = " + nError);
                                LogError("Sent = " + nWritten + ", Total = " + byteData.Length);
                                break;
                            }
                        }
                        else
                        {
                            //Error Code
                            LogError("USB Write Error. Code = " + nError);

                            // Any other error code cancels the write at once instead of waiting.
                            WinAPI.CancelIo(m_hFile_Write);
                        }
                    }

                    LogError(">>> Send End");

                    if (nWritten == byteData.Length)
                    {
                        LogError("Sent = " + nWritten + ", Total = " + byteData.Length);
                    }
                }
                catch(Exception e)
                {
                    LogError(e.ToString());
                }
                finally
                {
                    // Freed in finally so the pinned OVERLAPPED and the event are released on
                    // every path out of the send.
                    hOverlapped.Free();
                    mreOverlap.Close();
                }


                //無論成功失敗 Cancel IO
                WinAPI.CancelIo(m_hFile_Write);

                // Success means exactly byteData.Length bytes were reported written, so an empty
                // array counts as success.
                return nWritten == byteData.Length;
                    
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 區塊式Write
        /// </summary>
        /// <param name="byteData"></param>
        /// <param name="nBlockSize"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool WriteByte(Byte[] byteData, int nBlockSize)
        {
            try
            {
                if (!bOpen)
                    return false;

                for (int idx = 0; idx < byteData.Length; idx += nBlockSize)
                {
                    // Example: 70000 bytes with nBlockSize 32768 go out as 32768, 32768 and 4464,
                    // each a separate WriteByte with its own wait; nBlockSize must be positive for
                    // idx to advance.
                    int nSize = ((idx + nBlockSize) <= byteData.Length) ? nBlockSize : (byteData.Length - idx);
                    Byte[] btaTemp = new Byte[nSize];
                    Array.Copy(byteData, idx, btaTemp, 0, nSize);

                    if (!WriteByte(btaTemp))
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool Write(String strData)
        {
            // String overloads encode with Encoding.Default and pass to the byte writers, which
            // repeat the bOpen check.
            if (!bOpen)
                return false;

            return WriteByte(Encoding.Default.GetBytes(strData));
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nBlockSize"></param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public bool Write(String strData, int nBlockSize)
        {
            if (!bOpen)
                return false;

            return WriteByte(Encoding.Default.GetBytes(strData), nBlockSize);
        }

        #endregion

        #region Receive Callback

        //不使用ReadCallBack 而使用迴圈持續讀取接收值
        /// <summary>
        /// receive
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        void USB_DataReceived()
        {
            // Opened from inside the thread with its own thread ID, since CancelSynchronousIo in
            // Close needs a handle to this thread, and terminate access is the right that call
            // requires.
            m_hThread_Read = WinAPI.OpenThread(WinAPI.THREAD_TERMINATE, false, WinAPI.GetCurrentThreadId());
            while (bOpen)
            {
                try
                {
                    //沒有使用Callback的狀態下，須持續讀取
                    if (!bUseReadCallBack)
                    {
                        //暫停5秒，期間確認連線狀態
                        for (int i = 0; i < 50; i++)
                        {
                            // With reading left to the caller, the thread only waits, checking
                            // bOpen every 100 ms so Close does not wait the full 5 seconds for it
                            // to end.
                            Thread.Sleep(100);
                            if (!bOpen)
                                break;
                        }
                        continue;
                    }

                    if (!bOpen)
                        break;

                    // ReadByte blocks in ReadFile until data arrives or Close cancels it; a
                    // cancelled or empty read comes back empty and is skipped after a short sleep.
                    Byte[] byteBuf = ReadByte();

                    if (byteBuf == null || byteBuf.Length == 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    // The callback runs on the reader thread, so a slow handler delays the next
                    // read.
                    if (DataReceiveCallback != null)
                    {
                        DataReceiveCallback(byteBuf);
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex.ToString());
                }
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// ReadFile
        /// https://forums.codeguru.com/showthread.php?477179-ReadFile-%28hDevice-lpBuffer-nNumberOfBytesToRead-lpNumberOfBytesRead-NULL%29-returns-0-when-lpBuffer-NULL-and-error.-why
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public Byte[] ReadByte()
        {
            try
            {
                if (!bOpen)
                    return null;

                uint nRead = 0;

                // A 10 ms pause comes before every read, which also spaces out the reader thread's
                // loop when reads return nothing.
                Thread.Sleep(10);

                //非同步
                if (m_bOverlapped)
                {
                    ManualResetEvent mreOverlap = new ManualResetEvent(false);
                    System.Runtime.InteropServices.GCHandle hOverlapped = GCHandle.Alloc
                    (
                        new NativeOverlapped(){ OffsetLow = 0, OffsetHigh = 0, EventHandle = mreOverlap.SafeWaitHandle.DangerousGetHandle()},
                        GCHandleType.Pinned
                    );
                    try
                    {  
                        //開始Read
                        WinAPI.ReadFile(m_hFile_Read, m_ReadBuf, m_nReadBufSize, out nRead, hOverlapped.AddrOfPinnedObject());

                        //等候Read
                        //最多等待100秒
                        for (int Wait = 0; Wait < 200; Wait++)
                        {
                            // Waits in 500 ms steps; a signalled event ends the wait, otherwise
                            // any error code other than 0 or 997 is logged and the wait goes on.
                            if (mreOverlap.WaitOne(500))
                            {
                                break;
                            }

                            int nError = Marshal.GetLastWin32Error();

                            //Code = 0  OK. Code = 997 Reading
                            if (nError == 0 || nError == 997)
                            {
                                continue;
                            }

                            LogCtrl.Log.Debug("USB Read Retry. Code = " + nError);
                        }

                        //Check Read Completed
                        WinAPI.GetOverlappedResult(m_hFile_Read, hOverlapped.AddrOfPinnedObject(), ref nRead, false);
                    }
                    catch(Exception e)
                    {
                        // An exception during the overlapped read counts as nothing read.
                        nRead = 0;
                        LogCtrl.Log.Debug("[ReadByte 1] " + e.ToString());
                    }
                    finally
                    {
                        //停止讀取
                        WinAPI.CancelIo(m_hFile_Read);
                        mreOverlap.Set();
                        // Freed only after CancelIo has stopped the read that refers to this
                        // OVERLAPPED.
                        hOverlapped.Free();
                        mreOverlap.Close();
                    }

                }
                else
                {
                    //Sync同步(實測擇一無法讀取)
                    WinAPI.ReadFile(m_hFile_Read, m_ReadBuf, m_nReadBufSize, out nRead, IntPtr.Zero);
                    // nRead now holds how many bytes the blocking ReadFile above delivered, 0 when
                    // Close cancelled it.
                    LogCtrl.Log.Debug("<== " + nRead);
                    WinAPI.CancelIo(m_hFile_Read);
                }

                Byte[] byteTmp = null;
                try
                {
                    // The result is a copy, because m_ReadBuf is overwritten by the next read; a
                    // zero count gives an empty array, not null.
                    byteTmp = new Byte[nRead];
                    Array.Copy(m_ReadBuf, 0, byteTmp, 0, nRead);
                    // With bAutoReply set, every non-empty read is echoed back through WriteByte
                    // before it is returned.
                    if ((bAutoReply) && (byteTmp.Length > 0))
                        WriteByte(byteTmp);
                }
                catch (Exception ex)
                {
                    LogCtrl.Log.Debug("[ReadByte 2] " + ex.ToString());
                }

                return byteTmp;
            }
            catch (Exception e)
            {
                // A failure anywhere else returns null, which Read turns into an empty string.
                LogError(e.ToString());
                return null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public Byte[] ReadByte_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            try
            {
                if (!bOpen)
                    return null;

                // nCounter counts empty reads since the last data, as in the other device classes.
                int nCounter = 1;

                byte[] bytAllBuffer = new Byte[0];

                // The body repeats only while m_bOverlapped is set; otherwise one ReadByte decides
                // the result, with a single delay after an empty read when nMaxTimes is at least
                // 1.
                do
                {
                    Byte[] bytData = ReadByte();
                    if (bytData.Length != 0)
                    {
                        bytAllBuffer = AppendByte(bytAllBuffer, bytData);

                        if (!String.IsNullOrEmpty(KeyWord))
                        {
                            string strReceive = Encoding.Default.GetString(bytAllBuffer);
                            if (strReceive.Contains(KeyWord))
                            {
                                break;
                            }
                        }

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
                } while (m_bOverlapped);

                // The bytes gathered so far are returned even when the keyword never appeared.
                return bytAllBuffer;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public String Read()
        {
            try
            {
                if (!bOpen)
                    return "";

                Byte[] btaData = ReadByte();
                if (btaData == null || btaData.Length == 0)
                    return "";

                // Decoded with Encoding.Default, the same encoding the string writes use, so text
                // written and read goes through one encoding.
                return Encoding.Default.GetString(btaData);
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return "";
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public String Read_Continue(int nMaxTimes, int nDelayTime_ms = 100, String KeyWord = "")
        {
            if (!bOpen)
                return "";

            // A null from ReadByte_Continue, after an error, gives an empty string.
            return Encoding.Default.GetString(ReadByte_Continue(nMaxTimes, nDelayTime_ms, KeyWord) ?? new Byte[0]);
        }
        #endregion
    }
}

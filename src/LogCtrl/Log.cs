/*
 * Routes logging to three static channels, Raw, Debug and Error, each backed by one clsLog writer
 * in a Log folder under the application's base directory. Init must run first: it creates the
 * folder and the writers, and until then writes and flushes do nothing because of the null checks.
 * Each channel has its own lock, so calls on one channel are serialized while different channels
 * never wait on each other.
 */
using System.IO;

namespace LogCtrl
{
    public enum eFileMode
    {
        ByDay,
        ByHour,
        Manual
    }

    public class Log
    {
        /// <summary>
        /// BaseDirectory normally ends with a separator, giving a Log folder beside the executable;
        /// clsLog adds the trailing backslash when it builds file names.
        /// </summary>
        private static string m_LogPath = System.AppDomain.CurrentDomain.BaseDirectory + "Log";

        private static string m_Path_Raw;
        private static string m_Path_Debug;
        private static string m_Path_Error;
        
        private static clsLog m_Log_Raw { get; set; }
        private static clsLog m_Log_Debug { get; set; }
        private static clsLog m_Log_Error { get; set; }

        private static object m_Lock_Raw = new object();
        private static object m_Lock_Debug = new object();
        private static object m_Lock_Error = new object();


        /// <summary>
        /// 로그기록 시작
        /// </summary>
        public static void Init()
        {
            CreateLogFolder();
            // Manual mode: the first write opens a file such as Raw_yyyy_MMdd_HHmmss.log and keeps
            // appending to it until ChangeFileName is set.
            m_Log_Raw = new clsLog(m_Path_Raw, "Raw", eFileMode.Manual, "log");
            m_Log_Debug = new clsLog(m_Path_Debug, "Debug", eFileMode.Manual, "log");
            // Error rolls over daily: each write recomputes Error_yyyy_MMdd.log and reopens when
            // the day changes.
            m_Log_Error = new clsLog(m_Path_Error, "Error", eFileMode.ByDay, "log");
        }


        /// <summary>
        /// Create Log Folder
        /// </summary>
        private static void CreateLogFolder()
        {
            if (!Directory.Exists(m_LogPath)) Directory.CreateDirectory(m_LogPath);
            // The channels share one folder, so only the name bodies given in Init keep their
            // files apart.
            m_Path_Raw = m_LogPath;
            m_Path_Debug = m_LogPath; 
            m_Path_Error = m_LogPath;
        }

        /// <summary>
        /// Log Dispose
        /// </summary>
        public void Dispose()
        {
            // After Close, a later write reopens its file in append mode.
            lock (m_Lock_Raw) m_Log_Raw.Close();
            lock (m_Lock_Debug) m_Log_Debug.Close();
            lock (m_Lock_Error) m_Log_Error.Close();
        }

        /// <summary>
        /// Raw Log 기록
        /// </summary>
        /// <param name="mData"></param>
        public static void Raw(string mData)
        {
            lock (m_Lock_Raw)
            {
                if(m_Log_Raw != null)
                    m_Log_Raw.Write(mData);
            }
        }

        /// <summary>
        /// Raw Log Byte값 기록
        /// </summary>
        /// <param name="mData"></param>
        public static void RawByte(byte[] mData)
        {
            // clsLog.WriteByte rethrows I/O errors, so unlike Raw this call can throw to the
            // caller.
            lock (m_Lock_Raw)
            {
                if(m_Log_Raw != null)
                    m_Log_Raw.WriteByte(mData);
            }
        }

        /// <summary>
        /// 로그 Flush
        /// </summary>
        public static void Flush()
        {
            lock (m_Lock_Raw)
            {
                if(m_Log_Raw != null)
                    m_Log_Raw.Flush();
            }
            lock (m_Lock_Debug)
            {
                if (m_Log_Debug != null)
                    m_Log_Debug.Flush();
            }
            lock (m_Lock_Error)
            {
                if (m_Log_Error != null)
                    m_Log_Error.Flush();
            }
        }
        /// <summary>
        /// Debug Log 기록
        /// </summary>
        /// <param name="mData"></param>
        public static void Debug(string mData)
        {
            lock (m_Lock_Debug)
            {
                if (m_Log_Debug != null)
                    m_Log_Debug.Write(mData);
            }
        }

        /// <summary>
        /// Error Log 기록
        /// </summary>
        /// <param name="mData"></param>
        public static void Error(string mData)
        {
            lock (m_Lock_Error)
            {
                if (m_Log_Error != null)
                    m_Log_Error.Write(mData);
            }
        }

        /// <summary>
        /// Log 파일 변경
        /// </summary>
        public static void ChangeFileName()
        {
            // Call only after Init. The new file is opened on each writer's next write; a second
            // change within the same second yields the same name and file.
            m_Log_Debug.ChangeFileName = true;
            m_Log_Raw.ChangeFileName = true;
        }
    }
}

using System;
using System.IO;

namespace LogCtrl
{
    /// <summary>
    /// Writes to one file at a time through a single StreamWriter and reopens it whenever the
    /// computed file name changes. Not thread-safe on its own, so callers must serialize access.
    /// </summary>
    public class clsLog
    {

        string m_FilePath;
        string m_FilePath_Folder;
        string m_FileName;
        string m_FileNameBody;
        string m_Ext;

        eFileMode m_FileMode;

        private string m_FileName_Last = "";

        System.IO.StreamWriter m_StreamWriter;

        public bool ChangeFileName = false;

        /// <summary>
        /// Root Log 여부 설정/확인
        /// </summary>
        public bool RootLog { get; set; }

        //기타 변수
        //자동 flush 여부
        public bool AutoFlush = true;
        /// <summary>
        /// Log 생성자
        /// </summary>
        /// <param name="FilePath">Log Path</param>
        /// <param name="FileNameBody">Log File Name Body</param>
        /// <param name="mFileMode">Log File Mode</param>
        /// <param name="Ext">Log File 확장자(Log / txt / csv 등)</param>
        public clsLog(string FilePath, string FileNameBody, eFileMode mFileMode, string Ext)
        {
            this.RootLog = false;
            try
            {
                // Fails on an empty or null path. The exception is rethrown, so construction fails
                // instead of producing a bad path.
                if (FilePath[FilePath.Length - 1] == '\\')
                {
                    m_FilePath = FilePath;
                }
                else
                {
                    m_FilePath = FilePath + "\\";
                }
                m_FileNameBody = FileNameBody;
                m_FileMode = mFileMode;
                m_Ext = Ext;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Log File Mode 설정 함수
        /// </summary>
        /// <param name="mFileMode">Log File Mode</param>
        public void SetFileMode(eFileMode mFileMode)
        {
            m_FileMode = mFileMode;
        }

        /// <summary>
        /// Log File Name 정해주는 함수
        /// </summary>
        public void GetFileName()
        {
            try
            {
                if (this.RootLog)
                {
                    m_FilePath_Folder = m_FilePath;
                    // A root log uses one file per month, e.g. body "Raw" and ext "log" give
                    // "Raw_2024_05.log" in the folder, and the file mode is then ignored.
                    m_FileName = m_FilePath_Folder + m_FileNameBody + DateTime.Now.ToString("_yyyy_MM.") + m_Ext;
                }
                else
                {
                    m_FilePath_Folder = m_FilePath;
                    if (m_FileMode == eFileMode.ByDay)
                    {
                        m_FileName = m_FilePath_Folder + m_FileNameBody + DateTime.Now.ToString("_yyyy_MMdd.") + m_Ext;
                    }
                    else if (m_FileMode == eFileMode.ByHour)
                    {
                        m_FileName = m_FilePath_Folder + m_FileNameBody + DateTime.Now.ToString("_yyyy_MMdd_HH.") + m_Ext;
                    }
                    else if (m_FileMode == eFileMode.Manual)
                    {
                        // In Manual mode the name stays fixed until ChangeFileName is set or
                        // nothing has been opened yet. The flag is cleared here, so each request
                        // makes exactly one new file.
                        if (String.IsNullOrEmpty(m_FileName_Last) || this.ChangeFileName == true)
                        {
                            this.ChangeFileName = false;
                            // Seconds in the name separate files started in different seconds. Two
                            // changes within the same second give the same name, and the writes
                            // append to the same file.
                            m_FileName = m_FilePath_Folder + m_FileNameBody + DateTime.Now.ToString("_yyyy_MMdd_HHmmss.") + m_Ext;
                        }
                        else
                            m_FileName = m_FileName_Last;

                    }
                    else
                    {
                        // Reached only by a mode value outside the enum. This gives an undated
                        // name such as "Raw.log".
                        m_FileName = m_FilePath_Folder + m_FileNameBody + "." + m_Ext;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one line prefixed with "HH:mm:ss.fff ". Any failure, such as a locked file or a
        /// bad path, is swallowed and the line is lost.
        /// </summary>
        public void Write(string Data)
        {
            try
            {
                GetFileName();
                // The writer is reopened only when the name differs, so a day or hour rollover
                // closes the old file before the new one opens in append mode.
                if (m_StreamWriter == null || m_FileName_Last != m_FileName)
                {
                    Close();
                    m_StreamWriter = new System.IO.StreamWriter(m_FileName, true);
                    if (AutoFlush) m_StreamWriter.AutoFlush = true;
                    m_FileName_Last = m_FileName;
                }

                m_StreamWriter.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + Data);
                // With AutoFlush off, every write still flushes explicitly, so data reaches the
                // file after each call either way.
                if (!AutoFlush) m_StreamWriter.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Log File에 Data를 기록 하는 함수, 줄바꿈 없음(라인 끝에 \r을 붙일 경우 적합)
        /// </summary>
        /// <param name="Data">기록 하고자 하는 Data</param>
        public void WriteNormal(string Data)
        {
            try
            {
                GetFileName();
                if (m_StreamWriter == null || m_FileName_Last != m_FileName)
                {
                    Close();
                    m_StreamWriter = new System.IO.StreamWriter(m_FileName, true);
                    if (AutoFlush) m_StreamWriter.AutoFlush = true;
                    m_FileName_Last = m_FileName;
                }

                m_StreamWriter.Write(Data);
                if (!AutoFlush) m_StreamWriter.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Byte Array를 Log File에 기록하는 함수
        /// </summary>
        /// <param name="Data">기록 하고자 하는 Data</param>
        public void WriteByte(byte[] Data)
        {
            try
            {
                GetFileName();
                if (m_StreamWriter == null || m_FileName_Last != m_FileName)
                {
                    Close();
                    m_StreamWriter = new System.IO.StreamWriter(m_FileName, true);
                    if (AutoFlush) m_StreamWriter.AutoFlush = true;
                    m_FileName_Last = m_FileName;
                }

                // Writes the bytes straight to the underlying stream. Text still buffered in the
                // writer would land after them, and with AutoFlush on nothing is left buffered.
                // The stream keeps the bytes in its own buffer, so it is flushed every time.
                // Unlike Write, errors here propagate to the caller.
                m_StreamWriter.BaseStream.Write(Data, 0, Data.Length);
                m_StreamWriter.Flush();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like Write, but the prefix has the full date and time to the second, and errors
        /// propagate.
        /// </summary>
        public void WriteDate(string Data)
        {
            try
            {
                GetFileName();
                if (m_StreamWriter == null || m_FileName_Last != m_FileName)
                {
                    Close();
                    m_StreamWriter = new System.IO.StreamWriter(m_FileName, true);
                    if (AutoFlush) m_StreamWriter.AutoFlush = true;
                    m_FileName_Last = m_FileName;
                }

                m_StreamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + Data);
                if (!AutoFlush) m_StreamWriter.Flush();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Log File을 flush 하는 함수
        /// </summary>
        public void Flush()
        {
            try
            {
                if (m_StreamWriter == null) return;
                m_StreamWriter.Flush();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 파일을 닫는다.
        /// </summary>
        public void Close()
        {
            try
            {
                if (m_StreamWriter == null) return;
                m_StreamWriter.Close();
                // Cleared so the next write opens a fresh writer instead of using a closed one.
                m_StreamWriter = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

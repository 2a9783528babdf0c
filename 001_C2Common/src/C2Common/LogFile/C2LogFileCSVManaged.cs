using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace C2Common.LogFile
{
    /// <summary>
    /// Log that goes through files held by C2LogFileManager. Every tenth Log call checks whether a
    /// new file is needed because of errors, a change of day, or the size limit.
    /// </summary>
    public class C2LogFileCSVManaged<TLogEntry> : C2LogFileCSV<TLogEntry> where TLogEntry : ILogEntry, new()
    {
        protected int                   m_iMaxFilesCount;           // The maximum number of log files created by this logger.
        protected int                   m_iMaxFileSize;             // The maximum size of a single log file.
        protected string                m_strLogFileExtension;      // Log file extension.
        protected string                m_strLogFilesFolder;        // Log files folder or empty if a standard one will be used.
        protected C2LogFileManager  m_pManager;                 // Log files manager
        protected string                m_strLogFilePath;                     // Full path to the log file. Empty {std} if the opened file is the standard one.

        protected int m_iLineCount;

        public C2LogFileCSVManaged()
        {
            m_strLogFileExtension = "csv";
            m_iMaxFilesCount = 20;
            // 2 MB is 2097152 bytes. MaxFileSizeKB reads and writes this value in KB units.
            m_iMaxFileSize = 2 * 1024 * 1024; // 2 MB
            m_strLogFilesFolder = "";
            m_strLogFilePath = "";
            // This sets a non-empty folder by default, so EnsureLogFileManagerExists uses the
            // folder constructor unless the folder is cleared.
            SetLogFilesFolder(Environment.SpecialFolder.CommonApplicationData, "");
        }

        /// <summary>
        /// Get the path to logs folder.
        /// </summary>
        public string LogsDirPath
        {
            get
            {
                if (m_pManager == null)
                {
                    return "";
                }
                return m_pManager.PathLogFolder;
            }
        }

        /// <summary>
        /// Log file extension. Use it to change file type see csv, xml. Position this option before call open.
        /// </summary>
        public string LogFileExtension
        {
            get
            {
                return m_strLogFileExtension;
            }
            set
            {
                m_strLogFileExtension = value;
            }
        }

        /// <summary>
        /// The maximum number of log files. Position this option before call open.
        /// </summary>
        public int MaxFilesCount
        {
            get
            {
                return m_iMaxFilesCount;
            }
            set
            {
                m_iMaxFilesCount = value;
            }
        }

        /// <summary>
        /// The maximum size of a single log file. Position this option before call open.
        /// Must be defined in KB.
        /// </summary>
        public int MaxFileSizeKB
        {
            get
            {
                return m_iMaxFileSize / 1024;
            }
            set
            {
                // value * 1024 overflows int once value exceeds 2097151.
                m_iMaxFileSize = value * 1024;
            }
        }

        /// <summary>
        /// Get path to logs file
        /// </summary>
        public String LogFilePath
        {
            get
            {
                return m_strLogFilePath;
            }
        }

        /// <summary>
        /// Set special folder used for logs file - assign SpecialFolder.
        /// </summary>
        public void SetLogFilesFolder(Environment.SpecialFolder specialFolder, string strProductName)
        {
            if (string.IsNullOrEmpty(strProductName))
            {
                strProductName = string.IsNullOrEmpty(m_strProductName) ? Application.ProductName : m_strProductName;
                if (string.IsNullOrEmpty(strProductName.Trim()))
                {
                    strProductName = "CalneLia"; //In case of import it is common that it is another program closing.
                }
            }

            // The path has the form <special folder>\CalneLia\<product>\Logs\. It is only read when
            // the manager is first created, so it must be changed before Open.
            m_strLogFilesFolder = Path.Combine(
                              Environment.GetFolderPath(specialFolder), "CalneLia\\" + strProductName + "\\Logs\\");
        }

        /// <summary>
        /// Set path to logs file - assign path. Must be call before open, after the tool will
        /// change file after close.
        /// </summary>
        public void SetLogFilesFolder( string strFolderPath )
        {
            m_strLogFilesFolder = strFolderPath;
        }

        /// <summary>
        /// This method opens a file to which log entries will be appended.
        /// All logging functions called will fail as long as the method
        /// Open is not called.
        /// </summary>
        public override void Open(bool bReserved = false)
        {
            lock (m_objectLock)
            {
                if (m_file != null && IsOpen(m_file.FullName))
                {
                    return; // opened already don't repeat it
                }

                EnsureLogFileManagerExists();

                m_strLogFilePath = m_pManager.OpenLogFile();
                m_file           = new FileInfo(m_strLogFilePath);

                m_bErrorsOccured = false;
                m_strLastError   = "";

                try
                {
                    m_FileWriter = m_file.AppendText();
                    if (m_file.Length == 0)
                    {
                        m_FileWriter.Write(GetLogHeader());
                    }
                    m_FileWriter.Flush();
                }
                catch (Exception exc)
                {
                    m_bErrorsOccured = true;
                    m_strLastError   = exc.Message;
                    // If opening fails, the logger tries to move to a fresh file. The exception is
                    // rethrown only when that also fails.
                    if( !NewLogIfNecessary() )
                    {
                        throw exc;
                    }
                }
            }
        }

        public override bool Log(CLogEntryT<TLogEntry> entry, Exception exception = null)
        {
            bool bRes = base.Log(entry, exception);

            // The counter advances even when the entry was filtered out. Rolling over is checked
            // only on every tenth call, so a file can grow past its limit by up to nine records.
            if (++m_iLineCount % 10 == 0)
            {
                NewLogIfNecessary();
            }

            return bRes;
        }

        protected virtual void EnsureLogFileManagerExists()
        {
            if (m_pManager == null) // create manager if not created before
            {
                if (string.IsNullOrEmpty(m_strLogFilesFolder)) // special folder
                {
                    // logging allowed only in common area
                    m_pManager = new C2LogFileManager(m_iMaxFilesCount, m_iMaxFileSize, 
                                                          m_strLogFileExtension, "Logs");
                }
                else
                {
                    m_pManager = new C2LogFileManager(m_strLogFilesFolder, m_iMaxFilesCount, 
                                                          m_iMaxFileSize, m_strLogFileExtension);
                }
            }
        }

        public virtual bool NewLogIfNecessary()
        {
            lock (m_objectLock)
            {
                // Any earlier write error forces a new file, which clears the failed state.
                bool bNewLogNeeded = m_bErrorsOccured;

                // IsOpen is false for a file that can be opened for writing, so this also forces a
                // new file whenever the current one is not locked.
                if (string.IsNullOrEmpty(m_strLogFilePath) || !IsOpen(m_strLogFilePath)) //tool was not opened earlier
                {
                    bNewLogNeeded = true;
                }

                if (!bNewLogNeeded)
                {
                    // Today's date in yyyy.MM.dd form, for example 2024.03.07. It must appear in
                    // the path returned by the manager, or every check starts a new file.
                    string strDate = string.Format("{0}.{1:00}.{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (m_strLogFilePath.IndexOf(strDate) == -1)
                    {
                        bNewLogNeeded = true;
                    }
                }

                EnsureLogFileManagerExists();

                if (!bNewLogNeeded)
                {
                    FileInfo infoLogFile = new FileInfo(m_strLogFilePath);
                    // The file is replaced once it is strictly larger than the manager's limit.
                    if (infoLogFile.Length > m_pManager.MaxLogFileSize)
                    {
                        bNewLogNeeded = true;
                    }
                }

                if (bNewLogNeeded)
                {
                    Close();
                    m_bErrorsOccured = false;
                    m_strLastError = "";
                    m_strLogFilePath = m_pManager.NewLogFile();
                    m_file = new FileInfo(m_strLogFilePath);
                    try
                    {
                        m_FileWriter = m_file.AppendText();
                        // A new file always gets a header, even when the manager returns a file
                        // that already exists.
                        m_FileWriter.Write(GetLogHeader());
                        m_FileWriter.Flush();
                    }
                    catch (Exception exc)
                    {
                        m_bErrorsOccured = true;
                        m_strLastError = exc.Message;
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }
    }
}

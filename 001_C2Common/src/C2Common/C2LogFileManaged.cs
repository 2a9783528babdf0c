/*
 * Writes a log into a file chosen by a C2LogFileManager, which this class creates on first use
 * with a limit of 10 files of 2097152 bytes (2 MiB) each. Open asks the manager which file to
 * append to, and it writes a header only into an empty file. ResetIfNecessary, called while the
 * log is open, moves to a new manager file when the current path lacks today's date stamp or the
 * file is over the size limit. Both methods run under m_objectLock and share m_strLogFilePath,
 * which GetFilePath returns.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using C2Common.LogFile;

namespace C2Common
{
    public class C2LogFileManaged : C2LogFile
    {
        //attributes
        protected string m_strLogFileExtension;
        private string m_strLogsDirName;
        /// <summary>
        /// Empty until Open or ResetIfNecessary gets a path from the manager, and ResetIfNecessary
        /// does nothing while it is empty.
        /// </summary>
        protected string m_strLogFilePath;
        /// <summary>
        /// Created lazily by EnsureLogFileManagerExists, so the logs folder is not scanned or
        /// created before the first Open or ResetIfNecessary.
        /// </summary>
        protected C2LogFileManager m_pManager;

        //ctors

        public C2LogFileManaged(string strLogFileExtension, string strLogsDirName)
        {
            m_strLogFileExtension = strLogFileExtension;
            m_strLogsDirName = strLogsDirName;
            m_objectLock = new object();
            m_bErrorsOccured = false;
        }

        public C2LogFileManaged() : this("txt", "Logs") { }

        public C2LogFileManaged(string strLogFileExtension) : this(strLogFileExtension, "Logs") { }


        protected override string GetFilePath()
        {
            return m_strLogFilePath;
        }

        //props
        public string LogsDirName
        {
            get { return m_strLogsDirName; }
        }


        public override bool Open()
        {
            lock (m_objectLock)
            {
                //file already open
                if (m_file != null && IsOpen(m_file.FullName))
                    return true;

                EnsureLogFileManagerExists();
                // The manager hands back its newest file if that file is from today and under the
                // size limit, so repeated runs on one day keep appending to one file.
                m_strLogFilePath = m_pManager.OpenLogFile();
                m_file = new FileInfo(m_strLogFilePath);

                m_bErrorsOccured = false;

                try
                {
                    m_FileWriter = m_file.AppendText();
                }
                catch (Exception e)
                {
                    m_bErrorsOccured = true;
                    m_strLastError = e.Message;
                    return false;
                }

                // Only an empty file gets the header, so reopening a file that already has entries
                // does not repeat the header.
                if (m_file.Length == 0) //file has just been created
                {
                    string strHeader = GetReportHeader();
                    m_FileWriter.Write(strHeader);
                }

                m_FileWriter.Flush();
                return true;
            }
        }

        protected virtual void EnsureLogFileManagerExists()
        {
            // The limits are fixed here: at most 10 files, and a new file once one exceeds 2097152
            // bytes.
            if (m_pManager == null)
                m_pManager = new C2LogFileManager(
                    10,
                    2097152L,
                    m_strLogFileExtension,
                    m_strLogsDirName);
        }

        public virtual bool ResetIfNecessary()
        {
            lock (m_objectLock)
            {
                if (string.IsNullOrEmpty(m_strLogFilePath)) //the file has never been created
                    return false;

                //log file not open
                if (!IsOpen(m_strLogFilePath))
                    return false;

                //determine if date has changed - if so, re-open the log, in order
                //to separate log-files per separate day
                //determined by the time stamp embedded in the file path
                bool bUpdate = false;
                if (!bUpdate)
                {
                    // Builds the zero-padded year.month.day prefix that GenerateFileName puts at
                    // the start of each name, e.g. month 3 and day 5 become 03 and 05; a path from
                    // an earlier day lacks it and forces a switch.
                    string strSearchPattern = string.Format(
                        "{0}.{1:00}.{2:00}",
                        DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    if (m_strLogFilePath.IndexOf(strSearchPattern) == -1)
                        bUpdate = true;
                }

                //determine if size exceeded: if so, re-open the log, in order to 
                //add a new log-file to the manager
                EnsureLogFileManagerExists();
                if (!bUpdate)
                {
                    //get current file size
                    FileInfo file = new FileInfo(m_strLogFilePath);

                    //compare current file size with max allowed file size
                    if (file.Length > m_pManager.MaxLogFileSize)
                        bUpdate = true;
                }

                if (bUpdate)
                {
                    // The old writer is closed before the switch; NewLogFile may also delete the
                    // oldest file once more than MaxLogsCount entries are listed.
                    Close();

                    // re-open log file
                    m_strLogFilePath = m_pManager.NewLogFile();
                    m_file = new FileInfo(m_strLogFilePath);
                    try
                    {
                        m_FileWriter = m_file.AppendText();
                    }
                    catch (Exception e)
                    {
                        m_bErrorsOccured = true;
                        m_strLastError = e.Message;
                        return false;
                    }

                    // Unlike Open, the header is written unconditionally because the file just
                    // obtained is a new one.
                    string strHeader = GetReportHeader();
                    m_FileWriter.Write(strHeader);
                    m_FileWriter.Flush();
                    return true;
                }
                return false;
            }
        }
    }
}

/*
 * Keeps an ordered list of log file entries for one folder and decides which file name a logger
 * should write to. Construction runs CommonInit, which creates the folder if it is missing or else
 * loads each file named like YYYY.MM.DD_nnnnn.ext, taking the entry's date from the name, and
 * sorts the entries by path, which for such names is chronological. OpenLogFile reuses the last
 * entry when it is from today and under the size limit. Otherwise NewLogFile appends an entry with
 * the next suffix for today, and DeleteOldFiles removes the oldest entries and their files beyond
 * the count limit.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Text.RegularExpressions;

namespace C2Common
{
    /// <summary>
    /// One log file entry; CompareTo orders entries by full path, so List.Sort in the manager puts
    /// the oldest first.
    /// </summary>
    public class C2LogFileDesc : IComparable 
    {       
        // attributes
        public string m_strPath;
        /// <summary>
        /// Size in bytes as read during the folder scan, or 0 for entries made by NewLogFile.
        /// </summary>
        public long   m_nSize;
        public DateTime m_dtCreationTime;
        /// <summary>
        /// Per-day sequence number, written zero-padded to five digits in the file name.
        /// </summary>
        public long m_nSuffix;

        //ctor
        public C2LogFileDesc() 
        {
            m_nSize = 0;
            m_nSuffix = 1;
        }
        
        //methods
        public int CompareTo(object obj) 
        {
            if (obj is C2LogFileDesc) 
            {
                C2LogFileDesc other = (C2LogFileDesc)obj;
                // Path order works as time order because names begin with a fixed-width date
                // followed by a fixed-width suffix, e.g. _00002 sorts before _00010.
                return this.m_strPath.CompareTo(other.m_strPath);
            }
            // Comparing with any other type, or with null, throws.
            throw new ArgumentException("Object is not a C2LogFileDesc.");
        }
    }

    public class C2LogFileManager : List<C2LogFileDesc>
    {
        //attributes  
        private string m_strPathLogFolder;
        private int m_nMaxLogCount;
        private long m_nMaxLogFileSize;
        private string m_strLogFileExtension;

        //ctors
        public C2LogFileManager(int nMaxLogCount, long nMaxLogFileSize, string strLogFileExtension, string strLogsDirName)
        {
            m_nMaxLogCount = nMaxLogCount;
            m_nMaxLogFileSize = nMaxLogFileSize;
            m_strLogFileExtension = strLogFileExtension;
            // The folder is resolved against the process's current directory at construction time
            // and joined with a backslash.
            m_strPathLogFolder = Environment.CurrentDirectory + @"\" + strLogsDirName;
            CommonInit();
        }


        public C2LogFileManager()
            : this(10, 2097152L, "txt", "Logs")
        { }

        public C2LogFileManager(int nMaxLogCount)
            : this(nMaxLogCount, 2097152L, "txt", "Logs")
        { }

        public C2LogFileManager(int nMaxLogCount, long nMaxLogFileSize)
            : this(nMaxLogCount, nMaxLogFileSize, "txt", "Logs")
        { }

        public C2LogFileManager(int nMaxLogCount, long nMaxLogFileSize, string strLogFileExtension)
            : this(nMaxLogCount, nMaxLogFileSize, strLogFileExtension, "Logs")
        { }

        /// <summary>
        /// Uses the given folder path as is instead of placing it under the current directory.
        /// </summary>
        public C2LogFileManager(string strPathLogsFolder, int nMaxLogCount, long nMaxLogFileSize, string strLogFileExtension)
        {
            m_nMaxLogCount = nMaxLogCount;
            m_nMaxLogFileSize = nMaxLogFileSize;
            m_strLogFileExtension = strLogFileExtension;
            m_strPathLogFolder = strPathLogsFolder;
            CommonInit();
        }

        public C2LogFileManager(string strPathLogsFolder)
            : this(strPathLogsFolder, 10, 2097152L, "txt")
        { }


        public C2LogFileManager(string strPathLogsFolder, int nMaxLogCount)
            : this(strPathLogsFolder, nMaxLogCount, 2097152L, "txt")
        { }

        public C2LogFileManager(string strPathLogsFolder, int nMaxLogCount, long nMaxLogFileSize)
            : this(strPathLogsFolder, nMaxLogCount, nMaxLogFileSize, "txt")
        { }



        //methods
        public string OpenLogFile()
        {
            if (this.Count != 0)
            {
                C2LogFileDesc desc = this[Count - 1];
                // Both conditions must hold for reuse; an entry from an earlier day, or one whose
                // size is at or above the limit, leads to a new file.
                if (desc.m_nSize < m_nMaxLogFileSize)
                    if (desc.m_dtCreationTime.Date == DateTime.Now.Date)
                        return desc.m_strPath;
            }
            return NewLogFile();
        }

        public string NewLogFile()
        {
            DateTime dtToday = DateTime.Now;
            long nSuffix = 1;
            if (this.Count != 0)
            {
                C2LogFileDesc lastDesc = this[Count - 1];
                // The suffix continues only from an entry of the same day, e.g. a last entry from
                // today with suffix 3 gives 4; in every other case it restarts at 1.
                if (lastDesc.m_dtCreationTime.Date == dtToday.Date)
                    nSuffix = lastDesc.m_nSuffix + 1;
            }

            string strFileName = GenerateFileName(dtToday, nSuffix);

            C2LogFileDesc desc = new C2LogFileDesc();
            desc.m_strPath = m_strPathLogFolder + @"\" + strFileName;
            desc.m_dtCreationTime = dtToday;
            desc.m_nSuffix = nSuffix;
            desc.m_nSize = 0;

            // Only the entry is recorded; the file itself is not created here, and the caller
            // creates it by opening the returned path for append.
            this.Add(desc);

            DeleteOldFiles();
            return desc.m_strPath;
        }


        public int MaxLogsCount
        {
            get
            {
                return m_nMaxLogCount;
            }
        }


        public long MaxLogFileSize
        {
            get
            {
                return m_nMaxLogFileSize;
            }
        }

        public void Dump()
        {
            foreach (C2LogFileDesc tmp in this)
            {
            }
        }

        public void DeleteOldFiles()
        {
            // Removes entries from the front, where the oldest sit after sorting; with a limit of
            // 10, adding an 11th entry deletes the first file and drops its entry.
            while (this.Count > m_nMaxLogCount)
            {
                C2LogFileDesc desc = this[0];
                File.Delete(desc.m_strPath);
                Remove(desc);
            }
        }

        private void CommonInit()
        {
            if (!Directory.Exists(m_strPathLogFolder))
            {
                try
                {
                    // Creation errors are ignored, and the list stays empty because a new folder
                    // has no files to load.
                    Directory.CreateDirectory(m_strPathLogFolder);
                }
                catch { }
                return;
            }

            DirectoryInfo directory = new DirectoryInfo(m_strPathLogFolder);
            // Only files with the configured extension are considered, and those whose names do
            // not parse are skipped.
            FileInfo[] arrFiles = directory.GetFiles("*." + m_strLogFileExtension);
            foreach (FileInfo file in arrFiles)
            {
                int nYear = 0, nMonth = 0, nDay = 0, nSuffix = 0;
                if (ParseFileName(file.Name, ref nYear, ref nMonth, ref nDay, ref nSuffix))
                {

                    C2LogFileDesc desc = new C2LogFileDesc();
                    desc.m_nSuffix = nSuffix;
                    desc.m_strPath = file.FullName;
                    desc.m_nSize = file.Length;
                    // The date comes from the file name, not from file system timestamps, so
                    // OpenLogFile and NewLogFile compare days by name.
                    desc.m_dtCreationTime = new DateTime(nYear, nMonth, nDay);
                    this.Add(desc);
                }
            }
            this.Sort();
        }

        
    
        public virtual string GenerateFileName (DateTime dtToday, long nSuffix)
        {
            // For example, suffix 4 with extension txt gives a name that ends in _00004.txt.
            return string.Format(
                "{0}.{1:00}.{2:00}_{3:00000}.{4}",
                dtToday.Year, dtToday.Month, dtToday.Day,
                nSuffix,
                m_strLogFileExtension);
        }


        /// <summary>
        /// Parses the file name in order to retrieve year/month/day/count parameters. The format
        /// of the file name should be as follow:
        /// YYYY.MM.DD_nnnnn.ext, 
        /// where YYYY is the 4-digit year, MM is the 2-digits month, DD is the two digits day,
        /// nnnnn is the 5-digits suffix and ext is the log file extension
        /// </summary>
        /// <param name="strFileName">The file name to be parsed</param>
        /// <param name="nYear">The 4-digits year of the file</param>
        /// <param name="nMonth">The 2-digits month of the file</param>
        /// <param name="nDay">The 2-digits day of the file</param>
        /// <param name="nSuffix">The count suffix of the file</param>
        /// <returns>true if the file name matches the format</returns>
        public virtual bool ParseFileName (string strFileName, ref int nYear, ref int nMonth, ref int nDay, ref int nSuffix)
        {
            // The pattern is not anchored, so the stamp may appear anywhere in the name; the
            // extension is escaped so that its characters match literally, and a null extension
            // leaves the pattern ending in a literal dot.
            string strPattern = @"([0-9]{4})\.([0-9]{2})\.([0-9]{2})_([0-9]{5})\." + Regex.Escape(m_strLogFileExtension ?? string.Empty);
            Regex re = new Regex(strPattern);
            Match match = re.Match(strFileName);
            if (match.Success)
            {
                // Each group holds a fixed count of at most five digits, so int.Parse on it cannot
                // fail or overflow.
                nYear = int.Parse(match.Groups[1].Value);
                nMonth = int.Parse(match.Groups[2].Value);
                nDay = int.Parse(match.Groups[3].Value);
                nSuffix = int.Parse(match.Groups[4].Value);
                return true;
            }
            return false;
        }

    }
}

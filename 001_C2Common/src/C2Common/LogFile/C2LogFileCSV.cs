using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using C2Common.Patterns;


namespace C2Common.LogFile
{
    /// <summary>
    /// CSV log whose columns are the property names of TLogEntry. Every record and the header end
    /// with a trailing separator. Writes, header creation and Open are serialized by m_objectLock.
    /// </summary>
    public class C2LogFileCSV<TLogEntry> : IDisposable where TLogEntry : ILogEntry, new()
    {
        protected List<string> m_columnNames;    // This lists names of columns of the log.
        protected char m_chFieldSeparator;       // Field delimiter used.
        protected char m_chValueDelimiter;       // Value delimiter used.
        protected bool m_bErrorsOccured;
        
        protected FileInfo m_file;
        protected StreamWriter m_FileWriter;
        
        protected object m_objectLock = new object();

        protected string m_strProductName = "";

        protected CDynamicPropertiesImpl m_dynamicProperties = new CDynamicPropertiesImpl();
                
        protected string m_strLastError;

        /// <summary>
        /// Exceptions which will not be logged.
        /// </summary>
        protected List<Type> m_exceptionFilter;

        public C2LogFileCSV()
        {
            m_chFieldSeparator = ';';
            m_chValueDelimiter = '"';
            DetailLevel = EnumC2LogFileLevel.levelNormal;

            // The column set is fixed once from a fresh TLogEntry, so properties added to entries
            // later are never written.
            m_columnNames = new List<string>(m_dynamicProperties.PropertyNames(new TLogEntry()));

            // By default we ignore ThreadAbortExceptions
            m_exceptionFilter = new List<Type>(new Type[] { typeof(System.Threading.ThreadAbortException) });
        }

        /// <summary>
        /// Determines the character used to separate different
        /// fields (columns) while creating log records.
        /// </summary>
        public char FieldSeparator
        {
            get
            {
                return m_chFieldSeparator;
            }
            set
            {
                m_chFieldSeparator = value;
            }
        }

        /// <summary>
        /// Determines the character used to delimit
        /// field values used in log records.
        /// </summary>
        public char ValueDelimiter
        {
            get
            {
                return m_chValueDelimiter;
            }
            set
            {
                m_chValueDelimiter = value;
            }
        }
                
        /// <summary>
        /// The name used to create the default path of the log (i.e. Application Data\CalneLia\ProductName\log.csv).
        /// </summary>
        public string ProductName
        {
            get
            {
                return m_strProductName;
            }
            set
            {
                m_strProductName = value;
            }
        }

        public EnumC2LogFileLevel DetailLevel{get; set;}

        /// <summary>
        /// Exception which will be omitted by this logger.
        /// </summary>
        public List<Type> ExceptionFilter
        {
            get
            {
                return m_exceptionFilter;
            }
            set
            {
                m_exceptionFilter = value;
            }
        }

        /// <summary>
        /// This method opens a file to which log entries will be appended.
        /// All logging functions called will fail as long as the method
        /// Open is not called.
        /// </summary>
        public virtual void Open(bool bTruncate = true)
        {
            lock (m_objectLock)
            {
                // IsOpen returns true only when another open for writing fails, so a file that no
                // writer holds is opened again.
                if (m_file != null && IsOpen(m_file.FullName))
                {
                    // As a reopen does, this clears the error flag of an earlier failed write.
                    m_bErrorsOccured = false;
                    return; // opened already don't repeat it
                }

                m_file = new FileInfo(GetFilePath());
                m_bErrorsOccured = false;
                try
                {
                    string strLogFolder = Path.GetDirectoryName(m_file.FullName);
                    if (!Directory.Exists(strLogFolder))
                    {
                        Directory.CreateDirectory(strLogFolder);
                    }

                    if (bTruncate)
                    {
                        // CreateText truncates the file. The header is only written when the
                        // FileInfo length taken from the earlier snapshot is zero.
                        m_FileWriter = m_file.CreateText();
                    }
                    else
                    {
                        m_FileWriter = m_file.AppendText();
                    }

                    // FileInfo caches its length, so a file that did not exist yet reports 0 and
                    // gets a header, but a file that was just truncated but existed before may
                    // not.
                    if (m_file.Length == 0)
                    {
                        m_FileWriter.Write(GetLogHeader());
                    }

                    m_FileWriter.Flush();
                }
                catch (Exception exc)
                {
                    m_bErrorsOccured = true;
                    m_strLastError = exc.Message;
                    // Rethrowing with "throw exc" resets the stack trace. m_bErrorsOccured stays
                    // set, so Log returns false until Open succeeds.
                    throw exc;
                }
            }
        }

        /// <summary>
        /// Returns true only when this instance holds a writer and opening the file for writing
        /// throws, taken as a sign that the file is locked by a writer.
        /// </summary>
        protected bool IsOpen(string strFilePath)
        {
            lock (m_objectLock)
            {
                try
                {
                    if (!File.Exists(strFilePath) || m_FileWriter == null)
                    {
                        return false;
                    }

                    // Any failure, including access denied, counts as open.
                    FileStream fileStream = File.Open(strFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                    fileStream.Close();
                }
                catch
                {
                    return true;
                }

                return false;
            }
        }

        public virtual bool Log(CLogEntryT<TLogEntry> entry, Exception exception = null)
        {
            lock (m_objectLock)
            {
                if (m_file == null)
                {
                    throw new Exception("The log file was not opened before writing.");
                }

                if (m_bErrorsOccured)
                {
                    return false;
                }

                // Higher levels are more detailed. An entry is written only when its level does
                // not exceed the configured DetailLevel.
                if (entry.DetailLevel > DetailLevel)
                {
                    return false;
                }

                if (exception != null)
                {
                    // The exception type must match exactly; subclasses of a filtered type are
                    // still logged.
                    if (m_exceptionFilter.Find(type => (type.Equals(exception.GetType()))) != null)
                    {
                        return false;
                    }
                }

                StringBuilder sbEntry = new StringBuilder(m_columnNames.Count * 100);

                foreach (string strItem in m_columnNames)
                {
                    string strValue = "";
                    try
                    {
                        // A property that is missing or throws gives an empty field, so a record
                        // always has exactly one field per column.
                        object valProperty = m_dynamicProperties.GetPropertyValue(entry, strItem);
                        if (valProperty != null)
                        {
                            strValue = valProperty.ToString();
                        }
                    }
                    catch
                    {
                        //if property does not exist, simply continue loop
                    }

                    sbEntry.Append(EscapeCSVValue(strValue)).Append(m_chFieldSeparator);
                }
                sbEntry.Append(Environment.NewLine);

                try
                {
                    // A write failure marks the logger as failed. After that every Log call
                    // returns false until it is reopened.
                    m_FileWriter.Write(sbEntry);
                    m_FileWriter.Flush();
                }
                catch (Exception exc)
                {
                    m_bErrorsOccured = true;
                    m_strLastError = exc.Message;
                    return false;
                }
            }

            return true;
        }

        public bool ErrorsOccurred
        {
            get
            {
                bool bRes;
                lock (m_objectLock)
                {
                    bRes = m_bErrorsOccured;
                }
                return bRes;
            }
        }

        public virtual string GetFilePath()
        {
            // An explicit ProductName wins over the application's name. A name that is all spaces
            // falls back to the fixed folder name.
            string strProductName = string.IsNullOrEmpty(m_strProductName) ? Application.ProductName : m_strProductName;
            if (string.IsNullOrEmpty(strProductName.Trim()))
            {
                strProductName = "CalneLia"; //In case of import it is common that it is another program closing.
            }

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("CalneLia\\" + strProductName, "log.csv"));
        }

        protected string GetLogHeader()
        {
            lock (m_objectLock)
            {
                StringBuilder sbHeader = new StringBuilder(m_columnNames.Count * 50);

                foreach (string strItem in m_columnNames)
                {
                    sbHeader.Append(strItem).Append(m_chFieldSeparator);
                }
                sbHeader.Append(Environment.NewLine);

                return sbHeader.ToString();
            }
        }

        /// <summary>
        /// Closes the log file.
        /// </summary>
        public virtual void Close()
        {
            // The writer is closed but its reference is kept. IsOpen will still see it as
            // non-null.
            lock (m_objectLock)
            {
                if (m_FileWriter != null)
                {
                    m_FileWriter.Close();
                }
            }
        }

        /// <summary>
        /// The method puts qot (") at the beginning and the end of a given string,
        /// and also it doubles the qots (") inside of the string.
        /// </summary>
        /// <param name="strValue">A value to be transformed so it can be stored in a standard CSV file.</param>
        /// <returns>The value prepared for putting in CSV file</returns>
        protected string EscapeCSVValue(string strValue)
        {
            if (!string.IsNullOrEmpty(strValue))
            {
                // Delimiters inside a value are doubled, so with '"' the text a"b becomes "a""b".
                strValue = strValue.Replace(new string(m_chValueDelimiter, 1), new string(m_chValueDelimiter, 2));
                // CR is replaced but LF is kept, so a value can still span lines inside its
                // quotes.
                strValue = strValue.Replace('\r', ' '); //replace all CR with spaces, to prevent record split in MS Excel
            }
            else
            {
                strValue = "";
            }

            return String.Concat(m_chValueDelimiter, strValue, m_chValueDelimiter);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Close();
        }

        #endregion
    }
}

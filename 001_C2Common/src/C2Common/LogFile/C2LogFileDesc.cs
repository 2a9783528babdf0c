using System;

namespace C2Common.LogFile
{
    /// <summary>
    /// Description of a log file
    /// </summary>
    public class C2LogFileDesc : IComparable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public C2LogFileDesc()
        {
            m_nSize = 0;
            m_nSuffix = 1;
        }

        #region Members

        /// <summary>
        /// Full path to the log file (full path)
        /// </summary>
        public string m_strPath;

        /// <summary>
        /// Size of the log file (bytes)
        /// </summary>
        public long m_nSize;

        /// <summary>
        /// Creation time of the log file
        /// </summary>
        public DateTime m_dtCreationTime;

        /// <summary>
        /// Suffix  of the log file used in case
        /// there are more log files created at the same day.
        /// </summary>
        public long m_nSuffix;

        #endregion

        #region IComparable Members
        /// <summary>
        /// Compares two log file descriptions
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is C2LogFileDesc)
            {
                C2LogFileDesc desc = (C2LogFileDesc)obj;
                // Orders by path with a culture-sensitive comparison. A null m_strPath throws, and
                // desc.m_strPath may be null.
                return m_strPath.CompareTo(desc.m_strPath);
            }

            throw new ArgumentException("Object is not a C2LogFileDesc.");
        }
        #endregion
    }
}

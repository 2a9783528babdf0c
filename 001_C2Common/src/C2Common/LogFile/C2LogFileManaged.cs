using System;
using System.Linq;
using System.IO;

namespace C2Common.LogFile
{
    /// <summary>
    /// This version takes its file name from C2LogFileManager, which rolls to a new file per day
    /// and when the size limit is exceeded.
    /// </summary>
    public class C2LogFileManaged : C2LogFile
    {
		/// <summary>
		/// file extension different than txt may be important for testing functions to find files created during self tests
		/// </summary>
		protected string m_strLogFileExtension;

		/// <summary>
		/// it is created (if it's missing) in the same folder than module calling this log file
		/// </summary>
		private string m_strLogsDirName;

		/// <summary>
		/// file name - retrieved from manager
		/// </summary>
		protected string m_strLogFilePath;

		/// <summary>
		/// log file manager
		/// </summary>
		protected C2LogFileManager m_pManager;

		public C2LogFileManaged( string strLogFileExtension, string strLogsDirName )
		{
			m_strLogFileExtension = strLogFileExtension;
			m_strLogsDirName = strLogsDirName;
			// The base constructor already set these; setting them again is harmless.
			m_objectLock = new object();
			m_bErrorsOccured = false;
		}
		public C2LogFileManaged() : this( "txt", "Logs" )
		{}
		public C2LogFileManaged( string strLogFileExtension  ) : this( strLogFileExtension, "Logs" )
		{}

		/// <summary>
		/// return path for log file. 
		/// </summary>
		/// <returns></returns>
		protected override string GetFilePath()
		{
			return m_strLogFilePath;
		}

		public string LogsDirName
		{
			get
			{
				return m_strLogsDirName;
			}
		}

        /// <summary>
        /// file is created or content is appended if it already exists. returns false on error
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            lock( m_objectLock )
            {
                if( m_file != null && IsOpen( m_file.FullName ) )
                    return true;

				// The manager is created lazily, so LogsDirPath stays empty until the first Open.
				EnsureLogFileManagerExists();

				m_strLogFilePath = m_pManager.OpenLogFile();
				m_file = new FileInfo( m_strLogFilePath );
                m_bErrorsOccured = false;
                try
                {
					m_FileWriter = m_file.AppendText();
				}
				catch (Exception ex)
				{
					m_bErrorsOccured = true;
					m_strLastError = ex.Message;
					return false;
                }

                // The header goes only into a new, empty file. It reads the FileInfo length
                // captured before anything was written.
                if( m_file.Length ==0 )
                { 
                    m_FileWriter.Write( GetReportHeader() );
                }
                m_FileWriter.Flush();
                return true;
            }
        }

		protected virtual void EnsureLogFileManagerExists()
		{
			if( m_pManager == null )
			{
				// This caps it at 10 files of 2 MiB each (2 * 1024 * 1024 = 2097152 bytes).
				m_pManager = new C2LogFileManager( nMaxLogCount:10, nMaxLogFileSize:2 * 1024 * 1024, strLogFileExtension: m_strLogFileExtension, strLogsDirName: m_strLogsDirName );
			}
		}

		public string LogsDirPath
		{
			get 
			{ 
				if( m_pManager == null )
				{
					return "";
				}
				return m_pManager.PathLogFolder;
			}
		}

		/// <summary>
		/// if file is bigger than defined file size - it should be closed and new file should be opened
		/// </summary>
		/// <returns>true if was reset</returns>
		public virtual bool ResetIfNecessary()
		{
			lock (m_objectLock)
			{
				if( string.IsNullOrEmpty( m_strLogFilePath ) )
				{
					//never opened
					return false;
				}

				// If the probe can open the file for writing, it treats the log as not held open
				// and does no rollover.
				if( !IsOpen( m_strLogFilePath ) )
				{
					//still creating or never opened. no reset
					return false;
				}
	
				bool bClose = false;

				//log file is ok but it should be reset on new day:
				if( !bClose )
				{
					// For example, on 5 March 2024 this is "2024.03.05", which matches the date
					// part of GenerateFileName.
					string strCurrentDatePrefix = string.Format( "{0}.{1:00}.{2:00}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day );
					if( m_strLogFilePath.IndexOf( strCurrentDatePrefix ) == -1 )
					{
						//log file is ok but it does not have actual date - time to close and create new file
						bClose = true;
					}
				}

				EnsureLogFileManagerExists();

				if( !bClose )
				{
					FileInfo file = new FileInfo( m_strLogFilePath );
					// A fresh FileInfo is used so the length is current, not cached from Open.
					if( m_pManager != null && file.Length > m_pManager.MaxLogFileSize )
					{
						//log file is too big - time to close and create new file
						bClose = true;
					}
				}

				if( bClose )
				{
					Close();
					// NewLogFile bumps the suffix on the same day, and may delete the oldest files
					// past the count limit.
					m_strLogFilePath = m_pManager.NewLogFile();
					m_file = new FileInfo( m_strLogFilePath );
					try
					{
						m_FileWriter = m_file.AppendText();
					}
					catch( Exception ex )
					{
						// As in Open, the failure sets the error flag and keeps its message.
						m_bErrorsOccured = true;
						m_strLastError = ex.Message;
						return false;
					}

					m_FileWriter.Write( GetReportHeader() );

					m_FileWriter.Flush();

					return true;
				}
				return false;
			}
		}

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace C2Common.LogFile
{
	/// <summary>
	/// This list holds the known log files sorted oldest first; the last entry is treated as the
	/// current file.
	/// </summary>
	public class C2LogFileManager : List<C2LogFileDesc>
	{
		private string m_strPathLogFolder;

		private int m_nMaxLogCount;

		private long m_nMaxLogFileSize;

		private string m_strLogFileExtension;

		/// <summary>
		/// C2LogFileManager constructor. Log files are stored in the given subdir of the current directory.
		/// </summary>
		/// <param name="nMaxLogCount"></param>
		/// <param name="nMaxLogFileSize"></param>
		/// <param name="strLogFileExtension"></param>
		/// <param name="strLogsDirName"></param>
		public C2LogFileManager( int nMaxLogCount = 20, long nMaxLogFileSize = 2 * 1024 * 1024, string strLogFileExtension = "txt", string strLogsDirName = "Logs" )
		{
			m_nMaxLogCount = nMaxLogCount;
			m_nMaxLogFileSize = nMaxLogFileSize;
			m_strLogFileExtension = strLogFileExtension;

			// It resolves against the working directory when constructed, not the executable's
			// folder.
			m_strPathLogFolder = Environment.CurrentDirectory + "\\" + strLogsDirName;

			CommonInit();
		}

		/// <summary>
		/// C2LogFileManager constructor.
		/// </summary>
		/// <param name="strPathLogsFolder">full folder name where log files should be stored</param>
		/// <param name="nMaxLogCount"></param>
		/// <param name="nMaxLogFileSize"></param>
		/// <param name="strLogFileExtension"></param>
		public C2LogFileManager( string strPathLogsFolder, int nMaxLogCount = 20, long nMaxLogFileSize = 2 * 1024 * 1024, string strLogFileExtension = "txt" )
		{
			m_nMaxLogCount = nMaxLogCount;
			m_nMaxLogFileSize = nMaxLogFileSize;
			m_strLogFileExtension = strLogFileExtension;

			m_strPathLogFolder = strPathLogsFolder;

			CommonInit();
		}
		/// <summary>
		/// logging files should always be started with opening file and then closing and marking last closing time to assure that logger that should open log file mainly to check if log file is not too full.
		/// NOTE: to prevent leaving log files in wrong state if application deadlock - it's better not to keep log file opened all the time,
		/// but to open it each time when some entry should be added and close each time right after that.
		/// </summary>
		/// <returns></returns>
		public string OpenLogFile()
		{
			//is there any file then get last one:
			if( Count > 0 && this[ Count - 1 ].m_nSize < m_nMaxLogFileSize   &&  this[ Count - 1 ].m_dtCreationTime.Date == DateTime.Now.Date )
			{
				//there is current day log file and is not already too big - return it's name:
				return this[ Count - 1 ].m_strPath;
			}

			//there are some log files, but either it's too big or is from another day then generate new log file:
			return NewLogFile();
		}

		/// <summary>
		/// Suffixes restart at 1 each day, for example 2024.03.05_00001.txt, then 00002 after a
		/// size rollover.
		/// </summary>
		public string NewLogFile()
		{
			DateTime dtToday = DateTime.Now;

			long nSuffix = 1;

			if( Count > 0 )
			{
				C2LogFileDesc last = this[ Count - 1 ];
				if( last.m_dtCreationTime.Date == dtToday.Date )
				{
					nSuffix = last.m_nSuffix + 1;
				}
			}

			string strFileName = GenerateFileName( dtToday, nSuffix);

			C2LogFileDesc Desc = new C2LogFileDesc();
			Desc.m_strPath = m_strPathLogFolder + "\\" + strFileName;
			Desc.m_dtCreationTime = dtToday;
			Desc.m_nSuffix = nSuffix;
			Desc.m_nSize = 0;

			Add( Desc );

			// Pruning runs after adding, so the count includes the new file.
			DeleteOldFiles();

			return Desc.m_strPath;
		}

		public int MaxLogsCount
		{
			get
			{
				return m_nMaxLogCount;
			}
			set
			{
				m_nMaxLogCount = value;
			}
		}
		public long MaxLogFileSize
		{
			get
			{
				return m_nMaxLogFileSize;
			}
		}

		public string PathLogFolder
		{
			get
			{
				return m_strPathLogFolder;
			}
		}

		public void Dump()
		{
			foreach( C2LogFileDesc desc in this )
			{
			}
		}

		/// <summary>
		/// delete old files if there are too many of them
		/// </summary>
		public void DeleteOldFiles()
		{
			// It removes from the front, which is the oldest entry because of the sort order and
			// append order. File.Delete does not fail on a missing file, but a locked file throws.
			while( Count > m_nMaxLogCount )
			{
				C2LogFileDesc desc = this[ 0 ];

				File.Delete( desc.m_strPath );

				Remove( desc );
			}
		}

		private void CommonInit()
		{
			//create log folder if it is missing:
			if( !Directory.Exists( m_strPathLogFolder ) )
			{
				try
				{
					Directory.CreateDirectory( m_strPathLogFolder );
				}
				catch {}

				// A newly created folder has no files to scan.
				return;
			}

			//log folder exist - so find all files that have the log file extension

			DirectoryInfo LogFolder = new DirectoryInfo( m_strPathLogFolder );

			FileInfo [] arrLogFiles = LogFolder.GetFiles( "*." + m_strLogFileExtension );

			foreach( FileInfo file in arrLogFiles )
			{
				int nYear = 0;
				int nMonth = 0;
				int nDay = 0;
				int nSuffix = 0;

				if( ParseFileName( file.Name, ref nYear, ref nMonth, ref nDay, ref nSuffix ) )
				{
					//log file found - creation date is taken from file name

					C2LogFileDesc desc = new C2LogFileDesc();
					desc.m_nSuffix = nSuffix;
					desc.m_strPath = file.FullName;
					desc.m_nSize = file.Length;
					// The date comes from the file name, not from the filesystem. An impossible
					// date such as month 13 makes the DateTime constructor throw.
					desc.m_dtCreationTime = new DateTime( nYear, nMonth, nDay );

					Add( desc );
				}
			}

			//sort files by creation time and index:
			Sort();
		}
		public virtual string GenerateFileName( DateTime dtToday, long nSuffix )
		{
			return string.Format( "{0}.{1:00}.{2:00}_{3:00000}.{4}", dtToday.Year, dtToday.Month, dtToday.Day, nSuffix, m_strLogFileExtension );
		}

		public virtual bool ParseFileName( string strFileName, ref int nYear, ref int nMonth, ref int nDay, ref int nSuffix )
		{
			// The pattern is not anchored and the extension is not escaped, so names like
			// "x2024.01.01_00001.txt.bak" also match.
			string strExpr = @"([0-9]{4})\.([0-9]{2})\.([0-9]{2})_([0-9]{5})\." + m_strLogFileExtension;
			Regex expr = new Regex( strExpr );
			
			Match match = expr.Match( strFileName );
			if( match.Success )
			{
				nYear = int.Parse( match.Groups[ 1 ].Value );
				nMonth = int.Parse( match.Groups[ 2 ].Value );
				nDay = int.Parse( match.Groups[ 3 ].Value );
				nSuffix = int.Parse( match.Groups[ 4 ].Value );
				return true;
			}

			return false;
		}
	}

}

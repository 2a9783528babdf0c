using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace C2Common.LogFile
{
	/// <summary>
	/// This is base simple log file class. File is created at Open and is closed on destruction of goes out of scope of using statement.
	/// 
	/// Example:
	/// using( C2LogFile log = new C2LogFile() )
	/// {
	///		log.Open();
	///		log.LogInfoMessage( "logging" );
	/// } 
	/// 
	/// Use log files in threads in a way that one log file is created and used by whole application and then file is closed in application exit.
	/// </summary>
	public class C2LogFile : IDisposable, IC2LogFile
	{
		/// <summary>
		/// Guards the writer and the error flag; every public logging call takes it, so one
		/// instance can be shared across threads.
		/// </summary>
		protected object m_objectLock;

		/// <summary>
		/// if we cannot write file - this flag is raised and false is returned at all functions
		/// </summary>
		protected bool m_bErrorsOccured;

		/// <summary>
		/// opened file
		/// </summary>
		protected FileInfo m_file;

		/// <summary>
		/// opened file writer
		/// </summary>
		protected StreamWriter m_FileWriter;

		protected string m_strLastError;

		/// <summary>
		/// return path for log file. It should be redefined. 
		/// </summary>
		/// <returns></returns>
		protected virtual string GetFilePath()
		{
			// An empty path makes the FileInfo constructor in Open throw, so subclasses that call
			// Open must override this.
			return "";
		}

		/// <summary>
		/// Written only when Open truncates the file, so appended sessions do not repeat the
		/// header.
		/// </summary>
		protected virtual string GetReportHeader()
		{
			return "";
		}

		/// <summary>
		/// return prefix string used to prefix all log messages (eg. time of logging)
		/// </summary>
		/// <returns></returns>
		protected virtual string GetLinePrefix()
		{
			return "";
		}
		protected virtual string GetInfoPrefixText()
		{
			return "Info: ";
		}

		protected virtual string GetErrorPrefixText()
		{
			return "Error: ";
		}

		public C2LogFile()
		{
			m_objectLock = new object();
			m_bErrorsOccured = false;
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>
		/// file is created or content is appended if it already exists. returns false on error
		/// </summary>
		/// <returns></returns>
		public virtual bool Open( bool bTruncate )
		{
			// If this instance already holds the file open, it returns early so a second writer is
			// not created on top of the first.
			lock( m_objectLock )
			{
				if( m_file != null && IsOpen( m_file.FullName ) )
					return true;

				m_file = new FileInfo( GetFilePath() );
				// The flag is cleared before the file is reopened; once it is set again, every
				// later log call does nothing until the next Open.
				m_bErrorsOccured = false;
				try
				{
					if( bTruncate )
					{
						m_FileWriter = m_file.CreateText();
					}
					else
					{
						m_FileWriter = m_file.AppendText();
					}
				}
				catch( Exception ex )
				{
					m_bErrorsOccured = true;
					m_strLastError = ex.Message;
					return false;
				}

				if( bTruncate )
				{
					m_FileWriter.Write( GetReportHeader() );
				}

				// The header is flushed at once so it reaches disk even if nothing else gets
				// logged.
				m_FileWriter.Flush();
				
				return true;
			}
		}
		public virtual bool Open()
		{
			return Open( true );
		}

		/// <summary>
		/// close log file
		/// </summary>
		public virtual void Close()
		{
			// The writer field is kept after Close, so a later log call hits a closed writer and
			// that exception is swallowed.
			lock( m_objectLock )
			{
				if( m_FileWriter != null )
				{
					m_FileWriter.Close();
				}
			}
		}

		/// <summary>
		/// logs a string - it will be prefixed by our predefined string prefix
		/// </summary>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		public virtual void LogInfoMessage( string strMessage )
		{
			lock( m_objectLock )
			{
				try
				{
					LogInfoMessageIntern( strMessage );
				}
				catch {}
			}
		}

		public virtual void LogInfoMessageMultiline( string strMessage )
		{
			lock( m_objectLock )
			{
				try
				{
					// Empty lines are dropped, so "a\r\n\r\nb" logs two lines, not three.
					string [] aLines = strMessage.Split( new string[]{ Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries );
					foreach( string strLine in aLines )
					{
						LogInfoMessageIntern( strLine );		
					}
				}
				catch {}
			}

		}
		/// <summary>
		/// logs a string - first it will be parsed by string.Format( strFormat, aParams ) method
		/// </summary>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		public virtual void LogInfoMessageV( string strFormat, params string [] aParams )
		{
			lock( m_objectLock )
			{
				try
				{
					LogInfoMessageIntern( string.Format( strFormat, aParams ) );
				}
				catch {}
			}
		}


		public virtual bool LogErrorMessage( string strMessage)
		{
			lock (m_objectLock)
			{
				try
				{
					return LogErrorMessageIntern(strMessage);
				}
				catch {}
				return false;
			}
		}

		public virtual void LogErrorMessageV( string strFormat, params string [] aParams )
		{
			lock ( m_objectLock )
			{
				try
				{
					LogErrorMessageIntern( string.Format( strFormat, aParams ) );
				}
				catch {}
			}
		}


		/// <summary>
		/// Removes the carriage return and line feed characters, so that one message stays on one
		/// log line.
		/// </summary>
		protected virtual string AdjustStringLine( string strLine )
		{
			return strLine.Replace( "\r", "" ).Replace( "\n", "" );
		}

		/// <summary>
		/// It must be called under m_objectLock; the public wrappers take the lock and swallow any
		/// exception.
		/// </summary>
		private bool LogInfoMessageIntern( string strMessage )
		{
			if( m_bErrorsOccured )
				return false;

			try
			{
				string strFullMessage = GetLinePrefix() + GetInfoPrefixText() + AdjustStringLine( strMessage ) + Environment.NewLine;
				// With no writer yet, this still returns true even though nothing was written.
				if( m_FileWriter != null )
				{
					m_FileWriter.Write( strFullMessage );
					m_FileWriter.Flush();
				}
				return true;
			}
			catch {}
			return false;
		}

		private bool LogErrorMessageIntern( string strMessage)
		{
			if (m_bErrorsOccured)
				return false;

			try
			{
				string strFullMessage = GetLinePrefix() + GetErrorPrefixText() + AdjustStringLine( strMessage ) + Environment.NewLine;
				if( m_FileWriter != null )
				{
					m_FileWriter.Write( strFullMessage );
					m_FileWriter.Flush();
				}
				return true;
			}
			catch {}
			return false;
		}

		/// <summary>
		/// returns true if file is opened: this instance holds a writer and the file is locked
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		protected bool IsOpen( string file )
		{
			lock( m_objectLock )
			{
				try
				{
					FileStream oFileStream; 
					if( !File.Exists( file ) || m_FileWriter == null )
						return false;

					// A writer holding the file refuses a second open for writing.
					oFileStream = File.Open( file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite );
					oFileStream.Close();
					return false;
				}
				catch
				{
					return true;
				}
			}
		}

		/// <summary>
		/// report a system exception to our log file
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="strAdditionalMessage">string that will be logged additionally</param>
		public virtual void ReportException( Exception ex, string strAdditionalMessage )
		{
			ReportException( ex, false, strAdditionalMessage );
		}

		/// <summary>
		/// An exception with no TargetSite gets an empty module field, so the message ends with a
		/// trailing space.
		/// </summary>
		public virtual void ReportException( Exception ex, bool bWriteStackTrace, string strAdditionalMessage )
		{
			lock( m_objectLock )
			{
				try
				{
					string strModule = "";
					if( ex.TargetSite != null )
						strModule = string.Format( "module: {0}", ex.TargetSite.Module.ScopeName );

					if( bWriteStackTrace )
					{
						if( string.IsNullOrEmpty( strAdditionalMessage ) )
							LogErrorMessageV( "{0} {1} {2}", ex.Message, ex.StackTrace, strModule  );
						else
							LogErrorMessageV( "{0} {1} {2} {3}", ex.Message, ex.StackTrace, strAdditionalMessage, strModule  );
					}
					else
					{
						if( string.IsNullOrEmpty( strAdditionalMessage ) )
							LogErrorMessageV( "{0} {1}", ex.Message, strModule );
						else
							LogErrorMessageV( "{0} {1} {2}", ex.Message, strAdditionalMessage, strModule );
					}
				}
				catch {}
			}
		}

		public bool ErrorsOccured()
		{
			lock( m_objectLock )
			{
				return m_bErrorsOccured;
			}
		}

		/// <summary>
		/// Lets the caller clear the error flag so logging resumes without reopening.
		/// </summary>
		public void ErrorsOccured( bool b )
		{
			lock( m_objectLock )
			{
				m_bErrorsOccured = b;
			}
		}
	}
}

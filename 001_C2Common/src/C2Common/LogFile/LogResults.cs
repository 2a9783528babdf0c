/*
 * Builds log entries fluently. Each message setter picks the info, warning or error type, stores
 * the text, and returns the same entry so calls can be chained. An entry records the id of the
 * thread that created it and a detail level. Its Time is read fresh on every access. The V
 * variants format with string.Format and fall back to the raw text on failure, and Exception turns
 * an exception into an error message. CLogEntryDefault is the concrete type ready for use.
 */
using System;
using System.Threading;
using C2Common.Patterns;


namespace C2Common.LogFile
{
    /// <summary>
    /// Every chaining method returns this same instance typed as CLogEntryT&lt;TLogEntry&gt;, so
    /// chained calls on a CLogEntryDefault give back the base type.
    /// </summary>
    public class CLogEntryT<TLogEntry> : ILogEntry
    {
        public enum EnumInfoType
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// The field initializer runs on the constructing thread, so this records the creator, not
        /// the thread that later writes the entry. SetThreadNum can override it.
        /// </summary>
        protected int m_iThreadNum = Thread.CurrentThread.ManagedThreadId;


        public CLogEntryT()
        {
            CommonInit();
        }

        public CLogEntryT(EnumC2LogFileLevel level)
        {
            // CommonInit sets levelNormal first, and the given level then overwrites it.
            CommonInit();
            DetailLevel = level;
        }

        protected void CommonInit()
        {
            InfoType = EnumInfoType.Info;
            DetailLevel = EnumC2LogFileLevel.levelNormal;
        }

        public EnumC2LogFileLevel DetailLevel { get; set; }
        

        /// <summary>
        /// Returns the current time on every read, so it does not record when the entry was made,
        /// and two reads can differ.
        /// </summary>
        [DynamicProperty]
        public DateTime Time
        {
            get
            {
                return DateTime.Now;
            }
        }

        
        [DynamicProperty]
        public EnumInfoType InfoType { get; set; }

        
        [DynamicProperty]
        public int ThreadNum
        {
            get { return m_iThreadNum; }
            set { m_iThreadNum = value; }
        }

        [DynamicProperty]
        public string Message { get; set; }


        public CLogEntryT<TLogEntry> SetThreadNum(int iNum)
        {
            ThreadNum = iNum;
            return this;
        }

        public CLogEntryT<TLogEntry> SetDetailLevel(EnumC2LogFileLevel level)
        {
            DetailLevel = level;
            return this;
        }


        public virtual CLogEntryT<TLogEntry> InfoMessage(string strMessage)
        {
            InfoType = EnumInfoType.Info;
            Message  =  strMessage;
            return this;
        }


        /// <summary>
        /// A format failure, such as too few arguments for the placeholders, is swallowed and the
        /// entry takes the unformatted text, with this method's type.
        /// </summary>
        public virtual CLogEntryT<TLogEntry> InfoMessageV(string strFormat, params string[] aParams)
        {
            try
            {
                return this.InfoMessage(string.Format(strFormat, aParams));
            }
            catch
            {
                this.InfoMessage(strFormat);
            }

            return this;
        }


        public virtual CLogEntryT<TLogEntry> WarningMessage(string strMessage)
        {
            InfoType = EnumInfoType.Warning;
            Message = strMessage;
            return this;
        }


        /// <summary>
        /// As in InfoMessageV, a failing format is swallowed. For example, "{0} of {1}" with a
        /// single parameter throws, and the entry stores "{0} of {1}" unformatted.
        /// </summary>
        public virtual CLogEntryT<TLogEntry> WarningMessageV(string strFormat, params string[] aParams)
        {
            try
            {
                return this.WarningMessage(string.Format(strFormat, aParams));
            }
            catch
            {
                this.WarningMessage(strFormat);
            }

            return this;
        }


        public virtual CLogEntryT<TLogEntry> ErrorMessage(string strMessage)
        {
            InfoType = EnumInfoType.Error;
            Message = strMessage;
            return this;
        }


        public virtual CLogEntryT<TLogEntry> ErrorMessageV(string strFormat, params string[] aParams)
        {
            try
            {
                return this.ErrorMessage(string.Format(strFormat, aParams));
            }
            catch
            {
                this.ErrorMessage(strFormat);
            }
            
            return this;
        }


        /// <summary>
        /// The parts are joined with spaces in this order: ex.Message, the stack trace if
        /// requested, the extra text if it is non-empty, then "module: name". For example,
        /// "Timeout" plus "retry" without a trace, in module App.dll, gives "Timeout retry module:
        /// App.dll". Without a TargetSite, the text ends with a trailing space.
        /// </summary>
        public virtual CLogEntryT<TLogEntry> Exception(Exception ex, string strAdditionalMessage = "", bool bStackTrace = false)
        {
            string strText = "";

            // Any exception while building the text, including a null ex, is swallowed, and the
            // entry then gets an empty error message.
            try
            {
                string strModule = "";

                if (null != ex.TargetSite)
                    strModule = string.Format("module: {0}", ex.TargetSite.Module.ScopeName);


                if (bStackTrace)
                {
                    if (string.IsNullOrEmpty(strAdditionalMessage))
                        strText += string.Format("{0} {1} {2}", ex.Message,
                                                                ex.StackTrace,
                                                                strModule);


                    else
                        strText += string.Format("{0} {1} {2} {3}", ex.Message,
                                                                    ex.StackTrace,
                                                                    strAdditionalMessage,
                                                                    strModule);
                }
                else
                {
                    if (string.IsNullOrEmpty(strAdditionalMessage))
                        strText += string.Format("{0} {1}", ex.Message,
                                                            strModule);
                    else
                        strText += string.Format("{0} {1} {2}", ex.Message,
                                                            strAdditionalMessage,
                                                            strModule);

                }
            }
            catch
            {
            }

            return this.ErrorMessage(strText);
        }
    }

    
    /// <summary>
    /// Concrete entry that passes itself as TLogEntry.
    /// </summary>
    public sealed class CLogEntryDefault : CLogEntryT<CLogEntryDefault> 
    {
        public CLogEntryDefault()
        {
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, which also ends at
        /// levelNormal through CommonInit.
        /// </summary>
        public CLogEntryDefault(EnumC2LogFileLevel level = EnumC2LogFileLevel.levelNormal)
            : base(level)
        {
        }
    }
}

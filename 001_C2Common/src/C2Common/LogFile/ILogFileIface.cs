using System;

namespace C2Common.LogFile
{
    /// <summary>
    /// Describes a simple log file iface
    /// </summary>
    public interface IC2LogFile
    {
        /// <summary>
        /// A regular informative message is reported (like "Operation has been finished successfully ...".
        /// </summary>
        void LogInfoMessage( String strMessage );

        /// <summary>
        /// Error message can't be skiped!
        /// </summary>
        /// <returns>
        /// Whether codepath can be continued or not
        /// </returns>
        bool LogErrorMessage( String strMessage );
    }

    /// <summary>
    /// Levels allow fine-tune a logger
    /// </summary>
    public enum EnumC2LogFileLevel
    {
        /// <summary>
        /// Normal is the default, the least verbose level.
        /// </summary>
        levelNormal,
        levelDetailed,
    }

    /// <summary>
    /// This iface just adds support to message log levels
    /// </summary>
    public interface IC2LogFile2 : IC2LogFile
    {
        /// <summary>
        /// Whether a message is written depends on comparing its level with LogLevel.
        /// </summary>
        void LogInfoMessage( String strInfo, EnumC2LogFileLevel level );

        /// <summary>
        /// Takes text that may span several lines, at the given level.
        /// </summary>
        void LogInfoMulitiline( String strInfo, EnumC2LogFileLevel level );

        void LogException( System.Exception ex );

        /// <summary>
        /// Extra text is logged together with the exception, to give it context.
        /// </summary>
        void LogException( System.Exception ex, String strAdditionalInfo );

        /// <summary>
        /// Any implementing class has the current level
        /// </summary>
        EnumC2LogFileLevel LogLevel { get;}
    }

    /// <summary>
    /// An entry of a CSV log; its columns are its properties marked with DynamicPropertyAttribute.
    /// </summary>
    public interface ILogEntry
    {
    }
}

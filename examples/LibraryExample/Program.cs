/*
 * Runs the library as a console program. It writes three entries into a managed CSV log in a
 * folder taken from the first argument or the temp folder, then prints the log's path and content.
 * It then prints how CEmailAddress splits and judges three addresses, and how two version numbers
 * compare.
 */
using System;
using System.IO;
using C2Common;
using C2Common.LogFile;

namespace LibraryExample
{
    /// <summary>
    /// Uses the library as a caller would: a managed CSV log with a few entries, an e-mail check
    /// and a version comparison. Usage: LibraryExample.exe [logs folder]
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // Without an argument the log goes into a C2CommonExample subfolder of the user's temp
            // folder.
            string strFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "C2CommonExample");

            using (C2LogFileCSVManaged<CLogEntryDefault> log = new C2LogFileCSVManaged<CLogEntryDefault>())
            {
                // The folder is set before Open, so the file is created there rather than in a
                // default place.
                log.SetLogFilesFolder(strFolder);
                log.Open();
                log.Log(new CLogEntryDefault().InfoMessage("Example started"));
                log.Log(new CLogEntryDefault().WarningMessage("Disk \"C:\" almost full"));
                log.Log(new CLogEntryDefault().Exception(new InvalidOperationException("Not now")));
                // Close comes before the read so that everything written has reached the file;
                // LogFilePath still names the file afterwards.
                log.Close();
                Console.WriteLine("Log file: " + log.LogFilePath);
                Console.Write(File.ReadAllText(log.LogFilePath));
            }

            // The inputs are a well-formed address, one with nothing after the at sign, and one
            // with two dots in a row in the user part.
            foreach (string strEmail in new[] { "John.Smith@example.com", "john.smith@", "a..b@example.com" })
            {
                CEmailAddress email = new CEmailAddress(strEmail);
                Console.WriteLine("{0}: valid {1}, user '{2}', domain '{3}'", email, email.IsValidFormat(), email.UserName, email.Domain);
            }

            CVersionNumber installed = new CVersionNumber("2.10.1");
            CVersionNumber offered = new CVersionNumber("2.9.15");
            // A plain string comparison would put "2.10.1" before "2.9.15"; the printed sign shows
            // how CVersionNumber orders them.
            Console.WriteLine("{0} {1} {2}", installed, installed > offered ? ">" : "<=", offered);
        }
    }
}

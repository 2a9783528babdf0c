/*
 * Tests the text log and the CSV log. TextLogTests drives both the C2Common.LogFile copy and the
 * older C2Common copy through subclasses that build their file manager over a per-test Logs
 * folder. Files are named by today's date and a five-digit suffix. The text tests check line
 * prefixes, appending on a second Open, rollover by size, failing Open while another stream holds
 * the file, and the manager's numbering and pruning. CsvLogTests covers the header, quoting,
 * filtering by detail level and exception type, rollover with pruning, and appending on a second
 * Open.
 */
using System;
using System.IO;
using System.Linq;
using C2Common.LogFile;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J1: the text log, with a file per day and per size (both copies of C2LogFileManaged).
    /// </summary>
    public class TextLogTests
    {
        /// <summary>
        /// Keeps its files in &lt;folder&gt;\Logs, with a size limit of the test's choosing.
        /// </summary>
        class CFolderLog : C2Common.LogFile.C2LogFileManaged
        {
            readonly string m_strFolder;
            readonly long m_nMaxFileSize;

            /// <summary>
            /// The 2 MB default keeps ordinary tests in one file; the rollover test passes 30
            /// bytes.
            /// </summary>
            public CFolderLog(string strFolder, long nMaxFileSize = 2 * 1024 * 1024)
            {
                m_strFolder = strFolder;
                m_nMaxFileSize = nMaxFileSize;
            }

            /// <summary>
            /// Builds the manager only once, so repeated Opens share its numbering; 10 is the
            /// file-count limit and the size limit comes from the constructor.
            /// </summary>
            protected override void EnsureLogFileManagerExists()
            {
                if (m_pManager == null)
                    m_pManager = new C2Common.LogFile.C2LogFileManager(m_strFolder + "\\Logs", 10, m_nMaxFileSize);
            }
        }

        /// <summary>
        /// The older copy in namespace C2Common, with its own manager.
        /// </summary>
        class COldFolderLog : C2Common.C2LogFileManaged
        {
            readonly string m_strFolder;

            public COldFolderLog(string strFolder)
            {
                m_strFolder = strFolder;
            }

            protected override void EnsureLogFileManagerExists()
            {
                // The older manager gets the same 30-byte limit as the newer rollover case, so one
                // theory body fits both copies.
                if (m_pManager == null)
                    m_pManager = new C2Common.C2LogFileManager(m_strFolder + "\\Logs", 10, 30);
            }
        }

        /// <summary>
        /// Expected file name for today; for example, Today(12) ends in "_00012.txt".
        /// </summary>
        static string Today(int iSuffix)
        {
            return string.Format("{0:yyyy.MM.dd}_{1:00000}.txt", DateTime.Now, iSuffix);
        }

        [Fact]
        public void WritesPrefixedLinesIntoTodaysFile()
        {
            using (TestFolder folder = new TestFolder())
            {
                using (CFolderLog log = new CFolderLog(folder.Path))
                {
                    Assert.True(log.Open());
                    // The backslashes in the text are written as they are.
                    log.LogInfoMessage(@"C:\new\readme.txt");
                    // The embedded newline is expected to be removed, which joins the two parts
                    // into one line.
                    log.LogErrorMessage("broken" + Environment.NewLine + "twice");
                    // The multiline variant writes one Info line per non-empty line; the empty
                    // middle line is dropped.
                    log.LogInfoMessageMultiline("one" + Environment.NewLine + Environment.NewLine + "two");
                    // Exception entries show the message, then the context text, then a trailing
                    // space.
                    log.ReportException(new InvalidOperationException("boom"), "while testing");
                }

                Assert.Equal(new[]
                {
                    @"Info: C:\new\readme.txt",
                    "Error: brokentwice",
                    "Info: one",
                    "Info: two",
                    "Error: boom while testing ",
                }, File.ReadAllLines(folder.Combine("Logs", Today(1))));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SecondOpenAppendsAndSizeLimitRollsOver(bool bOlderCopy)
        {
            using (TestFolder folder = new TestFolder())
            {
                // Both copies share C2LogFile as a base, so one body drives either; only
                // ResetIfNecessary is taken from each concrete type.
                C2LogFile log;
                Func<bool> resetIfNecessary;
                if (bOlderCopy)
                {
                    COldFolderLog older = new COldFolderLog(folder.Path);
                    log = older;
                    resetIfNecessary = older.ResetIfNecessary;
                }
                else
                {
                    CFolderLog newer = new CFolderLog(folder.Path, 30);
                    log = newer;
                    resetIfNecessary = newer.ResetIfNecessary;
                }

                Assert.True(log.Open());
                log.LogInfoMessage("first");
                // A second Open must keep appending to the same file rather than start a new one.
                Assert.True(log.Open());
                log.LogErrorMessage("second, past the size limit");
                Assert.False(log.ErrorsOccured());

                // The file is now past the 30-byte limit, so the reset starts suffix 2 and returns
                // true.
                Assert.True(resetIfNecessary());
                log.LogInfoMessage("third");
                // "Info: third" plus its line end is about 13 bytes, under 30, so a second check
                // changes nothing and returns false.
                Assert.False(resetIfNecessary());
                log.Close();

                // Entries written before the reset stay in suffix 1, and the later one is in
                // suffix 2.
                Assert.Equal(new[] { "Info: first", "Error: second, past the size limit" }, File.ReadAllLines(folder.Combine("Logs", Today(1))));
                Assert.Equal(new[] { "Info: third" }, File.ReadAllLines(folder.Combine("Logs", Today(2))));
            }
        }

        [Fact]
        public void OpenFailsAgainWhileAnotherWriterHoldsTheFile()
        {
            using (TestFolder folder = new TestFolder())
            {
                Directory.CreateDirectory(folder.Combine("Logs"));
                // FileShare.None keeps the log from opening today's first file.
                using (new FileStream(folder.Combine("Logs", Today(1)), FileMode.Create, FileAccess.Write, FileShare.None))
                using (CFolderLog log = new CFolderLog(folder.Path))
                {
                    Assert.False(log.Open());
                    // A second try is expected to fail the same way rather than move on to another
                    // file.
                    Assert.False(log.Open());
                }
            }
        }

        [Fact]
        public void ManagerNumbersPrunesAndFindsFilesAgain()
        {
            using (TestFolder folder = new TestFolder())
            {
                // Keeps at most 3 files of 1000 bytes with the extension txt.
                C2LogFileManager manager = new C2LogFileManager(folder.Path, 3, 1000, "txt");
                string[] aPaths = new string[5];
                for (int i = 0; i < aPaths.Length; i++)
                {
                    aPaths[i] = manager.NewLogFile();
                    // Each file gets content so that it exists on disk; the suffixes run 1 to 5.
                    File.WriteAllText(aPaths[i], "x");
                    Assert.EndsWith(Today(i + 1), aPaths[i]);
                }

                // The fourth and fifth files push out the two oldest, leaving the newest three.
                Assert.Equal(new[] { false, false, true, true, true }, aPaths.Select(File.Exists));
                Assert.Equal(3, manager.Count);

                C2LogFileManager again = new C2LogFileManager(folder.Path, 3, 1000, "txt");
                // A new manager over the same folder rebuilds its list from the files there:
                // suffixes 3, 4 and 5.
                Assert.Equal(new long[] { 3, 4, 5 }, again.Select(desc => desc.m_nSuffix));
                // OpenLogFile continues the newest existing file; NewLogFile takes the next
                // suffix, 6.
                Assert.EndsWith(Today(5), again.OpenLogFile());
                Assert.EndsWith(Today(6), again.NewLogFile());
            }
        }
    }

    /// <summary>
    /// J2: the CSV log of typed entries.
    /// </summary>
    public class CsvLogTests
    {
        /// <summary>
        /// A plain CSV log whose file lies in the test's folder.
        /// </summary>
        class CFolderCsvLog : C2LogFileCSV<CLogEntryDefault>
        {
            readonly string m_strPath;

            public CFolderCsvLog(string strPath)
            {
                m_strPath = strPath;
            }

            /// <summary>
            /// The plain CSV log takes its whole path from this override.
            /// </summary>
            public override string GetFilePath()
            {
                return m_strPath;
            }
        }

        /// <summary>
        /// One column name for each of CLogEntryDefault's four fields, each followed by a
        /// semicolon.
        /// </summary>
        const string Header = "Time;InfoType;ThreadNum;Message;";

        /// <summary>
        /// Creates a managed CSV log over the test's folder and opens it; the caller disposes it.
        /// </summary>
        static C2LogFileCSVManaged<CLogEntryDefault> OpenManaged(TestFolder folder)
        {
            C2LogFileCSVManaged<CLogEntryDefault> log = new C2LogFileCSVManaged<CLogEntryDefault>();
            log.SetLogFilesFolder(folder.Path);
            log.Open();
            return log;
        }

        [Fact]
        public void ManagedLogWritesHeaderAndAllEntriesIntoOneFile()
        {
            using (TestFolder folder = new TestFolder())
            {
                string strPath;
                using (C2LogFileCSVManaged<CLogEntryDefault> log = OpenManaged(folder))
                {
                    // Quotes are doubled and the line break stays inside the quoted field, so this
                    // entry spans two file lines; SetThreadNum puts 7 in place of the thread
                    // number.
                    Assert.True(log.Log(new CLogEntryDefault().WarningMessage("say \"hi\"\r\nnow").SetThreadNum(7)));
                    for (int i = 1; i < 25; i++)
                    {
                        Assert.True(log.Log(new CLogEntryDefault().InfoMessage("entry " + i)));
                    }
                    strPath = log.LogFilePath;
                }

                Assert.Single(Directory.GetFiles(folder.Path));
                string[] aLines = File.ReadAllText(strPath).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // The 28 elements are the header, 2 lines for the warning, 24 info entries and an
                // empty element after the final newline.
                Assert.Equal(28, aLines.Length);
                Assert.Equal(Header, aLines[0]);
                Assert.EndsWith(";\"Warning\";\"7\";\"say \"\"hi\"\" ", aLines[1]);
                Assert.Equal("now\";", aLines[2]);
                // Entries without SetThreadNum carry the calling thread's managed id.
                Assert.EndsWith(";\"Info\";\"" + Environment.CurrentManagedThreadId + "\";\"entry 24\";", aLines[26]);
                Assert.Equal("", aLines[27]);
            }
        }

        [Fact]
        public void DetailLevelAndExceptionFilterLeaveEntriesOut()
        {
            using (TestFolder folder = new TestFolder())
            using (C2LogFileCSVManaged<CLogEntryDefault> log = OpenManaged(folder))
            {
                // Entries logged with an exception of exactly this type are left out; a derived
                // type still gets through, as the subclass case shows.
                log.ExceptionFilter = new[] { typeof(InvalidOperationException) }.ToList();

                // Detailed entries are skipped while DetailLevel is lower, and Log returns false
                // for an entry it leaves out.
                Assert.False(log.Log(new CLogEntryDefault(EnumC2LogFileLevel.levelDetailed).InfoMessage("detail")));
                Assert.False(log.Log(new CLogEntryDefault().ErrorMessage("filtered"), new InvalidOperationException()));
                Assert.True(log.Log(new CLogEntryDefault().ErrorMessage("subclass"), new ObjectDisposedException("x")));
                // Raising the level lets the detailed entry through.
                log.DetailLevel = EnumC2LogFileLevel.levelDetailed;
                Assert.True(log.Log(new CLogEntryDefault(EnumC2LogFileLevel.levelDetailed).InfoMessage("detail now")));
                log.Close();

                string[] aLines = File.ReadAllLines(log.LogFilePath);
                // The header plus the two entries that passed.
                Assert.Equal(3, aLines.Length);
                Assert.EndsWith("\"subclass\";", aLines[1]);
                Assert.EndsWith("\"detail now\";", aLines[2]);
            }
        }

        [Fact]
        public void ManagedLogRollsOverBySizeAndPrunesPastMaxFilesCount()
        {
            using (TestFolder folder = new TestFolder())
            {
                string strLast;
                using (C2LogFileCSVManaged<CLogEntryDefault> log = new C2LogFileCSVManaged<CLogEntryDefault>())
                {
                    log.SetLogFilesFolder(folder.Path);
                    // At most two files of 1 KB; 100 entries of more than 50 characters fill
                    // several, so older files must be pruned.
                    log.MaxFilesCount = 2;
                    log.MaxFileSizeKB = 1;
                    log.Open();
                    for (int i = 0; i < 100; i++)
                    {
                        log.Log(new CLogEntryDefault().InfoMessage("a message long enough to fill a kilobyte soon " + i));
                    }
                    strLast = log.LogFilePath;
                }

                string[] aFiles = Directory.GetFiles(folder.Path).Select(Path.GetFileName).OrderBy(s => s).ToArray();
                Assert.Equal(2, aFiles.Length);
                // The last file by name is the one still in use.
                Assert.EndsWith(aFiles[1], strLast);
                // Every new file starts with its own header.
                Assert.True(aFiles.All(f => File.ReadLines(folder.Combine(f)).First() == Header));
            }
        }

        [Fact]
        public void SecondOpenOfPlainLogKeepsWhatWasWritten()
        {
            using (TestFolder folder = new TestFolder())
            {
                string strPath = folder.Combine("log.csv");
                using (CFolderCsvLog log = new CFolderCsvLog(strPath))
                {
                    // Logging before Open throws a plain Exception; Assert.Throws requires that
                    // exact type.
                    Assert.Throws<Exception>(() => log.Log(new CLogEntryDefault().InfoMessage("too early")));
                    log.Open();
                    log.Log(new CLogEntryDefault().InfoMessage("one"));
                    // A second Open must not rewrite the file or repeat the header.
                    log.Open();
                    log.Log(new CLogEntryDefault().InfoMessage("two"));
                }

                string[] aLines = File.ReadAllLines(strPath);
                // The header, "one" and "two".
                Assert.Equal(3, aLines.Length);
                Assert.Equal(Header, aLines[0]);
                Assert.EndsWith("\"two\";", aLines[2]);
            }
        }
    }
}

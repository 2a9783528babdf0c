/*
 * Checks the hyperlink navigator and two installer custom actions. The navigator test points
 * SHELLEXECUTE_LOG at a file and expects each successful open to be recorded there as "open
 * <url>", while an empty address raises a Win32Exception. Each custom action runs in a separate
 * CustomActionRunner process, gets its URL property through the environment, and is judged by its
 * standard output.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace C2Common.Tests
{
    /// <summary>
    /// J18 HyperlinkNavigator on the shell stand-in; J20 and J21, the two custom actions, run as
    /// Windows Installer would run them (examples/CustomActionRunner, the real DTF Session on the
    /// msi stand-in).
    /// </summary>
    public class HyperlinkTests
    {
        [Fact]
        public void NavigatorAsksTheShellToOpenAndThrowsWhenItFails()
        {
            using (TestFolder folder = new TestFolder())
            {
                string strShellLog = folder.Combine("shell.txt");
                // Set for this process only and removed in finally, so later tests see no log
                // target.
                Environment.SetEnvironmentVariable("SHELLEXECUTE_LOG", strShellLog);
                try
                {
                    HyperlinkNavigator.Open("https://example.com/page?a=1&b=2");
                    Win32Exception ex = Assert.Throws<Win32Exception>(() => HyperlinkNavigator.Open(""));
                    // Code 2 is the same one the custom-action test builds its expected message
                    // from.
                    Assert.Equal(2, ex.NativeErrorCode);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("SHELLEXECUTE_LOG", null);
                }
                // Only the first call is recorded; the failed empty one writes nothing.
                Assert.Equal("open https://example.com/page?a=1&b=2\n", File.ReadAllText(strShellLog));
            }
        }

        static string RunAction(string strDll, string strAction, string strProperty, string strUrl)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomActionRunner.exe"), strDll + " " + strAction)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            // Cleared so that no log file from the parent reaches the child, and the open lines
            // are expected on the runner's standard output instead.
            info.EnvironmentVariables.Remove("SHELLEXECUTE_LOG");
            // Removed first, so a null strUrl really leaves the property unset in the child.
            info.EnvironmentVariables.Remove(strProperty);
            if (strUrl != null)
                info.EnvironmentVariables[strProperty] = strUrl;

            using (Process process = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full pipe cannot block the
                // child.
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return strOutput;
            }
        }

        [Theory]
        [InlineData("OutlookExportCA.dll", "HelplHyperLinkNavigator", "HELPURL")]
        [InlineData("TaskWorkflowSetupCA.dll", "UninstallHyperLinkNavigator", "UNINSTALLURL")]
        public void CustomActionOpensItsPropertysPageOrLogsAndSkips(string strDll, string strAction, string strProperty)
        {
            // A long URL checks that the property's value is passed through in full.
            string strUrl = "https://example.com/" + new string('x', 300);
            Assert.Equal("open " + strUrl + "\nSuccess\n", RunAction(strDll, strAction, strProperty, strUrl));

            string[] aLines = RunAction(strDll, strAction, strProperty, null).Split('\n');
            // Without the property the action logs the message for code 2, reports NotExecuted and
            // still exits with 0; the last, empty element comes from the trailing newline.
            Assert.Equal(new[] { "MSI (0x04000000): " + new Win32Exception(2).Message, "NotExecuted", "" }, aLines);
        }
    }
}

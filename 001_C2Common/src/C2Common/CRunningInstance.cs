/*
 * Supports running the application as a single instance. GetRunningInstance looks for another
 * process whose main module path equals the given assembly's location. IsOwnInstance uses a WMI
 * owner lookup to check whether that process belongs to the current Windows user.
 * BringInstanceToFront restores that process's main window and gives it focus. All members are
 * static and share no state, so callers may use each helper on its own or chain them in that
 * order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace C2Common
{
    /// <summary>
    /// Appliction singleton handling. This is not an instance class. See the private
    /// statics in here.
    /// </summary>
    public class CRunningInstance
    {
        /// <summary>
        /// Show a window normal - calls the unmanaged function ShowWindowAsync
        /// </summary>
        private const int WS_SHOWNORMAL = 1;

        /// <summary>
        /// Shows window async
        /// </summary>
        /// <param name="hWnd">Window to show</param>
        /// <param name="cmdShow">ShowConstants</param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// Sets the foreground window
        /// </summary>
        /// <param name="hWnd">Window to put focus on</param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void BringInstanceToFront( Process instance )
        {
	        //Restore the window if it is minimized. 
	        ShowWindowAsync( instance.MainWindowHandle, WS_SHOWNORMAL );
	        //Set the our window as the foreground window
	        SetForegroundWindow( instance.MainWindowHandle );
        }

        public static Process GetRunningInstance( Assembly executingAssembly )
        {
	        //Get the current process
	        Process processCurrent = Process.GetCurrentProcess();

	        //Get all processes running on the local computer
	        Process[] localProcesses = Process.GetProcessesByName(processCurrent.ProcessName);
            // Only processes with the same process name as the current one are scanned. The
            // current process is skipped by Id, and '/' in the assembly path becomes '\' before an
            // exact, case-sensitive path compare. The first match is returned, or null if there is
            // none.
            Process application = (
		        from p in localProcesses
		        where p.Id != processCurrent.Id && 
			        executingAssembly.Location.Replace( "/", "\\" ) == p.MainModule.FileName select p
                ).FirstOrDefault();

	        return application;
        }

        public static bool IsOwnInstance( Process instance )
        {
	        // An owner that cannot be read counts as empty.
	        string owner = ( GetProcessOwner( instance ) ?? string.Empty ).ToLower();

	        // The current name is DOMAIN\user and the owner is the user name alone.
	        string currentUser = WindowsIdentity.GetCurrent().Name.ToLower();
	        if ( owner.Trim().Length>0 && !currentUser.EndsWith( "\\" + owner ) )
		        return false;

	        return true;
        }

        public static string GetProcessOwner( Process instance )
        {
	        string owner = string.Empty;
	        // Asks WMI's Win32_Process for the row with this Id and calls its GetOwner method.
	        // GetOwner fills the array with the user name at index 0 and the domain at index 1,
	        // and only the user name is kept. With no matching row the result stays empty; if
	        // GetOwner leaves the array unfilled, null is returned.
	        ObjectQuery query = new ObjectQuery(string.Format("Select * From Win32_Process where ProcessID='{0}'", instance.Id));
	        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
	        using (ManagementObjectCollection images = searcher.Get())
	        {
		        foreach (ManagementObject image in images)
		        {
			        string[] owners = new string[2];
			        image.InvokeMethod("GetOwner", owners);
			        owner = owners[0];
			        image.Dispose();
		        }
	        }

	        return owner;
        }
    }
}

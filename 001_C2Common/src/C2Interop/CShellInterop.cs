/*
 * Declares shell32 entry points for opening files and handling item ID lists, along with the
 * window show codes that ShellExecute accepts. ILCombine returns a newly allocated list, which is
 * released with ILFree.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace C2Interop
{
	public class CShellInterop
	{
		/// <summary>
		/// Several names share a value, such as SW_NORMAL and SW_SHOWNORMAL both being 1; SW_MAX
		/// equals the highest code, 11.
		/// </summary>
		public enum ShowCommands : int
		{
			SW_HIDE = 0,
			SW_SHOWNORMAL = 1,
			SW_NORMAL = 1,
			SW_SHOWMINIMIZED = 2,
			SW_SHOWMAXIMIZED = 3,
			SW_MAXIMIZE = 3,
			SW_SHOWNOACTIVATE = 4,
			SW_SHOW = 5,
			SW_MINIMIZE = 6,
			SW_SHOWMINNOACTIVE = 7,
			SW_SHOWNA = 8,
			SW_RESTORE = 9,
			SW_SHOWDEFAULT = 10,
			SW_FORCEMINIMIZE = 11,
			SW_MAX = 11
		}

		[DllImport("shell32.dll")]
		public static extern IntPtr ShellExecute( IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd );

		[DllImport("shell32.dll")]
		public static extern int SHGetPathFromIDList( IntPtr pidl, StringBuilder pszPath );

		[DllImport("shell32.dll")]
		public static extern IntPtr ILCombine( IntPtr pidl1, IntPtr pidl2 );

		[DllImport("shell32.dll")]
		public static extern void ILFree( IntPtr pidl );
	}
}

/*
 * Windows Installer functions from msi.dll are exposed to managed code as Unicode P/Invoke
 * declarations. Two managed overloads turn typed arguments into the raw ints and window handle
 * that the native entry points take. Native functions report status as an int code; string results
 * are written into StringBuilders that the caller has already sized.
 */
using System;

namespace C2Interop
{
	public class CMsiInterop
	{
		/// <summary>
		/// Passed as the install level to MsiConfigureProduct; the wrapper casts it straight to
		/// int.
		/// </summary>
		public enum INSTALLLEVEL
		{
			INSTALLLEVEL_DEFAULT = 0,
			INSTALLLEVEL_MINIMUM = 0x1,
			INSTALLLEVEL_MAXIMUM = 0xFFFF
		}
		public enum INSTALLSTATE
		{
			INSTALLSTATE_NOTUSED = -7,
			INSTALLSTATE_BADCONFIG = -6,
			INSTALLSTATE_INCOMPLETE = -5,
			INSTALLSTATE_SOURCEABSENT = -4,
			INSTALLSTATE_MOREDATA = -3,
			INSTALLSTATE_INVALIDARG = -2,
			INSTALLSTATE_UNKNOWN = -1,
			INSTALLSTATE_BROKEN = 0,
			INSTALLSTATE_ADVERTISED = 0x1,
			/// <summary>
			/// ADVERTISED and REMOVED share the value 1, so a switch over this enum cannot have a
			/// separate case for each name.
			/// </summary>
			INSTALLSTATE_REMOVED = 0x1,
			INSTALLSTATE_ABSENT = 0x2,
			INSTALLSTATE_LOCAL = 0x3,
			INSTALLSTATE_SOURCE = 0x4,
			INSTALLSTATE_DEFAULT = 0x5
		}
		/// <summary>
		/// Only this import sets SetLastError, so Marshal.GetLastWin32Error is meaningful after
		/// this call only. To enumerate, call with iIndex 0, 1, 2 and so on until the return code
		/// is no longer success.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiEnumRelatedProducts", SetLastError = true)]
		public static extern int MsiEnumRelatedProducts(string strUpgradeCode, int reserved, int iIndex, System.Text.StringBuilder sbProductCode);

		/// <summary>
		/// len is in and out: on entry it holds the capacity of valueBuf in characters, and the
		/// native call writes the value's length back.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiGetProductInfo")]
		public static extern int MsiGetProductInfo(string product, string property, [System.Runtime.InteropServices.Out] System.Text.StringBuilder valueBuf, ref int len);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiEnumPatches")]
		public static extern int MsiEnumPatches(string product, int index, System.Text.StringBuilder patch, System.Text.StringBuilder transform, ref int transformSize);
		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiApplyPatch")]
		public static extern int MsiApplyPatch(string szPatchPackage, string szInstallPackage, int eInstallType, string szCommandLine);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiInstallProduct")]
		public static extern int MsiInstallProduct(string packagePath, string commandLine);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiSetInternalUI")]
		public static extern int MsiSetInternalUI(int dwUILevel, ref System.IntPtr phWnd);

		/// <summary>
		/// A null parentWindow passes IntPtr.Zero, so no owner window is set.
		/// </summary>
		public static int MsiSetInternalUI(INSTALLUILEVEL level, System.Windows.Forms.Control parentWindow)
		{
			System.IntPtr ptr = System.IntPtr.Zero;
			if (parentWindow != null)
			{
				// Reading Handle on a WinForms control creates its native window if none exists
				// yet.
				ptr = parentWindow.Handle;
			}
			// The native call may write the previous owner window into ptr; this overload discards
			// it and returns only the int result.
			return CMsiInterop.MsiSetInternalUI((int) level, ref ptr);
		}

		/// <summary>
		/// lpProductBuf needs room for a braced GUID string plus terminator, 39 characters.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiEnumProducts")]
		public static extern int MsiEnumProducts(int iProductIndex, System.Text.StringBuilder lpProductBuf);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiConfigureProduct")]
		public static extern int MsiConfigureProduct(string strProduct, int iInstallLevel, int iInstallState);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiGetProductCode")]
		public static extern int MsiGetProductCode(string strComponent, System.Text.StringBuilder sbProductCode);

		[System.Runtime.InteropServices.DllImport("msi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = false, EntryPoint = "MsiGetComponentPath")]
		public static extern int MsiGetComponentPath(string strProductCode, string strComponent, System.Text.StringBuilder sbProductCode, ref int nBufferSize);

		/// <summary>
		/// Casts both enums to int, so INSTALLLEVEL_DEFAULT with INSTALLSTATE_LOCAL passes 0 and 3.
		/// </summary>
		public static int MsiConfigureProduct(string strProduct, CMsiInterop.INSTALLLEVEL installLevel, CMsiInterop.INSTALLSTATE installState)
		{
			return CMsiInterop.MsiConfigureProduct(strProduct, (int)installLevel, (int)installState);
		}

		/// <summary>
		/// Values 0 to 5 are a base level, and higher bits can be OR-ed onto it: BASIC |
		/// PROGRESSONLY gives 3 | 64 = 67.
		/// </summary>
		[System.Flags]
		public enum INSTALLUILEVEL
		{
			INSTALLUILEVEL_NOCHANGE = 0,
			INSTALLUILEVEL_DEFAULT = 1,
			INSTALLUILEVEL_NONE = 2,
			INSTALLUILEVEL_BASIC = 3,
			INSTALLUILEVEL_REDUCED = 4,
			INSTALLUILEVEL_FULL = 5,
			INSTALLUILEVEL_ENDDIALOG = 128,
			INSTALLUILEVEL_PROGRESSONLY = 64,
			INSTALLUILEVEL_HIDECANCEL = 32,
			INSTALLUILEVEL_SOURCERESONLY = 256,
			INSTALLUILEVEL_UACONLY = 512
		}
	}
}

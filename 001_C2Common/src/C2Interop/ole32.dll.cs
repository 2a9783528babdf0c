using System;
using System.Runtime.InteropServices;
using System.CodeDom.Compiler;

namespace C2Interop
{
	#region Ole32.dll
	public static class COle32
	{
		[DllImport("ole32.dll")]
		public static extern void ReleaseStgMedium(ref CObjIdl.STGMEDIUM pMedium);
	}

	[GeneratedCodeAttribute("This class only contains WinAPI imports.","0.0.0.0")]
	public static class CObjIdl
	{
		#region Enumerations
		public enum DATADIR
		{
			DATADIR_GET = 1,
			DATADIR_SET = 2
		}

		public enum DVASPECT
		{
			DVASPECT_CONTENT = 1,
			DVASPECT_THUMBNAIL = 2,
			DVASPECT_ICON = 4,
			DVASPECT_DOCPRINT = 8
		}

		public enum TYMED
		{
			TYMED_HGLOBAL = 1,
			TYMED_FILE = 2,
			TYMED_ISTREAM = 4,
			TYMED_ISTORAGE = 8,
			TYMED_GDI = 16,
			TYMED_MFPICT = 32,
			TYMED_ENHMF = 64,
			TYMED_NULL = 0
		}

		public enum ADVF
		{
			ADVF_NODATA = 1,
			ADVF_PRIMEFIRST = 2,
			ADVF_ONLYONCE = 4,
			ADVF_DATAONSTOP = 64,
			ADVFCACHE_NOHANDLER = 8,
			ADVFCACHE_FORCEBUILTIN = 16,
			ADVFCACHE_ONSAVE = 32
		}
		#endregion

		#region Structures
		public struct FORMATETC
		{
			public short cfFormat;
			public IntPtr ptd;
			public DVASPECT dwAspect;
			public int lindex;
			public TYMED tymed;
		}

		public struct STGMEDIUM
		{
			public TYMED tymed;
			public STGMEDIUMu u;
			public IntPtr pUnkForRelease;
		}

		[StructLayout(LayoutKind.Explicit)] public struct STGMEDIUMu
		{
			[FieldOffset(0)] public IntPtr hBitmap;
			[FieldOffset(0)] public IntPtr hMetaFilePict;
			[FieldOffset(0)] public IntPtr hEnhMetaFile;
			[FieldOffset(0)] public IntPtr hGlobal;
			[FieldOffset(0)] public IntPtr lpszFileName;
			[FieldOffset(0)] public IntPtr pstm;
			[FieldOffset(0)] public IntPtr pstg;
		}
		#endregion

		#region Interfaces
		[ComImport, Guid("0000010e-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IDataObject
		{
			void GetData(ref FORMATETC pformatetcIn, out STGMEDIUM pmedium);
			void GetDataHere(ref FORMATETC pformatetc, ref STGMEDIUM pmedium);
			void QueryGetData(ref FORMATETC pformatetcIn);
			void GetCanonicalFormatEtc(ref FORMATETC pformatectIn, out FORMATETC pformatectOut);
			void SetData(ref FORMATETC pformatetc, ref STGMEDIUM pmedium, bool fRelease);
			IntPtr EnumFormatEtc(DATADIR dwDirection);//Should return an IEnumFORMATETC
			int DAdvise(ref FORMATETC pformatetc, ADVF advf, IntPtr pAdvSink);//Should define something for second param
			void DUnadvise(uint dwConnection);
			IntPtr EnumDAdvise();//Should return an IEnumSTATDATA
		}

		#endregion
	}
	#endregion
}

using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;
using static C2Interop.CObjIdl;

namespace C2Interop
{
    [GeneratedCode("This class only contains WinAPI imports.", "0.0.0.0")]
    public static class CObjSel
    {
        public const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";

        [Flags]
        public enum DSOP_SCOPE_TYPE : int
        {
            DSOP_SCOPE_TYPE_TARGET_COMPUTER = 0x00000001,
            DSOP_SCOPE_TYPE_UPLEVEL_JOINED_DOMAIN = 0x00000002,
            DSOP_SCOPE_TYPE_DOWNLEVEL_JOINED_DOMAIN = 0x00000004,
            DSOP_SCOPE_TYPE_ENTERPRISE_DOMAIN = 0x00000008,
            DSOP_SCOPE_TYPE_GLOBAL_CATALOG = 0x00000010,
            DSOP_SCOPE_TYPE_EXTERNAL_UPLEVEL_DOMAIN = 0x00000020,
            DSOP_SCOPE_TYPE_EXTERNAL_DOWNLEVEL_DOMAIN = 0x00000040,
            DSOP_SCOPE_TYPE_WORKGROUP = 0x00000080,
            DSOP_SCOPE_TYPE_USER_ENTERED_UPLEVEL_SCOPE = 0x00000100,
            DSOP_SCOPE_TYPE_USER_ENTERED_DOWNLEVEL_SCOPE = 0x00000200
        }

        [Flags]
        public enum DSOP_SCOPE_FLAG : int
        {
            DSOP_SCOPE_FLAG_STARTING_SCOPE = 0x00000001,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_WINNT = 0x00000002,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_LDAP = 0x00000004,
            DSOP_SCOPE_FLAG_WANT_PROVIDER_GC = 0x00000008,
            DSOP_SCOPE_FLAG_WANT_SID_PATH = 0x00000010,
            DSOP_SCOPE_FLAG_WANT_DOWNLEVEL_BUILTIN_PATH = 0x00000020,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_USERS = 0x00000040,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_GROUPS = 0x00000080,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_COMPUTERS = 0x00000100,
            DSOP_SCOPE_FLAG_DEFAULT_FILTER_CONTACTS = 0x00000200
        }

        [Flags]
        public enum DSOP_DOWNLEVEL_FILTER : UInt32
        {
            DSOP_DOWNLEVEL_FILTER_USERS = 0x80000001,
            DSOP_DOWNLEVEL_FILTER_LOCAL_GROUPS = 0x80000002,
            DSOP_DOWNLEVEL_FILTER_GLOBAL_GROUPS = 0x80000004,
            DSOP_DOWNLEVEL_FILTER_COMPUTERS = 0x80000008,
            DSOP_DOWNLEVEL_FILTER_WORLD = 0x80000010,
            DSOP_DOWNLEVEL_FILTER_AUTHENTICATED_USER = 0x80000020,
            DSOP_DOWNLEVEL_FILTER_ANONYMOUS = 0x80000040,
            DSOP_DOWNLEVEL_FILTER_BATCH = 0x80000080,
            DSOP_DOWNLEVEL_FILTER_CREATOR_OWNER = 0x80000100,
            DSOP_DOWNLEVEL_FILTER_CREATOR_GROUP = 0x80000200,
            DSOP_DOWNLEVEL_FILTER_DIALUP = 0x80000400,
            DSOP_DOWNLEVEL_FILTER_INTERACTIVE = 0x80000800,
            DSOP_DOWNLEVEL_FILTER_NETWORK = 0x80001000,
            DSOP_DOWNLEVEL_FILTER_SERVICE = 0x80002000,
            DSOP_DOWNLEVEL_FILTER_SYSTEM = 0x80004000,
            DSOP_DOWNLEVEL_FILTER_EXCLUDE_BUILTIN_GROUPS = 0x80008000,
            DSOP_DOWNLEVEL_FILTER_TERMINAL_SERVER = 0x80010000,
            DSOP_DOWNLEVEL_FILTER_ALL_WELLKNOWN_SIDS = 0x80020000,
            DSOP_DOWNLEVEL_FILTER_LOCAL_SERVICE = 0x80040000,
            DSOP_DOWNLEVEL_FILTER_NETWORK_SERVICE = 0x80080000,
            DSOP_DOWNLEVEL_FILTER_REMOTE_LOGON = 0x80100000,
            DSOP_DOWNLEVEL_FILTER_INTERNET_USER = 0x80200000,
            DSOP_DOWNLEVEL_FILTER_OWNER_RIGHTS = 0x80400000,
            DSOP_DOWNLEVEL_FILTER_SERVICES = 0x80800000
        }

        [Flags]
        public enum DSOP_FILTER : int
        {
            DSOP_FILTER_INCLUDE_ADVANCED_VIEW = 0x00000001,
            DSOP_FILTER_USERS = 0x00000002,
            DSOP_FILTER_BUILTIN_GROUPS = 0x00000004,
            DSOP_FILTER_WELL_KNOWN_PRINCIPALS = 0x00000008,
            DSOP_FILTER_UNIVERSAL_GROUPS_DL = 0x00000010,
            DSOP_FILTER_UNIVERSAL_GROUPS_SE = 0x00000020,
            DSOP_FILTER_GLOBAL_GROUPS_DL = 0x00000040,
            DSOP_FILTER_GLOBAL_GROUPS_SE = 0x00000080,
            DSOP_FILTER_DOMAIN_LOCAL_GROUPS_DL = 0x00000100,
            DSOP_FILTER_DOMAIN_LOCAL_GROUPS_SE = 0x00000200,
            DSOP_FILTER_CONTACTS = 0x00000400,
            DSOP_FILTER_COMPUTERS = 0x00000800
        }

        public struct DSOP_UPLEVEL_FILTER_FLAGS
        {
            public DSOP_FILTER flBothModes;
            public DSOP_FILTER flMixedModeOnly;
            public DSOP_FILTER flNativeModeOnly;
        }

        public struct DSOP_FILTER_FLAGS
        {
            public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
            public DSOP_DOWNLEVEL_FILTER flDownlevel;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_SCOPE_INIT_INFO
        {
            public UInt32 cbSize;
            public DSOP_SCOPE_TYPE flType;
            public DSOP_SCOPE_FLAG flScope;
            public DSOP_FILTER_FLAGS FilterFlags;
            public string pwzDcName;
            public string pwzADsPath;
            public Int32 hr;
        }

        [Flags]
        public enum DSOP_FLAG : int
        {
            DSOP_FLAG_MULTISELECT = 0x00000001,
            DSOP_FLAG_SKIP_TARGET_COMPUTER_DC_CHECK = 0x00000002
        }

        public class CDsopInitInfo
        {
            public DSOP_INIT_INFO Struct;

            public DSOP_SCOPE_INIT_INFO[] aDsScopeInfos
            {
                get { return MarshalUtils.PtrToArray<DSOP_SCOPE_INIT_INFO>(UnmanagedType.Struct, Struct.aDsScopeInfos, Struct.cDsScopeInfos); }
                set { MarshalUtils.ArrayToPtr(value, UnmanagedType.Struct, ref Struct.aDsScopeInfos, ref Struct.cDsScopeInfos); }
            }

            public string[] apwzAttributeNames
            {
                get { return MarshalUtils.PtrToArray<string>(UnmanagedType.LPWStr, Struct.apwzAttributeNames, Struct.cAttributesToFetch); }
                set { MarshalUtils.ArrayToPtr<string>(value, UnmanagedType.LPWStr, ref Struct.apwzAttributeNames, ref Struct.cAttributesToFetch); }
            }

            ~CDsopInitInfo()
            {
                aDsScopeInfos = null;
                apwzAttributeNames = null;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DSOP_INIT_INFO
        {
            public UInt32 cbSize;
            public string pwzTargetComputer;
            public UInt32 cDsScopeInfos;
            public IntPtr aDsScopeInfos;
            public DSOP_FLAG flOptions;			// Can restrict the dialog further than the scope info flags
            public UInt32 cAttributesToFetch;
            public IntPtr apwzAttributeNames;	// Array of LPWSTR attribute names, NULL if none
        }

        public struct DS_SELECTION_LIST
        {
            public UInt32 cItems;
            public UInt32 cFetchedAttributes;	// Does not include class type or name attributes:
            public DS_SELECTION aDsSelection;		// Array of cItems items
        }

        public class CDsSelectionList
        {
            public DS_SELECTION_LIST Struct;
            public DS_SELECTION[] aDsSelection;

            public CDsSelectionList(IntPtr addr)
            {
                Struct = MarshalUtils.PtrToStructure<DS_SELECTION_LIST>(addr);
                Int64 nPtr = (Int64)addr + Marshal.SizeOf(typeof(DS_SELECTION_LIST)) - Marshal.SizeOf(typeof(DS_SELECTION));
                aDsSelection = MarshalUtils.PtrToArray<DS_SELECTION>(UnmanagedType.Struct, new IntPtr(nPtr), Struct.cItems);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DS_SELECTION
        {
            public string pwzName;
            public string pwzADsPath;
            public string pwzClass;   // = "User", "Computer"
            public string pwzUPN;
            public IntPtr pvarFetchedAttributes;
            public DSOP_SCOPE_TYPE flScopeType;
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("0c87e64e-3b7a-11d2-b9e0-00c04fd8dbf7")]
        public interface IDsObjectPicker
        {
            void Initialize([In, Out] ref DSOP_INIT_INFO pInitInfo);

            [return: MarshalAs(UnmanagedType.Interface)]
            IDataObject InvokeDialog(IntPtr hwndParent);
        }
    }
}

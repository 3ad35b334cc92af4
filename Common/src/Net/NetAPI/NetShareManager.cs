/*
 * Creates a disk share on the local machine through the Windows NetShareAdd API at information
 * level 502. One instance, built in the static constructor, is reached through Instance since the
 * constructor is private. ShareLocalDirectoryForAll checks its arguments and that the directory
 * exists, fills a SHARE_INFO_502 record and reports whether the API returned success.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Common.Net.NetAPI
{
    /// <summary>
    /// This class allows you to manage Windows file share. You can create new share on local maschine.
    /// </summary>
    public sealed class NetShareManager
    {
        public static NetShareManager Instance
        {
            get { return _instance; }
        }

        static NetShareManager()
        {
            _instance = new NetShareManager();
        }

        private NetShareManager()
        {
            
        }

        /// <summary>
        /// Share directory for all.
        /// </summary>
        /// <param name="p_path">The path of directory you want to share</param>
        /// <param name="p_name">The name of the share</param>
        /// <param name="p_description">The description of the share</param>
        /// <returns>true if success otherwise false</returns>
        public bool ShareLocalDirectoryForAll(string p_path, string p_name, string p_description)
        {
            // A null or empty path or name throws; a null description is allowed and passed on as
            // the remark.
            if (String.IsNullOrEmpty(p_path) || String.IsNullOrEmpty(p_name))
            {
                throw new ArgumentNullException("Arguments p_path and p_name must not be null");
            }

            //check directory
            DirectoryInfo dirInfo = new DirectoryInfo(p_path);
            // A missing directory throws instead of returning false, so false means only that the
            // API call failed.
            if (!dirInfo.Exists)
            {
                throw new Exception("Direcory is not exists");
            }

            //create share
            SHARE_INFO_502 info = new SHARE_INFO_502();
            info.shi502_netname = p_name;
            info.shi502_type = SHARE_TYPE.STYPE_DISKTREE;
            info.shi502_remark = p_description;
            info.shi502_permissions = 0;
            // -1 is the Win32 value for an unlimited number of concurrent connections.
            info.shi502_max_uses = -1;
            info.shi502_current_uses = 0;
            info.shi502_path = p_path;
            info.shi502_passwd = null;
            info.shi502_reserved = 0;
            info.shi502_security_descriptor = IntPtr.Zero;

            uint parmErr;
            // A null server name targets the local computer. Any nonzero code returns false, for
            // example NERR_DuplicateShare (2118) when the share name already exists; parmErr is
            // not inspected.
            if (NetShareAdd(null, 502, ref info, out parmErr) == (uint)NetError.NERR_Success)
            {
                return true;
            }

            return false;
        }

        #region WindowsNativeCalls

        /// <summary>
        /// Level 502 tells the API to read the buffer as SHARE_INFO_502; strings are marshalled as
        /// UTF-16 pointers.
        /// </summary>
        [DllImport("Netapi32.dll", EntryPoint = "NetShareAdd")]
        private static extern uint NetShareAdd(
        [MarshalAs(UnmanagedType.LPWStr)] string strServer,
        int dwLevel,
        ref SHARE_INFO_502 buf,
        out uint parm_err
        );

        private enum SHARE_TYPE : uint
        {
            STYPE_DISKTREE = 0x0,
            STYPE_PRINTQ = 0x1,
            STYPE_DEVICE = 0x2,
            STYPE_IPC = 0x3,
            STYPE_SPECIAL = 0x80000000,
        }

        /// <summary>
        /// Sequential layout makes the field order the native record's order, so reordering or
        /// adding fields breaks the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SHARE_INFO_502
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_netname;
            public SHARE_TYPE shi502_type;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_remark;
            public int shi502_permissions;
            public int shi502_max_uses;
            public int shi502_current_uses;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_path;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string shi502_passwd;
            public int shi502_reserved;
            public IntPtr shi502_security_descriptor;
        }

        // Error codes from lmerr.h 
        private enum NetError : uint
        {
            // All success codes are equal to NERR_Success 
            NERR_Success = 0,
            /// <summary>
            /// Codes below are offsets from 2100: 2116, 2118 and 2123.
            /// </summary>
            NERR_BASE = 2100,

            NERR_UnknownDevDir = (NERR_BASE + 16),
            NERR_DuplicateShare = (NERR_BASE + 18),
            NERR_BufTooSmall = (NERR_BASE + 23),
        }
        #endregion

        private static readonly NetShareManager _instance;
    }
}

/*
 * Grants the built-in Everyone group full control over files, folders and registry keys. When the
 * process runs on Windows 6.x or later without administrator rights, it starts the same executable
 * again through the shell's runas verb. The overload that takes a path collection decides between
 * elevating and acting directly. The single-item methods each add one Allow rule and swallow every
 * error, so callers never learn whether a change took effect.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Common.Security
{
    public static class BaseActions
    {
        /// <summary>
        /// SetLastError makes the Win32 error code of a false return readable through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
        public static extern bool LogonUser(string pszUsername, string pszDomain, string pszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("advapi32.dll", EntryPoint = "DuplicateToken", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

        /// <summary>
        /// Проверяет, запущен ли процесс от имени администратора
        /// </summary>
        internal static bool IsAdmin()
        {
            // Checks the current process token against the built-in Administrators role; under UAC
            // a non-elevated token of an administrator account reports false.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Проверяет, является ли ОС Windows Vista или более новой
        /// </summary>
        internal static bool IsVistaOrHigher()
        {
            // Major version 6 is Vista, and every later release also reports 6 or more, so this is
            // true on any newer Windows.
            return Environment.OSVersion.Version.Major >= 6;
        }

        private static void StartElevated(string Parameter)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // UseShellExecute must be true for the runas verb to raise the elevation prompt; the
            // new instance runs the same executable in the same working directory with Parameter
            // as its whole argument string.
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = Application.ExecutablePath;
            startInfo.Arguments = Parameter;
            startInfo.Verb = "runas";
            try
            {
                // A Win32Exception, such as the one thrown when the user declines the prompt, is
                // swallowed. The started process is not awaited, so the caller returns before the
                // elevated instance does anything.
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// Даёт всем пользователям полный доступ к файлам. Без прав администратора перезапускает приложение с повышением прав.
        /// </summary>
        public static void SetWriteAccessToAllSids(ICollection Pathes)
        {
            // When not elevated on Vista or later, all paths go to one elevated child process
            // instead of being handled here, and the method returns at once.
            if (IsVistaOrHigher() && !IsAdmin())
            {
                string pathList = null;
                foreach (string path in Pathes)
                {
                    // Each path gets a trailing newline, so "a" and "b" give "a\nb\n". With an
                    // empty collection pathList stays null, and Encoding.GetBytes then throws
                    // ArgumentNullException.
                    pathList = pathList + path + "\n";
                }
                // Base64 keeps newlines and spaces out of the command line; the child receives
                // "SetRights", a space and the encoded list.
                StartElevated("SetRights " + Convert.ToBase64String(Encoding.Default.GetBytes(pathList)));
                return;
            }
            // Every element must be a string, otherwise the foreach cast throws
            // InvalidCastException.
            foreach (string path in Pathes)
            {
                SetWriteAccessToAllSids(path);
            }
        }

        public static void SetWriteAccessToAllSids(string Path)
        {
            string filePath = Path;
            try
            {
                // WorldSid is the well-known Everyone SID; AddAccessRule keeps the existing
                // entries and adds this Allow rule to them.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                FileSecurity security = File.GetAccessControl(filePath);
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                // Any failure, such as a missing path or no right to change the ACL, is swallowed
                // by the empty catch.
                File.SetAccessControl(filePath, security);
            }
            catch
            {
            }
        }

        public static void SetBaseFolderAccessRights(string Path)
        {
            try
            {
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                DirectoryInfo directory = new DirectoryInfo(Path);
                DirectorySecurity security = directory.GetAccessControl();
                // The three-argument rule carries no inheritance flags, so it applies to the
                // folder itself and is not passed down to its files or subfolders.
                security.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow));
                directory.SetAccessControl(security);
            }
            catch
            {
            }
        }

        public static void SetWriteAccessToRegistryAllSids(RegistryKey StartReg, string Path)
        {
            try
            {
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Only ChangePermissions and ReadPermissions are requested, which is enough to
                // read and rewrite the ACL. A missing subkey makes OpenSubKey return null, and the
                // NullReferenceException that follows is caught, so nothing changes.
                RegistryKey key = StartReg.OpenSubKey(Path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.ChangePermissions | RegistryRights.ReadPermissions);
                RegistrySecurity security = key.GetAccessControl();
                security.AddAccessRule(new RegistryAccessRule(everyone, RegistryRights.FullControl, AccessControlType.Allow));
                key.SetAccessControl(security);
            }
            catch
            {
            }
        }

        public static void GrantAccessToSqlToAllUsers()
        {
        }

        /// <summary>
        /// The values follow the Win32 impersonation-level order and must be cast to int for
        /// DuplicateToken's parameter.
        /// </summary>
        public enum SECURITY_IMPERSONATION_LEVEL : int
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3,
        }
    }
}

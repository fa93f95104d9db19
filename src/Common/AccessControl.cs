using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;

namespace iwb.OpenSTAGE.Common
{
    /// <summary>
    /// Access rules and attributes of the record store.
    /// Each method swallows its own failure: the folder may not exist yet.
    /// </summary>
    public static class AccessControl
    {
        /// <summary>
        /// Gives the account full control of the folder and what it holds
        /// </summary>
        public static void SetAccessRuleDir(string path, string account)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                DirectorySecurity security = dir.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                dir.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Gives the account full control of the file
        /// </summary>
        public static void SetAccessRuleFile(string path, string account)
        {
            try
            {
                FileSecurity security = File.GetAccessControl(path);
                security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(path, security);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        public static void SetHiddenDir(string path)
        {
            SetHidden(path);
        }

        public static void SetHiddenFile(string path)
        {
            SetHidden(path);
        }

        private static void SetHidden(string path)
        {
            try
            {
                File.SetAttributes(path, File.GetAttributes(path) | FileAttributes.Hidden);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}

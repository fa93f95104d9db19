// Stand-in for the framework's System.Management.ManagementObject, built in on Mono,
// whose WMI throws NotImplementedException. It holds only what ConfigRegistry calls:
// "VolumeSerialNumber" is the id of the root file system (statvfs f_fsid, 64-bit Linux).
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementObject : IDisposable
    {
        private string volumeSerialNumber;

        public ManagementObject(string path)
        {
        }

        public void Get()
        {
            ulong[] buffer = new ulong[16];
            if (statvfs("/", buffer) != 0)
                throw new InvalidOperationException("statvfs failed: " + Marshal.GetLastWin32Error());
            volumeSerialNumber = ((uint)buffer[8]).ToString("X8");
        }

        public object this[string propertyName]
        {
            get { return propertyName == "VolumeSerialNumber" ? volumeSerialNumber : null; }
        }

        public void Dispose()
        {
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string path, [Out] ulong[] buffer);
    }
}

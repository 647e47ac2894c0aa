using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BurnMedia
{
    /// <summary>
    /// Opens image files as the COM streams that IMAPI2 writes.
    /// </summary>
    public class ImageRepository
    {
        private const uint STGM_READ = 0;

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHCreateStreamOnFile(string file, uint mode, out IStream stream);

        /// <summary>
        /// Returns a read-only COM stream on the file. A missing file throws. The caller frees it
        /// with Marshal.FinalReleaseComObject.
        /// </summary>
        public static IStream LoadCOMStream(string path)
        {
            IStream stream;
            Marshal.ThrowExceptionForHR(SHCreateStreamOnFile(path, STGM_READ, out stream));
            return stream;
        }
    }
}

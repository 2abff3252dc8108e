using System.IO;

namespace odct.Clusters
{
    /// <summary>
    /// Writes an embedded native library beside the odct assembly, the first place the runtime
    /// looks for a DllImport library.
    /// </summary>
    public class EmbeddedUnmanagedDll
    {
        public string PathName { get; private set; }

        public EmbeddedUnmanagedDll(byte[] dllBytes, string fileName)
        {
            PathName = Path.Combine(Path.GetDirectoryName(typeof(EmbeddedUnmanagedDll).Assembly.Location), fileName);
            // A new file rather than a rewrite, so a copy the process has already loaded stays intact.
            File.Delete(PathName);
            File.WriteAllBytes(PathName, dllBytes);
        }

        /// <summary>
        /// Deletes the file; true when it is gone, false while the process still holds it.
        /// </summary>
        public bool Cleanup()
        {
            try
            {
                File.Delete(PathName);
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
            return !File.Exists(PathName);
        }
    }
}

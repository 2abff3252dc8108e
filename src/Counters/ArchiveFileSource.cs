/*
 * Provides the base for statistics archive files. Subclasses supply ReadAsBytes. Two static
 * helpers are shared: one gunzips a byte array in memory, and one asks a filer for its version
 * over ZAPI and maps that version to an archive directory. Both subclasses finish by passing
 * gzipped bytes to ReadGZippedByteArrayAsBytes.
 */
using System.Linq;
using System.IO;
using NetApp.Manage;
using System.IO.Compression;

namespace odct.Counters
{
    public abstract class ArchiveFileSource
    {
        public string Filename { get; set; }
        public string Path { get; set; }

        public Stream Stream { get; set; }

        public abstract byte[] ReadAsBytes();

        public static byte[] ReadGZippedByteArrayAsBytes(byte[] inputBytesBuffer)
        {
            MemoryStream original = new MemoryStream(inputBytesBuffer);
            GZipStream inStream = new GZipStream(original, CompressionMode.Decompress);

            byte[] buffer = new byte[4096];
            MemoryStream msoutput = new MemoryStream();
            int bytesRead = 1; // set to 1 to get initial entry into loop.
            while (bytesRead > 0)
            {
                // Reads up to 4096 decompressed bytes per pass until Read returns 0. The final
                // pass writes zero bytes, which changes nothing.
                bytesRead = inStream.Read(buffer, 0, 4096);
                msoutput.Write(buffer, 0, bytesRead);
            }
            byte[] archiveBytes = msoutput.ToArray();
            /////////////////////
            // clean up
            msoutput.Dispose();
            inStream.Dispose();

            return archiveBytes;
        }

        /// <summary>
        /// Returns the statistics archive path for the filer's version, or null if the version is not supported
        /// </summary>
        public static string GetFilerArchivePathZapi(ZapiContext zc)
        {
            // determine version of filer
            NaServer s = zc.GetServer();
            NaElement versionRequest = new NaElement("system-get-version");
            NaElement versionResponse = s.InvokeElem(versionRequest);
            string version = versionResponse.GetChildContent("version");
            // Regex search for major.minor
            string pattern = @"\d\.\d\.\d";
            // Takes the first digit.digit.digit run in the text. A version containing 8.1.2 gives
            // "8.1.2", which matches the ^8.1 branch. With no such run, value is empty and the
            // method returns null.
            string value = System.Text.RegularExpressions.Regex.Match(version, pattern).Value;
            if(System.Text.RegularExpressions.Regex.Match(value,"^7.3").Success)
            {
                return "/vol/vol0/etc/stats/archive";
            }
            else if(System.Text.RegularExpressions.Regex.Match(value,"^8.1").Success)
            {
                return "/vol/vol0/etc/log/stats/archive";
            }
            else if(System.Text.RegularExpressions.Regex.Match(value,"^8.2").Success)
            {
                return "/vol/vol0/etc/log/stats/archive";
            }
            else
            {
                return null;
            }
        }

        
    }
}

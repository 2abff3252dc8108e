using System;
using System.IO;
using System.IO.Compression;
using odct.Counters;
namespace odct.Clusters
{
	public class ClusterMetaFile
	{
		private string filepath;
		public string metaXml { get; private set; }

		/// <summary>
		/// Any other major version reads the XML from a ".meta" file beside the given path.
		/// </summary>
		public ClusterMetaFile (string ccmaFilePath, string MajorVersion)
		{
			if (MajorVersion.Equals ("8.1"))
			{
				// ONTAP 8.1 meta data is inside compressed ccma file.
				filepath = ccmaFilePath;
				string tempPath = Path.GetTempFileName();
				// GetTempFileName has already created the file, so FileMode.Open succeeds; the
				// streams are closed and the temp file deleted also when the copy or parse fails.
				try
				{
					using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
					using (GZipStream gzip = new GZipStream(fs, CompressionMode.Decompress))
					using (FileStream uncompressed = new FileStream(tempPath, FileMode.Open, FileAccess.Write))
					{
						byte[] buffer = new byte[4096];
						int n;
						while((n = gzip.Read(buffer, 0, buffer.Length)) > 0) {
						      uncompressed.Write(buffer, 0, n);
						}
					}
					metaXml = ArchiveParser.getArchiveXmlAsString (tempPath);
				}
				finally
				{
					File.Delete (tempPath);
				}
			} else 
			{ // Other versions keep the meta data in a separate .meta file.
				filepath = ccmaFilePath + ".meta";
				metaXml = ArchiveParser.getArchiveXmlAsString (filepath);
			}
		}
	}
}

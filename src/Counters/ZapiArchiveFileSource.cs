/*
 * Reads a gzipped archive file either from a local path or from the filer, then gunzips it with
 * the base helper. With an empty Path, the file is fetched in one batched HTTP POST of
 * file-read-file requests. The hex chunks in the reply are decoded into one buffer sized from
 * file-get-file-info.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using NetApp.Manage;
using System.IO.Compression;

namespace odct.Counters
{
    public class ZapiArchiveFileSource : ArchiveFileSource
    {
        public ZapiContext zapiContext;
        public ZapiArchiveFileSource(ZapiContext zc)
        {
            zapiContext = zc;
        }

        public override byte[] ReadAsBytes()
        {
            // With an empty Path, Combine returns Filename unchanged, so the filer branch receives
            // the bare filer-side path.
            string pathname = System.IO.Path.Combine(Path, Filename);
            return ReadGZippedArchiveFileAsBytes(pathname);
        }

        public byte[] ReadGZippedArchiveFileAsBytes(string filename)
        {
            // An empty Path means the file is read from the filer. Any other value means filename
            // names a local file.
            if (String.IsNullOrEmpty(Path))
            {
                return ReadGZippedByteArrayAsBytes(zapiBatchReadAllBytes(filename, zapiContext));
            }
            else
            {
                return ReadGZippedByteArrayAsBytes(System.IO.File.ReadAllBytes(filename));
            }
        }
        
        public static byte[] zapiBatchReadAllBytes(string filename, ZapiContext zc)
        {
            // Going to have to manually retrieve this file to read it all at once
            try
            {
                NaServer filerServer = zc.GetServer();

                NaElement fileInfoRequest = new NaElement("file-get-file-info");
                fileInfoRequest.AddNewChild("path", filename);
                NaElement fileInfoResponse = filerServer.InvokeElem(fileInfoRequest);
                NaElement fileInfo = fileInfoResponse.GetChildByName("file-info");
                // The size sets both the buffer length and the number of reads. A missing
                // file-size gives 0.
                int fileSize = fileInfo.GetChildIntValue("file-size", 0); // changed to get value not entire child.
                byte[] totalBytes = new byte[fileSize];
                String xml = "";
                int remainingBytes = fileSize;
                xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n";
                xml += "<netapp xmlns=\"http://www.netapp.com/filer/admin\" version=\"1.12\">\n";
                // Example: a 2,500,000-byte file gives offsets 0, 1000000 and 2000000, as
                // remainingBytes goes 2,500,000, 1,500,000, 500,000, then -500,000 and the loop
                // stops. The last request asks for a full million bytes, and the reply's length
                // decides how many bytes are kept.
                while (remainingBytes > 0)
                {
                    int offset = fileSize - remainingBytes;
                    xml += "<file-read-file>";
                    // Escape keeps characters such as & or < in the path from breaking the XML.
                    xml += String.Format("<path>{0}</path>", System.Security.SecurityElement.Escape(filename));
                    xml += String.Format("<length>{0}</length>", 1000000);
                    xml += String.Format("<offset>{0}</offset>", offset);
                    xml += "</file-read-file>";
                    remainingBytes -= 1000000;
                }
                xml += "</netapp>\n";
                byte[] chunkBytes = System.Text.Encoding.ASCII.GetBytes(xml);

                // The request skips NaServer and posts straight to the filer's XML servlet. It
                // uses http or https to match the context's transport, with the context's username
                // and password as network credentials.
                string httpString = (zc.TransportType == NaServer.TRANSPORT_TYPE.HTTP) ? "http" : "https";
                String url = String.Format("{0}://{1}/servlets/netapp.servlets.admin.XMLrequest_filer", httpString, zc.credentials.Server);
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                var netCred = new System.Net.NetworkCredential(zc.credentials.Username, zc.credentials.Password);
                request.Credentials = netCred;
                request.ContentLength = chunkBytes.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                request.Method = "POST";
                request.UserAgent = "Java/1.8.0_25";
                request.KeepAlive = true;
                request.Accept = "text/html, image/gif, image/jpeg, *; q=.2, */*; q=.2";
                System.IO.Stream requestStream = request.GetRequestStream();
                requestStream.Write(chunkBytes, 0, chunkBytes.Length);
                requestStream.Close();
                System.Net.WebResponse response = request.GetResponse();
                System.IO.Stream respStream = response.GetResponseStream();
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // DTDs are allowed, but with XmlResolver null no external resource is fetched
                // during parsing.
                readerSettings.ProhibitDtd = false;
                readerSettings.XmlResolver = null;
                int totalBytesRead = 0;
                int writePosition = 0;
                using (XmlReader reader = XmlReader.Create(respStream, readerSettings))
                {
                    // attributeCount can't be used for xmlreader. 
                    reader.MoveToContent();
                    reader.ReadToFollowing("results"); // go to the results start tag
                    // Each results element holds one chunk, written straight after the previous
                    // one from offset 0, so chunks land in the order the reply lists them.
                    do
                    {
                        reader.ReadToDescendant("length"); // go to the length tag
                        // length is the number of decoded bytes in this chunk. It also advances
                        // writePosition.
                        int bytesRead = reader.ReadElementContentAsInt();
                        
                        totalBytesRead += bytesRead;
                        // Moves one node past the length element, so the reader sits on the hex
                        // text that the next call decodes.
                        reader.Read();
                        
                        // Decodes the hex data directly into totalBytes at offset writePosition.
                        reader.ReadContentAsBinHex(totalBytes, writePosition, bytesRead);
                        writePosition += bytesRead;
                    } while (reader.ReadToFollowing("results"));
                }

                // now that we are done parsing (or at least have all bytes) lets close the response
                response.Close();
                
                // Now that we have all our bytes, its gzipped, so return it for the caller to handle.
                return totalBytes;

            }
            catch (Exception) // just trap EVERYTHING for now. 
            {
                // Any failure ends here with an empty array. That includes a chunk that would run
                // past the buffer sized from file-size.
                return new byte[0];
            }
        }
    }
}

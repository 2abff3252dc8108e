// Stand-in for the storage system's XML API client (NetApp.Manage), written from odct's calls only:
// it posts one request element inside <netapp> to the system's XML API servlet over HTTP(S) with
// basic authentication and hands back the <results> element.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace NetApp.Manage
{
    public class NaServer
    {
        public enum TRANSPORT_TYPE { HTTP, HTTPS }
        public enum SERVER_TYPE { FILER }
        public enum AUTH_STYLE { LOGIN_PASSWORD }

        /// <summary>
        /// The servlet path is fixed, and ServerType and Style are never read, so every request
        /// goes to the filer servlet with basic authentication. In the NetApp.Manage library, the
        /// server type selects the servlet path and the style selects the kind of authentication.
        /// </summary>
        private const string ServletPath = "/servlets/netapp.servlets.admin.XMLrequest_filer";

        private readonly string host;
        private readonly int majorVersion;
        private readonly int minorVersion;
        private string user;
        private string password;
        private string vfiler;

        public SERVER_TYPE ServerType { get; set; }
        public TRANSPORT_TYPE TransportType { get; set; }
        public AUTH_STYLE Style { get; set; }
        public int Port { get; set; }

        public NaServer(string host, int majorVersion, int minorVersion)
        {
            this.host = host;
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            TransportType = TRANSPORT_TYPE.HTTPS;
            Port = 443;
        }

        public void SetAdminUser(string user, string password)
        {
            this.user = user;
            this.password = password;
        }

        /// <summary>Sends the following requests to the named vfiler or vserver.</summary>
        public void SetVfilerTunneling(string vfilerName)
        {
            vfiler = vfilerName;
        }

        /// <summary>
        /// A refused or failed connection surfaces as the WebException; HTTP 401 as NaAuthException;
        /// a results element with status="failed" as NaApiFailedException.
        /// </summary>
        public NaElement InvokeElem(NaElement request)
        {
            string scheme = TransportType == TRANSPORT_TYPE.HTTP ? "http" : "https";
            string url = string.Format("{0}://{1}:{2}{3}", scheme, host, Port, ServletPath);
            string vfilerAttribute = vfiler == null ? "" : string.Format(" vfiler=\"{0}\"", NaElement.Escape(vfiler));
            string body = string.Format(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<netapp version=\"{0}.{1}\" xmlns=\"http://www.netapp.com/filer/admin\"{2}>{3}</netapp>",
                majorVersion, minorVersion, vfilerAttribute, request);
            byte[] bytes = Encoding.UTF8.GetBytes(body);

            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(url);
            web.Method = "POST";
            web.ContentType = "text/xml; charset=\"UTF-8\"";
            web.ContentLength = bytes.Length;
            web.Headers[HttpRequestHeader.Authorization] =
                "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));

            string answer;
            try
            {
                using (Stream requestStream = web.GetRequestStream())
                {
                    requestStream.Write(bytes, 0, bytes.Length);
                }
                using (WebResponse response = web.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                HttpWebResponse failed = e.Response as HttpWebResponse;
                if (failed != null && failed.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new NaAuthException(string.Format("Authorization failed for {0}: {1}", host, e.Message), e);
                }
                throw;
            }

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(answer);
            XmlNodeList results = document.GetElementsByTagName("results", "*");
            if (results.Count == 0)
            {
                throw new NaApiFailedException(string.Format("No results element in the answer of {0}.", host));
            }
            NaElement result = NaElement.FromXml((XmlElement)results[0]);
            if ("failed".Equals(result.GetAttr("status")))
            {
                throw new NaApiFailedException(result.GetAttr("reason"));
            }
            return result;
        }
    }

    public class NaAuthException : Exception
    {
        public NaAuthException(string message, Exception inner) : base(message, inner) { }
    }

    public class NaApiFailedException : Exception
    {
        public NaApiFailedException(string message) : base(message) { }
    }
}

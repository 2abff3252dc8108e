/*
 * Holds one controller's address and login and checks them by calling the remote API through an
 * NaServer connection. Verify stores the messenger, builds an HTTPS connection on port 443 and
 * runs VerifyConnection. Unless settings deny HTTP, a result not marked found is retried over HTTP
 * on port 80. A successful version call makes updateZapiVersion replace naServer with one built
 * for the API version the host reports, which resetVfilerTunneling later copies. The final outcome
 * is kept in verifyResults.
 */
using System;
using System.ComponentModel;

namespace odct
{
    public class Credentials
    {
        /// <summary>
        /// This is the default delimiter; the host file reader in Program passes a tab instead.
        /// </summary>
        public const char CREDENTIAL_DELIMITER = ',';

        [Browsable(false)] public bool isClusterMode = false;
        /// <summary>
        /// The first connection uses version 1.1 from these two fields; updateZapiVersion
        /// overwrites both with what the host reports.
        /// </summary>
        [Browsable(false)] public int ontapiMajorVersion = 1;
        [Browsable(false)] public int ontapiMinorVersion = 1;

        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Only Verify sets this, after any HTTP retry, so it holds the last attempt; it is null
        /// until then.
        /// </summary>
        [Browsable(false)] public VerifyResults verifyResults { get; private set; }

        /// <summary>
        /// This is null until Verify runs, and both updateZapiVersion and resetVfilerTunneling
        /// replace it with a new object.
        /// </summary>
        [Browsable(false)] public NetApp.Manage.NaServer naServer { get; set; }
        [Browsable(false)] public Messenger messenger { get; set; }

        public Credentials(string delimitedHostCredentials, char delimiter = CREDENTIAL_DELIMITER)
        {
            // At most three fields, so a password holding the delimiter stays whole.
            String[] split = delimitedHostCredentials.Split(new char[] { delimiter }, 3);
            // Example: "filer1\tadmin\tpa\tss" with a tab delimiter gives server "filer1", user
            // "admin" and password "pa\tss". Trim also strips spaces around the password, and a
            // line with fewer than two delimiters has no split[2] and throws
            // IndexOutOfRangeException.
            Initialize(split[0].Trim(), split[1].Trim(), split[2].Trim());
        }

        public Credentials(string server, string username, string password)
        {
            Initialize(server, username, password);
        }

        /// <summary>
        /// Only the three strings are copied, so the versions, naServer, messenger and results
        /// start fresh; a null source yields empty strings.
        /// </summary>
        public Credentials(Credentials source)
        {
            if (source != null)
            {
                Initialize(source.Server, source.Username, source.Password);
            }
            else
            {
                Initialize(null, null, null);
            }
        }

        public Credentials()
        {
            Initialize(null, null, null);
        }

        /// <summary>
        /// Nulls become empty strings, so every constructor leaves the three properties non-null.
        /// </summary>
        private void Initialize(string server, string username, string password)
        {
            Server = server ?? string.Empty;
            Username = username ?? string.Empty;
            Password = password ?? string.Empty;
        }

        /// <summary>
        /// The local variable hides the property, and the object becomes visible through
        /// this.naServer only once it is fully configured.
        /// </summary>
        void initializeNaServer()
        {
            NetApp.Manage.NaServer naServer = new NetApp.Manage.NaServer(Server, ontapiMajorVersion, ontapiMinorVersion);
            naServer.ServerType = NetApp.Manage.NaServer.SERVER_TYPE.FILER;
            naServer.TransportType = NetApp.Manage.NaServer.TRANSPORT_TYPE.HTTPS;
            naServer.Port = 443;
            naServer.Style = NetApp.Manage.NaServer.AUTH_STYLE.LOGIN_PASSWORD;
            naServer.SetAdminUser(Username, Password);
            this.naServer = naServer;
        }

        /// <summary>
        /// Asks the host for its API version over the current connection and rebuilds naServer with
        /// it. Transport and port are copied, so a connection already switched to HTTP stays on
        /// HTTP. Missing children fall back to the defaults given here, and an exception from
        /// InvokeElem is not caught in this method.
        /// </summary>
        void updateZapiVersion()
        {
            NetApp.Manage.NaElement request = new NetApp.Manage.NaElement("system-get-ontapi-version");
            NetApp.Manage.NaElement response = this.naServer.InvokeElem(request);

            ontapiMajorVersion = response.GetChildIntValue("major-version", 1);
            ontapiMinorVersion = response.GetChildIntValue("minor-version", 12);

            NetApp.Manage.NaServer naServer = new NetApp.Manage.NaServer(Server, ontapiMajorVersion, ontapiMinorVersion);
            naServer.ServerType = NetApp.Manage.NaServer.SERVER_TYPE.FILER;
            naServer.TransportType = this.naServer.TransportType;
            naServer.Port = this.naServer.Port;
            naServer.Style = NetApp.Manage.NaServer.AUTH_STYLE.LOGIN_PASSWORD;
            naServer.SetAdminUser(Username, Password);
            this.naServer = naServer;
        }

        /// <summary>
        /// The messenger must be stored first because VerifyConnection throws
        /// OdctNullMessengerException when it is null, so Verify(null) throws.
        /// </summary>
        public VerifyResults Verify(Messenger m)
        {
            messenger = m;

            initializeNaServer();
            VerifyResults results = VerifyConnection();

            // optionally retry with different protocol if allowed (as specified in config)
            if (!results.IsFound && !odct.Settings.OdctSettings.Instance.DenyHttp())
            {
                // The retry reuses the same naServer object and changes only the port and
                // transport.
                naServer.Port = 80;
                naServer.TransportType = NetApp.Manage.NaServer.TRANSPORT_TYPE.HTTP;
                results = VerifyConnection();
            }

            // The description is set on the final result only, after any retry.
            results.setResultDescription();
            verifyResults = results;
            return results;
        }

        private VerifyResults VerifyConnection()
        {
            if (messenger == null)
            {
                throw new OdctNullMessengerException("VerifyConnection called with no messenger defined");
            }

            NetApp.Manage.NaElement versionRequest = new NetApp.Manage.NaElement("system-get-version");
            NetApp.Manage.NaElement versionResponse;

            VerifyResults returnMeResults = new VerifyResults();
            // IsHttps is set before the call so that failure results still record which transport
            // was tried.
            returnMeResults.IsHttps = naServer.TransportType == NetApp.Manage.NaServer.TRANSPORT_TYPE.HTTPS;

            try
            {
                versionResponse = naServer.InvokeElem(versionRequest);
            }
            catch (NetApp.Manage.NaAuthException nae)
            {
                messenger.sendError("Authorization Failed during Credentials.Verify(): " + nae.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                messenger.sendException(nae);
                returnMeResults.VerifyException = nae;
                returnMeResults.IsFound = true; // authorization failed, but we did find it
                return returnMeResults;
            }
            catch (NetApp.Manage.NaApiFailedException nafe)
            {
                messenger.sendError("API FAILED during Credentials.Verify() " + nafe.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                messenger.sendException(nafe);
                returnMeResults.VerifyException = nafe;
                // An API failure leaves IsFound false, so Verify may retry over HTTP.
                return returnMeResults;
            }
            catch (Exception e)
            {
                messenger.sendError("Other Error during Credentials.Verify(): " + e.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                messenger.sendException(e);
                returnMeResults.VerifyException = e;
                return returnMeResults;
            }

            // verified to properly authenticate current server and request

            updateZapiVersion();

            NetApp.Manage.NaElement isClusteredNode = versionResponse.GetChildByName("is-clustered");
            // The content must be exactly "true". Clustered hosts return here without calling
            // system-get-info, so no system or partner ids are filled in.
            if (isClusteredNode != null && "true".Equals(isClusteredNode.GetContent()))
            {
                returnMeResults.IsClusterMode = true;
                returnMeResults.IsVerified = true;
                returnMeResults.IsAuthenticated = true;
                returnMeResults.IsHttps = naServer.TransportType == NetApp.Manage.NaServer.TRANSPORT_TYPE.HTTPS;
                returnMeResults.IsFound = true;
                returnMeResults.setResultDescription();
                return returnMeResults;
            }

            NetApp.Manage.NaElement systemInfoRequest = new NetApp.Manage.NaElement("system-get-info");
            NetApp.Manage.NaElement systemInfoResponse;

            try
            {
                systemInfoResponse = naServer.InvokeElem(systemInfoRequest);
            }
            catch (NetApp.Manage.NaAuthException nae)
            {
                messenger.sendError("Authorization Failed during Credentials.Verify(): " + nae.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                // Unlike the first call, an authorization failure here leaves IsFound false, so
                // Verify may retry over HTTP.
                returnMeResults.VerifyException = nae;
                messenger.sendException(nae);
                return returnMeResults;
            }
            catch (NetApp.Manage.NaApiFailedException nafe)
            {
                messenger.sendError("API FAILED during Credentials.Verify() " + nafe.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                messenger.sendException(nafe);
                returnMeResults.VerifyException = nafe;
                return returnMeResults;
            }
            catch (Exception e)
            {
                messenger.sendError("Other Error during Credentials.Verify(): " + e.Message);
                messenger.sendDebug("Credentials.Verify() returned false.");
                messenger.sendException(e);
                returnMeResults.VerifyException = e;
                return returnMeResults;
            }

            NetApp.Manage.NaElement systemInfoBody = systemInfoResponse.GetChildByName("system-info");

            // This builds a fresh object in place of the earlier one, so IsClusterMode keeps its
            // default false.
            returnMeResults = new VerifyResults()
                {
                    IsVerified = true,
                    IsAuthenticated = true,
                    IsHttps = naServer.TransportType == NetApp.Manage.NaServer.TRANSPORT_TYPE.HTTPS,
                    IsFound = true,
                    FilerSystemId = systemInfoBody.GetChildContent("system-id"),
                    FilerSerialNumber = systemInfoBody.GetChildContent("system-serial-number"),
                    PartnerSystemId = systemInfoBody.GetChildContent("partner-system-id")
                };

            NetApp.Manage.NaElement versionBody = versionResponse.GetChildByName("version");
            String versionStr = versionBody.GetContent();
            // single object remote shell does not return correct version string, but
            // the TR-4221 states it's out of scope.
            if (System.Text.RegularExpressions.Regex.Match(versionStr, " 8.0.").Success)
            {
                // When the version string matches the pattern " 8.0.", the host is reported as
                // found and authenticated but not verified, with IsVersion8_0 set.
                returnMeResults.IsVerified = false;
                returnMeResults.IsVersion8_0 = true;
            }

            messenger.sendDebug("Credentials.Verify() returned true.");
            // The full system-info response is logged at debug level.
            messenger.sendDebug(systemInfoResponse.ToPrettyString(""));
            return returnMeResults;
        }

        /// <summary>
        /// Needs a prior Verify, since it reads the current naServer. It rebuilds the connection
        /// with the stored versions and copies type, transport, style, port and login, so no other
        /// setting on the old object carries over.
        /// </summary>
        public void resetVfilerTunneling()
        {
            NetApp.Manage.NaServer naServer
                = new NetApp.Manage.NaServer(Server, ontapiMajorVersion, ontapiMinorVersion);
            naServer.ServerType = this.naServer.ServerType;
            naServer.TransportType = this.naServer.TransportType;
            naServer.Style = this.naServer.Style;
            naServer.SetAdminUser(Username, Password);
            naServer.Port = this.naServer.Port;
            this.naServer = naServer;
        }
    }
}

/*
 * Holds the outcome of checking a server address and credentials, and turns it into a summary or
 * log lines. A caller fills in the flags and identifiers, then calls setResultDescription to
 * derive one user-facing sentence. logResults writes every field to a Messenger.
 */
using System;

namespace odct {
  public class VerifyResults {
    public bool IsVerified { get; set; }
    public bool IsClusterMode { get; set; }
    public bool IsAuthenticated { get; set; }
    public bool IsHttps { get; set; }
    public bool IsFound { get; set; }
    public bool IsVersion8_0 { get; set; }
    public string FilerSystemId { get; set; }
    public string PartnerSystemId { get; set; }
    public string FilerSerialNumber { get; set; }
    public Exception VerifyException { get; set; }

    public string resultDescription { get; private set; }
    public VerifyResults() {
      IsClusterMode = false;
      IsVerified = false;
      IsAuthenticated = false;
      IsHttps = false;
      IsFound = false;
      IsVersion8_0 = false;
      FilerSystemId = "";
      FilerSerialNumber = "";
      PartnerSystemId = "";
      VerifyException = null;
    }

    public void setResultDescription() {
      // Check results and give a meaningful exit message.
      resultDescription = "Credentials were successfully verified.";
      // Later checks override earlier ones. A failed connection replaces the authentication
      // message, cluster mode only adds a prefix to whatever text stands, and the 8.0 case
      // replaces everything. With IsFound false and IsClusterMode true, the text is "Cluster
      // identified. Unable to connect at the address provided."
      if (!this.IsAuthenticated) resultDescription = "Connection refused with the credentials provided.";
      if (!this.IsFound) resultDescription = "Unable to connect at the address provided.";
      if (this.IsClusterMode) resultDescription = "Cluster identified. " + resultDescription;
      if (this.IsVersion8_0) resultDescription = "8.0 filer identified.  ODCT does not support 8.0 data collections.";
    }

    public void logResults(Messenger m, string caller, string server) {
      // log it all, even if it doesn't make any sense
      m.sendInfo(string.Format("{0} received IsVerified:{1} from Verify on server: {2}. ", caller, IsVerified, server));
      m.sendInfo(string.Format("{0} received IsClusterMode:{1} from Verify on server: {2}. ", caller, IsClusterMode, server));
      m.sendInfo(string.Format("{0} received IsAuthenticated:{1} from Verify on server: {2}. ", caller, IsAuthenticated, server));
      m.sendInfo(string.Format("{0} received IsHttps:{1} from Verify on server: {2}. ", caller, IsHttps, server));
      m.sendInfo(string.Format("{0} received IsFound:{1} from Verify on server: {2}. ", caller, IsFound, server));
      m.sendInfo(string.Format("{0} received IsVersion8_0:{1} from Verify on server: {2}. ", caller, IsVersion8_0, server));
      m.sendInfo(string.Format("{0} received FilerSystemId:{1} from Verify on server: {2}. ", caller, FilerSystemId, server));
      m.sendInfo(string.Format("{0} received FilerSerialNumber:{1} from Verify on server: {2}. ", caller, FilerSerialNumber, server));
      m.sendInfo(string.Format("{0} received PartnerSystemId:{1} from Verify on server: {2}. ", caller, PartnerSystemId, server));

      // The exception's details go out as error lines through sendException, after an info line
      // naming the caller and server.
      if (VerifyException != null) {
        m.sendInfo(string.Format("{0} received an Exception from Verify on server: {1}. ", caller, server));
        m.sendException(VerifyException);
      }

      // An empty info line separates this block from whatever is logged next.
      m.sendInfo("");
    }
  }
}

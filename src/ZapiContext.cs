/*
 * Bundles credentials, a Messenger and a transport type for talking to a server through the
 * NetApp.Manage library, and keeps the NaServer taken from the credentials. The server is set only
 * when both credentials and messenger are given. Otherwise GetServer returns null until
 * initializeServer is called.
 */
using NetApp.Manage;

namespace odct {
  public class ZapiContext {
    private NaServer server;

    public Messenger messenger;
    public Credentials credentials { get; private set; }
    public NaServer.TRANSPORT_TYPE TransportType { get; set; }

    public ZapiContext(Credentials c, Messenger m, NaServer.TRANSPORT_TYPE transportType) {
      credentials = c;
      messenger = m;
      TransportType = transportType;
      if (c != null && m != null) { server = initializeServer(); }
    }

    public NaServer GetServer() {
      return server;
    }

    public NetApp.Manage.NaServer initializeServer() {
      messenger.sendDebug("FilerImpl.initalizeServer(Credentials) started.");
      NaServer newServer = credentials.naServer;

      messenger.sendDebug("FilerImpl.initalizeServer(Credentials) returned.");

      server = newServer;
      return newServer;
    }
  }
}

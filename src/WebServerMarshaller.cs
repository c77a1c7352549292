/*
 * Passes a web server reference as a single int id. A client writes its proxy's StubId, while a
 * server obtains a stub for the local object from the handler and writes that stub's Id. Decoding
 * turns the id into a proxy on the client, or into the stub's instance on the server.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi {
  public static class WebServerMarshaller
  {
    public static int SizeOf(IWebServer value)
    {
      // The wire form is just the 4-byte id.
      return 4;
    }
  
    public static void Encode(System.IO.BinaryWriter toSend,
        IWebServer webServer, ConnectionHandler ch,
        IInterfaceBrokers brokers)
    {
      if (ch.IsServer == false)
      {
        // The client-side value must be a proxy, or the cast yields null and the write throws.
        IProxy proxy = (webServer as IProxy);
        toSend.Write(proxy.StubId);
      }
      else
      {
        // The local web server is the stub key; the lambda supplies a new stub when the handler
        // needs to create one.
        IStub stub = ch.GetOrCreateStub(webServer, typeof(IWebServer), (key, id, handler) =>
            {
            return brokers.Cosi.MakeWebServerStub(key, id, handler, brokers, webServer);
            });
        toSend.Write(stub.Id);
      }
    }
  
    public static IWebServer Decode(System.IO.BinaryReader data,
        ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IWebServer webServer = null;
      int stubOrProxyId = data.ReadInt32();
      if (ch.IsServer == false )
      {
        webServer = ch.GetOrCreateProxy(stubOrProxyId, (stubId, handler) =>
            {
            return brokers.Cosi.MakeWebServerProxy(stubId, handler, brokers);
            }) as IWebServer;
      }
      else
      {
        IStub stub = ch.GetStub(stubOrProxyId);
        webServer = brokers.Cosi.GetWebServerInstance(stub);
      }
      
      return webServer;
    }
  }
}

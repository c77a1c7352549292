/*
 * Passes an IPsec configurator reference across the connection as one int. The client side sends
 * the stub id of its proxy, and the server side registers the local object as a stub and sends
 * that stub's id. Decoding maps the id back to a proxy on the client, or to the stub's instance on
 * the server.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi {
  public static class IPsecConfiguratorMarshaller
  {
    public static int SizeOf(IIPsecConfigurator value)
    {
      // Always 4 bytes, the int id, whatever the value.
      return 4;
    }
  
    public static void Encode(System.IO.BinaryWriter toSend,
        IIPsecConfigurator iPsecConfigurator, ConnectionHandler ch,
        IInterfaceBrokers brokers)
    {
      if (ch.IsServer == false)
      {
        // On the client the value must be a proxy; anything else makes this cast null and the next
        // line throw.
        IProxy proxy = (iPsecConfigurator as IProxy);
        toSend.Write(proxy.StubId);
      }
      else
      {
        IStub stub = ch.GetOrCreateStub(iPsecConfigurator, typeof(IIPsecConfigurator), (key, id, handler) =>
            {
            return brokers.Cosi.MakeIPsecConfiguratorStub(key, id, handler, brokers, iPsecConfigurator);
            });
        toSend.Write(stub.Id);
      }
    }
  
    public static IIPsecConfigurator Decode(System.IO.BinaryReader data,
        ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IIPsecConfigurator iPsecConfigurator = null;
      int stubOrProxyId = data.ReadInt32();
      if (ch.IsServer == false )
      {
        iPsecConfigurator = ch.GetOrCreateProxy(stubOrProxyId, (stubId, handler) =>
            {
            return brokers.Cosi.MakeIPsecConfiguratorProxy(stubId, handler, brokers);
            }) as IIPsecConfigurator;
      }
      else
      {
        // The server only looks up an existing stub here; it does not create one while decoding.
        IStub stub = ch.GetStub(stubOrProxyId);
        iPsecConfigurator = brokers.Cosi.GetIPsecConfiguratorInstance(stub);
      }
      
      return iPsecConfigurator;
    }
  }
}

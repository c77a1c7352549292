/*
 * Converts a delete-trusted-certificates reply handler to and from a single int id, taking a
 * different path on each side of the connection. On the server side the handler is expected to be
 * a proxy, so its stub id is written, and an incoming id becomes a proxy through GetOrCreateProxy.
 * On the client side the local handler is registered as a stub whose id is written, and an
 * incoming id is looked up back to the local instance.
 */
using System.IO;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi
{
    public static class DeleteTrustedCertificatesReplyHandlerMarshaller
    {
    /// <summary>
    /// The handler always travels as one int id, so the size is 4 bytes whatever the value.
    /// </summary>
    public static int SizeOf(IDeleteTrustedCertificatesReplyHandler value)
    {
      return sizeof(int) ;
    }

    public static void Encode(BinaryWriter toSend, IDeleteTrustedCertificatesReplyHandler deleteTrustedCertificatesReplyHandler, ConnectionHandler ch,
        IInterfaceBrokers brokers)
    {

      if (ch.IsServer)
      {
        IProxy proxyO1CZ1N = deleteTrustedCertificatesReplyHandler as IProxy;
        toSend.Write(proxyO1CZ1N.StubId);            
      }
      else
      {
        IStub stubO1CZ1N = ch.GetOrCreateStub(deleteTrustedCertificatesReplyHandler, typeof (IDeleteTrustedCertificatesReplyHandler),
          (key, id, handler) => brokers.Cosi.MakeDeleteTrustedCertificatesReplyHandlerStub(key, id, handler, brokers, deleteTrustedCertificatesReplyHandler));
        toSend.Write(stubO1CZ1N.Id) ;
      }
    }

    public static IDeleteTrustedCertificatesReplyHandler Decode(BinaryReader data, ConnectionHandler ch, 
        IInterfaceBrokers brokers)
    {
      IDeleteTrustedCertificatesReplyHandler deleteTrustedCertificatesReplyHandler = null ;
      int IDO1CZ1N = data.ReadInt32() ;
      if (ch.IsServer)
        deleteTrustedCertificatesReplyHandler = ch.GetOrCreateProxy(IDO1CZ1N, (stubId, handler) => brokers.Cosi.MakeDeleteTrustedCertificatesReplyHandlerProxy(stubId, handler, brokers)) as IDeleteTrustedCertificatesReplyHandler;
      else
      {
        IStub stubO1CZ1N = ch.GetStub(IDO1CZ1N) ;
        deleteTrustedCertificatesReplyHandler = brokers.Cosi.GetDeleteTrustedCertificatesReplyHandlerInstance(stubO1CZ1N);
      }
      return deleteTrustedCertificatesReplyHandler;
    }
  }
}

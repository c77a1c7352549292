/*
 * Turns an install-self-signed-certificate reply handler into a 4-byte id for sending, and turns a
 * received id back into a handler. The server side treats the handler as a proxy and writes its
 * stub id, and it decodes an id into a proxy from GetOrCreateProxy. The client side registers its
 * local handler as a stub, writing that stub's id, and it decodes an id by finding the stub and
 * returning its instance.
 */
using System.IO;
using Int32Marshaller = Ixvera.Proglibs.Ipc2.IntMarshaller;
using ConnectionHandler = Ixvera.Proglibs.Ipc2.ConnectionHandler;
using IStub = Ixvera.Proglibs.Ipc2.IStub;
using IProxy = Ixvera.Proglibs.Ipc2.IProxy;

namespace Ixvera.IFace.Cosi
{
    public static class InstallSelfSignedCertificateReplyHandlerMarshaller
    {
    /// <summary>
    /// Fixed at one int, independent of the handler passed in.
    /// </summary>
    public static int SizeOf(IInstallSelfSignedCertificateReplyHandler value)
    {
      return sizeof(int) ;
    }

    public static void Encode(BinaryWriter toSend, IInstallSelfSignedCertificateReplyHandler installSelfSignedCertificateReplyHandler, ConnectionHandler ch,
        IInterfaceBrokers brokers)
    {

      if (ch.IsServer)
      {
        IProxy proxyO1CZ1N = installSelfSignedCertificateReplyHandler as IProxy;
        toSend.Write(proxyO1CZ1N.StubId);            
      }
      else
      {
        IStub stubO1CZ1N = ch.GetOrCreateStub(installSelfSignedCertificateReplyHandler, typeof (IInstallSelfSignedCertificateReplyHandler),
          (key, id, handler) => brokers.Cosi.MakeInstallSelfSignedCertificateReplyHandlerStub(key, id, handler, brokers, installSelfSignedCertificateReplyHandler));
        toSend.Write(stubO1CZ1N.Id) ;
      }
    }

    public static IInstallSelfSignedCertificateReplyHandler Decode(BinaryReader data, ConnectionHandler ch, 
        IInterfaceBrokers brokers)
    {
      IInstallSelfSignedCertificateReplyHandler installSelfSignedCertificateReplyHandler = null ;
      int IDO1CZ1N = data.ReadInt32() ;
      if (ch.IsServer)
        installSelfSignedCertificateReplyHandler = ch.GetOrCreateProxy(IDO1CZ1N, (stubId, handler) => brokers.Cosi.MakeInstallSelfSignedCertificateReplyHandlerProxy(stubId, handler, brokers)) as IInstallSelfSignedCertificateReplyHandler;
      else
      {
        IStub stubO1CZ1N = ch.GetStub(IDO1CZ1N) ;
        installSelfSignedCertificateReplyHandler = brokers.Cosi.GetInstallSelfSignedCertificateReplyHandlerInstance(stubO1CZ1N);
      }
      return installSelfSignedCertificateReplyHandler;
    }
  }
}

/*
 * Converts a smart-cards server reference to a single int on the wire, with the sides reversed
 * from the certificate-request marshaller. The client expects a proxy and sends its stub id, while
 * the server wraps its local object in a stub and sends that stub's id. Decode gives the client a
 * proxy for the received id and gives the server the instance behind its stub.
 */
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
public static class SmartCardsServerMarshaller {
    /// <summary>
    /// Only the id is sent, so the size is one int.
    /// </summary>
    public static int SizeOf(ISmartCardsServer value) {
        return IntMarshaller.SIZE_OF;
    }

    public static void Encode(
            BinaryWriter toSend,
            ISmartCardsServer smartCardsServer,
            Ixvera.Proglibs.Ipc2.ConnectionHandler ch,
            IInterfaceBrokers brokers) {
        if (!ch.IsServer) {
            IProxy proxy = smartCardsServer as IProxy;
            toSend.Write(proxy.StubId);
        } else {
            IStub stub = ch.GetOrCreateStub(
                    smartCardsServer,
                    typeof(ISmartCardsServer),
                    (key, id, handler) => brokers.Cosi.MakeSmartCardsServerStub(key, id, handler, brokers, smartCardsServer));
            toSend.Write(stub.Id);
        }
    }

    public static ISmartCardsServer Decode(
     BinaryReader data,
     Ixvera.Proglibs.Ipc2.ConnectionHandler ch,
     IInterfaceBrokers brokers) {
        ISmartCardsServer smartCardsServer = null;
        int receivedStubId = data.ReadInt32();
        if (!ch.IsServer) {
            smartCardsServer = ch.GetOrCreateProxy(receivedStubId,
                (stubId, handler) => brokers.Cosi.MakeSmartCardsServerProxy(stubId, handler, brokers)) as ISmartCardsServer;
        } else {
            IStub stub = ch.GetStub(receivedStubId);
            smartCardsServer = brokers.Cosi.GetSmartCardsServerInstance(stub);
        }
        return smartCardsServer;
    }
}
}

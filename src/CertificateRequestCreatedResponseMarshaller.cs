/*
 * Converts a certificate-request-created response reference to and from a single int on the wire,
 * so the object itself never crosses the connection. On the server side the object is expected to
 * be a proxy, and its stub id is written. On the client side the local object is wrapped in a stub
 * and that stub's id is written. Decode reverses the choice: the server gets a proxy for the
 * received id, and the client gets the instance behind its own stub.
 */
using Ixvera.Proglibs.Ipc2;
using System.IO;

namespace Ixvera.IFace.Cosi
{
public static class CertificateRequestCreatedResponseMarshaller {
    /// <summary>
    /// Only the id is written, hence one int whatever the value.
    /// </summary>
    public static int SizeOf(ICertificateRequestCreatedResponse value) {
        return IntMarshaller.SIZE_OF;
    }

    public static void Encode(
            BinaryWriter toSend,
            ICertificateRequestCreatedResponse certificateRequestCreatedResponse,
            Ixvera.Proglibs.Ipc2.ConnectionHandler ch,
            IInterfaceBrokers brokers) {
        if (ch.IsServer) {
            IProxy proxy = certificateRequestCreatedResponse as IProxy;
            toSend.Write(proxy.StubId);
        } else {
            IStub stub = ch.GetOrCreateStub(
                    certificateRequestCreatedResponse,
                    typeof(ICertificateRequestCreatedResponse),
                    (key, id, handler) => brokers.Cosi.MakeCertificateRequestCreatedResponseStub(key, id, handler, brokers, certificateRequestCreatedResponse));
            toSend.Write(stub.Id);
        }
    }

    public static ICertificateRequestCreatedResponse Decode(
     BinaryReader data,
     Ixvera.Proglibs.Ipc2.ConnectionHandler ch,
     IInterfaceBrokers brokers) {
        ICertificateRequestCreatedResponse certificateRequestCreatedResponse = null;
        int receivedStubId = data.ReadInt32();
        if (ch.IsServer) {
            certificateRequestCreatedResponse = ch.GetOrCreateProxy(receivedStubId,
                (stubId, handler) => brokers.Cosi.MakeCertificateRequestCreatedResponseProxy(stubId, handler, brokers)) as ICertificateRequestCreatedResponse;
        } else {
            IStub stub = ch.GetStub(receivedStubId);
            certificateRequestCreatedResponse = brokers.Cosi.GetCertificateRequestCreatedResponseInstance(stub);
        }
        return certificateRequestCreatedResponse;
    }
}
}

/*
 * Converts a reply handler to and from the four-byte stub id that travels on the wire. On the
 * client, the real handler gets a stub registered on the connection and that stub's id is sent. On
 * the server, the value is a proxy and its own stub id is written back, while decoding builds or
 * reuses a proxy.
 */
using System.IO;

using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
public static class ReplyHandlerMarshaller
{
    public static int SizeOf(IReplyHandler value)
    {
        // Matches the single Int32 written by either branch of Encode.
        return 4;
    }

    public static void Encode(BinaryWriter toSend, IReplyHandler replyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
        if (ch.IsServer)
        {
            var proxy = replyHandler as IProxy;
            toSend.Write(proxy.StubId);
        }
        else
        {
            var stub = ch.GetOrCreateStub(replyHandler,
                typeof(IReplyHandler),
                (key, id, handler) => brokers.Cosi.MakeReplyHandlerStub(key, id, handler, brokers, replyHandler));
            toSend.Write(stub.Id);
        }
    }

    public static IReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
        IReplyHandler result = null;

        var stubId = data.ReadInt32();

        if (ch.IsServer)
        {
            result = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeReplyHandlerProxy(id, handler, brokers)) as IReplyHandler;
        }
        else
        {
            var stub = ch.GetStub(stubId);
            result = brokers.Cosi.GetReplyHandlerInstance(stub);
        }
        return result;
    }
}
}

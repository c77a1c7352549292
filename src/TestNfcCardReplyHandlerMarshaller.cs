/*
 * Converts an ITestNfcCardReplyHandler to and from one Int32 on the wire. On the server side the
 * handler is expected to be a proxy, so its StubId is written and decoding wraps the id in a
 * proxy. On the client side the local handler gets a stub from the connection and its id is
 * written, while decoding looks up the stub and returns the wrapped instance.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Ipc2;
    using System.IO;

    public static class TestNfcCardReplyHandlerMarshaller
    {
        public static int SizeOf( ITestNfcCardReplyHandler value )
        {
            // Always 4, whatever the value, because Encode writes exactly one Int32.
            return 4;
        }

        public static void Encode( BinaryWriter toSend, ITestNfcCardReplyHandler testNfcCardReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers )
        {
            if( ch.IsServer )
            {
                IProxy stubOrProxy = testNfcCardReplyHandler as IProxy;
                toSend.Write( stubOrProxy.StubId );
            }
            else
            {
                // The handler object itself is the stub key, and the broker builds a new stub only
                // when the connection asks for one.
                IStub proxyOrStub = ch.GetOrCreateStub( testNfcCardReplyHandler, typeof( ITestNfcCardReplyHandler ), delegate( object key, int id, ConnectionHandler handler ) { return brokers.Cosi.MakeTestNfcCardReplyHandlerStub( key, id, handler, brokers, testNfcCardReplyHandler ); } );
                toSend.Write( proxyOrStub.Id );
            }
        }

        public static ITestNfcCardReplyHandler Decode( BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers )
        {
            ITestNfcCardReplyHandler instance = null;
            int stubOrProxyIndex = data.ReadInt32();
            if( ch.IsServer )
            {
                // GetOrCreateProxy hands the broker's factory the stub id, so a known id can map
                // back to an existing proxy.
                instance = ch.GetOrCreateProxy( stubOrProxyIndex, delegate( int stubId, ConnectionHandler handler ) { return brokers.Cosi.MakeTestNfcCardReplyHandlerProxy( stubId, handler, brokers ); } ) as ITestNfcCardReplyHandler;
            }
            else
            {
                IStub stub = ch.GetStub( stubOrProxyIndex );
                instance = brokers.Cosi.GetTestNfcCardReplyHandlerInstance( stub );
            }
            return instance;
        }
    }
}

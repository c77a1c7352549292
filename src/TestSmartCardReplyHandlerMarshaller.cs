/*
 * Turns an ITestSmartCardReplyHandler into a single Int32 id and back. The server side writes the
 * id of the proxy it holds and, when decoding, obtains a proxy for the id. The client side gets or
 * creates a stub around its local handler and writes that stub's id, and when decoding it finds
 * the stub and asks the broker for the wrapped handler.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Ipc2;
    using System.IO;

    public static class TestSmartCardReplyHandlerMarshaller
    {
        public static int SizeOf( ITestSmartCardReplyHandler value )
        {
            // A fixed 4 bytes for the single Int32 written by Encode.
            return 4;
        }

        public static void Encode( BinaryWriter toSend, ITestSmartCardReplyHandler testSmartCardReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers )
        {
            if( ch.IsServer )
            {
                IProxy stubOrProxy = testSmartCardReplyHandler as IProxy;
                toSend.Write( stubOrProxy.StubId );
            }
            else
            {
                // The stub is keyed on the handler object, and the delegate lets the broker build
                // a TestSmartCardReplyHandler stub around it when needed.
                IStub proxyOrStub = ch.GetOrCreateStub( testSmartCardReplyHandler, typeof( ITestSmartCardReplyHandler ), delegate( object key, int id, ConnectionHandler handler ) { return brokers.Cosi.MakeTestSmartCardReplyHandlerStub( key, id, handler, brokers, testSmartCardReplyHandler ); } );
                toSend.Write( proxyOrStub.Id );
            }
        }

        public static ITestSmartCardReplyHandler Decode( BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers )
        {
            ITestSmartCardReplyHandler instance = null;
            int stubOrProxyIndex = data.ReadInt32();
            if( ch.IsServer )
            {
                instance = ch.GetOrCreateProxy( stubOrProxyIndex, delegate( int stubId, ConnectionHandler handler ) { return brokers.Cosi.MakeTestSmartCardReplyHandlerProxy( stubId, handler, brokers ); } ) as ITestSmartCardReplyHandler;
            }
            else
            {
                // The id read here must be one this connection issued when it encoded the handler
                // earlier.
                IStub stub = ch.GetStub( stubOrProxyIndex );
                instance = brokers.Cosi.GetTestSmartCardReplyHandlerInstance( stub );
            }
            return instance;
        }
    }
}

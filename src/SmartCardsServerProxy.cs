/*
 * Forwards each ISmartCardsServer call over an IPC connection. Every call follows the same steps:
 * it sizes a buffer, writes a 9-byte header, writes the arguments, sends the buffer through the
 * ConnectionHandler and frees the reply. The header is 4+1+4 bytes: the int stub id, the byte
 * module id and the int function id. Callback arguments go through their marshallers together with
 * the broker set, so the remote side can call back. The proxy keeps a local reference count.
 * ReleaseReferences, called directly or from the finalizer, sends that whole count to the remote
 * stub in one remove-ref message and then unregisters the proxy from the connection.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Dus;
    using Ixvera.Proglibs.Ipc2;
    using System;
    using System.Collections.Generic;

    internal class SmartCardsServerProxy : ISmartCardsServer, IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences. The finalizer checks it so that it skips the release when one
        /// has already happened.
        /// </summary>
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Looked up once under "cosi" at construction. It is written as the single byte after the
        /// stub id in every request header.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// Starts at 1 for the reference that created the proxy. ReleaseReferences sends the full
        /// value, so if the proxy was handed out three times the remote stub's count drops by 3 in
        /// one message.
        /// </summary>
        private int mReferenceCount = 1;

        public int StubId { get; }

        internal SmartCardsServerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            this.mConnectionHandler = connectionHandler;
            this.mBrokers = brokers;
            this.mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Releases the remote reference if nobody called ReleaseReferences, so the stub's count
        /// still falls when the proxy is collected.
        /// </summary>
        ~SmartCardsServerProxy()
        {
            try
            {
                if (this.mDisposed == false)
                {
                    this.ReleaseReferences();
                }
            }
            catch (Exception)
            {
                // Failed to dispose objects
                // We cannot log this error
                // because the logging probably has been already disposed
                return;
            }
        }

        public void ReleaseReferences()
        {
            // Set before any sending, so if Send throws, the finalizer will not retry the release.
            this.mDisposed = true;

            // When the connection is down, no message is sent, but the proxy is still removed from
            // the connection below.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: the 9-byte header plus one int for the reference count.
                ByteStream byteStream = mConnectionHandler.Allocate(
                    4 + 1 + 4 + 4);

                IntMarshaller.Encode(byteStream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(byteStream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(byteStream.Writer, (int)FunctionID.SMARTCARDSSERVER__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(byteStream.Writer, this.mReferenceCount, mConnectionHandler);

                // The reply carries no data for remove-ref and is freed at once.
                ByteStream reply = mConnectionHandler.Send(byteStream, true);
                mConnectionHandler.Free(reply);
            }

            // Runs whether or not the message was sent.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                this.mReferenceCount++;
            }
        }

        /// <summary>
        /// The buffer size is the header plus the marshalled size of each argument. The arguments
        /// must be encoded in this order, clientName then observer, because the stub decodes them
        /// in the same order.
        /// </summary>
        public void Subscribe( string clientName, ISmartCardsClient observer )
        {
            int size = 4 + 1 + 4;
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf( clientName );
            size += SmartCardsClientMarshaller.SizeOf( observer );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_SUBSCRIBE, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode( sendBuffer.Writer, clientName, mConnectionHandler );
            // The observer is written as an id through its marshaller, so the server can later
            // call it back.
            SmartCardsClientMarshaller.Encode( sendBuffer.Writer, observer, mConnectionHandler, mBrokers );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            // Keeps the observer and this proxy reachable until Send has returned, so the
            // finalizer cannot send a remove-ref while the call is still in flight.
            GC.KeepAlive( observer );
            GC.KeepAlive( this );
        }

        public void Unsubscribe( ISmartCardsClient observer )
        {
            int size = 4 + 1 + 4;
            size += SmartCardsClientMarshaller.SizeOf( observer );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_UNSUBSCRIBE, mConnectionHandler);
            SmartCardsClientMarshaller.Encode( sendBuffer.Writer, observer, mConnectionHandler, mBrokers );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( observer );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// This is the only call in this class that passes false to Send. The stub's LogCall also
        /// returns false for this function id.
        /// </summary>
        public void CheckPinCode( string certificateHash, string pinCode, ICheckPinCodeReplyHandler replyHandler )
        {
            int size = 4 + 1 + 4;
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf( certificateHash );
            size += Ixvera.Proglibs.Ipc2.StringMarshaller.SizeOf( pinCode );
            // The reply handler adds a fixed id to the size, not the handler's contents, since it
            // travels as a reference.
            size += CheckPinCodeReplyHandlerMarshaller.SizeOf( replyHandler );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_CHECK_PIN_CODE, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode( sendBuffer.Writer, certificateHash, mConnectionHandler );
            Ixvera.Proglibs.Ipc2.StringMarshaller.Encode( sendBuffer.Writer, pinCode, mConnectionHandler );
            CheckPinCodeReplyHandlerMarshaller.Encode( sendBuffer.Writer, replyHandler, mConnectionHandler, mBrokers );

            // The reply holds nothing to decode and is freed straight away.
            ByteStream reply = mConnectionHandler.Send(sendBuffer, false);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( replyHandler );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// Sends a single bool after the header; the reply is discarded.
        /// </summary>
        public void SetCertificateRevocationCheckEnabled( bool enabled )
        {
            int size = 4 + 1 + 4;
            size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf( enabled );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_SET_CERTIFICATE_REVOCATION_CHECK_ENABLED, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode( sendBuffer.Writer, enabled, mConnectionHandler );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// The timeout int is passed through unchanged; no range is checked on this side.
        /// </summary>
        public void SetCertificateRevocationCheckTimeout( int timeout )
        {
            int size = 4 + 1 + 4;
            size += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf( timeout );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_SET_CERTIFICATE_REVOCATION_CHECK_TIMEOUT, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode( sendBuffer.Writer, timeout, mConnectionHandler );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( this );
        }

        public void SetNfcUidFormat( UidFormat format )
        {
            int size = 4 + 1 + 4;
            size += UidFormatMarshaller.SizeOf( format );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_SET_NFC_UID_FORMAT, mConnectionHandler);
            UidFormatMarshaller.Encode( sendBuffer.Writer, format, mConnectionHandler );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// The arguments are written as bool, int, then handler, the same order in which the stub
        /// decodes them.
        /// </summary>
        public void TestSmartCards( bool checkRevocation, int revocationCheckTimeout, ITestSmartCardReplyHandler replyHandler )
        {
            int size = 4 + 1 + 4;
            size += Ixvera.Proglibs.Ipc2.BoolMarshaller.SizeOf( checkRevocation );
            size += Ixvera.Proglibs.Ipc2.IntMarshaller.SizeOf( revocationCheckTimeout );
            size += TestSmartCardReplyHandlerMarshaller.SizeOf( replyHandler );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_TEST_SMART_CARDS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.BoolMarshaller.Encode( sendBuffer.Writer, checkRevocation, mConnectionHandler );
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode( sendBuffer.Writer, revocationCheckTimeout, mConnectionHandler );
            TestSmartCardReplyHandlerMarshaller.Encode( sendBuffer.Writer, replyHandler, mConnectionHandler, mBrokers );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( replyHandler );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// The UidFormat goes through its own marshaller, followed by the handler id.
        /// </summary>
        public void TestNfcCards( UidFormat format, ITestNfcCardReplyHandler replyHandler )
        {
            int size = 4 + 1 + 4;
            size += UidFormatMarshaller.SizeOf( format );
            size += TestNfcCardReplyHandlerMarshaller.SizeOf( replyHandler );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_TEST_NFC_CARDS, mConnectionHandler);
            UidFormatMarshaller.Encode( sendBuffer.Writer, format, mConnectionHandler );
            TestNfcCardReplyHandlerMarshaller.Encode( sendBuffer.Writer, replyHandler, mConnectionHandler, mBrokers );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            GC.KeepAlive( replyHandler );
            GC.KeepAlive( this );
        }

        /// <summary>
        /// This is the only call here that reads data back from the reply. The request is just the
        /// 9-byte header because there are no arguments.
        /// </summary>
        public List<string> GetCardReaderNames()
        {
            int size = 4 + 1 + 4;

            ByteStream sendBuffer = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(sendBuffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(sendBuffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(sendBuffer.Writer, (int)FunctionID.SMARTCARDSSERVER_GET_CARD_READER_NAMES, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            // The assert message treats a null reply as a lost connection, which this method
            // cannot survive because it needs the decoded list.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'SmartCardsServer.GetCardReaderNames' has a return value or out params!");
            List<string> _resultValue = StringListMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            // Freed only after decoding, because the list is read from reply.Reader.
            mConnectionHandler.Free(reply);
            GC.KeepAlive( this );

            return _resultValue;
        }
    }
}

/*
 * Forwards ITestSmartCardReplyHandler.Done across the IPC connection. It writes the 9-byte header
 * of stub id, module id and function id, then the encoded result list, and frees the reply.
 * Reference counting matches the other proxies: the count starts at 1, IncreaseReferenceCount
 * raises it under a lock, and ReleaseReferences sends the whole count as one remove-ref message
 * before unregistering from the connection. The finalizer calls ReleaseReferences if it has not
 * run yet.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Dus;
    using Ixvera.Proglibs.Ipc2;
    using System;
    using System.Collections.Generic;

    internal class TestSmartCardReplyHandlerProxy : ITestSmartCardReplyHandler, IProxy
    {
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        /// <summary>
        /// Sent as a whole in ReleaseReferences, so two local references become one remove-ref with
        /// an amount of 2.
        /// </summary>
        private int mReferenceCount = 1;

        public int StubId { get; }

        internal TestSmartCardReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            this.StubId = stubId;
            this.mConnectionHandler = connectionHandler;
            this.mBrokers = brokers;
            this.mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Exceptions are swallowed here because they cannot be allowed to escape the finalizer
        /// thread.
        /// </summary>
        ~TestSmartCardReplyHandlerProxy()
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
            // Set before sending, so a failure during the send does not cause the finalizer to
            // repeat the release.
            this.mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
                // The 9-byte header plus 4 bytes for the count, 13 in total.
                ByteStream byteStream = mConnectionHandler.Allocate(
                    4 + 1 + 4 + 4);

                IntMarshaller.Encode(byteStream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(byteStream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(byteStream.Writer, (int)FunctionID.TESTSMARTCARDREPLYHANDLER__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(byteStream.Writer, this.mReferenceCount, mConnectionHandler);

                ByteStream reply = mConnectionHandler.Send(byteStream, true);
                mConnectionHandler.Free(reply);
            }

            // Unregisters the proxy even when the connection was not up.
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
        /// The size is the header plus the list's marshalled size, and the list is the only
        /// argument.
        /// </summary>
        public void Done( List<SmartCardTestResult> result )
        {
            int size = 4 + 1 + 4;
            size += SmartCardTestResultListMarshaller.SizeOf( result );

            ByteStream sendBuffer = mConnectionHandler.Allocate( size );
            IntMarshaller.Encode( sendBuffer.Writer, StubId, mConnectionHandler );
            ByteMarshaller.Encode( sendBuffer.Writer, mModuleId, mConnectionHandler );
            IntMarshaller.Encode( sendBuffer.Writer, (int)FunctionID.TESTSMARTCARDREPLYHANDLER_DONE, mConnectionHandler);
            // The broker set is passed along because the list encoder takes it.
            SmartCardTestResultListMarshaller.Encode( sendBuffer.Writer, result, mConnectionHandler, mBrokers );

            ByteStream reply = mConnectionHandler.Send(sendBuffer, true);
            mConnectionHandler.Free( reply );
            // Keeps this proxy alive until the send completes, so the finalizer cannot release it
            // mid-call.
            GC.KeepAlive( this );
        }
    }
}

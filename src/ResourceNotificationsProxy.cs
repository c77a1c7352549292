using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Server-side proxy used to push resource update notifications to a client object; lifetime
    /// handling matches ProxySettingsProxy.
    /// </summary>
    internal class ResourceNotificationsProxy :
        IResourceNotifications
        , Ixvera.Proglibs.Ipc2.IProxy
    {
        private bool mDisposed;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; private set; }

        private int mReferenceCount = 1;

        internal ResourceNotificationsProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // Allow finalization of the proxy to generate remote terminate calls,
        // except if we already know that no such call is necessary (this, greatly,
        // reduces the risk of an exception being thrown in a Finalizer thread). If a
        // terminate call is needed at finalization, this situation is detectable in
        // the stub side by way of a remote exception being thrown, which will be the
        // result of the stub not being able to find the stub in its map.
        // Additionally, this will be an exception thrown in the IpcSender thread,
        // which in turn means it will not take down the complete domain.
        ~ResourceNotificationsProxy()
        {
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (Exception)
            {
                // We catch everything to make sure we don't get an exception in the finalizer thread..                
            }                
        }

        public void ReleaseReferences()
        {
            // Marked before sending so the finalizer never repeats the release even if the send
            // throws.
            mDisposed = true;
            if (mConnectionHandler.IsConnected)
            {
                ByteStream _toSend_ =
                    mConnectionHandler.Allocate(FunctionBeginMarshaller.SizeOf
                    (0, 0) + IntMarshaller.SizeOf(mReferenceCount));
                IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.RESOURCENOTIFICATIONS__REMOVE_REF, mConnectionHandler);
                // The accumulated count is released in one message; the stub subtracts it as a
                // single amount.
                IntMarshaller.Encode(_toSend_.Writer, mReferenceCount, mConnectionHandler);
                ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
                mConnectionHandler.Free(_recv_);
            }
            // Always removed locally, even when disconnected, so a later decode of this stub id
            // creates a new proxy.
            mConnectionHandler.RemoveProxy(StubId);
        }

        //
        // Interface implementation
        //
        public void IncreaseReferenceCount()
        {
            // Locked against concurrent handouts while the finalizer may be running.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        /// <summary>
        /// The list is sized before allocation so the buffer holds header and payload; no value is
        /// returned, but the send still blocks until the client replies.
        /// </summary>
        public void NotifyResourceUpdates(List<ResourceUpdate> update) {

            int _messageSize_ = FunctionBeginMarshaller.SizeOf(0, 0);
            _messageSize_ += ResourceUpdatesMarshaller.SizeOf(update);

            ByteStream _toSend_ = mConnectionHandler.Allocate(_messageSize_);
            IntMarshaller.Encode(_toSend_.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(_toSend_.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(_toSend_.Writer, (int)FunctionID.RESOURCENOTIFICATIONS_NOTIFY_RESOURCE_UPDATES, mConnectionHandler);
            ResourceUpdatesMarshaller.Encode(_toSend_.Writer, update, mConnectionHandler, mBrokers);
            ByteStream _recv_ = mConnectionHandler.Send(_toSend_, true);
            mConnectionHandler.Free(_recv_);

            // Prevents finalization and a remove-ref being sent before the notification call has
            // completed.
            System.GC.KeepAlive(this);
        }
    }
}

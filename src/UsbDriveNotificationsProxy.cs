using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /* local interface proxy */

    // This class provides the client IPC side of the communication to a 
    // cosi.UsbDriveNotifications instance.
    internal class UsbDriveNotificationsProxy : IUsbDriveNotifications, IProxy
    {

        public int StubId { get; }

        /// <summary>
        /// Set by ReleaseReferences so the finalizer does not release a second time.
        /// </summary>
        bool mDisposed = false; // dtor function called
        ConnectionHandler mConnectionHandler; // connection to remove stub
        IInterfaceBrokers mBrokers; // brokers used for brokeringg interfce instances

        byte mModuleId; // ipc module is for the interface
        /// <summary>
        /// Counts local users of this proxy; the total is handed to the stub in one remove-ref
        /// call.
        /// </summary>
        int mReferenceCount = 1; // inside reference count on proxy instance
        // initialize proxy
        internal UsbDriveNotificationsProxy(int stubId, ConnectionHandler connectionHandler,
               IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;

            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // send a remove reference function call to the remote stub
        ~UsbDriveNotificationsProxy()
        {
            // Exceptions are swallowed because a throwing finalizer would end the process.
            try
            {
                if (!mDisposed)
                    ReleaseReferences();
            }
            catch (Exception)
            {
                // give up
            }
        }

        // remove this instance from the remote stub references instances
        public void ReleaseReferences()
        {
            // Marked first so a failure below still stops the finalizer from retrying.
            mDisposed = true;

            // When disconnected no message is sent, but the proxy is still removed from the local
            // cache.
            if (mConnectionHandler.IsConnected)
            {
                // 13 bytes: stub id 4, module id 1, function id 4, reference count 4.
                ByteStream binaryStream = mConnectionHandler.Allocate(13);
                IntMarshaller.Encode(binaryStream.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(binaryStream.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(binaryStream.Writer, 
                        (int) FunctionID.USBDRIVENOTIFICATIONS__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(binaryStream.Writer, mReferenceCount, mConnectionHandler);

                // Waits for the reply so the stub's count is lowered before the proxy leaves the
                // cache.
                ByteStream responseStream = mConnectionHandler.Send(binaryStream, true);
                mConnectionHandler.Free(responseStream);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        // increase reference count
        public void IncreaseReferenceCount()
        {
            // Locked because the proxy may be shared between threads while remote calls are in
            // flight.
            lock(this)
            {
                ++mReferenceCount;
            }
        }


        public void NotifyUsbDrivesChanged()
        {
            // 9 bytes of header: stub id 4, module id 1, function id 4; this call has no
            // arguments.
            int size = 9;
            ByteStream binaryStream = mConnectionHandler.Allocate(size);
            IntMarshaller.Encode(binaryStream.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(binaryStream.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(binaryStream.Writer, (int) FunctionID.USBDRIVENOTIFICATIONS_NOTIFY_USB_DRIVES_CHANGED, 
                mConnectionHandler);

            ByteStream responseStream = mConnectionHandler.Send(binaryStream, true);
            mConnectionHandler.Free(responseStream);
            // prevent garbage collection of the proxy while waiting for the response
            GC.KeepAlive(this);
        }

    }
}

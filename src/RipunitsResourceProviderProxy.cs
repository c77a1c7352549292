using Ixvera.IFace;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;
using System.Collections.Generic;
namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Proxy class for the IRipunitsResourceProvider interface
    /// </summary>
    internal class RipunitsResourceProviderProxy : IRipunitsResourceProvider, IProxy
    {
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Starts at 1 for the reference that created the proxy; ReleaseReferences sends the total
        /// so the stub can subtract it in one step.
        /// </summary>
        private int mReferenceCount = 1;
        internal RipunitsResourceProviderProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        ~RipunitsResourceProviderProxy()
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
                // No where to log the exception in the finalizer.
                return;
            }
        }

        public void ReleaseReferences()
        {
            // Set first so the finalizer skips a second release after an explicit call.
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
                // Thirteen bytes: stub id (4), module byte (1), function id (4) and reference
                // count (4).
                ByteStream data = mConnectionHandler.Allocate(4 + 1 + 4 + 4);
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.RIPUNITSRESOURCEPROVIDER__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, mReferenceCount, mConnectionHandler);
                ByteStream result = mConnectionHandler.Send(data, true);
                mConnectionHandler.Free(result);
            }

            // Runs even when disconnected, so the local registration is removed although no
            // message was sent.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                ++mReferenceCount; // Increase local reference counter
            }
        }

        /// <summary>
        /// Change resources in ripUnit. The updated resources are updated in all instances where ResourceFamily matches the resource set by this function.
        /// </summary>
        /// <param name="ripUnitId">The Id of the RipUnit to alter resources for</param>
        /// <param name="update">The resource updates to apply</param>
        public void SetResourceUpdates(string ripUnitId, List<ResourceUpdate> update)
        {
            // The 9 covers the stub id (4), module byte (1) and function id (4) written before the
            // arguments.
            int totalSize = 9 + StringMarshaller.SizeOf(ripUnitId);
            totalSize += ResourceUpdatesMarshaller.SizeOf(update);

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.RIPUNITSRESOURCEPROVIDER_SET_RESOURCE_UPDATES, mConnectionHandler);
            StringMarshaller.Encode(data.Writer, ripUnitId, mConnectionHandler);
            ResourceUpdatesMarshaller.Encode(data.Writer, update, mConnectionHandler, mBrokers);
            ByteStream result = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(result);
            // Keeps the proxy reachable until the call has finished, so its finalizer cannot
            // release the remote reference mid-call.
            GC.KeepAlive(this);
        }
    }
}

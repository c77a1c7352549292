/*
 * Stands in on the client side for a resource-information object that lives remotely behind a stub
 * id. The query method packs the stub id, the module byte and a function id into a message. It
 * sends that message and decodes a list of resource records from the reply. A local reference
 * count starts at one and grows through IncreaseReferenceCount. ReleaseReferences, called directly
 * or from the finalizer, returns that whole count to the stub in one remove-ref message and then
 * unregisters the proxy from the connection handler.
 */
namespace Ixvera.IFace.Cosi
{
    using System;
    using System.Collections.Generic;

    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ResourceInformationProxy : IResourceInformation, IProxy
    {
        /// <summary>
        /// Set as soon as ReleaseReferences begins, so a finalizer run after an explicit release
        /// sends nothing.
        /// </summary>
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Module byte for "cosi", looked up once and written into every outgoing message.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// References this proxy holds on the remote stub: one for its creation plus one per
        /// IncreaseReferenceCount, all returned together on release.
        /// </summary>
        private int mReferenceCount = 1;

        public int StubId { get; }

        internal ResourceInformationProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // Do not make this method public. We don't want the interface pointer to be deleted before it has faded out of all DUS-objects
        ~ResourceInformationProxy()
        {
            try
            {
                if (!mDisposed)
                {
                    ReleaseReferences();
                }
            }
            catch (Exception) // Exceptions cannot leave the finalize function
            {
            }
        }

        // Release the current reference to this object without waiting for garbage collection
        public void ReleaseReferences()
        {
            // Marked before anything is sent, so the finalizer won't retry even if sending below
            // throws.
            mDisposed = true;
            // Without a connection the stub can't be told, but the proxy is still removed locally
            // below.
            if (mConnectionHandler.IsConnected)
            {
                // Stub id, module byte, function id and the count: 4 + 1 + 4 + 4 = 13 bytes.
                const int messageSize = sizeof(System.Int32) + sizeof(System.Byte) + sizeof(System.Int32) + sizeof(int);
                ByteStream message = mConnectionHandler.Allocate(messageSize);
                IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(message.Writer, (int)FunctionID.RESOURCEINFORMATION__REMOVE_REF, mConnectionHandler);
                // Sends the accumulated count in one go; a proxy increased twice releases 3
                // references at once.
                IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);
                ByteStream reply = mConnectionHandler.Send(message, true);
                // The stub answers a release with an empty reply, so there is nothing to decode
                // before freeing it.
                mConnectionHandler.Free(reply);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        /// <inheritdoc/>
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                mReferenceCount++;
            }
        }

        
#pragma warning disable 108 // "The member 'ResourceInformation.GetResourceInfo()' hides the inherited member 'XXX IResourceInformation.GetResourceInfo()'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public List<ResourceInfo> GetResourceInfo()
#pragma warning restore 108
        {
            // Header only, 4 + 1 + 4 = 9 bytes, because the call takes no arguments.
            const int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.RESOURCEINFORMATION_GET_RESOURCE_INFO, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // A null reply means the connection dropped during the call, and the list below can't
            // be read without it.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'ResourceInformation.GetResourceInfo' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ResourceInformationProxy.cs", 93, "GetResourceInfo");
            
            // Decoded before the reply is freed, since the reader works on that buffer.
            List<ResourceInfo> ret0 = ResourceInfoListMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reply);
            // Keeps the proxy reachable until the reply is handled, so its finalizer can't release
            // the stub while a call on it is in progress.
            GC.KeepAlive(this);
            
            return ret0;
        }
    }
}

/*
 * Stands in on the client side for a remote service-control object that is addressed by its stub
 * id. RegisterService sends a message with the usual header, followed by the service name and the
 * observer. It then decodes the returned service from the reply. References held on the stub are
 * counted locally from one. ReleaseReferences, called explicitly or by the finalizer, returns all
 * of them in one remove-ref message before the proxy is dropped from the connection handler.
 */
namespace Ixvera.IFace.Cosi
{
    using System;

    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ServiceControlProxy : IServiceControl, IProxy
    {
        /// <summary>
        /// True once references were released, which keeps the finalizer from releasing a second
        /// time.
        /// </summary>
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Module byte for "cosi", fixed at construction and written into each message.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// Starts at one for the creating reference; each IncreaseReferenceCount adds one to what
        /// the release returns.
        /// </summary>
        private int mReferenceCount = 1;

        public int StubId { get; }

        internal ServiceControlProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // Do not make this method public. We don't want the interface pointer to be deleted before it has faded out of all DUS-objects
        ~ServiceControlProxy()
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
            // Set before sending so a failure below still stops the finalizer from retrying.
            mDisposed = true;
            // If the connection is gone, only the local proxy registration is removed.
            if (mConnectionHandler.IsConnected)
            {
                // 4-byte stub id, 1-byte module, 4-byte function id and 4-byte count: 13 bytes.
                const int messageSize = sizeof(System.Int32) + sizeof(System.Byte) + sizeof(System.Int32) + sizeof(int);
                ByteStream message = mConnectionHandler.Allocate(messageSize);
                IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(message.Writer, (int)FunctionID.SERVICECONTROL__REMOVE_REF, mConnectionHandler);
                // The whole count goes out at once; with two extra increments the stub is lowered
                // by 3.
                IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);
                ByteStream reply = mConnectionHandler.Send(message, true);
                // The stub's reply to a release is empty and only needs freeing.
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

        
#pragma warning disable 108 // "The member 'ServiceControl.RegisterService(XXX, XXX)' hides the inherited member 'XXX IServiceControl.RegisterService(XXX, XXX)'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public IService RegisterService(string serviceName, IServiceObserver observer)
#pragma warning restore 108
        {
            // Not const, because the 9-byte header grows by the encoded sizes of the name and the
            // observer.
            int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            messageSize += StringMarshaller.SizeOf(serviceName);
            messageSize += ServiceObserverMarshaller.SizeOf(observer);

            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.SERVICECONTROL_REGISTER_SERVICE, mConnectionHandler);
            // The name is written before the observer, the same order in which the stub decodes
            // them.
            StringMarshaller.Encode(message.Writer, serviceName, mConnectionHandler);
            ServiceObserverMarshaller.Encode(message.Writer, observer, mConnectionHandler, mBrokers);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // A null reply means the connection was lost mid-call, and the returned service can't
            // be read without it.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'ServiceControl.RegisterService' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ServiceControlProxy.cs", 97, "RegisterService");
            
            // Decoded with the brokers as well, because the result is an interface reference
            // rather than a plain value.
            IService ret0 = ServiceMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reply);
            // Keeps the caller's observer reachable until the reply is handled, so it isn't
            // collected while the call that passes it is in flight.
            GC.KeepAlive(observer);
            // Likewise keeps this proxy alive, so its finalizer can't release the stub during the
            // call.
            GC.KeepAlive(this);
            
            return ret0;
        }
    }
}

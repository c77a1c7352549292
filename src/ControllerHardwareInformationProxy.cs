using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// This is the proxy for the ControllerHardwareInformation. For each supported method it sends a RPC to the relevant stub.
    /// </summary>
    internal class ControllerHardwareInformationProxy : IControllerHardwareInformation, IProxy
    {
        private bool mDisposed = false;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;
        private byte mModuleId;

        /// <summary>
        /// Set the stub identifier and the connection for the ControllerHardwareInformation proxy.
        /// </summary>
        /// <param name="stubId">The identifier of the stub.</param>
        /// <param name="connectionHandler">The connection that is used to perform remote procedure calls.</param>
        internal ControllerHardwareInformationProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Gets the identifier of the stub that this proxy calls.
        /// </summary>
        public int StubId
        {
            get;
        }

        /// <summary>
        /// When this is called through garbage collection, the destructor will release the instance references from the
        /// client <see cref="Stub"/> and the IPC Server will notice this and generate an internal error in the client
        /// process if there are still other processes with references to the service.
        /// </summary>
        ~ControllerHardwareInformationProxy()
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
                // We want to swallow all exceptions here since we're in the destructor
            }
        }

        /// <summary>
        /// Used to request that the stub will decrease reference counts.
        /// </summary>
        public void ReleaseReferences()
        {
            // The flag is set before sending so that the finalizer skips a second release, even if
            // the send below throws.
            mDisposed = true;

            // When the connection is already gone, no remove-ref message is sent, but the proxy is
            // still taken out of the handler's table.
            if (mConnectionHandler.IsConnected)
            {
                // The header is 13 bytes: stub id (4), module id (1), function id (4), and the
                // reference count to drop (4).
                int messageSize = 13;
                ByteStream managedData = mConnectionHandler.Allocate(messageSize);
                IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION__REMOVE_REF, mConnectionHandler);
                // All references this proxy has taken are returned in one message. For example,
                // after two IncreaseReferenceCount calls the stub is told to drop 3.
                IntMarshaller.Encode(managedData.Writer, mReferenceCount, mConnectionHandler);

                ByteStream response = mConnectionHandler.Send(managedData, true);
                mConnectionHandler.Free(response);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

                /// <summary>
        /// Increases the proxy reference count.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            // Locks on the proxy itself. Code that also locks this instance will wait on the same
            // lock.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        /// <returns>cs2-type: string </returns>
        public string GetControllerType()
        {
            // Nine bytes hold the stub id (4), the module id (1) and the function id (4). Calls
            // with no arguments need nothing more.
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION_GET_CONTROLLER_TYPE, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            // Send returns null when the connection drops mid-call. A method that returns a value
            // cannot continue from that, so this is asserted.
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'ControllerHardwareInformation.GetControllerType' has a return value or out params!");
            string result = StringMarshaller.Decode(reader.Reader, mConnectionHandler);
            mConnectionHandler.Free(reader);

            // This keeps the proxy reachable until the reply has been decoded. Otherwise the
            // finalizer could send a remove-ref while the call is still in flight.
            GC.KeepAlive(this);
            return result;
        }

        /// <returns>ProcessorInformation</returns>
        public ProcessorInformation GetProcessorInformation()
        {
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION_GET_PROCESSOR_INFORMATION, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'ControllerHardwareInformation.GetProcessorInformation' has a return value or out params!");
            ProcessorInformation result = ProcessorInformationMarshaller.Decode(reader.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reader);

            GC.KeepAlive(this);
            return result;
        }

        /// <returns>cs2-type: string </returns>
        public string GetControllerHardwareHash()
        {
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION_GET_CONTROLLER_HARDWARE_HASH, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'ControllerHardwareInformation.GetControllerHardwareHash' has a return value or out params!");
            string result = StringMarshaller.Decode(reader.Reader, mConnectionHandler);
            mConnectionHandler.Free(reader);

            GC.KeepAlive(this);
            return result;
        }

        /// <returns>cs2-type: bool </returns>
        public bool HasSecureWipe()
        {
            int messageSize = 9;
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION_HAS_SECURE_WIPE, mConnectionHandler);

            ByteStream reader = mConnectionHandler.Send(managedData, true);
            Dus.Assert(reader != null, "The connection was lost unexpectedly during method call but 'ControllerHardwareInformation.HasSecureWipe' has a return value or out params!");
            bool result = BoolMarshaller.Decode(reader.Reader, mConnectionHandler);
            mConnectionHandler.Free(reader);

            GC.KeepAlive(this);
            return result;
        }

        /// <param name="replyHandler">ReplyHandler</param>
        public void InitiateSecureWipe(IReplyHandler replyHandler)
        {
            int messageSize = 9;

            // The reply handler is sent as a 4-byte handle, so this message is 13 bytes.
            messageSize += ReplyHandlerMarshaller.SizeOf(replyHandler);
            ByteStream managedData = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(managedData.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(managedData.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(managedData.Writer, (int)FunctionID.CONTROLLERHARDWAREINFORMATION_INITIATE_SECURE_WIPE, mConnectionHandler);

            // The handler is marshalled as a handle, not a copy, so the stub side can call back
            // into it later.
            ReplyHandlerMarshaller.Encode(managedData.Writer, replyHandler, mConnectionHandler, mBrokers);
            ByteStream response = mConnectionHandler.Send(managedData, true);
            mConnectionHandler.Free(response);

            // The reply handler must stay alive until the send completes, because the remote side
            // holds only its id.
            GC.KeepAlive(replyHandler);
            GC.KeepAlive(this);
        }

    }
}

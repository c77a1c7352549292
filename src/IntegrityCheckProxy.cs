using Ixvera.IFace;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System;
using System.Linq;
namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Proxy class for the IIntegrityCheck interface
    /// </summary>
    internal class IntegrityCheckProxy : IIntegrityCheck, IProxy
    {
        /// <summary>
        /// Set once ReleaseReferences has run, so the finalizer does not send a second reference
        /// release for the same stub.
        /// </summary>
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        private byte mModuleId;
        public int StubId { get; }
        /// <summary>
        /// Starts at 1 for the reference that created this proxy. Each further handout of the same
        /// stub adds one, and the whole count is returned in a single release message.
        /// </summary>
        private int mReferenceCount = 1;
        /// <summary>
        /// The module id is looked up once here and written into every request header so the far
        /// side can route the call.
        /// </summary>
        internal IntegrityCheckProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        /// <summary>
        /// Releases the remote stub's references if the owner never called ReleaseReferences.
        /// Exceptions are swallowed because a finalizer must not throw.
        /// </summary>
        ~IntegrityCheckProxy()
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

        /// <summary>
        /// Marks the proxy as disposed before sending, so a later finalizer run does nothing even
        /// if the send throws. The proxy is always removed from the handler, connected or not. When
        /// disconnected, nothing is sent to the stub.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
                // The header is stub id (4) + module id (1) + function id (4) = 9 bytes, plus 4
                // for the reference count, giving 13.
                ByteStream data = mConnectionHandler.Allocate(4 + 1 + 4 + 4);
                IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK__REMOVE_REF, mConnectionHandler);
                // Sends the full local count, so the stub drops every reference this proxy held in
                // one call.
                IntMarshaller.Encode(data.Writer, mReferenceCount, mConnectionHandler);
                ByteStream result = mConnectionHandler.Send(data, true);
                mConnectionHandler.Free(result);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        /// <summary>
        /// Locked because proxies can be handed out from several threads. The count sent on release
        /// must include every increment.
        /// </summary>
        public void IncreaseReferenceCount()
        {
            lock (this)
            {
                ++mReferenceCount; // Increase local reference counter
            }
        }

        /// <summary>
        /// Set the current value Enable to enable.
        /// Enable is a flag indicating an enabling permission. Setting this value to true allow
        /// all the integrity checks to be performed. Setting the flag to false not only disable
        /// the checks but also resets their outcome (ie everyhting is then considered valid).
        /// </summary>
        public void SetEnabled(bool enable)
        {
            // 9 is the fixed request header: a 4-byte stub id, a 1-byte module id and a 4-byte
            // function id. The bool argument is added after it.
            int totalSize = 9 + BoolMarshaller.SizeOf(enable);

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK_SET_ENABLED, mConnectionHandler);
            BoolMarshaller.Encode(data.Writer, enable, mConnectionHandler);
            ByteStream result = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(result);
            // Keeps this proxy reachable until the reply has arrived. Otherwise the finalizer
            // could release the stub while the call is still in flight.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Get the value of flag Enable.
        /// </summary>
        public bool GetEnabled()
        {
            // No arguments, so the request is just the 9-byte header.
            int totalSize = 9;

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK_GET_ENABLED, mConnectionHandler);
            ByteStream result = mConnectionHandler.Send(data, true);
            // A null reply means the connection dropped. A method with a return value cannot
            // continue without one.
            Dus.Assert(result != null, "The connection was lost unexpectedly during method call but 'IntegrityCheck.GetEnabled' has a return value or out params!");
            bool returnValue = BoolMarshaller.Decode(result.Reader, mConnectionHandler);
            mConnectionHandler.Free(result);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Determine if the system is licensed for this feature.
        /// </summary>
        public bool IsLicensed()
        {
            int totalSize = 9;

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK_IS_LICENSED, mConnectionHandler);
            ByteStream result = mConnectionHandler.Send(data, true);
            Dus.Assert(result != null, "The connection was lost unexpectedly during method call but 'IntegrityCheck.IsLicensed' has a return value or out params!");
            bool returnValue = BoolMarshaller.Decode(result.Reader, mConnectionHandler);
            mConnectionHandler.Free(result);
            GC.KeepAlive(this);
            return returnValue;
        }

        /// <summary>
        /// Current integrity check status is returned from the call IntegrityCheck::IsValid()
        /// Status value | Meaning
        /// Unknown | data might have been tampered?
        /// Valid | data is determined as valid
        /// Invalid | data is determined as tampered
        /// Checking | verification process is ongoing
        /// </summary>
        /// <returns>The method shall return integrity check status
        /// Status values: COSI_CHECK_UNKNOWN, COSI_CHECK_VALID, COSI_CHECK_INVALID, COSI_CHECK_CHECKING</returns>
        public IntegrityCheckStatus GetIntegrityCheckStatus()
        {
            int totalSize = 9;

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS, mConnectionHandler);
            ByteStream result = mConnectionHandler.Send(data, true);
            Dus.Assert(result != null, "The connection was lost unexpectedly during method call but 'IntegrityCheck.GetIntegrityCheckStatus' has a return value or out params!");
            IntegrityCheckStatus returnValue = IntegrityCheckStatusMarshaller.Decode(result.Reader, mConnectionHandler);
            mConnectionHandler.Free(result);
            GC.KeepAlive(this);
            return returnValue;
        }
        /// <summary>
        /// Turn off integrity check on the next/the current reboot.
        /// </summary>
        public void DisableOnNextReboot()
        {
            // Void call. The reply buffer is only freed, and its content is not read.
            int totalSize = 9;

            ByteStream data = mConnectionHandler.Allocate(totalSize);
            IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(data.Writer, (int)FunctionID.INTEGRITYCHECK_DISABLE_ON_NEXT_REBOOT, mConnectionHandler);
            ByteStream result = mConnectionHandler.Send(data, true);
            mConnectionHandler.Free(result);
            GC.KeepAlive(this);
        }
    }
}

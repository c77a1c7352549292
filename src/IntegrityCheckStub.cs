/*
 * Serves the receiving side of remote IIntegrityCheck calls. Receive starts reading at the module
 * byte, switches on the function id and decodes any arguments. It then frees the request, calls
 * the wrapped Instance and returns a reply buffer sized to the encoded result, or zero bytes for
 * methods with no result. Remove-reference requests are not applied here directly; they are handed
 * to the connection handler together with this stub.
 */
using Ixvera.IFace;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Stub class for the IIntegrityCheck interface
    /// </summary>
    internal class IntegrityCheckStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 for the reference that created the stub; IncreaseReferenceCount adds one and
        /// DecreaseReferenceCount subtracts, asserting the count never drops below zero.
        /// </summary>
        private int mReferenceCount = 1;

        /// <summary>
        /// Key is the object the stub was registered under and Id is the number proxies send back;
        /// the module id is resolved from the connection once here.
        /// </summary>
        internal IntegrityCheckStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IIntegrityCheck instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IIntegrityCheck Instance { get; }

        public int Id { get; }

        public object Key { get; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        /// <summary>
        /// Request layout is one module byte, a four-byte function id, then that function's
        /// arguments; the reply holds only the encoded return value, e.g. GetEnabled takes no
        /// arguments and its reply is sized by BoolMarshaller.SizeOf of the result.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnValue = null;
            // The module byte is read only to move the reader on to the function id.
            ByteMarshaller.Decode(data.Reader, ch);  //  moduleId
            int functionId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID fId = (FunctionID)functionId;
            switch (fId)
            {
                // The amount is the proxy's accumulated count, so one message can release several
                // references, e.g. a proxy holding 3 sends 3.
                case FunctionID.INTEGRITYCHECK__REMOVE_REF:
                    int remRefAmount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(remRefAmount);
                    // An empty reply buffer is still returned, like the replies for calls without
                    // a result.
                    returnValue = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.INTEGRITYCHECK_SET_ENABLED:
                    bool enable = BoolMarshaller.Decode(data.Reader, ch);
                    // The request is freed once every argument is decoded and before the instance
                    // call, so the buffer is not held while the implementation runs.
                    ch.Free(data);
                    Instance.SetEnabled(enable);
                    int sizeOfReturnValue_INTEGRITYCHECK_SET_ENABLED = 0;
                    returnValue = ch.Allocate(sizeOfReturnValue_INTEGRITYCHECK_SET_ENABLED);
                    break;
                case FunctionID.INTEGRITYCHECK_GET_ENABLED:
                    ch.Free(data);
                    bool resultValue_INTEGRITYCHECK_GET_ENABLED = Instance.GetEnabled();
                    int sizeOfReturnValue_INTEGRITYCHECK_GET_ENABLED = 0;
                    // The size comes from the actual value so the allocation matches exactly what
                    // Encode writes next.
                    sizeOfReturnValue_INTEGRITYCHECK_GET_ENABLED += BoolMarshaller.SizeOf(resultValue_INTEGRITYCHECK_GET_ENABLED);
                    returnValue = ch.Allocate(sizeOfReturnValue_INTEGRITYCHECK_GET_ENABLED);
                    BoolMarshaller.Encode(returnValue.Writer, resultValue_INTEGRITYCHECK_GET_ENABLED, ch);
                    break;
                case FunctionID.INTEGRITYCHECK_IS_LICENSED:
                    ch.Free(data);
                    bool resultValue_INTEGRITYCHECK_IS_LICENSED = Instance.IsLicensed();
                    int sizeOfReturnValue_INTEGRITYCHECK_IS_LICENSED = 0;
                    sizeOfReturnValue_INTEGRITYCHECK_IS_LICENSED += BoolMarshaller.SizeOf(resultValue_INTEGRITYCHECK_IS_LICENSED);
                    returnValue = ch.Allocate(sizeOfReturnValue_INTEGRITYCHECK_IS_LICENSED);
                    BoolMarshaller.Encode(returnValue.Writer, resultValue_INTEGRITYCHECK_IS_LICENSED, ch);
                    break;
                case FunctionID.INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS:
                    ch.Free(data);
                    IntegrityCheckStatus resultValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS = Instance.GetIntegrityCheckStatus();
                    int sizeOfReturnValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS = 0;
                    sizeOfReturnValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS += IntegrityCheckStatusMarshaller.SizeOf(resultValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS);
                    returnValue = ch.Allocate(sizeOfReturnValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS);
                    IntegrityCheckStatusMarshaller.Encode(returnValue.Writer, resultValue_INTEGRITYCHECK_GET_INTEGRITY_CHECK_STATUS, ch);
                    break;
                case FunctionID.INTEGRITYCHECK_DISABLE_ON_NEXT_REBOOT:
                    ch.Free(data);
                    Instance.DisableOnNextReboot();
                    int sizeOfReturnValue_INTEGRITYCHECK_DISABLE_ON_NEXT_REBOOT = 0;
                    returnValue = ch.Allocate(sizeOfReturnValue_INTEGRITYCHECK_DISABLE_ON_NEXT_REBOOT);
                    break;
                default:
                    // Any function id not listed goes to Dus.Fatal with its number; returnValue is
                    // still null at that point.
                    Dus.Fatal("Unsupported method: " + functionId);
                break;
            }
            return returnValue;
        }

        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }

        /// <summary>
        /// Subtracts and returns what remains, e.g. 2 lowered by 2 returns 0; Receive does not call
        /// this itself.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Passes the decrement to the connection handler with this stub and the interface type
        /// instead of changing mReferenceCount here.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IIntegrityCheck));
        }

    }
}

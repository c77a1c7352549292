/*
 * Receives remote IRipunitsResourceProvider calls and forwards them to the wrapped Instance.
 * Receive reads the module byte and function id, then either passes a remove-reference amount to
 * the connection handler or decodes the rip unit id and update list, frees the request and calls
 * SetResourceUpdates. Both paths reply with an empty buffer.
 */
using Ixvera.IFace;
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
    /// Stub class for the IRipunitsResourceProvider interface
    /// </summary>
    internal class RipunitsResourceProviderStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1; DecreaseReferenceCount asserts it stays at zero or above.
        /// </summary>
        private int mReferenceCount = 1;

        internal RipunitsResourceProviderStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IRipunitsResourceProvider instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IRipunitsResourceProvider Instance { get; }

        public int Id { get; }

        public object Key { get; }

        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnValue = null;
            ByteMarshaller.Decode(data.Reader, ch);  //  moduleId
            int functionId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID fId = (FunctionID)functionId;
            switch (fId)
            {
                case FunctionID.RIPUNITSRESOURCEPROVIDER__REMOVE_REF:
                    int remRefAmount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(remRefAmount);
                    returnValue = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.RIPUNITSRESOURCEPROVIDER_SET_RESOURCE_UPDATES:
                    string ripUnitId = StringMarshaller.Decode(data.Reader, ch);
                    // Arguments are decoded in the order the proxy encoded them: the string first,
                    // then the update list.
                    List<ResourceUpdate> update = ResourceUpdatesMarshaller.Decode(data.Reader, ch, mBrokers);
                    // Freed only after both arguments are read out and before the instance call
                    // runs.
                    ch.Free(data);
                    Instance.SetResourceUpdates(ripUnitId, update);
                    int sizeOfReturnValue_RIPUNITSRESOURCEPROVIDER_SET_RESOURCE_UPDATES = 0;
                    returnValue = ch.Allocate(sizeOfReturnValue_RIPUNITSRESOURCEPROVIDER_SET_RESOURCE_UPDATES);
                    break;
                default:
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
        /// Returns the remaining count, e.g. 3 lowered by 3 gives 0; a larger amount trips the
        /// assertion.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        /// <summary>
        /// Delegates to the connection handler with this stub and the interface type rather than
        /// changing the count directly.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IRipunitsResourceProvider));
        }

    }
}

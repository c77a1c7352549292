/*
 * Serves remote calls to one local ITestSmartCardReplyHandler. Receive skips the module id byte,
 * reads the function id, and either lowers the reference count or decodes the result list and
 * passes it to Done. It returns a zero-length reply in both cases. The reference count starts at
 * 1, and remove-ref amounts are handed to the connection together with the interface type.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Dus;
    using Ixvera.Proglibs.Ipc2;
    using System.Collections.Generic;

    internal class TestSmartCardReplyHandlerStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        private int mReferenceCount = 1;

        internal TestSmartCardReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestSmartCardReplyHandler instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal ITestSmartCardReplyHandler Instance { get; }

        public int Id { get; }

        public object Key { get; }

        public bool LogCall(int methodId)
        {
            // Every call to this interface is logged, whatever the method id.
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnValue = null;

            // The module id byte is read and dropped to reach the function id.
            ByteMarshaller.Decode(data.Reader, ch);
            int iidAsInt = IntMarshaller.Decode(data.Reader, ch);
            FunctionID iid = (FunctionID)iidAsInt;
            switch (iid)
            {
                case FunctionID.TESTSMARTCARDREPLYHANDLER__REMOVE_REF:
                {
                    // The amount equals the reference count the proxy held when it released.
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(amount);

                    returnValue = ch.Allocate(0);

                    ch.Free(data);
                    break;
                }
                case FunctionID.TESTSMARTCARDREPLYHANDLER_DONE:
                {
					// The list is fully decoded before data is freed, because it is read from that
					// buffer.
					List<SmartCardTestResult> result = SmartCardTestResultListMarshaller.Decode( data.Reader, ch, mBrokers );
                    ch.Free( data );

					Instance.Done( result );
                    int totalSize = 0;
                    returnValue = ch.Allocate( totalSize );
                    break;
                }
                default:
                    // Any function id other than remove-ref or Done ends here.
                    Dus.Fatal("Unsupported method: " + iidAsInt);
                    break;
            }
            return returnValue;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        public int DecreaseReferenceCount(int amount)
        {
            // The value is returned after the subtraction, for example 1 minus 1 gives 0. An
            // amount larger than the count fails the assert.
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked( int amount )
        {
            // Delegates to the connection with this stub and its interface type instead of
            // changing the count directly.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(ITestSmartCardReplyHandler));
        }
    }
}

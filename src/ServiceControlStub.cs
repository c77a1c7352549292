/*
 * Dispatches incoming calls to one local service-control object on the server side of a
 * connection. Receive skips the module byte, reads the function id and handles one of two
 * requests. A release lowers the reference count through the connection handler. A registration
 * decodes the name and observer, calls the wrapped instance, and encodes the returned service into
 * a reply sized for it. The count starts at one and must not fall below zero.
 */
namespace Ixvera.IFace.Cosi
{
    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ServiceControlStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// References held by proxies; starts at one and drops by each amount a remove-ref message
        /// carries.
        /// </summary>
        private int mReferenceCount = 1;

        internal IServiceControl Instance { get; }
        public int Id { get; }
        public object Key { get; }

        internal ServiceControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
                                         IServiceControl instance)
        {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// Every method id is reported as one to log.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream sendingBytes = null;

            // The module byte is read only to move past it; the stub id the proxy sent first is
            // already consumed before Receive.
            ByteMarshaller.Decode(data.Reader, ch);    // Module ID
            int methodId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                case FunctionID.SERVICECONTROL__REMOVE_REF:
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    // The decrease goes through the connection handler rather than straight to the
                    // field.
                    DecreaseReferenceCountLocked(amount);
                    // An empty reply acknowledges the release.
                    sendingBytes = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.SERVICECONTROL_REGISTER_SERVICE:
                    // Arguments are read in the order the proxy wrote them: the name first, then
                    // the observer.
                    string serviceName = StringMarshaller.Decode(data.Reader, ch);
                    IServiceObserver observer = ServiceObserverMarshaller.Decode(data.Reader, ch, mBrokers);
                    
                    // Freed only after both arguments are decoded, since they are read from this
                    // buffer.
                    ch.Free(data);
                    
                    IService result_0000 = Instance.RegisterService(serviceName, observer);
                    
                    int bytesToMarshal_0000 = 0; 

                    // The service's encoded size is measured first so the reply buffer is
                    // allocated exactly.
                    bytesToMarshal_0000 += ServiceMarshaller.SizeOf(result_0000);
                    sendingBytes = ch.Allocate(bytesToMarshal_0000);
                    ServiceMarshaller.Encode(sendingBytes.Writer, result_0000, ch, mBrokers);
                    break;

                default:
                    // Any other function id is fatal; the reply stays null in that case.
                    Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ServiceControlStub.cs", 90, "Receive");
                    break;
            }
            
            return sendingBytes;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            // Example: a count of 2 released by 2 leaves 0, which is returned; a larger amount
            // would go negative and trip the assert.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ServiceControlStub.cs", 108, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Passes this stub, the amount and the interface type to the connection handler, which
            // applies the decrease.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IServiceControl));
        }
    }
}

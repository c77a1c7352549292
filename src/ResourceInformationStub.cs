/*
 * Serves calls that arrive for one local resource-information object on the server side of a
 * connection. Receive reads the module byte and a function id and then takes one of two paths. On
 * a release it lowers the reference count by the amount the proxy sent. On a query it runs the
 * wrapped instance and marshals the returned list into a reply buffer sized for it.
 * DecreaseReferenceCount reports how many references remain after a release.
 */
namespace Ixvera.IFace.Cosi
{
    using System.Collections.Generic;

    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class ResourceInformationStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Proxy-held references to this stub; starts at one and drops by the amount carried in
        /// each remove-ref message.
        /// </summary>
        private int mReferenceCount = 1;

        internal IResourceInformation Instance { get; }
        public int Id { get; }
        public object Key { get; }

        internal ResourceInformationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
                                         IResourceInformation instance)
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

            // Reading begins at the module byte, which is skipped, so the stub id the proxy writes
            // first has already been consumed before Receive runs.
            ByteMarshaller.Decode(data.Reader, ch);    // Module ID
            int methodId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                case FunctionID.RESOURCEINFORMATION__REMOVE_REF:
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    // Routed through the connection handler rather than changing the count here.
                    DecreaseReferenceCountLocked(amount);
                    // A zero-length reply is enough to acknowledge a release.
                    sendingBytes = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.RESOURCEINFORMATION_GET_RESOURCE_INFO:
                    // There are no arguments to read, so the request buffer is freed before the
                    // instance is called.
                    ch.Free(data);

                    List<ResourceInfo> result_0000 = Instance.GetResourceInfo();
                    
                    int bytesToMarshal_0000 = 0; 

                    // Measures the list first so the reply buffer is allocated at exactly the size
                    // the encoder fills.
                    bytesToMarshal_0000 += ResourceInfoListMarshaller.SizeOf(result_0000);
                    sendingBytes = ch.Allocate(bytesToMarshal_0000);
                    ResourceInfoListMarshaller.Encode(sendingBytes.Writer, result_0000, ch, mBrokers);
                    break;

                default:
                    // An unknown function id is fatal; sendingBytes would otherwise stay null.
                    Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ResourceInformationStub.cs", 86, "Receive");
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
            // Example: a count of 3 released by 3 returns 0; released by 4 it would reach -1 and
            // trip the assert.
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\ResourceInformationStub.cs", 104, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Hands this stub, the amount and its interface type to the connection handler, which
            // applies the decrease.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IResourceInformation));
        }
    }
}

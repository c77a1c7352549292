using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    /* stub instance */

    // This class provides IPC communication interface for
    // a cosi.UsbDriveNotifications instance.
    internal class UsbDriveNotificationsStub : IStub
    {

        byte mModuleId;  // ipc module id
        ConnectionHandler mConnection; // module connection
        IInterfaceBrokers mBrokers; // brokers used for brokeringg interfce instances
        int mReferenceCount = 1; // outside reference count
        // initialize stub for an instance
        internal UsbDriveNotificationsStub(object key, int id, ConnectionHandler ch,
                IInterfaceBrokers brokers, IUsbDriveNotifications instance)
        {
            // The module id is looked up once here and is unused by Receive, which reads the id
            // off the wire instead.
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        internal IUsbDriveNotifications Instance { get; }

        // id of the stub
        public int Id { get; }
        // key to stub's instance in the local cache
        public object Key { get; }

        // log this function call
        public bool LogCall(int methodId) => true;


        // process received IPC data
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream response = null;

            // The stub id has already been consumed by the caller, so the stream starts at the
            // module byte, then the function id.
            int moduleId = ByteMarshaller.Decode(data.Reader, ch);
            int functionId = IntMarshaller.Decode(data.Reader, ch);
            switch ((FunctionID) functionId)
            {
            case FunctionID.USBDRIVENOTIFICATIONS__REMOVE_REF:
                {
                    // The amount is the proxy's whole reference count, sent in one message when
                    // the proxy is released.
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    // Goes through the connection so the count change and any removal of the stub
                    // happen under its control.
                    DecreaseReferenceCountLocked(amount);

                    // An empty reply is still sent because the proxy waits synchronously for a
                    // response.
                    response = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
            case FunctionID.USBDRIVENOTIFICATIONS_NOTIFY_USB_DRIVES_CHANGED:
                {
                    // No arguments to decode, so the request buffer can be freed at once.
                    ch.Free(data);
                    Instance.NotifyUsbDrivesChanged();

                    int expectedSize = 0;
                    response = ch.Allocate(expectedSize);
                    break;
                }
            default:
                // Any function id not handled here is treated as a protocol mismatch and is fatal.
                Dus.Fatal("Unsupported method: " + functionId);
                break;
            }

            return response;
        }

        // increase reference count
        public void IncreaseReferenceCount()
        {
            ++mReferenceCount;
        }

        // decrease reference count
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;

            // A count below zero means more releases arrived than references handed out.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        // decrease reference count while locked
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, 
                typeof(IUsbDriveNotifications));
        }
    }
}

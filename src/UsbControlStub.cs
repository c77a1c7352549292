/*
 * Dispatches incoming calls to one local USB-control object on the server side of a connection.
 * Receive skips the module byte, reads the function id and handles either a release of proxy
 * references or one of five USB operations. Each operation decodes its arguments from the request,
 * frees the request and calls the wrapped instance. It then sizes a reply buffer from the result
 * and encodes the result into it. The reference count starts at one and must not go below zero.
 */
namespace Ixvera.IFace.Cosi
{
    using System.Collections.Generic;

    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class UsbControlStub : IStub
    {
        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// References held by proxies; starts at one and drops by the amount in each remove-ref
        /// message.
        /// </summary>
        private int mReferenceCount = 1;

        internal IUsbControl Instance { get; }
        public int Id { get; }
        public object Key { get; }

        internal UsbControlStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers,
                                         IUsbControl instance)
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

            // The module byte is read only to move past it; the stub id the proxy wrote first is
            // consumed before Receive.
            ByteMarshaller.Decode(data.Reader, ch);    // Module ID
            int methodId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                case FunctionID.USBCONTROL__REMOVE_REF:
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    // The decrease goes through the connection handler rather than straight to the
                    // field.
                    DecreaseReferenceCountLocked(amount);
                    // An empty reply acknowledges the release.
                    sendingBytes = ch.Allocate(0);
                    ch.Free(data);
                    break;
                case FunctionID.USBCONTROL_GET_USB_DRIVES:
                    // Nothing to decode, so the request buffer is freed before the instance runs.
                    ch.Free(data);
                    
                    List<string> result_0000 = Instance.GetUsbDrives();
                    
                    int bytesToMarshal_0000 = 0; 

                    // The list is measured first so the reply buffer matches what the encoder
                    // writes.
                    bytesToMarshal_0000 += StringListMarshaller.SizeOf(result_0000);
                    sendingBytes = ch.Allocate(bytesToMarshal_0000);
                    StringListMarshaller.Encode(sendingBytes.Writer, result_0000, ch, mBrokers);
                    break;

                case FunctionID.USBCONTROL_GET_USB_DRIVE_STATUS:
                    // Decoded before the request is freed, since it is read from that buffer.
                    string drive = StringMarshaller.Decode(data.Reader, ch);
                    
                    ch.Free(data);
                    
                    UsbStatus result_0001 = Instance.GetUsbDriveStatus(drive);
                    
                    int bytesToMarshal_0001 = 0; 

                    // The size comes from the status value itself, and the encoder fills exactly
                    // that buffer.
                    bytesToMarshal_0001 += UsbStatusMarshaller.SizeOf(result_0001);
                    sendingBytes = ch.Allocate(bytesToMarshal_0001);
                    UsbStatusMarshaller.Encode(sendingBytes.Writer, result_0001, ch);
                    break;

                case FunctionID.USBCONTROL_EJECT_USB_DRIVE:
                    // Named with a suffix because all switch sections share one scope, where a
                    // second local named drive isn't allowed; the result variables are numbered
                    // for the same reason.
                    string drive_1 = StringMarshaller.Decode(data.Reader, ch);
                    
                    // Freed only after the drive string has been read from it.
                    ch.Free(data);
                    
                    UsbEjectStatus result_0002 = Instance.EjectUsbDrive(drive_1);
                    
                    int bytesToMarshal_0002 = 0; 

                    // The reply is sized for the eject status before it is encoded.
                    bytesToMarshal_0002 += UsbEjectStatusMarshaller.SizeOf(result_0002);
                    sendingBytes = ch.Allocate(bytesToMarshal_0002);
                    UsbEjectStatusMarshaller.Encode(sendingBytes.Writer, result_0002, ch);
                    break;

                case FunctionID.USBCONTROL_SET_USB_STORAGE_DEVICES_ENABLED:
                    // The flag is read before the request buffer is freed.
                    bool isEnabled = BoolMarshaller.Decode(data.Reader, ch);
                    
                    ch.Free(data);
                    
                    bool result_0003 = Instance.SetUsbStorageDevicesEnabled(isEnabled);
                    
                    int bytesToMarshal_0003 = 0; 

                    // Sized from the returned bool, not from the flag that was sent.
                    bytesToMarshal_0003 += BoolMarshaller.SizeOf(result_0003);
                    sendingBytes = ch.Allocate(bytesToMarshal_0003);
                    BoolMarshaller.Encode(sendingBytes.Writer, result_0003, ch);
                    break;

                case FunctionID.USBCONTROL_GET_USB_STORAGE_DEVICES_ENABLED:
                    // This call takes no arguments, so the request is freed straight away.
                    ch.Free(data);

                    bool result_0004 = Instance.GetUsbStorageDevicesEnabled();
                    
                    int bytesToMarshal_0004 = 0; 

                    bytesToMarshal_0004 += BoolMarshaller.SizeOf(result_0004);
                    sendingBytes = ch.Allocate(bytesToMarshal_0004);
                    BoolMarshaller.Encode(sendingBytes.Writer, result_0004, ch);
                    break;

                default:
                    // An unknown function id is fatal, and the reply would otherwise stay null.
                    Dus.Fatal("Unsupported method: " + methodId, "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlStub.cs", 163, "Receive");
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
            // Example: a count of 3 released by 1 returns 2; a release larger than the count would
            // go negative and trip the assert.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlStub.cs", 181, "DecreaseReferenceCount");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount)
        {
            // Passes this stub, the amount and the interface type to the connection handler, which
            // applies the decrease.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IUsbControl));
        }
    }
}

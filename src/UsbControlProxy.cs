/*
 * Stands in on the client side for a remote USB-control object addressed by its stub id. Every
 * call follows the same path. It writes the stub id, the module byte and a function id, adds any
 * arguments, and sends the message. It then asserts that a reply arrived and decodes the result
 * before freeing the reply. Five operations use this path: listing drives, querying or ejecting
 * one drive, and setting or reading whether storage devices are enabled. References held on the
 * stub are counted locally from one. ReleaseReferences, called directly or by the finalizer,
 * returns them all in one remove-ref message and unregisters the proxy.
 */
namespace Ixvera.IFace.Cosi
{
    using System;
    using System.Collections.Generic;

    using Ixvera.Proglibs.Ipc2;
    using Ixvera.Proglibs.Dus;

    internal class UsbControlProxy : IUsbControl, IProxy
    {
        /// <summary>
        /// Set once references are released, so the finalizer doesn't send a second remove-ref.
        /// </summary>
        private bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Module byte for "cosi", looked up once and put into every outgoing message.
        /// </summary>
        private byte mModuleId;
        /// <summary>
        /// Starts at one; each IncreaseReferenceCount adds a reference that the release later
        /// returns.
        /// </summary>
        private int mReferenceCount = 1;

        public int StubId { get; }

        internal UsbControlProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }

        // Do not make this method public. We don't want the interface pointer to be deleted before it has faded out of all DUS-objects
        ~UsbControlProxy()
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
            // Marked before sending, so even a throwing send below keeps the finalizer from trying
            // again.
            mDisposed = true;
            // With no connection nothing can be sent, but the proxy is still removed from the
            // handler below.
            if (mConnectionHandler.IsConnected)
            {
                // Stub id, module byte, function id and count: 4 + 1 + 4 + 4 = 13 bytes.
                const int messageSize = sizeof(System.Int32) + sizeof(System.Byte) + sizeof(System.Int32) + sizeof(int);
                ByteStream message = mConnectionHandler.Allocate(messageSize);
                IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL__REMOVE_REF, mConnectionHandler);
                // The full count goes out in one message; after two increments the stub is lowered
                // by 3.
                IntMarshaller.Encode(message.Writer, mReferenceCount, mConnectionHandler);
                ByteStream reply = mConnectionHandler.Send(message, true);
                // A release reply carries no data and is only freed.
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

        
#pragma warning disable 108 // "The member 'UsbControl.GetUsbDrives()' hides the inherited member 'XXX IUsbControl.GetUsbDrives()'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public List<string> GetUsbDrives()
#pragma warning restore 108
        {
            // Header only, 4 + 1 + 4 = 9 bytes, since listing drives takes no arguments.
            const int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL_GET_USB_DRIVES, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // A null reply means the connection was lost during the call, and the list can't be
            // decoded without it.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsbControl.GetUsbDrives' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlProxy.cs", 93, "GetUsbDrives");
            
            // Read before the reply is freed, because the reader works on that buffer.
            List<string> ret0 = StringListMarshaller.Decode(reply.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(reply);
            // Keeps this proxy reachable until the reply is handled, so its finalizer can't
            // release the stub during the call.
            GC.KeepAlive(this);
            
            return ret0;
        }

        
#pragma warning disable 108 // "The member 'UsbControl.GetUsbDriveStatus(XXX)' hides the inherited member 'XXX IUsbControl.GetUsbDriveStatus(XXX)'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public UsbStatus GetUsbDriveStatus(string drive)
#pragma warning restore 108
        {
            // The 9-byte header grows by the encoded size of the drive string.
            int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            messageSize += StringMarshaller.SizeOf(drive);

            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL_GET_USB_DRIVE_STATUS, mConnectionHandler);
            // The drive string is the only argument and follows the header directly.
            StringMarshaller.Encode(message.Writer, drive, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // The status can only be decoded from a reply that arrived.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsbControl.GetUsbDriveStatus' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlProxy.cs", 114, "GetUsbDriveStatus");
            
            // The status is decoded without the brokers, since it carries no interface reference.
            UsbStatus ret0 = UsbStatusMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            GC.KeepAlive(this);
            
            return ret0;
        }

        
#pragma warning disable 108 // "The member 'UsbControl.EjectUsbDrive(XXX)' hides the inherited member 'XXX IUsbControl.EjectUsbDrive(XXX)'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public UsbEjectStatus EjectUsbDrive(string drive)
#pragma warning restore 108
        {
            // Same layout as the status query: the 9-byte header plus the encoded drive string.
            int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            messageSize += StringMarshaller.SizeOf(drive);

            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            // Differs from the status query only in this function id, which decides what the stub
            // does with the drive.
            IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL_EJECT_USB_DRIVE, mConnectionHandler);
            StringMarshaller.Encode(message.Writer, drive, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // A lost connection leaves no eject result to decode.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsbControl.EjectUsbDrive' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlProxy.cs", 135, "EjectUsbDrive");
            
            UsbEjectStatus ret0 = UsbEjectStatusMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            // Holds the proxy alive until the eject result has been read.
            GC.KeepAlive(this);
            
            return ret0;
        }

        
#pragma warning disable 108 // "The member 'UsbControl.SetUsbStorageDevicesEnabled(XXX)' hides the inherited member 'XXX IUsbControl.SetUsbStorageDevicesEnabled(XXX)'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public bool SetUsbStorageDevicesEnabled(bool isEnabled)
#pragma warning restore 108
        {
            // The header plus the encoded size of the flag, as reported by the bool marshaller.
            int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            messageSize += BoolMarshaller.SizeOf(isEnabled);

            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL_SET_USB_STORAGE_DEVICES_ENABLED, mConnectionHandler);
            // The flag is the single argument and follows the header.
            BoolMarshaller.Encode(message.Writer, isEnabled, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsbControl.SetUsbStorageDevicesEnabled' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlProxy.cs", 156, "SetUsbStorageDevicesEnabled");
            
            // The bool the stub returns is decoded from the reply.
            bool ret0 = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            // Keeps the proxy alive until the stub's answer has been read.
            GC.KeepAlive(this);
            
            return ret0;
        }

        
#pragma warning disable 108 // "The member 'UsbControl.GetUsbStorageDevicesEnabled()' hides the inherited member 'XXX IUsbControl.GetUsbStorageDevicesEnabled()'. Use the new keyword if hiding was intended."
        /// <inheritdoc/>
        public bool GetUsbStorageDevicesEnabled()
#pragma warning restore 108
        {
            // Header only, 4 + 1 + 4 = 9 bytes; reading the setting takes no arguments.
            const int messageSize = sizeof(int)     // StubId
                                  + sizeof(byte)    // ModuleId
                                  + sizeof(int);    // MethodId
            ByteStream message = mConnectionHandler.Allocate(messageSize);
            IntMarshaller.Encode(message.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(message.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(message.Writer, (int)FunctionID.USBCONTROL_GET_USB_STORAGE_DEVICES_ENABLED, mConnectionHandler);

            ByteStream reply = mConnectionHandler.Send(message, true);

            // Without a reply there is no flag to decode.
            Dus.Assert(reply != null, "The connection was lost unexpectedly during method call but 'UsbControl.GetUsbStorageDevicesEnabled' has a return value or out params!", "DUS", "C:\\agent01\\_work\\5\\b\\Release_Win32\\interfaces\\InterMediates\\cosi.ifcodegen\\generated\\cs2\\cosi\\csharp2\\src\\UsbControlProxy.cs", 175, "GetUsbStorageDevicesEnabled");
            
            // The enabled flag is read from the reply before the reply is freed.
            bool ret0 = BoolMarshaller.Decode(reply.Reader, mConnectionHandler);
            mConnectionHandler.Free(reply);
            GC.KeepAlive(this);
            
            return ret0;
        }
    }
}

/*
 * Carries IPortControl calls across the IPC connection. PortControlMarshaller turns a reference
 * into a 4-byte stub id and back. On the client, PortControlProxy implements the interface by
 * writing a request (stub id, module id, function id, then encoded arguments), sending it and
 * reading the reply. On the server, PortControlStub decodes the function id, calls the real
 * instance and encodes any result. The two sides also share a reference count: the proxy tallies
 * its references and returns the whole tally in one REMOVE_REF request when it is released or
 * finalized.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi {
public static class PortControlMarshaller {
    public static int SizeOf(Ixvera.IFace.Cosi.IPortControl value) {
        // Constant, because Encode writes one Int32 id whatever the object is.
        return 4;
    }

    public static void Encode(System.IO.BinaryWriter toSend, Ixvera.IFace.Cosi.IPortControl portControl, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        // On the client the object must implement IProxy; otherwise the as-cast yields null and
        // reading StubId throws NullReferenceException.
        if (!ch.IsServer) {
            var proxy = portControl as Ixvera.Proglibs.Ipc2.IProxy;
            toSend.Write(proxy.StubId);
        } else {
            // The server registers the object itself as the stub key, with the lambda supplying
            // the broker's stub factory, and sends that stub's id.
            var stub = ch.GetOrCreateStub(portControl, typeof(Ixvera.IFace.Cosi.IPortControl), (key, id, handler) => brokers.Cosi.MakePortControlStub(key, id, handler, brokers, portControl));
            toSend.Write(stub.Id);
        }
    }
    public static Ixvera.IFace.Cosi.IPortControl Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        Ixvera.IFace.Cosi.IPortControl portControl = null;
        int stubId = data.ReadInt32();
        if (!ch.IsServer) {
            // The client gets or builds a proxy for the id through the broker factory; the as-cast
            // yields null if the returned object is not an IPortControl.
            portControl = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakePortControlProxy(id, handler, brokers)) as Ixvera.IFace.Cosi.IPortControl;
        } else {
            // The server maps the id back to its own stub and asks the broker for the instance
            // that stub wraps.
            var stub = ch.GetStub(stubId);
            portControl = brokers.Cosi.GetPortControlInstance(stub);
        }
        return portControl;
    }
} // class PortControlMarshaller

    internal class PortControlProxy : Ixvera.IFace.Cosi.IPortControl, Ixvera.Proglibs.Ipc2.IProxy {
        public int StubId { get; }
        private bool mDisposed;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly Ixvera.IFace.Cosi.IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 for the reference this proxy was created with; ReleaseReferences sends the
        /// final value to the stub as the amount to drop.
        /// </summary>
        private int mReferenceCount = 1;
        /// <summary>
        /// Looked up once for the "cosi" module and written right after the stub id in every
        /// request.
        /// </summary>
        private Byte mModuleId;
        internal PortControlProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }
        /// <summary>
        /// Covers proxies that were never released explicitly. Exceptions are swallowed because an
        /// exception escaping a finalizer terminates the process.
        /// </summary>
        ~PortControlProxy() {
            try {
                if(!mDisposed) {
                    ReleaseReferences();
                }
            } catch(Exception) {
            }
        }

        public void ReleaseReferences() {
            // Set before anything else, so a later finalizer run skips a second release even if
            // the send below throws.
            mDisposed = true;
            // Without a connection the stub cannot be told, but the proxy is still removed from
            // the handler below.
            if(mConnectionHandler.IsConnected) {
                // The usual header (function id, stub id, module byte) plus one extra int that
                // carries the reference count.
                Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(sizeof(FunctionID) + sizeof(int) + sizeof(int) + sizeof(Byte));
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.PORTCONTROL__REMOVE_REF, mConnectionHandler);
                // Sends the whole tally at once; for example, a proxy incremented twice holds 3,
                // so the stub drops three references in one message.
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(recStream);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount() {
            // Locked so that concurrent increments are not lost.
            lock(this) {
                mReferenceCount++;
            }
        }
        /**
         * Enable a port.
         */
        public void EnablePort(Ixvera.IFace.Cosi.PortSettings port) {
            // Header size for the function id, stub id and module byte; the encoded PortSettings
            // size is added next so Allocate receives the full request length.
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            stream_size += Ixvera.IFace.Cosi.PortSettingsMarshaller.SizeOf(port);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.PORTCONTROL_ENABLE_PORT, mConnectionHandler);
            Ixvera.IFace.Cosi.PortSettingsMarshaller.Encode(stream.Writer, port, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(recStream);
            // Keeps the proxy reachable until the reply has arrived, so the finalizer cannot send
            // REMOVE_REF while this call is still under way.
            GC.KeepAlive(this);
        }
        /**
         * Disable a port.
         */
        public void DisablePort(Ixvera.IFace.Cosi.PortSettings port) {
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            stream_size += Ixvera.IFace.Cosi.PortSettingsMarshaller.SizeOf(port);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.PORTCONTROL_DISABLE_PORT, mConnectionHandler);
            Ixvera.IFace.Cosi.PortSettingsMarshaller.Encode(stream.Writer, port, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(recStream);
            GC.KeepAlive(this);
        }
        /**
         * Get the current port configuration.
         */
        public System.Collections.Generic.List<Ixvera.IFace.Cosi.PortSettings> GetPorts() {
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.PORTCONTROL_GET_PORTS, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            // A null reply means the connection dropped, which is asserted here because there is a
            // result to decode.
            Ixvera.Proglibs.Dus.Dus.Assert(recStream != null, @"The connection was lost unexpectedly during method call but 'PortControl.GetPorts' has a return value or out params!");
            System.Collections.Generic.List<Ixvera.IFace.Cosi.PortSettings> er = Ixvera.IFace.Cosi.PortListMarshaller.Decode(recStream.Reader, mConnectionHandler, mBrokers);
            mConnectionHandler.Free(recStream);
            GC.KeepAlive(this);
            return er;
        }
    } // class PortControlProxy

    /// <summary>
    /// Server-side dispatcher that holds the real IPortControl and counts the proxy references that
    /// point at it.
    /// </summary>
    internal class PortControlStub : Ixvera.Proglibs.Ipc2.IStub {
        public int Id { get; }
        internal Ixvera.IFace.Cosi.IPortControl Instance { get; }
        public object Key { get; }
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly Ixvera.IFace.Cosi.IInterfaceBrokers mBrokers;
        internal PortControlStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers, Ixvera.IFace.Cosi.IPortControl instance) {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }
        /// <summary>
        /// Reports true for every method id, so no call of this interface is excluded.
        /// </summary>
        public bool LogCall(int methodId) { return true; }
        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch) {
            Ixvera.Proglibs.Ipc2.ByteStream er = null;
            // Reading begins at the module byte because the stub id, which the proxy writes first,
            // has already been consumed before Receive is called.
            Byte module_id = Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int func_id = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            var fid = (FunctionID) func_id;
            switch(fid) {
            case FunctionID.PORTCONTROL__REMOVE_REF:
            {
                // The amount is the proxy's entire tally, sent by ReleaseReferences.
                int amount = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                DecreaseReferenceCountLocked(amount);
                // An empty reply is still returned, so the proxy's send receives an answer.
                er = ch.Allocate(0);
                ch.Free(data);
                break;
            }
            case FunctionID.PORTCONTROL_ENABLE_PORT:
            {
                Ixvera.IFace.Cosi.PortSettings port = Ixvera.IFace.Cosi.PortSettingsMarshaller.Decode(data.Reader, ch, mBrokers);
                // Arguments are decoded from the request before its buffer is freed, and the
                // buffer is released before the call on the instance runs.
                ch.Free(data);
                Instance.EnablePort(port);
                int retSize = 0;
                er = ch.Allocate(retSize);
                break;
            }
            case FunctionID.PORTCONTROL_DISABLE_PORT:
            {
                Ixvera.IFace.Cosi.PortSettings port = Ixvera.IFace.Cosi.PortSettingsMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);
                Instance.DisablePort(port);
                int retSize = 0;
                er = ch.Allocate(retSize);
                break;
            }
            case FunctionID.PORTCONTROL_GET_PORTS:
            {
                ch.Free(data);
                System.Collections.Generic.List<Ixvera.IFace.Cosi.PortSettings> __getPorts_out_ = Instance.GetPorts();
                int retSize = 0;
                // The reply is sized from the returned list before allocation, so that
                // PortListMarshaller.Encode fits into the buffer.
                retSize += Ixvera.IFace.Cosi.PortListMarshaller.SizeOf(__getPorts_out_);
                er = ch.Allocate(retSize);
                Ixvera.IFace.Cosi.PortListMarshaller.Encode(er.Writer, __getPorts_out_, ch, mBrokers);
                break;
            }
            default:
                // An unknown function id is fatal, and er stays null.
                Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + func_id);
                break;
            }
            return er;
        }
        public void IncreaseReferenceCount() {
            mReferenceCount++;
        }
        public int DecreaseReferenceCount(int amount) {
            mReferenceCount -= amount;
            // For example, a count of 2 with an amount of 3 gives -1 and trips the assertion;
            // otherwise the remaining count goes back to the caller.
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount) {
            // Routes the decrease through the connection handler, which receives the interface
            // type, instead of changing mReferenceCount here.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Cosi.IPortControl));
        }
    } // class PortControlStub
}

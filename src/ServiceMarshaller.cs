/*
 * Carries IService calls across the IPC connection. ServiceMarshaller maps references to 4-byte
 * stub ids and back. On the client, ServiceProxy turns each call into a request of stub id, module
 * id, function id and arguments. On the server, ServiceStub decodes the function id and invokes
 * the real service. None of these calls return data, so every successful reply is empty.
 * Unregister also carries an IServiceObserver argument, encoded by ServiceObserverMarshaller. The
 * proxy hands its reference tally back to the stub in one REMOVE_REF request when released or
 * finalized.
 */
using System;
using System.IO;

namespace Ixvera.IFace.Cosi {
public static class ServiceMarshaller {
    public static int SizeOf(Ixvera.IFace.Cosi.IService value) {
        // Always 4, the size of the Int32 stub id that Encode writes.
        return 4;
    }

    public static void Encode(System.IO.BinaryWriter toSend, Ixvera.IFace.Cosi.IService service, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        if (!ch.IsServer) {
            // The client only ever sends an id its proxy already holds; a value that is not an
            // IProxy leaves proxy null, and the next line then throws.
            var proxy = service as Ixvera.Proglibs.Ipc2.IProxy;
            toSend.Write(proxy.StubId);
        } else {
            // The server keys the stub on the service object and builds it with the broker factory
            // given in the lambda.
            var stub = ch.GetOrCreateStub(service, typeof(Ixvera.IFace.Cosi.IService), (key, id, handler) => brokers.Cosi.MakeServiceStub(key, id, handler, brokers, service));
            toSend.Write(stub.Id);
        }
    }
    public static Ixvera.IFace.Cosi.IService Decode(System.IO.BinaryReader data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
        Ixvera.IFace.Cosi.IService service = null;
        int stubId = data.ReadInt32();
        if (!ch.IsServer) {
            // The as-cast returns null if the proxy from the handler does not implement IService.
            service = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeServiceProxy(id, handler, brokers)) as Ixvera.IFace.Cosi.IService;
        } else {
            var stub = ch.GetStub(stubId);
            // Resolves the stub id to the server-side service instance that the stub wraps.
            service = brokers.Cosi.GetServiceInstance(stub);
        }
        return service;
    }
} // class ServiceMarshaller

    /// <summary>
    /// Client-side IService whose calls each send one request to the stub named by StubId and then
    /// free the reply.
    /// </summary>
    internal class ServiceProxy : Ixvera.IFace.Cosi.IService, Ixvera.Proglibs.Ipc2.IProxy {
        public int StubId { get; }
        private bool mDisposed;
        private Ixvera.Proglibs.Ipc2.ConnectionHandler mConnectionHandler;
        private readonly Ixvera.IFace.Cosi.IInterfaceBrokers mBrokers;
        /// <summary>
        /// Begins at 1 for the creating reference and is sent whole as the REMOVE_REF amount.
        /// </summary>
        private int mReferenceCount = 1;
        private Byte mModuleId;
        internal ServiceProxy(int stubId, Ixvera.Proglibs.Ipc2.ConnectionHandler connectionHandler, Ixvera.IFace.Cosi.IInterfaceBrokers brokers) {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("cosi");
        }
        /// <summary>
        /// Releases remote references the owner never released, and ignores any failure because an
        /// exception thrown from a finalizer would bring the process down.
        /// </summary>
        ~ServiceProxy() {
            try {
                if(!mDisposed) {
                    ReleaseReferences();
                }
            } catch(Exception) {
            }
        }

        public void ReleaseReferences() {
            // Marked first so the finalizer does not release a second time, even if sending fails.
            mDisposed = true;
            if(mConnectionHandler.IsConnected) {
                // One int more than a plain call, to hold the reference count sent below.
                Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(sizeof(FunctionID) + sizeof(int) + sizeof(int) + sizeof(Byte));
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVICE__REMOVE_REF, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, mReferenceCount, mConnectionHandler);
                Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
                mConnectionHandler.Free(recStream);
            }
            // Runs whether or not the connection is still up, so the handler forgets this proxy in
            // either case.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount() {
            // Guards the increment against concurrent callers.
            lock(this) {
                mReferenceCount++;
            }
        }
        /**
         * Starts the service.
         * 
         * See also StopService.
         */
        public void StartService() {
            // No arguments, so the request is only the function id, stub id and module byte.
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVICE_START_SERVICE, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(recStream);
            // Keeps this proxy alive through the round trip, so finalization cannot release the
            // remote reference mid-call.
            GC.KeepAlive(this);
        }
        /**
         * Stops the service.
         * 
         * See also StartService.
         */
        public void StopService() {
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVICE_STOP_SERVICE, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(recStream);
            GC.KeepAlive(this);
        }
        /**
         * Remove an observer from the collection of the observing components .
         */
        public void Unregister(Ixvera.IFace.Cosi.IServiceObserver observer) {
            int stream_size = sizeof(FunctionID) + sizeof(int) + sizeof(Byte);
            // Adds the observer's encoded size so the allocated request holds the whole argument.
            stream_size += Ixvera.IFace.Cosi.ServiceObserverMarshaller.SizeOf(observer);
            Ixvera.Proglibs.Ipc2.ByteStream stream = mConnectionHandler.Allocate(stream_size);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, StubId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.ByteMarshaller.Encode(stream.Writer, mModuleId, mConnectionHandler);
            Ixvera.Proglibs.Ipc2.IntMarshaller.Encode(stream.Writer, (int) FunctionID.SERVICE_UNREGISTER, mConnectionHandler);
            Ixvera.IFace.Cosi.ServiceObserverMarshaller.Encode(stream.Writer, observer, mConnectionHandler, mBrokers);
            Ixvera.Proglibs.Ipc2.ByteStream recStream = mConnectionHandler.Send(stream, true);
            mConnectionHandler.Free(recStream);
            // The observer is kept alive as well until the call returns, so it is not collected
            // while the server is still handling it.
            GC.KeepAlive(observer);
            GC.KeepAlive(this);
        }
    } // class ServiceProxy

    /// <summary>
    /// Server-side receiver that dispatches requests to the real IService and tracks how many proxy
    /// references remain.
    /// </summary>
    internal class ServiceStub : Ixvera.Proglibs.Ipc2.IStub {
        public int Id { get; }
        internal Ixvera.IFace.Cosi.IService Instance { get; }
        public object Key { get; }
        private int mReferenceCount = 1;
        private readonly byte mModuleId;
        private readonly Ixvera.Proglibs.Ipc2.ConnectionHandler mConnection;
        private readonly Ixvera.IFace.Cosi.IInterfaceBrokers mBrokers;
        internal ServiceStub(object key, int id, Ixvera.Proglibs.Ipc2.ConnectionHandler ch, Ixvera.IFace.Cosi.IInterfaceBrokers brokers, Ixvera.IFace.Cosi.IService instance) {
            mModuleId = ch.GetModuleId("cosi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }
        public bool LogCall(int methodId) { return true; }
        public Ixvera.Proglibs.Ipc2.ByteStream Receive(Ixvera.Proglibs.Ipc2.ByteStream data, Ixvera.Proglibs.Ipc2.ConnectionHandler ch) {
            Ixvera.Proglibs.Ipc2.ByteStream er = null;
            // Advances past the module byte; the stub id that precedes it in the request has
            // already been read before Receive runs.
            Byte module_id = Ixvera.Proglibs.Ipc2.ByteMarshaller.Decode(data.Reader, ch);
            int func_id = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
            var fid = (FunctionID) func_id;
            switch(fid) {
            case FunctionID.SERVICE__REMOVE_REF:
            {
                int amount = Ixvera.Proglibs.Ipc2.IntMarshaller.Decode(data.Reader, ch);
                // Drops as many references as the proxy reported in one step.
                DecreaseReferenceCountLocked(amount);
                er = ch.Allocate(0);
                ch.Free(data);
                break;
            }
            case FunctionID.SERVICE_START_SERVICE:
            {
                // With no arguments to decode, the request buffer is released before the service
                // call.
                ch.Free(data);
                Instance.StartService();
                int retSize = 0;
                er = ch.Allocate(retSize);
                break;
            }
            case FunctionID.SERVICE_STOP_SERVICE:
            {
                ch.Free(data);
                Instance.StopService();
                int retSize = 0;
                er = ch.Allocate(retSize);
                break;
            }
            case FunctionID.SERVICE_UNREGISTER:
            {
                // The observer must be decoded while data is still valid, because the buffer is
                // freed on the next line.
                Ixvera.IFace.Cosi.IServiceObserver observer = Ixvera.IFace.Cosi.ServiceObserverMarshaller.Decode(data.Reader, ch, mBrokers);
                ch.Free(data);
                Instance.Unregister(observer);
                int retSize = 0;
                er = ch.Allocate(retSize);
                break;
            }
            default:
                // Any unrecognised function id stops with a fatal error, leaving er null.
                Ixvera.Proglibs.Dus.Dus.Fatal("Unsupported method: " + func_id);
                break;
            }
            return er;
        }
        public void IncreaseReferenceCount() {
            // Not locked, unlike the proxy's counterpart.
            mReferenceCount++;
        }
        public int DecreaseReferenceCount(int amount) {
            mReferenceCount -= amount;
            // Asserts that the count never goes below zero; for example, 1 minus 1 returns 0.
            Ixvera.Proglibs.Dus.Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            return mReferenceCount;
        }

        private void DecreaseReferenceCountLocked(int amount) {
            // Hands the decrease to the connection handler with the IService type rather than
            // adjusting the count directly.
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(Ixvera.IFace.Cosi.IService));
        }
    } // class ServiceStub
}

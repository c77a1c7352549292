// Stand-in for the maker's IPC library (Ixvera.Proglibs.Ipc2): one end of a TCP connection, with
// its table of stubs (objects this end serves) and proxies (objects the other end serves).
// A frame is: payload length (Int32), kind (1 byte: request or reply), call id (Int32), payload.
// A request's payload starts with the target stub id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Ixvera.Proglibs.Ipc2 {
  public class ConnectionHandler {
    private const byte REQUEST = 0;
    private const byte REPLY = 1;

    private class PendingCall {
      internal readonly ManualResetEventSlim Done = new ManualResetEventSlim();
      internal ByteStream Reply;
    }

    private class KeyComparer : IEqualityComparer<(object, Type)> {
      public bool Equals((object, Type) a, (object, Type) b) {
        return ReferenceEquals(a.Item1, b.Item1) && a.Item2 == b.Item2;
      }

      public int GetHashCode((object, Type) key) {
        return RuntimeHelpers.GetHashCode(key.Item1) ^ key.Item2.GetHashCode();
      }
    }

    private readonly TcpClient mClient;
    private readonly NetworkStream mStream;
    private readonly List<string> mRequiredServices;
    private readonly object mWriteLock = new object();
    private readonly Dictionary<int, PendingCall> mPending = new Dictionary<int, PendingCall>();
    private readonly Dictionary<int, IStub> mStubs = new Dictionary<int, IStub>();
    private readonly Dictionary<(object, Type), IStub> mStubsByKey =
      new Dictionary<(object, Type), IStub>(new KeyComparer());
    private readonly Dictionary<int, WeakReference<IProxy>> mProxies = new Dictionary<int, WeakReference<IProxy>>();
    private int mNextCallId;
    private int mNextStubId = 1;
    private volatile bool mConnected = true;

    internal ConnectionHandler(TcpClient client, bool isServer, List<string> requiredServices) {
      mClient = client;
      mClient.NoDelay = true;
      mStream = client.GetStream();
      IsServer = isServer;
      mRequiredServices = requiredServices;
    }

    internal event Action<ConnectionHandler> Closed;

    public bool IsServer { get; }
    public bool IsConnected => mConnected;

    public byte GetModuleId(string name) {
      return (byte)mRequiredServices.IndexOf(name);
    }

    public ByteStream Allocate(int size) {
      return new ByteStream(new byte[size]);
    }

    public void Free(ByteStream stream) {
    }

    /// <summary>
    /// Sends a request and blocks until its reply arrives; null when the connection is lost.
    /// Nothing is logged here, so <paramref name="log"/> has nothing to hold back.
    /// </summary>
    public ByteStream Send(ByteStream request, bool log) {
      byte[] payload = request.Written();
      var call = new PendingCall();
      int callId;
      lock (mPending) {
        if (!mConnected)
          return null;
        callId = ++mNextCallId;
        mPending[callId] = call;
      }
      Write(REQUEST, callId, payload);
      call.Done.Wait();
      return call.Reply;
    }

    internal void AddRootStub(IStub stub, object instance, Type interf) {
      lock (mStubs) {
        mStubs[stub.Id] = stub;
        mStubsByKey[(instance, interf)] = stub;
      }
    }

    public IStub GetOrCreateStub(object key, Type interf, Func<object, int, ConnectionHandler, IStub> makeStub) {
      lock (mStubs) {
        if (mStubsByKey.TryGetValue((key, interf), out IStub stub)) {
          stub.IncreaseReferenceCount();
          return stub;
        }
        stub = makeStub(key, mNextStubId++, this);
        mStubs[stub.Id] = stub;
        mStubsByKey[(key, interf)] = stub;
        return stub;
      }
    }

    public IStub GetStub(int id) {
      lock (mStubs) {
        mStubs.TryGetValue(id, out IStub stub);
        return stub;
      }
    }

    public void DecreaseStubReferenceCount(IStub stub, int amount, Type interf) {
      lock (mStubs) {
        if (stub.DecreaseReferenceCount(amount) == 0) {
          mStubs.Remove(stub.Id);
          mStubsByKey.Remove((stub.Key, interf));
        }
      }
    }

    public IProxy GetOrCreateProxy(int id, Func<int, ConnectionHandler, IProxy> makeProxy) {
      lock (mProxies) {
        if (mProxies.TryGetValue(id, out WeakReference<IProxy> weak) && weak.TryGetTarget(out IProxy proxy)) {
          proxy.IncreaseReferenceCount();
          return proxy;
        }
        proxy = makeProxy(id, this);
        mProxies[id] = new WeakReference<IProxy>(proxy);
        return proxy;
      }
    }

    public void RemoveProxy(int id) {
      lock (mProxies) {
        mProxies.Remove(id);
      }
    }

    internal void Start() {
      new Thread(ReadLoop) { IsBackground = true, Name = "ipc2 reader" }.Start();
    }

    /// <summary>Ends the connection: waiting calls get null, and the stubs are dropped.</summary>
    internal void Close() {
      lock (mPending) {
        if (!mConnected)
          return;
        mConnected = false;
        foreach (PendingCall call in mPending.Values)
          call.Done.Set();
        mPending.Clear();
      }
      mClient.Close();
      lock (mStubs) {
        mStubs.Clear();
        mStubsByKey.Clear();
      }
      Closed?.Invoke(this);
    }

    private void Write(byte kind, int callId, byte[] payload) {
      byte[] frame = new byte[9 + payload.Length];
      BitConverter.TryWriteBytes(new Span<byte>(frame, 0, 4), payload.Length);
      frame[4] = kind;
      BitConverter.TryWriteBytes(new Span<byte>(frame, 5, 4), callId);
      payload.CopyTo(frame, 9);
      try {
        lock (mWriteLock) {
          mStream.Write(frame, 0, frame.Length);
        }
      } catch (Exception) {
        Close();
      }
    }

    private void ReadLoop() {
      try {
        var reader = new BinaryReader(mStream);
        while (mConnected) {
          int length = reader.ReadInt32();
          byte kind = reader.ReadByte();
          int callId = reader.ReadInt32();
          byte[] payload = reader.ReadBytes(length);
          if (payload.Length != length)
            break;
          if (kind == REPLY) {
            PendingCall call;
            lock (mPending) {
              if (mPending.Remove(callId, out call))
                call.Reply = new ByteStream(payload);
            }
            call?.Done.Set();
          } else {
            // Served on a thread of its own, so that a call back during a Send is still read.
            new Thread(() => Serve(callId, payload)) { IsBackground = true, Name = "ipc2 call" }.Start();
          }
        }
      } catch (Exception) {
      }
      Close();
    }

    private void Serve(int callId, byte[] payload) {
      try {
        var data = new ByteStream(payload);
        int stubId = data.Reader.ReadInt32();
        IStub stub = GetStub(stubId);
        Dus.Dus.Assert(stub != null, "No stub with id " + stubId);
        ByteStream reply = stub.Receive(data, this);
        Write(REPLY, callId, reply.Written());
      } catch (Exception e) {
        // A failed call ends the connection, as the end of the serving process would.
        Console.Error.WriteLine("ipc2: call failed, closing the connection: " + e);
        Close();
      }
    }
  }
}

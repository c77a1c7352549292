// Stand-in for the maker's IPC library (Ixvera.Proglibs.Ipc2): the buffer and the proxy and stub
// interfaces that src/ calls.
using System.IO;

namespace Ixvera.Proglibs.Ipc2 {
  /// <summary>
  /// A message buffer. An allocated one holds exactly the size asked for, so writing past it
  /// throws; a received one is read from its start.
  /// </summary>
  public class ByteStream {
    private readonly MemoryStream mStream;

    internal ByteStream(byte[] buffer) {
      mStream = new MemoryStream(buffer, 0, buffer.Length, true, true);
      Writer = new BinaryWriter(mStream);
      Reader = new BinaryReader(mStream);
    }

    public BinaryWriter Writer { get; }
    public BinaryReader Reader { get; }

    /// <summary>The whole buffer, which must have been written to its end.</summary>
    internal byte[] Written() {
      Dus.Dus.Assert(mStream.Position == mStream.Length,
        "Message size " + mStream.Length + " but " + mStream.Position + " bytes written");
      return mStream.GetBuffer();
    }
  }

  /// <summary>Client side of an object that lives on the other end of a connection.</summary>
  public interface IProxy {
    int StubId { get; }
    void ReleaseReferences();
    void IncreaseReferenceCount();
  }

  /// <summary>Receiving side of an object that the other end of a connection calls.</summary>
  public interface IStub {
    int Id { get; }
    object Key { get; }
    bool LogCall(int methodId);
    ByteStream Receive(ByteStream data, ConnectionHandler ch);
    void IncreaseReferenceCount();
    int DecreaseReferenceCount(int amount);
  }
}

// Stand-in for the maker's IPC library (Ixvera.Proglibs.Ipc2): the basic marshallers that src/
// calls. Values go little-endian through BinaryWriter and BinaryReader.
using System.IO;
using System.Text;

namespace Ixvera.Proglibs.Ipc2 {
  public static class GlobalDefinitions {
    /// <summary>Call header: stub id (4), module id (1), function id (4).</summary>
    public const int FUNCTION_SIGNATURE_SIZE = 9;
  }

  public static class FunctionBeginMarshaller {
    public static int SizeOf(int stubId, int functionId) {
      return GlobalDefinitions.FUNCTION_SIGNATURE_SIZE;
    }
  }

  public static class IntMarshaller {
    public const int SIZE_OF = 4;
    public static int SizeOf(int value) { return SIZE_OF; }
    public static void Encode(BinaryWriter toSend, int value, ConnectionHandler ch) { toSend.Write(value); }
    public static int Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadInt32(); }
  }

  public static class ByteMarshaller {
    public static int SizeOf(byte value) { return 1; }
    public static void Encode(BinaryWriter toSend, byte value, ConnectionHandler ch) { toSend.Write(value); }
    public static byte Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadByte(); }
  }

  public static class BoolMarshaller {
    public static int SizeOf(bool value) { return 1; }
    public static void Encode(BinaryWriter toSend, bool value, ConnectionHandler ch) { toSend.Write(value); }
    public static bool Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadBoolean(); }
  }

  public static class DoubleMarshaller {
    public static int SizeOf(double value) { return 8; }
    public static void Encode(BinaryWriter toSend, double value, ConnectionHandler ch) { toSend.Write(value); }
    public static double Decode(BinaryReader data, ConnectionHandler ch) { return data.ReadDouble(); }
  }

  /// <summary>An Int32 byte count, then the UTF-8 bytes.</summary>
  public static class StringMarshaller {
    public static int SizeOf(string value) {
      return IntMarshaller.SIZE_OF + Encoding.UTF8.GetByteCount(value);
    }

    public static void Encode(BinaryWriter toSend, string value, ConnectionHandler ch) {
      byte[] bytes = Encoding.UTF8.GetBytes(value);
      toSend.Write(bytes.Length);
      toSend.Write(bytes);
    }

    public static string Decode(BinaryReader data, ConnectionHandler ch) {
      int count = data.ReadInt32();
      if (count < 0)
        throw new InvalidDataException("Negative string length " + count);
      byte[] bytes = data.ReadBytes(count);
      if (bytes.Length != count)
        throw new EndOfStreamException();
      return Encoding.UTF8.GetString(bytes);
    }
  }
}

/*
 * Converts ProcessorInformation to bytes and back as the Name string followed by the NumberOfCores
 * integer, with SizeOf adding the two encoded sizes.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Name, then NumberOfCores.
  /// </summary>
  public static class ProcessorInformationMarshaller
  {
    public static int SizeOf(ProcessorInformation value)
    {
      return 0
        +StringMarshaller.SizeOf(value.Name)
        +IntMarshaller.SizeOf(value.NumberOfCores)
      ;
    }

    public static void Encode(BinaryWriter toSend, ProcessorInformation item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.Name, ch);
      IntMarshaller.Encode(toSend, item.NumberOfCores, ch);
    }

    /// <summary>
    /// Nothing in this method checks the decoded core count; it is stored exactly as IntMarshaller
    /// returns it.
    /// </summary>
    public static ProcessorInformation Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ProcessorInformation item = new ProcessorInformation();
      item.Name = StringMarshaller.Decode(data, ch);
      item.NumberOfCores = IntMarshaller.Decode(data, ch);
      return item;
    }
  } // class ProcessorInformationMarshaller
} // namespace Ixvera.IFace.Cosi

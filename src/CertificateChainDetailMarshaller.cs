/*
 * Turns a CertificateChainDetail into bytes and back by handing each field to its own marshaller,
 * with SizeOf predicting the length of what Encode writes.
 */
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Subject, then Status.
  /// </summary>
  public static class CertificateChainDetailMarshaller
  {
    public static int SizeOf(CertificateChainDetail value)
    {
      return 0
        +StringMarshaller.SizeOf(value.Subject)
        +CertificateChainStatusMarshaller.SizeOf(value.Status)
      ;
    }

    public static void Encode(BinaryWriter toSend, CertificateChainDetail item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      StringMarshaller.Encode(toSend, item.Subject, ch);
      CertificateChainStatusMarshaller.Encode(toSend, item.Status, ch);
    }

    /// <summary>
    /// Reads the fields in the order Encode wrote them; swapping the two calls in only one method
    /// would hand Subject's bytes to the status decoder.
    /// </summary>
    public static CertificateChainDetail Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      CertificateChainDetail item = new CertificateChainDetail();
      item.Subject = StringMarshaller.Decode(data, ch);
      item.Status = CertificateChainStatusMarshaller.Decode(data, ch);
      return item;
    }
  } // class CertificateChainDetailMarshaller
} // namespace Ixvera.IFace.Cosi

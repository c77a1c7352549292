/*
 * Encodes an ExtendedCertificate as its nested Certificate followed by two lists. It reuses
 * CertificateMarshaller, so the embedded certificate's bytes are identical to those of a
 * standalone one. The brokers object is handed down to all three parts, and SizeOf is the sum of
 * the same three sizes.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: the certificate, then the login problem and chain detail lists.
  /// </summary>
  public static class ExtendedCertificateMarshaller
  {
    public static int SizeOf(ExtendedCertificate value)
    {
      return 0
        +CertificateMarshaller.SizeOf(value.Certificate)
        +SmartCardLoginProblemListMarshaller.SizeOf(value.LoginProblems)
        +CertificateChainDetailListMarshaller.SizeOf(value.ChainDetails)
      ;
    }

    public static void Encode(BinaryWriter toSend, ExtendedCertificate item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      CertificateMarshaller.Encode(toSend, item.Certificate, ch, brokers);
      SmartCardLoginProblemListMarshaller.Encode(toSend, item.LoginProblems, ch, brokers);
      CertificateChainDetailListMarshaller.Encode(toSend, item.ChainDetails, ch, brokers);
    }

    /// <summary>
    /// The certificate must be decoded first, because where its encoding ends is where the login
    /// problem list starts in the stream.
    /// </summary>
    public static ExtendedCertificate Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ExtendedCertificate item = new ExtendedCertificate();
      item.Certificate = CertificateMarshaller.Decode(data, ch, brokers);
      item.LoginProblems = SmartCardLoginProblemListMarshaller.Decode(data, ch, brokers);
      item.ChainDetails = CertificateChainDetailListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class ExtendedCertificateMarshaller
} // namespace Ixvera.IFace.Cosi

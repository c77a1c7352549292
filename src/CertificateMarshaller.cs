/*
 * Serialises a Certificate field by field: the scalar fields go to single-value marshallers, and
 * the two lists go to list marshallers that also receive the brokers. SizeOf adds up the same
 * seven parts that Encode writes, so a field added to one method has to be added to the other two
 * at the same position.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Layout: Id, Hash, Subject, Type, SigningAlgorithm, then the purpose and
  /// subject alternative name lists.
  /// </summary>
  public static class CertificateMarshaller
  {
    public static int SizeOf(Certificate value)
    {
      return 0
        +IntMarshaller.SizeOf(value.Id)
        +StringMarshaller.SizeOf(value.Hash)
        +StringMarshaller.SizeOf(value.Subject)
        +CertificateTypeMarshaller.SizeOf(value.Type)
        +SigningAlgorithmMarshaller.SizeOf(value.SigningAlgorithm)
        +CertificatePurposeListMarshaller.SizeOf(value.Purposes)
        +SubjectAlternativeNameListMarshaller.SizeOf(value.SubjectAlternativeNames)
      ;
    }

    /// <summary>
    /// The brokers argument is passed on only to the two list marshallers; the scalar marshallers
    /// take just the writer, the value and the connection.
    /// </summary>
    public static void Encode(BinaryWriter toSend, Certificate item, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IntMarshaller.Encode(toSend, item.Id, ch);
      StringMarshaller.Encode(toSend, item.Hash, ch);
      StringMarshaller.Encode(toSend, item.Subject, ch);
      CertificateTypeMarshaller.Encode(toSend, item.Type, ch);
      SigningAlgorithmMarshaller.Encode(toSend, item.SigningAlgorithm, ch);
      CertificatePurposeListMarshaller.Encode(toSend, item.Purposes, ch, brokers);
      SubjectAlternativeNameListMarshaller.Encode(toSend, item.SubjectAlternativeNames, ch, brokers);
    }

    /// <summary>
    /// Every call advances the same reader, so each one depends on the previous field having
    /// consumed exactly its own bytes.
    /// </summary>
    public static Certificate Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      Certificate item = new Certificate();
      item.Id = IntMarshaller.Decode(data, ch);
      item.Hash = StringMarshaller.Decode(data, ch);
      item.Subject = StringMarshaller.Decode(data, ch);
      item.Type = CertificateTypeMarshaller.Decode(data, ch);
      item.SigningAlgorithm = SigningAlgorithmMarshaller.Decode(data, ch);
      item.Purposes = CertificatePurposeListMarshaller.Decode(data, ch, brokers);
      item.SubjectAlternativeNames = SubjectAlternativeNameListMarshaller.Decode(data, ch, brokers);
      return item;
    }
  } // class CertificateMarshaller
} // namespace Ixvera.IFace.Cosi

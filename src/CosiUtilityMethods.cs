/*
 * Converts lists of COSI values to and from a binary stream, laid out as a 4-byte Int32 count
 * followed by the elements in order, each handled by the marshaller for its element type. Every
 * class has the same three members: SizeOf predicts the encoded length, Encode writes the count
 * and then the elements through a BinaryWriter, and Decode reads the count, rejects a negative one
 * and then reads that many elements. The ConnectionHandler and IInterfaceBrokers arguments are
 * passed on to the element marshallers that take them. The list layout stores no length per
 * element, so reading depends on each element Decode consuming exactly what its Encode wrote.
 */
using System.Collections.Generic;
using System.IO;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi {
	/// <summary>
	/// Carries List&lt;WindowsActivationPhoneNumber&gt; in the count-then-elements layout used by
	/// every class in this file.
	/// </summary>
	public static class WindowsActivationPhoneNumberListMarshaller {
		/// <summary>
		/// Adds 4 bytes for the count to each element's own size: three elements of 12 bytes give 4
		/// + 36 = 40, and an empty list gives 4.
		/// </summary>
		public static int SizeOf(List<WindowsActivationPhoneNumber> value) {
			int resultSize = sizeof(int);
			foreach (WindowsActivationPhoneNumber item in value) {
				resultSize += WindowsActivationPhoneNumberMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<WindowsActivationPhoneNumber> windowsActivationPhoneNumberList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			// The copy fixes the element set before anything is written, so later changes to the
			// caller's list cannot make the written count differ from the elements written; a null
			// list makes the List constructor throw ArgumentNullException before any byte goes
			// out.
			var snapshot = new List<WindowsActivationPhoneNumber>(windowsActivationPhoneNumberList);
			var count = snapshot.Count;
			// BinaryWriter writes the int as 4 little-endian bytes, which matches both ReadInt32
			// in Decode and the sizeof(int) counted in SizeOf.
			toSend.Write(count);
			foreach (var item in snapshot) {
				WindowsActivationPhoneNumberMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		public static List<WindowsActivationPhoneNumber> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			// ReadInt32 consumes exactly the 4 count bytes; if fewer bytes are left in the stream,
			// it throws EndOfStreamException.
			var count = data.ReadInt32();
			// Encode always writes a non-negative List.Count, so a negative value means the data
			// did not come from it, and it is rejected before any element is read.
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<WindowsActivationPhoneNumber>();
			// A count of zero returns an empty list without reading further; otherwise the
			// elements are read in the order Encode wrote them.
			for (int index = 0; index < count; index++) {
				list.Add(WindowsActivationPhoneNumberMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

	/// <summary>
	/// Unlike SubjectAlternativeNameListMarshaller further down, this class carries plain strings,
	/// each sized, written and read by StringMarshaller with the connection handler only.
	/// </summary>
	public static class SubjectAlternativeNamesMarshaller {
		public static int SizeOf(List<string> value) {
			int resultSize = sizeof(int);
			foreach (string item in value) {
				resultSize += StringMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<string> subjectAlternativeNames, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<string>(subjectAlternativeNames);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				StringMarshaller.Encode(toSend, item, ch);
			}
		}

		public static List<string> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<string>();
			for (int index = 0; index < count; index++) {
				list.Add(StringMarshaller.Decode(data, ch));
			}
			return list;
		}

	}

	/// <summary>
	/// Each CertificatePurpose value is sized, written and read by CertificatePurposeMarshaller,
	/// and its Encode and Decode calls take only the connection handler.
	/// </summary>
	public static class CertificatePurposeListMarshaller {
		public static int SizeOf(List<CertificatePurpose> value) {
			int resultSize = sizeof(int);
			foreach (CertificatePurpose item in value) {
				resultSize += CertificatePurposeMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<CertificatePurpose> certificatePurposeList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<CertificatePurpose>(certificatePurposeList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				CertificatePurposeMarshaller.Encode(toSend, item, ch);
			}
		}

		public static List<CertificatePurpose> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<CertificatePurpose>();
			for (int index = 0; index < count; index++) {
				list.Add(CertificatePurposeMarshaller.Decode(data, ch));
			}
			return list;
		}

	}

	/// <summary>
	/// Carries SubjectAlternativeName objects rather than strings, and each element goes through
	/// SubjectAlternativeNameMarshaller with both the connection handler and the brokers.
	/// </summary>
	public static class SubjectAlternativeNameListMarshaller {
		public static int SizeOf(List<SubjectAlternativeName> value) {
			int resultSize = sizeof(int);
			foreach (SubjectAlternativeName item in value) {
				resultSize += SubjectAlternativeNameMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<SubjectAlternativeName> subjectAlternativeNameList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<SubjectAlternativeName>(subjectAlternativeNameList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				SubjectAlternativeNameMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		public static List<SubjectAlternativeName> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<SubjectAlternativeName>();
			for (int index = 0; index < count; index++) {
				list.Add(SubjectAlternativeNameMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

	/// <summary>
	/// SmartCardLoginProblem elements are handled by their own marshaller, whose Encode and Decode
	/// calls take only the connection handler.
	/// </summary>
	public static class SmartCardLoginProblemListMarshaller {
		public static int SizeOf(List<SmartCardLoginProblem> value) {
			int resultSize = sizeof(int);
			foreach (SmartCardLoginProblem item in value) {
				resultSize += SmartCardLoginProblemMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<SmartCardLoginProblem> smartCardLoginProblemList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<SmartCardLoginProblem>(smartCardLoginProblemList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				SmartCardLoginProblemMarshaller.Encode(toSend, item, ch);
			}
		}

		public static List<SmartCardLoginProblem> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<SmartCardLoginProblem>();
			for (int index = 0; index < count; index++) {
				list.Add(SmartCardLoginProblemMarshaller.Decode(data, ch));
			}
			return list;
		}

	}

	/// <summary>
	/// If a single certificate decodes too few or too many bytes, every later certificate and any
	/// data after the list is misread.
	/// </summary>
	public static class CertificateListMarshaller {
		public static int SizeOf(List<Certificate> value) {
			int resultSize = sizeof(int);
			foreach (Certificate item in value) {
				resultSize += CertificateMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<Certificate> certificateList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<Certificate>(certificateList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				CertificateMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		public static List<Certificate> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<Certificate>();
			for (int index = 0; index < count; index++) {

				list.Add(CertificateMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

	/// <summary>
	/// An empty ExtendedCertificate list encodes as the 4-byte count 0 alone, and SizeOf reports 4
	/// for it.
	/// </summary>
	public static class ExtendedCertificateListMarshaller {
		public static int SizeOf(List<ExtendedCertificate> value) {
			int resultSize = sizeof(int);
			foreach (ExtendedCertificate item in value) {
				resultSize += ExtendedCertificateMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<ExtendedCertificate> extendedCertificateList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<ExtendedCertificate>(extendedCertificateList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				ExtendedCertificateMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		public static List<ExtendedCertificate> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<ExtendedCertificate>();
			for (int index = 0; index < count; index++) {
				list.Add(ExtendedCertificateMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

	/// <summary>
	/// Both Encode and Decode forward the brokers to CertificateChainDetailMarshaller along with
	/// the connection handler.
	/// </summary>
	public static class CertificateChainDetailListMarshaller {
		public static int SizeOf(List<CertificateChainDetail> value) {
			int resultSize = sizeof(int);
			foreach (CertificateChainDetail item in value) {
				resultSize += CertificateChainDetailMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<CertificateChainDetail> certificateChainDetailList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<CertificateChainDetail>(certificateChainDetailList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				CertificateChainDetailMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		public static List<CertificateChainDetail> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<CertificateChainDetail>();
			for (int index = 0; index < count; index++) {
				list.Add(CertificateChainDetailMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

	public static class IPsecRuleListMarshaller {
		public static int SizeOf(List<IPsecRule> value) {
			int resultSize = sizeof(int);
			foreach (IPsecRule item in value) {
				resultSize += IPsecRuleMarshaller.SizeOf(item);
			}
			return resultSize;
		}

		public static void Encode(BinaryWriter toSend, List<IPsecRule> iPsecRuleList, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var snapshot = new List<IPsecRule>(iPsecRuleList);
			var count = snapshot.Count;
			toSend.Write(count);
			foreach (var item in snapshot) {
				IPsecRuleMarshaller.Encode(toSend, item, ch, brokers);
			}
		}

		/// <summary>
		/// As in every Decode here, the list starts empty and grows by Add, so no capacity is
		/// reserved from the count before any element has actually been decoded.
		/// </summary>
		public static List<IPsecRule> Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers) {
			var count = data.ReadInt32();
			if (count < 0) {
				throw new InvalidDataException("Negative element count in list data.");
			}
			var list = new List<IPsecRule>();
			for (int index = 0; index < count; index++) {
				list.Add(IPsecRuleMarshaller.Decode(data, ch, brokers));
			}
			return list;
		}

	}

}

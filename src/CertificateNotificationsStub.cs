/*
 * Client-side receiver for notifications sent by the server's proxy: it decodes the certificate
 * list or id list, frees the request and passes the values to the local observer, then returns an
 * empty reply. The module id is read and ignored, and unknown function ids go to Dus.Fatal.
 * Reference counting matches the configurator stub: release messages subtract the proxy's whole
 * count through the connection handler.
 */
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	internal class CertificateNotificationsStub : IStub
	{
		public int Id { get; }
		public object Key { get; }
		internal ICertificateNotifications Instance { get; }
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		private int mReferenceCount = 1;

		internal CertificateNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ICertificateNotifications instance)
		{
			mModuleId = ch.GetModuleId("cosi");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		public bool LogCall(int methodId)
		{
			return true;
		}
		public ByteStream Receive(ByteStream data, ConnectionHandler ch) 
		{
			ByteStream result = null;
			ByteMarshaller.Decode(data.Reader, ch);
			int _functionId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID __functionId = (FunctionID)_functionId;
			switch (__functionId)
			{
				case FunctionID.CERTIFICATENOTIFICATIONS__REMOVE_REF:
					// One message can drop several references, since the proxy sends its full
					// count.
					int amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				case FunctionID.CERTIFICATENOTIFICATIONS_TRUSTED_CERTIFICATES_ADDED:
					{
						List<Certificate> __addedCertificates = CertificateListMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.TrustedCertificatesAdded(__addedCertificates);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATENOTIFICATIONS_TRUSTED_CERTIFICATES_REMOVED:
					{
						List<int> __ids = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
						// Freed before the observer runs; the decoded list is all the call needs.
						ch.Free(data);
						Instance.TrustedCertificatesRemoved(__ids);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				default:
					Dus.Fatal($"Unsupported method: {_functionId}");
					break;
			}
			return result;
		}
		public void IncreaseReferenceCount()
		{
			mReferenceCount ++;
		}
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// Example: count 2 and amount 2 return 0; amount 3 fails the assertion.
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}
		private void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(ICertificateNotifications));
		}
	}
}

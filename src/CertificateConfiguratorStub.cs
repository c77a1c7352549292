/*
 * Server-side receiver for certificate configurator calls: it decodes each request written by the
 * matching proxy, invokes the real instance and returns an empty reply. Receive expects the reader
 * to be already past the stub id; it reads and discards the module id, then switches on the
 * function id. Arguments are decoded in the proxy's write order, and the request buffer is freed
 * before the instance runs. The reference count starts at 1 and is lowered by release messages
 * routed through the connection handler.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	internal class CertificateConfiguratorStub : IStub
	{
		public int Id { get; }
		/// <summary>
		/// The object the stub was registered under; the marshaller passes the instance itself as
		/// the key.
		/// </summary>
		public object Key { get; }
		internal ICertificateConfigurator Instance { get; }
		private readonly byte mModuleId;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;
		private int mReferenceCount = 1;

		internal CertificateConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ICertificateConfigurator instance)
		{
			mModuleId = ch.GetModuleId("cosi");
			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		/// <summary>
		/// Every method id is reported as loggable.
		/// </summary>
		public bool LogCall(int methodId)
		{
			return true;
		}
		public ByteStream Receive(ByteStream data, ConnectionHandler ch) 
		{
			ByteStream result = null;
			// Read only to advance the reader; the module id's value is not checked.
			ByteMarshaller.Decode(data.Reader, ch);
			int _functionId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID __functionId = (FunctionID)_functionId;
			switch (__functionId)
			{
				case FunctionID.CERTIFICATECONFIGURATOR__REMOVE_REF:
					// The proxy sends its whole count, so a proxy whose count reached 3 lowers
					// this stub's count by 3 in one message.
					int amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_SUBSCRIBE:
					{
						string __clientName = StringMarshaller.Decode(data.Reader, ch);
						ICertificateNotifications __observer = CertificateNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
						// Freed before the instance call, once every argument has been decoded
						// from it.
						ch.Free(data);
						Instance.Subscribe(__clientName, __observer);
						int expectedSize = 0;
						// A zero-length reply, since every method of this interface returns
						// nothing.
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_UNSUBSCRIBE:
					{
						ICertificateNotifications __observer = CertificateNotificationsMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.Unsubscribe(__observer);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_GENERATE_CERTIFICATE_REQUEST:
					{
						ICertificateRequestCreatedResponse __replyHandler = CertificateRequestCreatedResponseMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.GenerateCertificateRequest(__replyHandler);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_INSTALL_SIGNED_IDENTITY_CERTIFICATE:
					{
						string __signedCertificateName = StringMarshaller.Decode(data.Reader, ch);
						IInstallCertificateReplyHandler __replyHandler = InstallCertificateReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.InstallSignedIdentityCertificate(__signedCertificateName, __replyHandler);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_INSTALL_SELF_SIGNED_IDENTITY_CERTIFICATE:
					{
						IInstallSelfSignedCertificateReplyHandler __replyHandler = InstallSelfSignedCertificateReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.InstallSelfSignedIdentityCertificate(__replyHandler);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_INSTALL_TRUSTED_CERTIFICATE:
					{
						string __filePath = StringMarshaller.Decode(data.Reader, ch);
						IInstallCertificateReplyHandler __replyHandler = InstallCertificateReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.InstallTrustedCertificate(__filePath, __replyHandler);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				case FunctionID.CERTIFICATECONFIGURATOR_DELETE_TRUSTED_CERTIFICATES:
					{
						List<int> __ids = IntegerListMarshaller.Decode(data.Reader, ch, mBrokers);
						IDeleteTrustedCertificatesReplyHandler __replyHandler = DeleteTrustedCertificatesReplyHandlerMarshaller.Decode(data.Reader, ch, mBrokers);
						ch.Free(data);
						Instance.DeleteTrustedCertificates(__ids, __replyHandler);
						int expectedSize = 0;
						result = ch.Allocate(expectedSize);
					}
					break;
				default:
					// An unknown function id goes to Dus.Fatal and leaves result null.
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
			// Example: count 3 and amount 3 leave 0, which is returned; amount 4 would trip the
			// assertion.
			mReferenceCount -= amount;
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}
		private void DecreaseReferenceCountLocked(int amount)
		{
			// Routed through the connection handler with the interface type rather than calling
			// DecreaseReferenceCount directly.
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(ICertificateConfigurator));
		}
	}
}

using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	internal class CertificateConfiguratorProxy : ICertificateConfigurator, IProxy
	{
		/// <summary>
		/// Set as soon as ReleaseReferences runs, so the finalizer does not send a second release.
		/// </summary>
		private bool mDisposed = false;
		private ConnectionHandler mConnectionHandler = null;
		public int StubId { get; }
		/// <summary>
		/// Starts at 1 for the proxy's creation; ReleaseReferences sends the whole count so the
		/// stub can subtract all of it at once.
		/// </summary>
		private int mReferenceCount = 1;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;

		internal CertificateConfiguratorProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			// Looked up once by name and written into every request header right after the stub
			// id.
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}
		/// <summary>
		/// Releases the remote reference if ReleaseReferences was never called; exceptions are
		/// swallowed because one escaping a finalizer would end the process.
		/// </summary>
		~CertificateConfiguratorProxy()
		{
			try
			{
				if (!mDisposed)
					ReleaseReferences();
			}
			catch (Exception)
			{}
		}
		public void ReleaseReferences()
		{
			mDisposed = true;
			// When disconnected no message is sent, but the proxy is still removed from the
			// handler below.
			if (mConnectionHandler.IsConnected)
			{
				// 13 bytes: stub id (4), module id (1), function id (4) and reference count (4).
				ByteStream bos = mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(bos.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(bos.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(bos.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(bos.Writer, mReferenceCount, mConnectionHandler);
				ByteStream result = mConnectionHandler.Send(bos, true);
				mConnectionHandler.Free(result);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}
		public void IncreaseReferenceCount()
		{
			// Incremented under the proxy's lock so concurrent increments are not lost before the
			// count is sent on release.
			lock (this)
				mReferenceCount ++;
		}
		public void Subscribe(string clientName, ICertificateNotifications observer) 
		{
			// The 9 header bytes; the encoded name and 4 bytes for the observer's id are added
			// next.
			int expectedSize = 9;
			expectedSize += StringMarshaller.SizeOf(clientName);
			expectedSize += CertificateNotificationsMarshaller.SizeOf(observer);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_SUBSCRIBE, mConnectionHandler);
			StringMarshaller.Encode(data.Writer, clientName, mConnectionHandler);
			// On the client this registers the observer with a stub, so the server reaches it
			// through the id written here.
			CertificateNotificationsMarshaller.Encode(data.Writer, observer, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			// Keeps the observer and this proxy reachable until the send has returned, so neither
			// is collected and the finalizer cannot release the remote reference while the call is
			// in flight.
			GC.KeepAlive(observer);
			GC.KeepAlive(this);
		}
		public void Unsubscribe(ICertificateNotifications observer) 
		{
			int expectedSize = 9;
			expectedSize += CertificateNotificationsMarshaller.SizeOf(observer);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_UNSUBSCRIBE, mConnectionHandler);
			CertificateNotificationsMarshaller.Encode(data.Writer, observer, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(observer);
			GC.KeepAlive(this);
		}
		public void GenerateCertificateRequest(ICertificateRequestCreatedResponse replyHandler) 
		{
			int expectedSize = 9;
			expectedSize += CertificateRequestCreatedResponseMarshaller.SizeOf(replyHandler);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_GENERATE_CERTIFICATE_REQUEST, mConnectionHandler);
			// The call itself returns no data; whatever the server produces can reach the caller
			// only through replyHandler, via the id encoded here.
			CertificateRequestCreatedResponseMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(replyHandler);
			GC.KeepAlive(this);
		}
		public void InstallSignedIdentityCertificate(string signedCertificateName, IInstallCertificateReplyHandler replyHandler) 
		{
			int expectedSize = 9;
			// For example, the size is 9 + the encoded name + 4 for the handler id.
			expectedSize += StringMarshaller.SizeOf(signedCertificateName);
			expectedSize += InstallCertificateReplyHandlerMarshaller.SizeOf(replyHandler);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_INSTALL_SIGNED_IDENTITY_CERTIFICATE, mConnectionHandler);
			StringMarshaller.Encode(data.Writer, signedCertificateName, mConnectionHandler);
			InstallCertificateReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(replyHandler);
			GC.KeepAlive(this);
		}
		public void InstallSelfSignedIdentityCertificate(IInstallSelfSignedCertificateReplyHandler replyHandler) 
		{
			int expectedSize = 9;
			expectedSize += InstallSelfSignedCertificateReplyHandlerMarshaller.SizeOf(replyHandler);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_INSTALL_SELF_SIGNED_IDENTITY_CERTIFICATE, mConnectionHandler);
			InstallSelfSignedCertificateReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(replyHandler);
			GC.KeepAlive(this);
		}
		public void InstallTrustedCertificate(string filePath, IInstallCertificateReplyHandler replyHandler) 
		{
			int expectedSize = 9;
			expectedSize += StringMarshaller.SizeOf(filePath);
			expectedSize += InstallCertificateReplyHandlerMarshaller.SizeOf(replyHandler);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_INSTALL_TRUSTED_CERTIFICATE, mConnectionHandler);
			StringMarshaller.Encode(data.Writer, filePath, mConnectionHandler);
			InstallCertificateReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(replyHandler);
			GC.KeepAlive(this);
		}
		public void DeleteTrustedCertificates(List<int> ids, IDeleteTrustedCertificatesReplyHandler replyHandler) 
		{
			int expectedSize = 9;
			expectedSize += IntegerListMarshaller.SizeOf(ids);
			expectedSize += DeleteTrustedCertificatesReplyHandlerMarshaller.SizeOf(replyHandler);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATECONFIGURATOR_DELETE_TRUSTED_CERTIFICATES, mConnectionHandler);
			// The ids are written before the handler, matching the order the stub decodes them in.
			IntegerListMarshaller.Encode(data.Writer, ids, mConnectionHandler, mBrokers);
			DeleteTrustedCertificatesReplyHandlerMarshaller.Encode(data.Writer, replyHandler, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(replyHandler);
			GC.KeepAlive(this);
		}
	}
}

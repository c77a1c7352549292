using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
	internal class CertificateNotificationsProxy : ICertificateNotifications, IProxy
	{
		private bool mDisposed = false;
		private ConnectionHandler mConnectionHandler = null;
		public int StubId { get; }
		private int mReferenceCount = 1;
		private readonly IInterfaceBrokers mBrokers;
		private byte mModuleId;

		internal CertificateNotificationsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}
		~CertificateNotificationsProxy()
		{
			try
			{
				// Exceptions are swallowed because one escaping a finalizer would end the process.
				if (!mDisposed)
					ReleaseReferences();
			}
			catch (Exception)
			{}
		}
		public void ReleaseReferences()
		{
			mDisposed = true;
			if (mConnectionHandler.IsConnected)
			{
				// 13 = the 9-byte header plus the 4-byte reference count.
				ByteStream bos = mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(bos.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(bos.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(bos.Writer, (int)FunctionID.CERTIFICATENOTIFICATIONS__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(bos.Writer, mReferenceCount, mConnectionHandler);
				ByteStream result = mConnectionHandler.Send(bos, true);
				mConnectionHandler.Free(result);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}
		public void IncreaseReferenceCount()
		{
			lock (this)
				mReferenceCount ++;
		}
		public void TrustedCertificatesAdded(List<Certificate> addedCertificates) 
		{
			int expectedSize = 9;
			// Only a list of plain data is sent, so this proxy is the only object kept alive
			// below.
			expectedSize += CertificateListMarshaller.SizeOf(addedCertificates);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATENOTIFICATIONS_TRUSTED_CERTIFICATES_ADDED, mConnectionHandler);
			CertificateListMarshaller.Encode(data.Writer, addedCertificates, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			// Keeps the proxy reachable until the send returns, so its finalizer cannot release
			// the client stub mid-call.
			GC.KeepAlive(this);
		}
		public void TrustedCertificatesRemoved(List<int> ids) 
		{
			int expectedSize = 9;
			expectedSize += IntegerListMarshaller.SizeOf(ids);
			ByteStream data = mConnectionHandler.Allocate(expectedSize);
			IntMarshaller.Encode(data.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.CERTIFICATENOTIFICATIONS_TRUSTED_CERTIFICATES_REMOVED, mConnectionHandler);
			IntegerListMarshaller.Encode(data.Writer, ids, mConnectionHandler, mBrokers);
			ByteStream reply = mConnectionHandler.Send(data, true);
			mConnectionHandler.Free(reply);
			GC.KeepAlive(this);
		}
	}
}

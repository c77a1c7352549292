/*
 * Forwards INetworkStatusNotifications calls across the connection. Its marshaller creates this
 * proxy where the handler reports IsServer. StateChanged writes stub id, "cosi" module id,
 * function id and the encoded state, sends the request and frees the reply. The reference count,
 * starting at one, is sent to the stub by ReleaseReferences on explicit release or finalization,
 * and then the proxy is unregistered.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;



namespace Ixvera.IFace.Cosi
{
	/// <summary>
	/// Client side proxy implementation of <c>cosi::NetworkStatusNotifications</c> for communication with server.
	/// </summary>
	internal class NetworkStatusNotificationsProxy : INetworkStatusNotifications, IProxy
	{
		#region Construction and destruction
		
		internal NetworkStatusNotificationsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}
		
		/// <summary>
		/// Swallows exceptions so that a release failing during finalization, for example on a
		/// closed connection, does not end the process.
		/// </summary>
		~NetworkStatusNotificationsProxy()
		{
			try
			{
				if (!mDisposed)
				{
					ReleaseReferences();
				}
			}
			catch (Exception)
			{
			}
		}
		
		public void ReleaseReferences()
		{
			// Set before sending, so the finalizer does not release a second time.
			this.mDisposed = true;
			if (this.mConnectionHandler.IsConnected)
			{
				// 13 bytes = stub id 4 + module id 1 + function id 4 + count 4.
				ByteStream data = this.mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
				ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
				IntMarshaller.Encode(data.Writer, (int)FunctionID.NETWORKSTATUSNOTIFICATIONS__REMOVE_REF, this.mConnectionHandler);
				// The full count is sent, so one message clears every reference this proxy took.
				IntMarshaller.Encode(data.Writer, mReferenceCount, this.mConnectionHandler);
				ByteStream retValue = this.mConnectionHandler.Send(data, true);
				this.mConnectionHandler.Free(retValue);
			}
			// Runs whether or not a message was sent.
			this.mConnectionHandler.RemoveProxy(this.StubId);
		}
		
		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				this.mReferenceCount++;
			}
		}
		#endregion
		
		#region INetworkStatusNotifications members
		
		public void StateChanged(NetworkState state)
		{
			// 9 header bytes plus the state's size. A state that encodes to 4 bytes gives 13.
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			size += NetworkStateMarshaller.SizeOf(state);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.NETWORKSTATUSNOTIFICATIONS_STATE_CHANGED, this.mConnectionHandler);
			NetworkStateMarshaller.Encode(data.Writer, state, this.mConnectionHandler);
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			this.mConnectionHandler.Free(retValue);
			// Keeps the proxy alive until the call returns, so the finalizer cannot release the
			// reference mid-call.
			GC.KeepAlive(this);
		}
		
		#endregion
		
		public int StubId{ get; }
		#region Member data
		bool mDisposed = false;
		ConnectionHandler mConnectionHandler;
		readonly IInterfaceBrokers mBrokers;
		byte mModuleId;
		int mReferenceCount = 1;
		#endregion
	}
}

/*
 * Receives network status requests and applies them to the wrapped INetworkStatusNotifications.
 * With the swapped roles in its marshaller, this stub is made where the handler is not the server.
 * Receive reads module id and function id, then either hands a remove-ref amount to the connection
 * handler or decodes a NetworkState and calls StateChanged. It answers with an empty buffer.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
	internal class NetworkStatusNotificationsStub : IStub
	{
		#region Constructor and destructor
		
		internal NetworkStatusNotificationsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, INetworkStatusNotifications instance)
		{
			mModuleId = ch.GetModuleId("cosi");
			this.Key = key;
			this.Id = id;
			mConnection = ch;
			mBrokers = brokers;
			this.Instance = instance;
		}		
		#endregion
		
		internal INetworkStatusNotifications Instance { get; }
		
		#region IStub implementation
		
		public int Id{ get; }
		
		public object Key{ get; }
		
		public bool LogCall(int methodId)
		{
			return true;
		}
		
		/// <summary>
		/// Expects the reader to be positioned after the stub id, at the module id.
		/// </summary>
		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream retValue = null;
			
			// Retrieve which object this call is for
			byte moduleId = ByteMarshaller.Decode(data.Reader, ch);
			// Retrieve the method id
			int methodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID functionID = (FunctionID)methodId;
			switch (functionID)
			{
			
			case FunctionID.NETWORKSTATUSNOTIFICATIONS__REMOVE_REF:
			{
				// The amount is the whole count the proxy accumulated.
				int amount = IntMarshaller.Decode(data.Reader, ch);
				DecreaseReferenceCountLocked(amount);
				retValue = ch.Allocate(0);
				ch.Free(data);
			}
			break;
			
			case FunctionID.NETWORKSTATUSNOTIFICATIONS_STATE_CHANGED:
			{
				// The state is decoded before the request buffer is freed, and the instance is
				// called only afterwards.
				NetworkState state = NetworkStateMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				Instance.StateChanged(state);
				int size = 0;
				// StateChanged returns nothing, so the reply is a zero-length buffer.
				retValue = ch.Allocate(size);
			}
			break;
			
			default:
				Dus.Fatal($"Unsupported method: {methodId}");
				break;
			}
			return retValue;
		}
		
		public void IncreaseReferenceCount()
		{
			mReferenceCount++;
		}
		
		public int DecreaseReferenceCount(int amount)
		{
			// For example, a count of 2 with an amount of 2 returns 0, and any larger amount fails
			// the assert.
			mReferenceCount -= amount;
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return this.mReferenceCount;
		}
		
		#endregion
		int mReferenceCount = 1;
		readonly byte mModuleId = 0;
		readonly ConnectionHandler mConnection;
		readonly IInterfaceBrokers mBrokers;
		#region Private methods
		
		/// <summary>
		/// Routes the decrement through the handler along with the interface type.
		/// </summary>
		private void DecreaseReferenceCountLocked(int amount)
		{
			this.mConnection.DecreaseStubReferenceCount(this, amount,
			typeof(INetworkStatusNotifications));
		}
		#endregion
	}
	
}

/*
 * Serves calls aimed at one local IValidateIPsecReplyHandler. Receive skips the module byte, reads
 * the method id, and either hands a decoded ValidateIPsecResult to the instance's Done or passes a
 * reference drop to the connection, replying with an empty stream in both cases.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;

	using Ixvera.Proglibs.Dus;


	internal class ValidateIPsecReplyHandlerStub : IStub
	{
		readonly byte mModuleId;
		readonly ConnectionHandler mConnection;
		readonly IInterfaceBrokers mBrokers;

		int mReferenceCount = 1;

		internal ValidateIPsecReplyHandlerStub(
			object key, 
			int id, 
			ConnectionHandler ch,
			IInterfaceBrokers brokers, 
			IValidateIPsecReplyHandler instance)
		{
			mModuleId = ch.GetModuleId("cosi");

			Key = key;
			Id = id;

			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IValidateIPsecReplyHandler Instance{ get; }

		public int Id { get; }

		public object Key { get; }

		public bool LogCall(int methodId)
		{
		    return true;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream result = null;
			ByteMarshaller.Decode(data.Reader, ch);
			int methodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID id = (FunctionID)methodId;
			switch (id)
			{
				case FunctionID.VALIDATEIPSECREPLYHANDLER__REMOVE_REF:
					int amount = IntMarshaller.Decode(data.Reader, ch);
					// The drop is routed through the connection, with the interface type, instead
					// of calling DecreaseReferenceCount directly.
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				case FunctionID.VALIDATEIPSECREPLYHANDLER_DONE:
					ValidateIPsecResult result_0 = ValidateIPsecResultMarshaller.Decode(data.Reader, ch);
					// The request stream is released as soon as the result is decoded, before Done
					// runs.
					ch.Free(data);
					this.Instance.Done(result_0);
					int sendSize_0 = 0;
					//no size needed
					result = ch.Allocate(sendSize_0);
					break;
				// Any other id is handed to Dus.Fatal with the raw number.
				default:
					Dus.Fatal("Unsupported method: " + methodId);
					break;
			}
			return result;

		}

		public void IncreaseReferenceCount()
		{
			mReferenceCount++;
		}

		/// <summary>
		/// Example: starting from 1 with no increases, an amount of 1 returns 0.
		/// </summary>
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");

			return mReferenceCount;
		}

		void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IValidateIPsecReplyHandler));
		}
	}
}

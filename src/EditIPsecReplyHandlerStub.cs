/*
 * Receives calls addressed to one local IEditIPsecReplyHandler and decodes each request stream. It
 * either forwards Done to the wrapped instance or lowers the stub's reference count through the
 * connection, and each handled call returns an empty reply stream.
 */
namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;

	using Ixvera.Proglibs.Dus;


	internal class EditIPsecReplyHandlerStub : IStub
	{
		readonly byte mModuleId;
		readonly ConnectionHandler mConnection;
		readonly IInterfaceBrokers mBrokers;

		int mReferenceCount = 1;

		internal EditIPsecReplyHandlerStub(
			object key, 
			int id, 
			ConnectionHandler ch,
			IInterfaceBrokers brokers, 
			IEditIPsecReplyHandler instance)
		{
			mModuleId = ch.GetModuleId("cosi");

			Key = key;
			Id = id;

			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IEditIPsecReplyHandler Instance{ get; }

		public int Id { get; }

		public object Key { get; }

		public bool LogCall(int methodId)
		{
		    return true;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream result = null;
			// Reads past the module byte without using it, then the method id that picks the case.
			ByteMarshaller.Decode(data.Reader, ch);
			int methodId = IntMarshaller.Decode(data.Reader, ch);
			FunctionID id = (FunctionID)methodId;
			switch (id)
			{
				// Reference drops go through the connection, with the interface type, rather than
				// straight to DecreaseReferenceCount.
				case FunctionID.EDITIPSECREPLYHANDLER__REMOVE_REF:
					int amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				case FunctionID.EDITIPSECREPLYHANDLER_DONE:
					EditIPsecResult result_0 = EditIPsecResultMarshaller.Decode(data.Reader, ch);
					// The result is fully decoded before the request stream is freed, and the
					// stream is freed before Done runs.
					ch.Free(data);
					this.Instance.Done(result_0);
					int sendSize_0 = 0;
					//no size needed
					result = ch.Allocate(sendSize_0);
					break;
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
		/// Example: with the count raised once to 2, an amount of 2 returns 0, and any larger
		/// amount trips the assert.
		/// </summary>
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");

			return mReferenceCount;
		}

		void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IEditIPsecReplyHandler));
		}
	}
}

/*
 * Client-side endpoint that receives calls for a local reply handler and forwards them to
 * Instance. Each request starts with a module byte and a function id. A remove-ref lowers the
 * count through the connection, and done calls the handler. Both answer with an empty reply.
 */
using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
	internal class ReplyHandlerStub : IStub
	{
		private readonly byte mModuleId;
		private int mReferenceCount = 1;
		private readonly ConnectionHandler mConnection;
		private readonly IInterfaceBrokers mBrokers;

		internal ReplyHandlerStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IReplyHandler instance)
		{
			mModuleId = ch.GetModuleId(@"cosi");

			Key = key;
			Id = id;
			mConnection = ch;
			mBrokers = brokers;
			Instance = instance;
		}

		internal IReplyHandler Instance { get; private set; }

		public int Id { get; private set; }

		public object Key { get; private set; }

		public bool LogCall(int methodId)
		{
			return true;
		}

		public ByteStream Receive(ByteStream data, ConnectionHandler ch)
		{
			ByteStream result = null;

			// Module id byte, read only to move past it to the function id.
			var byteDummy = ByteMarshaller.Decode(data.Reader, ch);
			var functionCode = IntMarshaller.Decode(data.Reader, ch);

			FunctionID functionId = (FunctionID)functionCode;
			switch (functionId)
			{
				case FunctionID.REPLYHANDLER__REMOVE_REF:
				{
					// Decoded before Free, since the request buffer is not read after it is
					// released.
					var amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
				}

				break;


				case FunctionID.REPLYHANDLER_DONE :
				{
					ch.Free(data);

					Instance.Done();
					int resultSize = 0;
					result = ch.Allocate(resultSize);
				}

				break;


				default:
					// Unknown function ids leave result null.
					Dus.Fatal(@"Unsupported method: " + functionCode);
					break;
			}

			return result;
		}

		public void IncreaseReferenceCount()
		{
			mReferenceCount += 1;
		}

		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// For example, a count of 2 and an amount of 2 leaves 0, while an amount of 3 would
			// trip this assert.
			Dus.Assert(mReferenceCount >= 0, "Negative reference count");
			return mReferenceCount;
		}

		private void DecreaseReferenceCountLocked(int amount)
		{
			mConnection.DecreaseStubReferenceCount(this, amount, typeof(IReplyHandler));
		}
	}
}

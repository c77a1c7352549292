using System;

using Ixvera.Proglibs.Dus;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.Cosi
{
	internal class ReplyHandlerProxy : IReplyHandler, IProxy
	{
		private bool mDisposed;
		public int StubId { get; private set; }
		private int mReferenceCount = 1;
		private ConnectionHandler mConnectionHandler;
		private readonly IInterfaceBrokers mBrokers;
		byte mModuleId;

		internal ReplyHandlerProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}

		/// <summary>
		/// Swallows exceptions, because one escaping a finalizer would end the process.
		/// </summary>
		~ReplyHandlerProxy()
		{
			try
			{
				if (!mDisposed)
					ReleaseReferences();
			}
			catch (Exception) {}
		}

		public void ReleaseReferences()
		{
			mDisposed = true;
			if (mConnectionHandler.IsConnected)
			{
				// 13 bytes: 4 for the stub id, 1 for the module id, 4 for the function id and 4
				// for the count.
				var outStream = mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(outStream.Writer, StubId, mConnectionHandler);

				ByteMarshaller.Encode(outStream.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(outStream.Writer, (int)FunctionID.REPLYHANDLER__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(outStream.Writer, mReferenceCount, mConnectionHandler);

				var transmitted = mConnectionHandler.Send(outStream, true);
				mConnectionHandler.Free(transmitted);
			}

			mConnectionHandler.RemoveProxy(StubId);
		}

		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				mReferenceCount += 1;
			}
		}

		public void Done()
		{
			int totalSize = 0;
			totalSize += 9;

			var outStream = mConnectionHandler.Allocate(totalSize);
			IntMarshaller.Encode(outStream.Writer, StubId, mConnectionHandler);

			ByteMarshaller.Encode(outStream.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(outStream.Writer, (int)FunctionID.REPLYHANDLER_DONE, mConnectionHandler);
			var transmitted = mConnectionHandler.Send(outStream, true);
			mConnectionHandler.Free(transmitted);
			// Keeps the proxy reachable until the message is sent, so the finalizer cannot release
			// its references in the middle of the call.
			GC.KeepAlive(this);
		}
	}
}

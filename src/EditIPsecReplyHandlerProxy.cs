namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;

	using Ixvera.Proglibs.Dus;

	internal class  EditIPsecReplyHandlerProxy:  IEditIPsecReplyHandler, IProxy
	{
		

		public int StubId { get; }
		bool mDisposed = false;


		ConnectionHandler mConnectionHandler;
		readonly IInterfaceBrokers mBrokers;
		byte mModuleId = 0;

		int mReferenceCount = 1;

		internal EditIPsecReplyHandlerProxy(int stubId,
			ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}

		/// <summary>
		/// A finalizer must not throw, so a failed release during collection is swallowed.
		/// </summary>
		~EditIPsecReplyHandlerProxy()
		{
			try
			{
				if (!mDisposed)
				{
					ReleaseReferences();
				}
			}
			catch (System.Exception)
			{
				//SHOULD NOT LET EXCEPTIONS THROW FROM DESTRUCTOR!!
			}
		}

		/// <summary>
		/// Sets mDisposed first so the finalizer will not release a second time, and always
		/// unregisters the proxy even when the connection is down.
		/// </summary>
		public void ReleaseReferences()
		{
			mDisposed = true;

			//If the connection is down we can't really do anything, but we do not want to throw any excpetion
			if (mConnectionHandler.IsConnected)
			{
				// 4 + 1 + 4 + 4: stub id, module id, method id and the whole reference count,
				// released in one message.
				int size = 13; //stub id, module id, method id and reference count

				
				var toSend = mConnectionHandler.Allocate(size);
				   //Send to stub
				IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, (int)FunctionID.EDITIPSECREPLYHANDLER__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);


				ByteStream result = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(result);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}

		/// <summary>
		/// Each time the same proxy is handed out again its count rises, and all of these are given
		/// back in ReleaseReferences.
		/// </summary>
		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				mReferenceCount++;
			}
		}

		public void Done(EditIPsecResult result)
		{
			// 4 + 1 + 4 header bytes, then the size of the encoded result.
			int size = 9; //stub id, module id and method id
			size += EditIPsecResultMarshaller.SizeOf(result);


			ByteStream toSend = mConnectionHandler.Allocate(size);
			//Send to stub
			IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(toSend.Writer, (int)FunctionID.EDITIPSECREPLYHANDLER_DONE, mConnectionHandler);
			EditIPsecResultMarshaller.Encode(toSend.Writer, result, mConnectionHandler);
			

			ByteStream resultByteStream = mConnectionHandler.Send(toSend, true);
			mConnectionHandler.Free(resultByteStream);



			// Keeps the proxy reachable until the send finishes, so the finalizer cannot release
			// the remote stub in the middle of the call.
			System.GC.KeepAlive(this);

		}
	}
}

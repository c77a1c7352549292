namespace Ixvera.IFace.Cosi
{
	using Ixvera.Proglibs.Ipc2;

	using Ixvera.Proglibs.Dus;

	internal class  ValidateIPsecReplyHandlerProxy:  IValidateIPsecReplyHandler, IProxy
	{
		

		public int StubId { get; }
		bool mDisposed = false;


		ConnectionHandler mConnectionHandler;
		readonly IInterfaceBrokers mBrokers;
		byte mModuleId = 0;

		int mReferenceCount = 1;

		internal ValidateIPsecReplyHandlerProxy(int stubId,
			ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}

		/// <summary>
		/// Exceptions must not escape a finalizer, so any failure while releasing is ignored.
		/// </summary>
		~ValidateIPsecReplyHandlerProxy()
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
		/// Marks itself disposed before sending so the finalizer skips it; the proxy is
		/// unregistered even with no connection.
		/// </summary>
		public void ReleaseReferences()
		{
			mDisposed = true;

			//If the connection is down we can't really do anything, but we do not want to throw any excpetion
			if (mConnectionHandler.IsConnected)
			{
				// 4 + 1 + 4 + 4 bytes: stub id, module id, method id and count.
				int size = 13; //stub id, module id, method id and reference count

				
				var toSend = mConnectionHandler.Allocate(size);
				   //Send to stub
				IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
				ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, (int)FunctionID.VALIDATEIPSECREPLYHANDLER__REMOVE_REF, mConnectionHandler);
				IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);


				ByteStream result = mConnectionHandler.Send(toSend, true);
				mConnectionHandler.Free(result);
			}
			mConnectionHandler.RemoveProxy(StubId);
		}

		/// <summary>
		/// A reused proxy takes one more reference, and ReleaseReferences returns them all at once.
		/// </summary>
		public void IncreaseReferenceCount()
		{
			lock (this)
			{
				mReferenceCount++;
			}
		}

		public void Done(ValidateIPsecResult result)
		{
			// A 9-byte header of stub id, module id and method id, plus the encoded result.
			int size = 9; //stub id, module id and method id
			size += ValidateIPsecResultMarshaller.SizeOf(result);


			ByteStream toSend = mConnectionHandler.Allocate(size);
			//Send to stub
			IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(toSend.Writer, (int)FunctionID.VALIDATEIPSECREPLYHANDLER_DONE, mConnectionHandler);
			ValidateIPsecResultMarshaller.Encode(toSend.Writer, result, mConnectionHandler);
			

			ByteStream resultByteStream = mConnectionHandler.Send(toSend, true);
			mConnectionHandler.Free(resultByteStream);



			// Stops the finalizer from releasing the remote stub while Done is still sending.
			System.GC.KeepAlive(this);

		}
	}
}

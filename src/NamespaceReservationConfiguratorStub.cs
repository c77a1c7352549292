/*
 * Receives requests encoded in the layout the configurator proxy writes and applies them to the
 * wrapped INamespaceReservationConfigurator. Receive reads the module id and function id, decodes
 * the arguments, frees the request buffer, calls the instance and returns an empty reply buffer. A
 * remove-ref request is passed to the connection handler together with the interface type instead
 * of changing the count here.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
	internal class NamespaceReservationConfiguratorStub : IStub
	{
		#region Constructor and destructor
		
		internal NamespaceReservationConfiguratorStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, INamespaceReservationConfigurator instance)
		{
			mModuleId = ch.GetModuleId("cosi");
			this.Key = key;
			this.Id = id;
			mConnection = ch;
			mBrokers = brokers;
			this.Instance = instance;
		}		
		#endregion
		
		internal INamespaceReservationConfigurator Instance { get; }
		
		#region IStub implementation
		
		public int Id{ get; }
		
		public object Key{ get; }
		
		public bool LogCall(int methodId)
		{
			return true;
		}
		
		/// <summary>
		/// Reading starts at the module id, so the reader must already be past the stub id that the
		/// sender wrote first.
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
			
			case FunctionID.NAMESPACERESERVATIONCONFIGURATOR__REMOVE_REF:
			{
				// The amount is the sender's accumulated reference count, which may be more than
				// one.
				int amount = IntMarshaller.Decode(data.Reader, ch);
				DecreaseReferenceCountLocked(amount);
				retValue = ch.Allocate(0);
				// The request is freed only after the amount has been read from it.
				ch.Free(data);
			}
			break;
			
			case FunctionID.NAMESPACERESERVATIONCONFIGURATOR_ADD_RESERVATION:
			{
				NamespaceReservation namespaceReservation = NamespaceReservationMarshaller.Decode(data.Reader, ch, mBrokers);
				// The arguments are fully decoded before the request buffer is freed, so the
				// instance call no longer depends on that buffer.
				ch.Free(data);
				Instance.AddReservation(namespaceReservation);
				int size = 0;
				// A void method still answers with a zero-length buffer.
				retValue = ch.Allocate(size);
			}
			break;
			
			case FunctionID.NAMESPACERESERVATIONCONFIGURATOR_REMOVE_RESERVATION:
			{
				NamespaceReservation namespaceReservation = NamespaceReservationMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				Instance.RemoveReservation(namespaceReservation);
				int size = 0;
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
		
		/// <summary>
		/// Returns the count left after subtracting.
		/// </summary>
		public int DecreaseReferenceCount(int amount)
		{
			mReferenceCount -= amount;
			// For example, a count of 1 with an amount of 1 leaves 0, while an amount of 2 leaves
			// -1 and trips the assert.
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
		/// The stub, the amount and the interface type all go to the connection handler.
		/// </summary>
		private void DecreaseReferenceCountLocked(int amount)
		{
			this.mConnection.DecreaseStubReferenceCount(this, amount,
			typeof(INamespaceReservationConfigurator));
		}
		#endregion
	}
	
}

/*
 * Forwards INamespaceReservationConfigurator calls to an object on the server. Each call writes a
 * request of stub id, "cosi" module id byte, function id and encoded arguments, sends it and frees
 * the reply. A reference count starts at one and grows through IncreaseReferenceCount.
 * ReleaseReferences, called directly or from the finalizer, sends that count to the stub in a
 * remove-ref request and then unregisters the proxy from the connection handler.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;



namespace Ixvera.IFace.Cosi
{
	/// <summary>
	/// Client side proxy implementation of <c>cosi::NamespaceReservationConfigurator</c> for communication with server.
	/// </summary>
	internal class NamespaceReservationConfiguratorProxy : INamespaceReservationConfigurator, IProxy
	{
		#region Construction and destruction
		
		internal NamespaceReservationConfiguratorProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			// The module id is resolved once here and written as the second field of every request
			// this proxy sends.
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}
		
		/// <summary>
		/// Releases server-side references for a proxy that was never released explicitly.
		/// Exceptions are swallowed because an exception escaping a .NET finalizer ends the
		/// process, which can happen if the connection is already gone.
		/// </summary>
		~NamespaceReservationConfiguratorProxy()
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
			// Set first, so a later finalizer run skips a second release.
			this.mDisposed = true;
			// When disconnected no message is sent, but the proxy is still removed from the
			// handler below.
			if (this.mConnectionHandler.IsConnected)
			{
				// 13 bytes = stub id (4) + module id (1) + function id (4) + reference count (4).
				ByteStream data = this.mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
				ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
				IntMarshaller.Encode(data.Writer, (int)FunctionID.NAMESPACERESERVATIONCONFIGURATOR__REMOVE_REF, this.mConnectionHandler);
				// The whole count goes in one message. For example, a proxy incremented twice
				// sends 3, and the stub drops all three references at once.
				IntMarshaller.Encode(data.Writer, mReferenceCount, this.mConnectionHandler);
				ByteStream retValue = this.mConnectionHandler.Send(data, true);
				this.mConnectionHandler.Free(retValue);
			}
			this.mConnectionHandler.RemoveProxy(this.StubId);
		}
		
		public void IncreaseReferenceCount()
		{
			// The lock keeps concurrent increments from being lost.
			lock (this)
			{
				this.mReferenceCount++;
			}
		}
		#endregion
		
		#region INamespaceReservationConfigurator members
		
		public void AddReservation(NamespaceReservation namespaceReservation)
		{
			// Fixed header of 9 bytes (module id byte, stub id and function id ints) plus the
			// argument's size. A reservation that encodes to 20 bytes gives a 29-byte buffer.
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			size += NamespaceReservationMarshaller.SizeOf(namespaceReservation);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.NAMESPACERESERVATIONCONFIGURATOR_ADD_RESERVATION, this.mConnectionHandler);
			NamespaceReservationMarshaller.Encode(data.Writer, namespaceReservation, this.mConnectionHandler, this.mBrokers);
			// The void call only needs the reply so it can be freed.
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			this.mConnectionHandler.Free(retValue);
			// Keeps the proxy reachable until the call returns, so the finalizer cannot release
			// the server reference while the request is in flight.
			GC.KeepAlive(this);
		}
		
		public void RemoveReservation(NamespaceReservation namespaceReservation)
		{
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			size += NamespaceReservationMarshaller.SizeOf(namespaceReservation);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.NAMESPACERESERVATIONCONFIGURATOR_REMOVE_RESERVATION, this.mConnectionHandler);
			NamespaceReservationMarshaller.Encode(data.Writer, namespaceReservation, this.mConnectionHandler, this.mBrokers);
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			this.mConnectionHandler.Free(retValue);
			GC.KeepAlive(this);
		}
		
		#endregion
		
		public int StubId{ get; }
		#region Member data
		bool mDisposed = false;
		ConnectionHandler mConnectionHandler;
		readonly IInterfaceBrokers mBrokers;
		byte mModuleId;
		/// <summary>
		/// Starts at one, matching the stub's own initial count.
		/// </summary>
		int mReferenceCount = 1;
		#endregion
	}
}

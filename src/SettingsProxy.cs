/*
 * Forwards ISettings calls to an object on the server. Each call writes stub id, "cosi" module id,
 * function id and encoded arguments. The two getters decode their result from the reply before
 * freeing it, while SetSetting only frees the reply. A reference count starting at one is sent to
 * the stub by ReleaseReferences, which also runs from the finalizer if it was not called, and then
 * the proxy is removed from the connection handler.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;



namespace Ixvera.IFace.Cosi
{
	/// <summary>
	/// Client side proxy implementation of <c>cosi::Settings</c> for communication with server.
	/// </summary>
	internal class SettingsProxy : ISettings, IProxy
	{
		#region Construction and destruction
		
		internal SettingsProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
		{
			StubId = stubId;
			mConnectionHandler = connectionHandler;
			mBrokers = brokers;
			// Looked up once; every request carries it as its second field.
			mModuleId = mConnectionHandler.GetModuleId("cosi");
		}
		
		/// <summary>
		/// Catches everything, since an exception leaving a finalizer ends the process and a dead
		/// connection can make the release fail.
		/// </summary>
		~SettingsProxy()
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
			// Marks the proxy released first, so the finalizer skips it later.
			this.mDisposed = true;
			if (this.mConnectionHandler.IsConnected)
			{
				// 13 bytes: stub id 4, module id 1, function id 4, reference count 4.
				ByteStream data = this.mConnectionHandler.Allocate(13);
				IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
				ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
				IntMarshaller.Encode(data.Writer, (int)FunctionID.SETTINGS__REMOVE_REF, this.mConnectionHandler);
				// Sends the whole accumulated count. For example, after two IncreaseReferenceCount
				// calls the value is 3.
				IntMarshaller.Encode(data.Writer, mReferenceCount, this.mConnectionHandler);
				ByteStream retValue = this.mConnectionHandler.Send(data, true);
				this.mConnectionHandler.Free(retValue);
			}
			// Unregistered even when disconnected and nothing was sent.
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
		
		#region ISettings members
		
		public List<SettingItem> GetSetting(List<string> keys)
		{
			// 9 header bytes plus the encoded key list. Keys that encode to 30 bytes give a
			// 39-byte request.
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			size += SettingKeysMarshaller.SizeOf(keys);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.SETTINGS_GET_SETTING, this.mConnectionHandler);
			SettingKeysMarshaller.Encode(data.Writer, keys, this.mConnectionHandler, this.mBrokers);
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			// A null reply means the connection was lost, and a result cannot be decoded from it.
			Dus.Assert(retValue != null, "The connection was lost unexpectedly during method call but 'Settings.GetSetting' has a return value or out params!");
			// Unmarshal returnvalue
			List<SettingItem> functionResult;
			// The reply contains only the encoded SettingItem list, so decoding starts at its
			// first byte.
			functionResult = SettingItemsMarshaller.Decode(retValue.Reader, this.mConnectionHandler, this.mBrokers);
			
			// Freed only after decoding, because the result is read from this buffer.
			this.mConnectionHandler.Free(retValue);
			GC.KeepAlive(this);
			return functionResult;
		}
		
		public void SetSetting(List<SettingItem> items)
		{
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			// The item list's encoded size is added to the fixed 9-byte header.
			size += SettingItemsMarshaller.SizeOf(items);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.SETTINGS_SET_SETTING, this.mConnectionHandler);
			SettingItemsMarshaller.Encode(data.Writer, items, this.mConnectionHandler, this.mBrokers);
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			// No result is expected, so the reply is just released.
			this.mConnectionHandler.Free(retValue);
			GC.KeepAlive(this);
		}
		
		public PossibleValues GetPossibleValues(string key)
		{
			int size = sizeof(byte) + sizeof(int) + sizeof(int);
			// The key string's encoded size follows the 9-byte header.
			size += StringMarshaller.SizeOf(key);
			ByteStream data = this.mConnectionHandler.Allocate(size);
			IntMarshaller.Encode(data.Writer, this.StubId, this.mConnectionHandler);
			ByteMarshaller.Encode(data.Writer, this.mModuleId, this.mConnectionHandler);
			IntMarshaller.Encode(data.Writer, (int)FunctionID.SETTINGS_GET_POSSIBLE_VALUES, this.mConnectionHandler);
			StringMarshaller.Encode(data.Writer, key, this.mConnectionHandler);
			ByteStream retValue = this.mConnectionHandler.Send(data, true);
			// The assert guards the decode below, which reads from the reply.
			Dus.Assert(retValue != null, "The connection was lost unexpectedly during method call but 'Settings.GetPossibleValues' has a return value or out params!");
			// Unmarshal returnvalue
			PossibleValues functionResult;
			functionResult = PossibleValuesMarshaller.Decode(retValue.Reader, this.mConnectionHandler, this.mBrokers);
			
			this.mConnectionHandler.Free(retValue);
			// Keeps the proxy alive until the reply is handled, so the finalizer cannot release
			// the server reference during the call.
			GC.KeepAlive(this);
			return functionResult;
		}
		
		#endregion
		
		public int StubId{ get; }
		#region Member data
		bool mDisposed = false;
		ConnectionHandler mConnectionHandler;
		readonly IInterfaceBrokers mBrokers;
		byte mModuleId;
		/// <summary>
		/// Starts at one, like the stub's own count.
		/// </summary>
		int mReferenceCount = 1;
		#endregion
	}
}

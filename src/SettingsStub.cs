/*
 * Receives settings requests and runs them against the wrapped ISettings. Receive reads module id
 * and function id, decodes the arguments and frees the request. It then calls the instance, sizes
 * a reply buffer from the marshaller and encodes any return value into it. Void calls get an empty
 * reply. Remove-ref requests pass their amount and the interface type to the connection handler.
 */
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
	internal class SettingsStub : IStub
	{
		#region Constructor and destructor
		
		internal SettingsStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISettings instance)
		{
			mModuleId = ch.GetModuleId("cosi");
			this.Key = key;
			this.Id = id;
			mConnection = ch;
			mBrokers = brokers;
			this.Instance = instance;
		}		
		#endregion
		
		internal ISettings Instance { get; }
		
		#region IStub implementation
		
		public int Id{ get; }
		
		public object Key{ get; }
		
		public bool LogCall(int methodId)
		{
			return true;
		}
		
		/// <summary>
		/// Expects the reader to be positioned at the module id, with the stub id already consumed.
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
			
			case FunctionID.SETTINGS__REMOVE_REF:
			{
				// Carries the proxy's accumulated count, which can be greater than one.
				int amount = IntMarshaller.Decode(data.Reader, ch);
				DecreaseReferenceCountLocked(amount);
				retValue = ch.Allocate(0);
				ch.Free(data);
			}
			break;
			
			case FunctionID.SETTINGS_GET_SETTING:
			{
				List<string> keys = SettingKeysMarshaller.Decode(data.Reader, ch, mBrokers);
				// Freed after decoding and before the instance call, because the keys no longer
				// depend on the buffer.
				ch.Free(data);
				List<SettingItem> GetSettingReturnValue  = Instance.GetSetting(keys);
				
				int size = 0;
				// The reply is allocated at exactly the result's encoded size, and Encode writes
				// into it.
				size += SettingItemsMarshaller.SizeOf(GetSettingReturnValue );
				retValue = ch.Allocate(size);
				SettingItemsMarshaller.Encode(retValue.Writer, GetSettingReturnValue , ch, mBrokers);
			}
			break;
			
			case FunctionID.SETTINGS_SET_SETTING:
			{
				// The whole list is decoded before the buffer is freed.
				List<SettingItem> items = SettingItemsMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				Instance.SetSetting(items);
				int size = 0;
				// No return value, so the reply has zero length.
				retValue = ch.Allocate(size);
			}
			break;
			
			case FunctionID.SETTINGS_GET_POSSIBLE_VALUES:
			{
				// The key is decoded before the buffer is freed, then used to query the instance.
				string key = StringMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				PossibleValues GetPossibleValuesReturnValue  = Instance.GetPossibleValues(key);
				
				int size = 0;
				// Sized to the PossibleValues encoding, which the proxy decodes from the start of
				// the reply.
				size += PossibleValuesMarshaller.SizeOf(GetPossibleValuesReturnValue );
				retValue = ch.Allocate(size);
				PossibleValuesMarshaller.Encode(retValue.Writer, GetPossibleValuesReturnValue , ch, mBrokers);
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
			mReferenceCount -= amount;
			// For example, a count of 1 with an amount of 1 gives 0, and an amount of 3 gives -2
			// and fails the assert.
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
		/// The decrement goes through the connection handler with the ISettings type.
		/// </summary>
		private void DecreaseReferenceCountLocked(int amount)
		{
			this.mConnection.DecreaseStubReferenceCount(this, amount,
			typeof(ISettings));
		}
		#endregion
	}
	
}

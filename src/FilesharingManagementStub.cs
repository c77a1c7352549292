/*
 * Server-side counterpart of the proxy. Receive takes a request whose reader sits just past the
 * stub id, reads the module id and FunctionID, decodes the arguments in the order the proxy wrote
 * them, calls the wrapped IFilesharingManagement instance and builds the reply. Each reply is
 * sized by summing the marshallers' SizeOf results and allocated once. It is then filled with the
 * return value followed by any out value, which is the order the proxy decodes them in. REMOVE_REF
 * requests never reach the instance; they lower this stub's reference count through the
 * connection.
 */
namespace Ixvera.IFace.Cosi {
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

// the server side stub code
// the code that shall be called if a call gets forwarded to this process and interface
internal class FilesharingManagementStub : IStub
{
	readonly IInterfaceBrokers mBrokers;
	internal IFilesharingManagement Instance {get; }
	public int Id {get; }
	public object Key {get; }
	private readonly byte mModuleId;
	private readonly ConnectionHandler mConnection;
	/// <summary>
	/// Starts at 1, as the proxy's count does, so a proxy that was never incremented releases
	/// exactly this one reference.
	/// </summary>
	int mReferenceCount = 1;

	internal FilesharingManagementStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IFilesharingManagement instance)
	{
		mModuleId = ch.GetModuleId("cosi");
		Key = key;
		Id = id;
		mConnection = ch;
		mBrokers = brokers;
		Instance = instance;
	}

	/// <summary>
	/// Returns false only for the account-creation call, whose request carries a password; every
	/// other function id gives true.
	/// </summary>
	public bool LogCall(int methodId)
	{
		bool result = true;
		FunctionID mId = (FunctionID)methodId;
		switch (mId)
		{
			case FunctionID.FILESHARINGMANAGEMENT_CREATE_FILESHARING_ACCOUNT:
				result = false;
				break;
			default :
				result = true;
				break;
		}
		return result;
	}

	/// <summary>
	/// Dispatches one request on its function id and returns the reply buffer. The return is null
	/// only when the id is unknown.
	/// </summary>
	public ByteStream Receive (ByteStream data, ConnectionHandler ch)
	{
		ByteStream result = null;
		// Read only to move the reader on to the function id; its value is not checked here.
		byte moduleId = ByteMarshaller.Decode(data.Reader, ch);
		int funcId = IntMarshaller.Decode(data.Reader, ch);
		FunctionID mId = (FunctionID)funcId;
		switch (mId)
		{
			// The amount is the proxy's whole reference count. The request is freed only after the
			// amount has been read, and the reply is an empty buffer.
			case FunctionID.FILESHARINGMANAGEMENT__REMOVE_REF:
				{
					int amount = IntMarshaller.Decode(data.Reader, ch);
					DecreaseReferenceCountLocked(amount);
					result = ch.Allocate(0);
					ch.Free(data);
					break;
				}
			case FunctionID.FILESHARINGMANAGEMENT_SET_SMB_FILESHARING_ENABLED:
				bool _localparam_filesharingEnabled_;
				_localparam_filesharingEnabled_ = BoolMarshaller.Decode(data.Reader, ch);
				// The request is freed right after its arguments are decoded, before the instance
				// call, so it is not held while the implementation runs.
				ch.Free(data);
				Instance.SetSmbFilesharingEnabled(_localparam_filesharingEnabled_);
				// A void method still gets a reply, one of zero length.
				int outStructSize = 0;
				result = ch.Allocate( outStructSize);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_SET_WEBDAV_FILESHARING_ENABLED:
				bool _localparam_filesharingEnabled__0;
				_localparam_filesharingEnabled__0 = BoolMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				Instance.SetWebdavFilesharingEnabled(_localparam_filesharingEnabled__0);
				int outStructSize_0 = 0;
				result = ch.Allocate( outStructSize_0);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_ADD_SHARE:
				string _localparam_shareName_;
				System.Collections.Generic.List<string> _localparam_access_;
				_localparam_shareName_ = StringMarshaller.Decode(data.Reader, ch);
				_localparam_access_ = StringListMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				ShareAttributes _localparam_shareAttributes_;
				// The instance fills the out value, which is encoded after the result.
				var _localresult_=Instance.AddShare(_localparam_shareName_, _localparam_access_, out _localparam_shareAttributes_);
				int outStructSize_1 = 0;
				// The reply length is the sum of each SizeOf, so Allocate gets the exact size
				// before anything is encoded.
				outStructSize_1 += FilesharingOperationResultMarshaller.SizeOf(_localresult_);
				outStructSize_1 += ShareAttributesMarshaller.SizeOf(_localparam_shareAttributes_);
				result = ch.Allocate( outStructSize_1);
				FilesharingOperationResultMarshaller.Encode(result.Writer, _localresult_, ch);
				ShareAttributesMarshaller.Encode(result.Writer, _localparam_shareAttributes_, ch, mBrokers);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_RENAME_SHARE:
				string _localparam_oldShareName_;
				string _localparam_newShareName_;
				System.Collections.Generic.List<string> _localparam_access__0;
				// Old name first, then new name, matching the order the proxy encodes them.
				_localparam_oldShareName_ = StringMarshaller.Decode(data.Reader, ch);
				_localparam_newShareName_ = StringMarshaller.Decode(data.Reader, ch);
				_localparam_access__0 = StringListMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				ShareAttributes _localparam_shareAttributes__0;
				var _localresult__0=Instance.RenameShare(_localparam_oldShareName_, _localparam_newShareName_, _localparam_access__0, out _localparam_shareAttributes__0);
				int outStructSize_2 = 0;
				outStructSize_2 += FilesharingOperationResultMarshaller.SizeOf(_localresult__0);
				outStructSize_2 += ShareAttributesMarshaller.SizeOf(_localparam_shareAttributes__0);
				result = ch.Allocate( outStructSize_2);
				FilesharingOperationResultMarshaller.Encode(result.Writer, _localresult__0, ch);
				ShareAttributesMarshaller.Encode(result.Writer, _localparam_shareAttributes__0, ch, mBrokers);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_SET_SHARE_ACCESS:
				string _localparam_shareName__0;
				System.Collections.Generic.List<string> _localparam_access__1;
				_localparam_shareName__0 = StringMarshaller.Decode(data.Reader, ch);
				_localparam_access__1 = StringListMarshaller.Decode(data.Reader, ch, mBrokers);
				ch.Free(data);
				var _localresult__1=Instance.SetShareAccess(_localparam_shareName__0, _localparam_access__1);
				int outStructSize_3 = 0;
				outStructSize_3 += FilesharingOperationResultMarshaller.SizeOf(_localresult__1);
				result = ch.Allocate( outStructSize_3);
				FilesharingOperationResultMarshaller.Encode(result.Writer, _localresult__1, ch);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_REMOVE_SHARE:
				string _localparam_shareName__1;
				_localparam_shareName__1 = StringMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				var _localresult__2=Instance.RemoveShare(_localparam_shareName__1);
				int outStructSize_4 = 0;
				outStructSize_4 += FilesharingOperationResultMarshaller.SizeOf(_localresult__2);
				result = ch.Allocate( outStructSize_4);
				FilesharingOperationResultMarshaller.Encode(result.Writer, _localresult__2, ch);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_GET_SHARE_LIST:
				// There are no arguments to decode, so the request is freed straight away.
				ch.Free(data);
				System.Collections.Generic.List<ShareAttributes> _localparam_shareList;
				var _localresult__3=Instance.GetShareList(out _localparam_shareList);
				int outStructSize_5 = 0;
				outStructSize_5 += FilesharingOperationResultMarshaller.SizeOf(_localresult__3);
				outStructSize_5 += ShareListMarshaller.SizeOf(_localparam_shareList);
				result = ch.Allocate( outStructSize_5);
				FilesharingOperationResultMarshaller.Encode(result.Writer, _localresult__3, ch);
				ShareListMarshaller.Encode(result.Writer, _localparam_shareList, ch, mBrokers);
				break;
			// Decodes the user name and then the password, the order the proxy wrote them.
			case FunctionID.FILESHARINGMANAGEMENT_CREATE_FILESHARING_ACCOUNT:
				string _localparam_userName_;
				string _localparam_password_;
				_localparam_userName_ = StringMarshaller.Decode(data.Reader, ch);
				_localparam_password_ = StringMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				var _localresult__4=Instance.CreateFilesharingAccount(_localparam_userName_, _localparam_password_);
				int outStructSize_6 = 0;
				outStructSize_6 += FilesharingAccountResultMarshaller.SizeOf(_localresult__4);
				result = ch.Allocate( outStructSize_6);
				FilesharingAccountResultMarshaller.Encode(result.Writer, _localresult__4, ch);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_DELETE_FILESHARING_ACCOUNT:
				string _localparam_userName__0;
				_localparam_userName__0 = StringMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				var _localresult__5=Instance.DeleteFilesharingAccount(_localparam_userName__0);
				int outStructSize_7 = 0;
				outStructSize_7 += FilesharingAccountResultMarshaller.SizeOf(_localresult__5);
				result = ch.Allocate( outStructSize_7);
				FilesharingAccountResultMarshaller.Encode(result.Writer, _localresult__5, ch);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_GET_FILESHARING_USER_ACCOUNTS:
				ch.Free(data);
				var _localresult__6=Instance.GetFilesharingUserAccounts();
				int outStructSize_8 = 0;
				outStructSize_8 += UserNamesMarshaller.SizeOf(_localresult__6);
				result = ch.Allocate( outStructSize_8);
				UserNamesMarshaller.Encode(result.Writer, _localresult__6, ch, mBrokers);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_GET_RESERVED_ACCOUNT_NAMES:
				ch.Free(data);
				var _localresult__7=Instance.GetReservedAccountNames();
				int outStructSize_9 = 0;
				outStructSize_9 += UserNamesMarshaller.SizeOf(_localresult__7);
				result = ch.Allocate( outStructSize_9);
				UserNamesMarshaller.Encode(result.Writer, _localresult__7, ch, mBrokers);
				break;
			case FunctionID.FILESHARINGMANAGEMENT_SET_EXECUTION_DENIAL:
				string _localparam_folderPath_;
				_localparam_folderPath_ = StringMarshaller.Decode(data.Reader, ch);
				ch.Free(data);
				Instance.SetExecutionDenial(_localparam_folderPath_);
				int outStructSize_10 = 0;
				result = ch.Allocate( outStructSize_10);
				break;
			default:
				// An unknown function id is fatal, and result stays null.
				Dus.Fatal("Unsupported method: "+(funcId),"DUS",(@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\"+
				@"cs2\cosi\csharp2\src\FilesharingManagementStub.cs"),313,"Receive");
				break;
		} //end of switch (mId)
		return result;
	} //end of Receive

	public void IncreaseReferenceCount()
	{
		// Adds one reference without taking a lock.
		this.mReferenceCount++;
	}

	/// <summary>
	/// Subtracts the amount, asserts that the count has not gone negative and returns the count
	/// left. Example: a count of 3 with an amount of 3 gives 0.
	/// </summary>
	public int DecreaseReferenceCount(int amount){
		this.mReferenceCount -= amount;
		Dus.Assert(mReferenceCount>=0, "Negative reference count","DUS",(@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\generated\"+
			@"cs2\cosi\csharp2\src\FilesharingManagementStub.cs"), 331,"DecreaseReferenceCount");
		return mReferenceCount;
	}

	/// <summary>
	/// Does not change the count itself. It passes this stub, the amount and the interface type to
	/// the connection's DecreaseStubReferenceCount.
	/// </summary>
	private void DecreaseReferenceCountLocked(int amount){
		mConnection.DecreaseStubReferenceCount(this, amount, typeof(IFilesharingManagement));
	}
}  // class FilesharingManagementStub

} //namespace Ixvera.IFace.Cosi

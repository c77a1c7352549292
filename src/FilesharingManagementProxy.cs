/*
 * Client-side proxy that turns each call on the file-sharing management interface into a request
 * message, sends it over a shared ConnectionHandler and decodes the reply. Every request starts
 * with the same header: the stub id, the module id looked up once for "cosi" in the constructor,
 * and a FunctionID. The arguments follow in parameter order, and the stub on the other side reads
 * them back in that same order. Calls with a return value or out parameters assert that a response
 * arrived, decode the result first and any out value second, then free the response. A reference
 * count lets one proxy stand for several remote references, and ReleaseReferences hands all of
 * them back in one REMOVE_REF message, either when called directly or from the finalizer.
 */
namespace Ixvera.IFace.Cosi {
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

// Client side proxy class of the stub
internal class FilesharingManagementProxy : IFilesharingManagement, IProxy
{
	/// <summary>
	/// Set by ReleaseReferences so that the finalizer does not release the references a second time
	/// after an explicit release.
	/// </summary>
	bool mDisposed;
	/// <summary>
	/// Identifies the remote stub this proxy talks to; it is written first in every request, ahead
	/// of the module id.
	/// </summary>
	public int StubId {get; }
	byte mModuleId;
	ConnectionHandler mConnectionHandler;
	readonly IInterfaceBrokers mBrokers;

	/// <summary>
	/// Number of remote references this proxy holds. It starts at 1 for the reference the proxy was
	/// created with, and the whole count is sent in REMOVE_REF so the stub drops them all at once.
	/// Example: after two IncreaseReferenceCount calls it is 3, and release asks the stub to
	/// subtract 3.
	/// </summary>
	int mReferenceCount = 1;


	internal FilesharingManagementProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
	{
		StubId = stubId;
		mConnectionHandler = connectionHandler;
		mBrokers = brokers;
		// Looked up once here and reused in the header of every request, so each call does not
		// repeat the lookup.
		mModuleId = mConnectionHandler.GetModuleId("cosi");
	}

	/// <summary>
	/// Releases the remote references when the proxy is collected without an explicit release. Any
	/// exception is swallowed because an exception escaping a finalizer would end the process.
	/// </summary>
	~FilesharingManagementProxy()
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

	/// <summary>
	/// Hands every reference this proxy holds back to the stub in one message, then unregisters the
	/// proxy from the connection.
	/// </summary>
	public void ReleaseReferences()
	{
		// Set before anything is sent, so that a later finalizer run does not try again even if
		// the send below throws.
		mDisposed = true;
		// When the connection is down no message can go out, but the proxy is still removed from
		// the connection below.
		if (mConnectionHandler.IsConnected)
		{
			// 13 bytes: the 9-byte header plus one int for the reference count.
			var toSend = mConnectionHandler.Allocate(13);
			IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
			ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
			IntMarshaller.Encode(toSend.Writer, (int)FunctionID.FILESHARINGMANAGEMENT__REMOVE_REF, mConnectionHandler);
			IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);
			// The reply carries nothing, because the stub answers REMOVE_REF with an empty buffer,
			// so it is freed at once.
			ByteStream response = mConnectionHandler.Send( toSend, true);
			mConnectionHandler.Free(response);
		}
		mConnectionHandler.RemoveProxy(StubId);
	}

	/// <summary>
	/// Locked so that increments made from several threads at the same time are not lost.
	/// </summary>
	public void IncreaseReferenceCount()
	{
		lock (this)
		{
			this.mReferenceCount++;
		}
	}

	/// <summary>
	/// Sends the flag and frees the reply, which is empty. The stub builds that reply only after
	/// the instance call has returned.
	/// </summary>
	public void SetSmbFilesharingEnabled(bool filesharingEnabled)
	{
		// 9 bytes cover the header written below (stub id int, module id byte, function id int).
		// Each argument's SizeOf is added so that the buffer is allocated once at its final size.
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += BoolMarshaller.SizeOf(filesharingEnabled);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_SET_SMB_FILESHARING_ENABLED, mConnectionHandler);
		BoolMarshaller.Encode(__ipc2_toSend_.Writer, filesharingEnabled, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		// Not checked for null, since nothing is decoded from this reply.
		mConnectionHandler.Free(response);
		// Keeps the proxy reachable until the reply is handled. Otherwise the finalizer could run
		// ReleaseReferences and remove this proxy while the call is still in flight.
		GC.KeepAlive(this);
		return;

	}

	/// <summary>
	/// Same message shape as the SMB setter; only the function id differs.
	/// </summary>
	public void SetWebdavFilesharingEnabled(bool filesharingEnabled)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += BoolMarshaller.SizeOf(filesharingEnabled);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_SET_WEBDAV_FILESHARING_ENABLED, mConnectionHandler);
		BoolMarshaller.Encode(__ipc2_toSend_.Writer, filesharingEnabled, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return;

	}

	/// <summary>
	/// Sends the share name and the access list. The reply holds the operation result followed by
	/// the share's attributes, which fill shareAttributes.
	/// </summary>
	public FilesharingOperationResult AddShare(string shareName, System.Collections.Generic.List<string> access, out ShareAttributes shareAttributes)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(shareName);
		len += StringListMarshaller.SizeOf(access);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_ADD_SHARE, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, shareName, mConnectionHandler);
		StringListMarshaller.Encode(__ipc2_toSend_.Writer, access, mConnectionHandler, mBrokers);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		// A null response means the connection dropped; the assert fires here because neither the
		// result nor the out value can be decoded from it.
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.AddShare' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 133, "AddShare");
		// Decode order must match the stub's encode order: the result first, then the attributes.
		// Reading them the other way round would misread both.
		var __ipc2_tmp_result_ = FilesharingOperationResultMarshaller.Decode(response.Reader, mConnectionHandler);
		shareAttributes = ShareAttributesMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// The old name is encoded before the new name and the stub decodes them in that order, so
	/// swapping the two on either side would rename the wrong way round.
	/// </summary>
	public FilesharingOperationResult RenameShare(string oldShareName, string newShareName, System.Collections.Generic.List<string> access, out ShareAttributes shareAttributes)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(oldShareName);
		len += StringMarshaller.SizeOf(newShareName);
		len += StringListMarshaller.SizeOf(access);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_RENAME_SHARE, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, oldShareName, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, newShareName, mConnectionHandler);
		StringListMarshaller.Encode(__ipc2_toSend_.Writer, access, mConnectionHandler, mBrokers);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.RenameShare' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 159, "RenameShare");
		var __ipc2_tmp_result_ = FilesharingOperationResultMarshaller.Decode(response.Reader, mConnectionHandler);
		shareAttributes = ShareAttributesMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Same request shape as AddShare, but the reply holds only the operation result and there is
	/// no out value.
	/// </summary>
	public FilesharingOperationResult SetShareAccess(string shareName, System.Collections.Generic.List<string> access)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(shareName);
		len += StringListMarshaller.SizeOf(access);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_SET_SHARE_ACCESS, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, shareName, mConnectionHandler);
		StringListMarshaller.Encode(__ipc2_toSend_.Writer, access, mConnectionHandler, mBrokers);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.SetShareAccess' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 183, "SetShareAccess");
		var __ipc2_tmp_result_ = FilesharingOperationResultMarshaller.Decode(response.Reader, mConnectionHandler);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Sends only the share name; the reply is a single operation result.
	/// </summary>
	public FilesharingOperationResult RemoveShare(string shareName)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(shareName);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_REMOVE_SHARE, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, shareName, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.RemoveShare' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 204, "RemoveShare");
		var __ipc2_tmp_result_ = FilesharingOperationResultMarshaller.Decode(response.Reader, mConnectionHandler);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Sends the header alone. The reply carries the result and then the list of share attributes
	/// that fills shareList.
	/// </summary>
	public FilesharingOperationResult GetShareList(out System.Collections.Generic.List<ShareAttributes> shareList)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_GET_SHARE_LIST, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.GetShareList' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 223, "GetShareList");
		var __ipc2_tmp_result_ = FilesharingOperationResultMarshaller.Decode(response.Reader, mConnectionHandler);
		shareList = ShareListMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Sends the user name and then the password; the reply is a single account result.
	/// </summary>
	public FilesharingAccountResult CreateFilesharingAccount(string userName, string password)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(userName);
		len += StringMarshaller.SizeOf(password);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_CREATE_FILESHARING_ACCOUNT, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, userName, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, password, mConnectionHandler);
		// This is the only call sent with false as Send's second argument. On the stub side,
		// LogCall likewise returns false for this function id alone.
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, false);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.CreateFilesharingAccount' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 247, "CreateFilesharingAccount");
		var __ipc2_tmp_result_ = FilesharingAccountResultMarshaller.Decode(response.Reader, mConnectionHandler);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Sends only the user name; the reply is a single account result.
	/// </summary>
	public FilesharingAccountResult DeleteFilesharingAccount(string userName)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(userName);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_DELETE_FILESHARING_ACCOUNT, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, userName, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.DeleteFilesharingAccount' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 268, "DeleteFilesharingAccount");
		var __ipc2_tmp_result_ = FilesharingAccountResultMarshaller.Decode(response.Reader, mConnectionHandler);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Header-only request. The reply is a list of user names that is decoded straight into the
	/// return value, with no separate status.
	/// </summary>
	public System.Collections.Generic.List<string> GetFilesharingUserAccounts()
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_GET_FILESHARING_USER_ACCOUNTS, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.GetFilesharingUserAccounts' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 287, "GetFilesharingUserAccounts");
		var __ipc2_tmp_result_ = UserNamesMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Uses the same message shape and user-name list marshaller as GetFilesharingUserAccounts;
	/// only the function id differs.
	/// </summary>
	public System.Collections.Generic.List<string> GetReservedAccountNames()
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_GET_RESERVED_ACCOUNT_NAMES, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		Dus.Assert(response != null, "The connection was lost unexpectedly during method call but 'FilesharingManagement.GetReservedAccountNames' has a return value or out params!", "DUS", (@"C:\agent01\_work\5\b\Release_Win32\interfaces\InterMediates\cosi.ifcodegen\"+
				@"generated\cs2\cosi\csharp2\src\FilesharingManagementProxy.cs"), 306, "GetReservedAccountNames");
		var __ipc2_tmp_result_ = UserNamesMarshaller.Decode(response.Reader, mConnectionHandler, mBrokers);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return __ipc2_tmp_result_;

	}

	/// <summary>
	/// Sends one folder path. Like the enable setters it returns nothing, so the reply is freed
	/// without a null check.
	/// </summary>
	public void SetExecutionDenial(string folderPath)
	{
		int len = (9);
		ByteStream __ipc2_toSend_;
		len += StringMarshaller.SizeOf(folderPath);
		__ipc2_toSend_ = mConnectionHandler.Allocate(len);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, StubId, mConnectionHandler);
		ByteMarshaller.Encode(__ipc2_toSend_.Writer, mModuleId, mConnectionHandler);
		IntMarshaller.Encode(__ipc2_toSend_.Writer, (int)FunctionID.FILESHARINGMANAGEMENT_SET_EXECUTION_DENIAL, mConnectionHandler);
		StringMarshaller.Encode(__ipc2_toSend_.Writer, folderPath, mConnectionHandler);
		ByteStream response = mConnectionHandler.Send(__ipc2_toSend_, true);
		mConnectionHandler.Free(response);
		GC.KeepAlive(this);
		return;

	}


} //class FilesharingManagementProxy

} //namespace Ixvera.IFace.Cosi

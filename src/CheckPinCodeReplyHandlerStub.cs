using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  ///<summary>
  ///ICheckPinCodeReplyHandler skeleton

  ///</summary>
  class CheckPinCodeReplyHandlerStub : IStub
  {
    /// <summary>
    /// The module id corresponding to this modules name

    /// </summary>
    private readonly byte mModuleId;
    /// <summary>
    /// This Stubs instance

    /// </summary>
    internal ICheckPinCodeReplyHandler Instance { get; }

    /// <summary>
    /// This stub Id <see cref="IStub"/>

    /// </summary>    
    public int Id { get; } 

    /// <summary>
    /// This stub key <see cref="IStub"/>

    /// </summary>    
    public Object Key { get; }

    /// <summary>
    /// Starts at one for the proxy created when this stub was first sent.
    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// The ConnectionHandler
    /// </summary>
    private readonly ConnectionHandler mConnection;
     /// <summary>
    /// The singleton instances for all interfaces

    private readonly IInterfaceBrokers mBrokers;

    internal CheckPinCodeReplyHandlerStub(Object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ICheckPinCodeReplyHandler instance)
    {
      mModuleId = ch.GetModuleId("cosi");
      Key = key;
      Id = id;
      mConnection = ch;
      mBrokers = brokers;
      Instance = instance;
    }
 
    /// <see cref="IStub"/>
    public bool LogCall(int methodId)
    {
      return true;
    }
    /// <see cref="IStub"/>
    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
      ByteStream reply = null; 
      // The stub id was already read during routing; this skips the module byte.
      ByteMarshaller.Decode(data.Reader, ch); //skip module
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID functionId = (FunctionID) (methodId);
      switch(functionId)
      {
        case FunctionID.CHECKPINCODEREPLYHANDLER__REMOVE_REF:
        {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          // Drops the whole count sent by one released proxy.
          DecreaseReferenceCountLocked(amount);
          reply = ch.Allocate(0);
          ch.Free(data);
        }
        break;

        case FunctionID.CHECKPINCODEREPLYHANDLER_DONE:
        {
          // The request buffer is freed before the user handler runs.
          CheckPinCodeResult result = CheckPinCodeResultMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.Done(result);
          int size =  0;
          // The caller blocks until this empty reply comes back.
          reply = ch.Allocate(size);
        }
        break;
        default:
          // An unknown function id leaves the rest of the stream unreadable.
          Dus.Fatal("Unsupported method: "+ methodId);
        break;
          
        }  //End switch
        return reply;
    }
    /// <see cref="IStub"/>

    public void IncreaseReferenceCount()
    {
      mReferenceCount++;
    }
    /// <see cref="IStub"/>

    public int DecreaseReferenceCount(int amount)
    {
      mReferenceCount -= amount;
      // A negative value means more references were released than counted.
      Dus.Assert(mReferenceCount >= 0, "Negative reference count");

      return mReferenceCount;    
    }

    /// <summary>
    /// Decrease reference count
    /// lock when called!
    /// 
    /// </summary>
    /// <param name="amount">the number to decrease the reference count by</param>
    private void DecreaseReferenceCountLocked(int amount)
    {
      // The connection handler applies the change and removes the stub when nothing refers to it
      // any more.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(ICheckPinCodeReplyHandler));
    }
  }
}  /* cosi */ 

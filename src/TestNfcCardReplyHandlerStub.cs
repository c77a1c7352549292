using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  ///<summary>
  ///ITestNfcCardReplyHandler skeleton

  ///</summary>
  class TestNfcCardReplyHandlerStub : IStub
  {
    /// <summary>
    /// The module id corresponding to this modules name

    /// </summary>
    private readonly byte mModuleId;
    /// <summary>
    /// This Stubs instance

    /// </summary>
    internal ITestNfcCardReplyHandler Instance { get; }

    /// <summary>
    /// This stub Id <see cref="IStub"/>

    /// </summary>    
    public int Id { get; } 

    /// <summary>
    /// This stub key <see cref="IStub"/>

    /// </summary>    
    public Object Key { get; }

    /// <summary>
    /// Starts at one for the proxy created on the other side when this stub is first sent.
    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// The ConnectionHandler
    /// </summary>
    private readonly ConnectionHandler mConnection;
     /// <summary>
    /// The singleton instances for all interfaces

    private readonly IInterfaceBrokers mBrokers;

    internal TestNfcCardReplyHandlerStub(Object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ITestNfcCardReplyHandler instance)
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
      // The stub id was already read by the dispatcher; the module byte is read only to reach the
      // function id.
      ByteMarshaller.Decode(data.Reader, ch); //skip module
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID functionId = (FunctionID) (methodId);
      switch(functionId)
      {
        case FunctionID.TESTNFCCARDREPLYHANDLER__REMOVE_REF:
        {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          // The amount is the full count one proxy had gathered; the connection handler decides
          // whether the stub is removed.
          DecreaseReferenceCountLocked(amount);
          reply = ch.Allocate(0);
          ch.Free(data);
        }
        break;

        case FunctionID.TESTNFCCARDREPLYHANDLER_DONE:
        {
          // Arguments are decoded and the request buffer freed before the user call, so the buffer
          // is not held while the handler runs.
          List<NfcCardTestResult> result = NfcCardTestResultListMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.Done(result);
          int size =  0;
          // An empty reply still goes back because the proxy waits for one.
          reply = ch.Allocate(size);
        }
        break;
        default:
          // An unknown id means both sides disagree on the interface; the stream cannot be read
          // further.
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
      // A negative count means more releases than references were counted, which points to a
      // mismatch between the two sides.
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
      // Goes through the connection handler so the count change and any stub removal happen under
      // its lock.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(ITestNfcCardReplyHandler));
    }
  }
}  /* cosi */ 

/*
 * Receives ISmartCardsClient calls sent by a remote proxy, decodes their arguments and invokes
 * them on the local Instance, answering each with an empty reply. Receive reads the module byte,
 * switches on the function id and decodes parameters in the order the proxy wrote them. Remove-ref
 * messages carry an amount that is passed to the connection handler's DecreaseStubReferenceCount
 * rather than applied here directly. The count starts at 1 and is changed only through the
 * increase and decrease methods.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  ///<summary>
  ///ISmartCardsClient skeleton

  ///</summary>
  class SmartCardsClientStub : IStub
  {
    /// <summary>
    /// The module id corresponding to this modules name

    /// </summary>
    private readonly byte mModuleId;
    /// <summary>
    /// This Stubs instance

    /// </summary>
    internal ISmartCardsClient Instance { get; }

    /// <summary>
    /// This stub Id <see cref="IStub"/>

    /// </summary>    
    public int Id { get; } 

    /// <summary>
    /// This stub key <see cref="IStub"/>

    /// </summary>    
    public Object Key { get; }

    /// <summary>
    /// Starts at 1, the same as a newly made proxy.
    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// The ConnectionHandler
    /// </summary>
    private readonly ConnectionHandler mConnection;
     /// <summary>
    /// The singleton instances for all interfaces

    private readonly IInterfaceBrokers mBrokers;

    internal SmartCardsClientStub(Object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, ISmartCardsClient instance)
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
      // Every method id is logged.
      return true;
    }
    /// <see cref="IStub"/>
    public ByteStream Receive(ByteStream data, ConnectionHandler ch)
    {
      ByteStream reply = null; 
      // Reading starts at the module byte, whose value is discarded; the stub id the proxy writes
      // first is not read here.
      ByteMarshaller.Decode(data.Reader, ch); //skip module
      int methodId = IntMarshaller.Decode(data.Reader, ch);
      FunctionID functionId = (FunctionID) (methodId);
      switch(functionId)
      {
        case FunctionID.SMARTCARDSCLIENT__REMOVE_REF:
        {
          int amount = IntMarshaller.Decode(data.Reader, ch);
          // The amount is the proxy's whole reference count.
          DecreaseReferenceCountLocked(amount);
          reply = ch.Allocate(0);
          // Here the request is freed after the reply is allocated, since no user code runs in
          // this case.
          ch.Free(data);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_CARD_INSERTED:
        {
          String readerId = StringMarshaller.Decode(data.Reader, ch);
          // The request buffer is released before the callback runs; the argument is already
          // decoded into a local.
          ch.Free(data);
          Instance.CardInserted(readerId);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_SMART_CARD_PROCESSED:
        {
          String readerId = StringMarshaller.Decode(data.Reader, ch);
          ProcessCardResult status = ProcessCardResultMarshaller.Decode(data.Reader, ch);
          // Like the proxy's encoder, the list decoder also needs the brokers.
          List<Certificate> certificates = CertificateListMarshaller.Decode(data.Reader, ch, mBrokers);
          ch.Free(data);
          Instance.SmartCardProcessed(readerId, status, certificates);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_NFC_CARD_PROCESSED:
        {
          String readerId = StringMarshaller.Decode(data.Reader, ch);
          ProcessCardResult status = ProcessCardResultMarshaller.Decode(data.Reader, ch);
          String formattedUid = StringMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.NfcCardProcessed(readerId, status, formattedUid);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_CARD_REMOVED:
        {
          String readerId = StringMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.CardRemoved(readerId);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_CERTIFICATE_REVOCATION_CHECK_ENABLED_CHANGED:
        {
          bool enabled = BoolMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.CertificateRevocationCheckEnabledChanged(enabled);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_CERTIFICATE_REVOCATION_CHECK_TIMEOUT_CHANGED:
        {
          int timeout = IntMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.CertificateRevocationCheckTimeoutChanged(timeout);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;

        case FunctionID.SMARTCARDSCLIENT_NFC_UID_FORMAT_CHANGED:
        {
          UidFormat format = UidFormatMarshaller.Decode(data.Reader, ch);
          ch.Free(data);
          Instance.NfcUidFormatChanged(format);
          int size =  0;
          reply = ch.Allocate(size);
        }
        break;
        default:
          // Reply stays null for an unknown function id.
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
      // With a count of 1, removing 3 leaves -2 and fails this assertion; the new count is
      // returned to the caller.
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
      // The connection handler receives this stub, the amount and the interface type.
      mConnection.DecreaseStubReferenceCount(this, amount, typeof(ISmartCardsClient));
    }
  }
}  /* cosi */ 

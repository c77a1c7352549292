/*
 * Forwards each ISmartCardsClient call over a ConnectionHandler as one request message and waits
 * for an empty reply. Every call method sizes its buffer, writes the stub id, the module byte and
 * a function id, then its arguments in declaration order, sends, frees the reply and keeps the
 * proxy alive until the send has returned. The reference count starts at 1 and grows through
 * IncreaseReferenceCount. ReleaseReferences, called directly or from the finalizer, sends that
 * whole count in a remove-ref message and unregisters the proxy from its connection handler. The
 * receiving stub decodes fields in exactly this order, so encode order here and decode order there
 * must change together.
 */
using System;
using System.Collections.Generic;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


namespace Ixvera.IFace.Cosi
{
  /// <summary>
  /// Proxy for ISmartCardsClient.

  /// </summary>
  class SmartCardsClientProxy : ISmartCardsClient, IProxy 
  {
    /// <summary>
    /// Indicates if this instance has been disposed.

    /// </summary>
    private bool mDisposed = false;
    /// <summary>
    /// ConnectionHandler this stub proxy uses

    /// </summary>    
    private ConnectionHandler mConnectionHandler;
     /// <summary>
    /// The singleton instances for all interfaces

    private readonly IInterfaceBrokers mBrokers;
    /// <summary>
    /// The module id corresponding to this modules name

    /// </summary>
    private byte mModuleId;
    /// <summary>
    /// Id of this stub

    /// </summary>
    public int StubId { get; private set; }

    /// <summary>
    /// Reference count of this proxy

    /// </summary>
    private int mReferenceCount = 1;

    /// <summary>
    /// The module id is looked up once by the name "cosi" and written into every message this proxy
    /// sends.
    /// </summary>
    internal SmartCardsClientProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
    {
      StubId = stubId;
      mConnectionHandler = connectionHandler;
      mBrokers = brokers;
      mModuleId = mConnectionHandler.GetModuleId("cosi");
    }
    
    /// <summary>
    /// Releases only if ReleaseReferences has not already run, and swallows every exception,
    /// because an exception escaping a finalizer ends the process.
    /// </summary>
    ~SmartCardsClientProxy()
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
        /* Ignore this */ 
        return;
      }
    }

    /// <see cref="IProxy.ReleaseReferences"/>
    public void ReleaseReferences()
    {
      // Set first so a later finalizer run skips the release, even when the send below throws.
      mDisposed = true;

      // When the connection is down no remove-ref message is sent, but the proxy is still removed
      // from the handler at the end.
      if (mConnectionHandler.IsConnected) 
      {
          //Release of this proxy, ignore all thrown errors.. they are of no intrest (exceptions are trown when closing pipe server)
          ByteStream toSend = mConnectionHandler.Allocate(1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/ + 4 /*ReferenceCount*/ );

          // The 13 bytes are 4 for the stub id, 1 for the module, 4 for the function id and 4 for
          // the count. The current count is sent as the amount to subtract: a proxy incremented
          // twice sends 3, taking a stub at 3 down to 0.
          IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
          ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
          IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT__REMOVE_REF, mConnectionHandler);
          //Write remove ref parameters here
          IntMarshaller.Encode(toSend.Writer, mReferenceCount, mConnectionHandler);

  
          // Send failures are ignored here so that the local removal below still happens.
          try
          {
            ByteStream reply = mConnectionHandler.Send(toSend, true);
            mConnectionHandler.Free(reply);
          }
          catch (Exception)
          {
            /* Ignore this */
          }
      }
      // Runs whether or not a message was sent or the send succeeded, so the handler stops
      // returning this proxy for the stub id.
      mConnectionHandler.RemoveProxy(StubId);
    }
    /// <see cref="IProxy.IncreaseReferenceCount"/>

    public void IncreaseReferenceCount()
    {
      // The lock keeps concurrent increments on the same proxy from losing updates.
      lock(this)
      {
        mReferenceCount++;
      }
    }

    /// <see cref="ISmartCardsClient.CardInserted"/>

    public void  CardInserted(String readerId)
    {
      // The 9 header bytes plus the encoded length of the reader id give the exact buffer size.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + StringMarshaller.SizeOf(readerId);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_CARD_INSERTED, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, readerId, mConnectionHandler);
      // The reply carries no data and is freed at once; an exception from Send reaches the caller,
      // unlike in ReleaseReferences.
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      // Keeps the proxy reachable until Send has returned, so the finalizer cannot release the
      // remote reference while this call is still in flight.
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.SmartCardProcessed"/>

    public void  SmartCardProcessed(String readerId, ProcessCardResult status, List<Certificate> certificates)
    {
      // The order of the SizeOf terms does not matter, but the encode calls below must follow
      // reader id, status, certificates, which is the order the stub decodes.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + StringMarshaller.SizeOf(readerId)
                    + ProcessCardResultMarshaller.SizeOf(status)
                    + CertificateListMarshaller.SizeOf(certificates);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_SMART_CARD_PROCESSED, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, readerId, mConnectionHandler);
      ProcessCardResultMarshaller.Encode(toSend.Writer, status, mConnectionHandler);
      // The certificate list marshaller also takes the brokers, unlike the scalar and string
      // marshallers.
      CertificateListMarshaller.Encode(toSend.Writer, certificates, mConnectionHandler, mBrokers);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.NfcCardProcessed"/>

    public void  NfcCardProcessed(String readerId, ProcessCardResult status, String formattedUid)
    {
      // Two strings and a status follow the header; each string is sized separately, so a longer
      // uid only grows the buffer.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + StringMarshaller.SizeOf(readerId)
                    + ProcessCardResultMarshaller.SizeOf(status)
                    + StringMarshaller.SizeOf(formattedUid);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_NFC_CARD_PROCESSED, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, readerId, mConnectionHandler);
      ProcessCardResultMarshaller.Encode(toSend.Writer, status, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, formattedUid, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.CardRemoved"/>

    public void  CardRemoved(String readerId)
    {
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + StringMarshaller.SizeOf(readerId);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_CARD_REMOVED, mConnectionHandler);
      StringMarshaller.Encode(toSend.Writer, readerId, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.CertificateRevocationCheckEnabledChanged"/>

    public void  CertificateRevocationCheckEnabledChanged(bool enabled)
    {
      // Same header layout, followed by the encoded size of one bool.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + BoolMarshaller.SizeOf(enabled);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_CERTIFICATE_REVOCATION_CHECK_ENABLED_CHANGED, mConnectionHandler);
      BoolMarshaller.Encode(toSend.Writer, enabled, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.CertificateRevocationCheckTimeoutChanged"/>

    public void  CertificateRevocationCheckTimeoutChanged(int timeout)
    {
      // The timeout is sent as a plain int with no unit conversion.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + IntMarshaller.SizeOf(timeout);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_CERTIFICATE_REVOCATION_CHECK_TIMEOUT_CHANGED, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, timeout, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }

    /// <see cref="ISmartCardsClient.NfcUidFormatChanged"/>

    public void  NfcUidFormatChanged(UidFormat format)
    {
      // The format value is sized and encoded by its own marshaller.
      int size =  1 /*Module*/ + 4 /*FuncId*/ + 4 /*StubId*/
                    + UidFormatMarshaller.SizeOf(format);
      ByteStream toSend = mConnectionHandler.Allocate(size);
      IntMarshaller.Encode(toSend.Writer, StubId, mConnectionHandler);
      ByteMarshaller.Encode(toSend.Writer, mModuleId, mConnectionHandler);
      IntMarshaller.Encode(toSend.Writer, (int) FunctionID.SMARTCARDSCLIENT_NFC_UID_FORMAT_CHANGED, mConnectionHandler);
      UidFormatMarshaller.Encode(toSend.Writer, format, mConnectionHandler);
      ByteStream reply = mConnectionHandler.Send(toSend, true);
      mConnectionHandler.Free(reply);
      GC.KeepAlive(this);
    }
  }
}  /* cosi */ 

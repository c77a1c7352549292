using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
  /// Implementation of Marshal & Unmarshal services for 
  /// ICheckPinCodeReplyHandler.
  /// </summary>
  public static class CheckPinCodeReplyHandlerMarshaller
  {
    /// <summary>
    /// Returns the size it requires to serialize the data.
    /// </summary>
    /// <param name="value">the data</param>
    /// <returns>Size required to serialize the data</returns>
    public static int SizeOf(ICheckPinCodeReplyHandler value)
    {
     // Only a four byte stub id travels on the wire, never the object itself.
     return 4;   
   }

    /// <summary>
    /// Marshal the checkPinCodeReplyHandler.
    /// </summary>
    /// <param name="toSend">The buffer to encode into.</param>
    /// <param name="checkPinCodeReplyHandler">The checkPinCodeReplyHandler to send.</param>
    /// <param name="ch">The connection to the recipient.</param>
    /// <param name="brokers">Object containing instances of StubProvider and ProxyProvider</param>
    public static void Encode(BinaryWriter toSend, ICheckPinCodeReplyHandler checkPinCodeReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // On the server side the handler has to be a proxy received earlier, and its stub id is sent
      // back so the client resolves it to the original object.
      if (ch.IsServer)
      {
        IProxy proxy = checkPinCodeReplyHandler as IProxy;
        toSend.Write(proxy.StubId);
      }
      else
      {
        // On the client the same object reuses one stub, and each further send only raises that
        // stub's reference count.
        IStub stub = ch.GetOrCreateStub(checkPinCodeReplyHandler, typeof(ICheckPinCodeReplyHandler),
          (key, id, handler) => brokers.Cosi.MakeCheckPinCodeReplyHandlerStub(key, id, handler, brokers, checkPinCodeReplyHandler));
        toSend.Write(stub.Id);
      }
    }

    /// <summary>
    /// Unmarshal the checkPinCodeReplyHandler.
    /// </summary>
    /// <param name="data">The data to be decoded.</param>
    /// <param name="ch">The connection to the recipient.</param>
    /// <param name="brokers">Object containing instances of StubProvider and ProxyProvider</param>
		public static ICheckPinCodeReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ICheckPinCodeReplyHandler checkPinCodeReplyHandler = null;

      int stubId = data.ReadInt32();

      // The server turns the id into a proxy, reusing one that already exists for that id.
      if (ch.IsServer)
      {
        checkPinCodeReplyHandler = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeCheckPinCodeReplyHandlerProxy(id, handler, brokers)) as ICheckPinCodeReplyHandler;
      }
      else
      {
        // On the client the id points to a stub created here earlier, and the local instance is
        // returned instead of a proxy.
        IStub stub = ch.GetStub(stubId);
        checkPinCodeReplyHandler = brokers.Cosi.GetCheckPinCodeReplyHandlerInstance(stub);
      }
      return checkPinCodeReplyHandler;
    }
  }
}  /* cosi */ 

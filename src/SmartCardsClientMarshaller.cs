using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
    /// <summary>
  /// Implementation of Marshal & Unmarshal services for 
  /// ISmartCardsClient.
  /// </summary>
  public static class SmartCardsClientMarshaller
  {
    /// <summary>
    /// Returns the size it requires to serialize the data.
    /// </summary>
    /// <param name="value">the data</param>
    /// <returns>Size required to serialize the data</returns>
    public static int SizeOf(ISmartCardsClient value)
    {
     // Fixed four bytes: only the stub id is written.
     return 4;   
   }

    /// <summary>
    /// Marshal the smartCardsClient.
    /// </summary>
    /// <param name="toSend">The buffer to encode into.</param>
    /// <param name="smartCardsClient">The smartCardsClient to send.</param>
    /// <param name="ch">The connection to the recipient.</param>
    /// <param name="brokers">Object containing instances of StubProvider and ProxyProvider</param>
    public static void Encode(BinaryWriter toSend, ISmartCardsClient smartCardsClient, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // On the server side the client must be a proxy, and its stub id is echoed back.
      if (ch.IsServer)
      {
        IProxy proxy = smartCardsClient as IProxy;
        toSend.Write(proxy.StubId);
      }
      else
      {
        // Sending the same client again reuses its stub and adds one reference.
        IStub stub = ch.GetOrCreateStub(smartCardsClient, typeof(ISmartCardsClient),
          (key, id, handler) => brokers.Cosi.MakeSmartCardsClientStub(key, id, handler, brokers, smartCardsClient));
        toSend.Write(stub.Id);
      }
    }

    /// <summary>
    /// Unmarshal the smartCardsClient.
    /// </summary>
    /// <param name="data">The data to be decoded.</param>
    /// <param name="ch">The connection to the recipient.</param>
    /// <param name="brokers">Object containing instances of StubProvider and ProxyProvider</param>
		public static ISmartCardsClient Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      ISmartCardsClient smartCardsClient = null;

      int stubId = data.ReadInt32();

      // The server builds or reuses the proxy for this id.
      if (ch.IsServer)
      {
        smartCardsClient = ch.GetOrCreateProxy(stubId, (id, handler) => brokers.Cosi.MakeSmartCardsClientProxy(id, handler, brokers)) as ISmartCardsClient;
      }
      else
      {
        // On the client the id resolves to the local instance behind the stub.
        IStub stub = ch.GetStub(stubId);
        smartCardsClient = brokers.Cosi.GetSmartCardsClientInstance(stub);
      }
      return smartCardsClient;
    }
  }
}  /* cosi */ 

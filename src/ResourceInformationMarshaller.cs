/*
 * Converts an IResourceInformation reference to and from one int stub id: a server registers the
 * object as a stub and writes the stub id, and a client writes its proxy's StubId, each read back
 * by the other side's Decode.
 */
using Ixvera.Proglibs.Ipc2;
using System;

namespace Ixvera.IFace.Cosi
{
  public static class ResourceInformationMarshaller
  {
    public static int SizeOf(IResourceInformation value)
    {
      // The value is ignored because Encode writes only a 4-byte int id.
      return 4;
    }

    public static void Encode(System.IO.BinaryWriter toSend, IResourceInformation resourceInformation, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      // Client-side callers must pass an object that implements IProxy.
      if(!ch.IsServer)
      {
        IProxy proxy = resourceInformation as IProxy;
        toSend.Write(proxy.StubId);
        return;
      }

      IStub stub = ch.GetOrCreateStub(resourceInformation, typeof(IResourceInformation), (key, id, handler) =>
        brokers.Cosi.MakeResourceInformationStub(key, id, handler, brokers, resourceInformation));

      toSend.Write(stub.Id);
    }

    public static IResourceInformation Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IResourceInformation instance = null;
      int stubId = data.ReadInt32();

      if(!ch.IsServer)
      {
        instance = ch.GetOrCreateProxy(stubId, (stub, handler) =>
          brokers.Cosi.MakeResourceInformationProxy(stub, handler, brokers)) as IResourceInformation;
      }
      else
      {
        IStub stubInstance;
        // The id is one this server side earlier handed out through Encode.
        stubInstance = ch.GetStub(stubId);
        instance = brokers.Cosi.GetResourceInformationInstance(stubInstance);
      }

      return instance;
    }
  }
} // namespace Ixvera.IFace.Cosi

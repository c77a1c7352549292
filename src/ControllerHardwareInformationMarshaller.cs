/*
 * Converts a controller hardware information object to and from the 4-byte id that crosses the
 * connection. On the client (non-server) side, the value must already be a proxy, and its stub id
 * is written. On the server, a stub is found or created for the local object and its id is
 * written. Decode reverses this: the client maps the id to a proxy, and the server maps it back to
 * the object behind the stub.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  public static class ControllerHardwareInformationMarshaller
  {
    public static Int32 SizeOf(IControllerHardwareInformation value)
    {
      // This is always 4, because the object is written as a single Int32 id.
      return 4;
    }
  
    public static void Encode(BinaryWriter toSend, IControllerHardwareInformation controllerHardwareInformation, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      if(!ch.IsServer)
      {
        IProxy proxy = controllerHardwareInformation as IProxy;
        toSend.Write(proxy.StubId);
      }
      else
      {
        IStub stub = ch.GetOrCreateStub(controllerHardwareInformation, typeof(IControllerHardwareInformation), (key, id, handler) =>
        {
          return brokers.Cosi.MakeControllerHardwareInformationStub(key, id, handler, brokers, controllerHardwareInformation);
        });
        toSend.Write(stub.Id);
      }
    }

    public static IControllerHardwareInformation Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IControllerHardwareInformation controllerHardwareInformation = null;
      Int32 id = data.ReadInt32();
      if(!ch.IsServer)
      {
        controllerHardwareInformation = ch.GetOrCreateProxy(id, (stubId, handler) =>
        {
          return brokers.Cosi.MakeControllerHardwareInformationProxy(stubId, handler, brokers);
        }) as IControllerHardwareInformation;
      }
      else
      {
        IStub stub = ch.GetStub(id);
        controllerHardwareInformation = brokers.Cosi.GetControllerHardwareInformationInstance(stub);
      }
    
      return controllerHardwareInformation;
    }
  }
  
} 

/*
 * Converts an activation reply handler to and from a 4-byte id, with the sides reversed compared
 * with the controller hardware marshaller. The client holds the real handler and wraps it in a
 * stub, while the server sees only a proxy. On the server, Encode writes the proxy's stub id; on
 * the client, it finds or creates a stub and writes its id. Decode turns the id into a proxy on
 * the server and back into the original handler on the client.
 */
using System;
using System.IO;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.Cosi
{
  public static class WindowsActivationReplyHandlerMarshaller
  {
    public static Int32 SizeOf(IWindowsActivationReplyHandler value)
    {
      return 4;
    }
  
    public static void Encode(BinaryWriter toSend, IWindowsActivationReplyHandler windowsActivationReplyHandler, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      if(ch.IsServer)
      {
        IProxy proxy = windowsActivationReplyHandler as IProxy;
        toSend.Write(proxy.StubId);
      }
      else
      {
        IStub stub = ch.GetOrCreateStub(windowsActivationReplyHandler, typeof(IWindowsActivationReplyHandler), (key, id, handler) =>
        {
          return brokers.Cosi.MakeWindowsActivationReplyHandlerStub(key, id, handler, brokers, windowsActivationReplyHandler);
        });
        toSend.Write(stub.Id);
      }
    }

    public static IWindowsActivationReplyHandler Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
    {
      IWindowsActivationReplyHandler windowsActivationReplyHandler = null;
      Int32 id = data.ReadInt32();
      if(ch.IsServer)
      {
        windowsActivationReplyHandler = ch.GetOrCreateProxy(id, (stubId, handler) =>
        {
          return brokers.Cosi.MakeWindowsActivationReplyHandlerProxy(stubId, handler, brokers);
        }) as IWindowsActivationReplyHandler;
      }
      else
      {
        IStub stub = ch.GetStub(id);
        windowsActivationReplyHandler = brokers.Cosi.GetWindowsActivationReplyHandlerInstance(stub);
      }
    
      return windowsActivationReplyHandler;
    }
  }
  
} 

// Stand-in for the maker's IPC library (Ixvera.Proglibs.Ipc2): registers a server on a TCP port
// and connects clients to it. The port is taken from the environment variable IPC2_<NAME>_PORT
// (IPC2_COSI_PORT for "COSI"), else DEFAULT_PORT. A client opens with a handshake: the service
// name and the required services, which the server answers with 1 (accepted) or 0 (refused).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ixvera.Proglibs.Ipc2 {
  public class Connector {
    public const int DEFAULT_PORT = 47310;

    private readonly List<ConnectionHandler> mServerConnections = new List<ConnectionHandler>();
    private TcpListener mListener;
    private string mProtocolChksum;

    public void SetProtocolChksum(string chksum) {
      mProtocolChksum = chksum;
    }

    public void RegisterServerImpl(string name, bool allowRemote, Type interf, object instance,
      Func<object, int, ConnectionHandler, IStub> makeStub, List<string> requiredServices)
    {
      var listener = new TcpListener(allowRemote ? IPAddress.Any : IPAddress.Loopback, Port(name));
      listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
      listener.Start();
      mListener = listener;
      new Thread(() => {
        try {
          while (true) {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Accept(client, name, interf, instance, makeStub, requiredServices)) {
              IsBackground = true
            }.Start();
          }
        } catch (Exception) {
          // The listener was stopped.
        }
      }) { IsBackground = true, Name = "ipc2 listener" }.Start();
    }

    public void UnregisterServerImpl() {
      mListener?.Stop();
      mListener = null;
      List<ConnectionHandler> connections;
      lock (mServerConnections) {
        connections = new List<ConnectionHandler>(mServerConnections);
      }
      foreach (ConnectionHandler ch in connections)
        ch.Close();
    }

    public ConnectionHandler ConnectImpl(string name, string host, List<string> requiredServices) {
      var client = new TcpClient();
      try {
        if (host == null)
          client.Connect(IPAddress.Loopback, Port(name));
        else
          client.Connect(host, Port(name));
        var writer = new BinaryWriter(client.GetStream());
        writer.Write(name);
        writer.Write(requiredServices.Count);
        foreach (string service in requiredServices)
          writer.Write(service);
        writer.Flush();
        if (client.GetStream().ReadByte() != 1)
          throw new IOException("Service " + name + " refused the connection");
      } catch (Exception) {
        client.Close();
        throw;
      }
      var ch = new ConnectionHandler(client, false, requiredServices);
      ch.Start();
      return ch;
    }

    public void DisconnectImpl(ConnectionHandler ch) {
      ch.Close();
    }

    private void Accept(TcpClient client, string name, Type interf, object instance,
      Func<object, int, ConnectionHandler, IStub> makeStub, List<string> requiredServices)
    {
      try {
        var reader = new BinaryReader(client.GetStream());
        bool accepted = reader.ReadString() == name;
        int count = reader.ReadInt32();
        accepted &= count == requiredServices.Count;
        for (int i = 0; i < count; i++)
          accepted &= reader.ReadString() == requiredServices[i];
        client.GetStream().WriteByte(accepted ? (byte)1 : (byte)0);
        if (!accepted) {
          client.Close();
          return;
        }
      } catch (Exception) {
        client.Close();
        return;
      }
      var ch = new ConnectionHandler(client, true, requiredServices);
      ch.AddRootStub(makeStub(instance, 0, ch), instance, interf);
      ch.Closed += closed => {
        lock (mServerConnections) {
          mServerConnections.Remove(closed);
        }
      };
      lock (mServerConnections) {
        mServerConnections.Add(ch);
      }
      ch.Start();
    }

    private static int Port(string name) {
      string setting = Environment.GetEnvironmentVariable("IPC2_" + name + "_PORT");
      return string.IsNullOrEmpty(setting) ? DEFAULT_PORT : int.Parse(setting);
    }
  }
}

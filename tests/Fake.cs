using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ixvera.IFace.Cosi;
using Xunit;

// One process hosts one server, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvera.IFace.Cosi.Tests {
  /// <summary>
  /// A recording fake of any interface: it keeps every call with its arguments and answers with
  /// what its answer function gives (which may also fill out arguments).
  /// </summary>
  public class Fake : DispatchProxy {
    private readonly List<(string Name, object[] Args)> mCalls = new List<(string, object[])>();
    private Func<string, object[], object> mAnswer;

    public static T Of<T>(Func<string, object[], object> answer = null) {
      T fake = Create<T, Fake>();
      ((Fake)(object)fake).mAnswer = answer ?? ((name, args) => null);
      return fake;
    }

    /// <summary>A fake that answers each named method with the value after its name.</summary>
    public static T Returning<T>(params object[] nameThenValue) {
      return Of<T>((name, args) => {
        int at = Array.IndexOf(nameThenValue, name);
        return at < 0 ? null : nameThenValue[at + 1];
      });
    }

    /// <summary>The arguments of the last call of that name to the fake.</summary>
    public static object[] Args(object fake, string name) {
      lock (((Fake)fake).mCalls) {
        return ((Fake)fake).mCalls.Last(call => call.Name == name).Args;
      }
    }

    public static string[] Names(object fake) {
      lock (((Fake)fake).mCalls) {
        return ((Fake)fake).mCalls.Select(call => call.Name).ToArray();
      }
    }

    protected override object Invoke(MethodInfo method, object[] args) {
      lock (mCalls) {
        mCalls.Add((method.Name, args));
      }
      object result = mAnswer(method.Name, args);
      if (result == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void))
        return Activator.CreateInstance(method.ReturnType);
      return result;
    }
  }

  /// <summary>Hosts a server's ICos and connects to it, as a server process and a client would.</summary>
  public sealed class Host : IDisposable {
    public Host(ICos server) {
      Server = server;
      CosConnector.RegisterServer(server);
      Client = CosConnector.Connect();
    }

    public ICos Server { get; }
    public ICos Client { get; }

    /// <summary>
    /// A host whose ICos hands out a session whose getters hand out the given server objects.
    /// </summary>
    public static Host ForSession(out IServerSession session, params object[] serverObjects) {
      session = Fake.Of<IServerSession>((name, args) =>
        serverObjects.FirstOrDefault(o => typeof(IServerSession).GetMethod(name).ReturnType.IsInstanceOfType(o)));
      IServerSession served = session;
      return new Host(Fake.Of<ICos>((name, args) => name == "RegisterClient" ? served : null));
    }

    public void Dispose() {
      CosConnector.Disconnect(Client);
      CosConnector.UnregisterServer();
    }
  }
}

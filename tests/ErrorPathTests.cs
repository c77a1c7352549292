/*
 * Checks failure handling over a live connection and in a marshaller. The cases are calls made
 * after the server or a proxy is gone, a negative list count, and a proxy left to the garbage
 * collector.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Ixvera.IFace.Cosi;
using Xunit;

namespace Ixvera.IFace.Cosi.Tests {
  /// <summary>The error paths that the jobs rest on.</summary>
  public class ErrorPathTests {
    [Fact]
    public void CallFailsWhenTheServerIsGone() {
      IServerSession session = Fake.Returning<IServerSession>("GetMacAddress", "00-11-22-33-44-55");
      using (var host = new Host(Fake.Returning<ICos>("RegisterClient", session))) {
        IServerSession client = host.Client.RegisterClient("panel");
        // The client still holds its session, but the server behind it is removed before the next
        // call.
        CosConnector.UnregisterServer();

        var error = Assert.Throws<InvalidOperationException>(() => client.GetMacAddress(NetworkUsage.Customer));
        Assert.Contains("connection was lost", error.Message);
      }
    }

    [Fact]
    public void ListWithNegativeCountIsRefused() {
      // Four bytes holding -1 are read as the list's count; the test passes null for both the
      // connection and the brokers.
      var data = new MemoryStream(BitConverter.GetBytes(-1));

      Assert.Throws<InvalidDataException>(() => IntegerListMarshaller.Decode(new BinaryReader(data), null, null));
    }

    [Fact]
    public void ReleasedProxyIsNoLongerServed() {
      INtp ntp = Fake.Returning<INtp>("GetServerName", "ntp.example.org");
      using (var host = Host.ForSession(out _, ntp)) {
        IServerSession session = host.Client.RegisterClient("panel");
        INtp client = session.GetNtpControl();
        // Same shows that a second request returns the existing proxy while the first one is still
        // alive.
        Assert.Same(client, session.GetNtpControl());
        Assert.Equal("ntp.example.org", client.GetServerName());

        ((Ixvera.Proglibs.Ipc2.IProxy)client).ReleaseReferences();

        var error = Assert.Throws<InvalidOperationException>(() => client.GetServerName());
        Assert.Contains("connection was lost", error.Message);
      }
    }

    [Fact]
    public void UnusedProxyIsFinalizedAndReleasesTheServersStub() {
      using (var host = Host.ForSession(out _, Fake.Of<INtp>())) {
        IServerSession session = host.Client.RegisterClient("panel");
        // The proxy is created and dropped inside a helper, so after collection and finalizers a
        // fresh GetNtpControl is expected to get a new stub id.
        int firstId = StubIdOfADroppedProxy(session);
        GC.Collect();
        GC.WaitForPendingFinalizers();

        Assert.NotEqual(firstId, ((Ixvera.Proglibs.Ipc2.IProxy)session.GetNtpControl()).StubId);
      }
    }

    /// <summary>
    /// NoInlining keeps the proxy reference in the helper's frame, so the JIT cannot keep it
    /// reachable in the test method through GC.Collect.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static int StubIdOfADroppedProxy(IServerSession session) {
      return ((Ixvera.Proglibs.Ipc2.IProxy)session.GetNtpControl()).StubId;
    }
  }
}

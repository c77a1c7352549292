/*
 * Checks a settings round trip through Host: the client gets a settings server named "printer"
 * from the fake ICos, writes two items and reads two keys back, then the test compares each fake's
 * recorded arguments and the returned list.
 */
using System.Collections.Generic;
using Ixvera.IFace.Cosi;
using Xunit;

namespace Ixvera.IFace.Cosi.Tests {
  public class SettingsTests {
    [Fact]
    public void WritesTwoSettingsAndReadsThemBack() {
      var written = new List<SettingItem> {
        new SettingItem { Key = "paper", Value = "A4" },
        new SettingItem { Key = "duplex", Value = "on" },
      };
      // These values differ from those written, so the last assertion shows that read values come
      // from the fake server and are not echoed from the write.
      var stored = new List<SettingItem> {
        new SettingItem { Key = "paper", Value = "A3" },
        new SettingItem { Key = "duplex", Value = "off" },
      };
      ISettings settings = Fake.Of<ISettings>((name, args) => name == "GetSetting" ? stored : null);
      ICos server = Fake.Of<ICos>((name, args) => settings);

      using (var host = new Host(server)) {
        ISettings client = host.Client.GetSettingsServer("printer");
        client.SetSetting(written);
        List<SettingItem> read = client.GetSetting(new List<string> { "paper", "duplex" });

        Assert.Equal("printer", Fake.Args(server, "GetSettingsServer")[0]);
        Assert.Equivalent(written, Fake.Args(settings, "SetSetting")[0], strict: true);
        Assert.Equal(new List<string> { "paper", "duplex" }, Fake.Args(settings, "GetSetting")[0]);
        Assert.Equivalent(stored, read, strict: true);
      }
    }
  }
}

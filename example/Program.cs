/*
 * A dictionary held in memory stores every setting behind the ISettings methods, and Cos hands
 * that one store out. Main registers Cos before connecting, then undoes both steps in reverse
 * order at the end.
 */
using System;
using System.Collections.Generic;
using Ixvera.IFace.Cosi;

// Hosts the service and is its own client: writes two settings through the connection and reads
// them back.
class Program {
  class Settings : ISettings {
    private readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

    /// <summary>
    /// Returns the items in the order of the requested keys; a key never set makes the Dictionary
    /// indexer throw KeyNotFoundException, so a partial hit returns nothing.
    /// </summary>
    public List<SettingItem> GetSetting(List<string> keys) {
      var items = new List<SettingItem>();
      foreach (string key in keys)
        items.Add(new SettingItem { Key = key, Value = mValues[key] });
      return items;
    }

    /// <summary>
    /// Assigning through the indexer overwrites an existing key, so when a list carries the same
    /// key twice the later value stays.
    /// </summary>
    public void SetSetting(List<SettingItem> items) {
      foreach (SettingItem item in items)
        mValues[item.Key] = item.Value;
    }

    public PossibleValues GetPossibleValues(string key) { throw new NotSupportedException(); }
  }

  class Cos : ICos {
    private readonly Settings mSettings = new Settings();

    /// <summary>
    /// The name is ignored, so every caller gets the same Settings instance and sees the others'
    /// writes.
    /// </summary>
    public ISettings GetSettingsServer(string name) { return mSettings; }
    public IServerSession RegisterClient(string name) { throw new NotSupportedException(); }
    public IRipunitsResourceProvider RegisterRipunitsResourceProvider(string clientName) { throw new NotSupportedException(); }
  }

  static int Main() {
    CosConnector.RegisterServer(new Cos());
    ICos cos = CosConnector.Connect();
    ISettings settings = cos.GetSettingsServer("example");
    settings.SetSetting(new List<SettingItem> {
      new SettingItem { Key = "hostname", Value = "controller-1" },
      new SettingItem { Key = "timezone", Value = "Europe/Berlin" },
    });
    foreach (SettingItem item in settings.GetSetting(new List<string> { "hostname", "timezone" }))
      Console.WriteLine(item.Key + " = " + item.Value);
    CosConnector.Disconnect(cos);
    CosConnector.UnregisterServer();
    return 0;
  }
}

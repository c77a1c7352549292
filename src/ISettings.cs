/*
 * Declares batch reading and writing of setting items by key, plus an allowed-value lookup per
 * key.
 */
using System;
using System.Collections.Generic;

namespace Ixvera.IFace.Cosi {
    public interface ISettings {
        List<SettingItem> GetSetting(List<String> keys);

        void SetSetting(List<SettingItem> items);

        PossibleValues GetPossibleValues(string key);
    }
}

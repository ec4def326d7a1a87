/*
 * Holds one registry value that a tweak writes: key path, value name, the data for each tweak
 * state, the value type and a hive override. The serializer creates one of these for each setting
 * block of a tweak line.
 */
namespace DoNotSpy11.Model
{
    class RegistrySetting
    {
        public string RegistryKey { get; set; }
        public string RegistryValue { get; set; }
        public object ValueDataEnabled { get; set; }
        public object ValueDataDisabled { get; set; }
        /// <summary>
        /// The constructor does not set this, so it starts false.
        /// </summary>
        public bool SettingEnabled { get; set; }
        public RegistryValueType ValueType { get; set; }
        public OverridingRegistryHive OverridingHive { get; set; }

        public RegistrySetting(string registryKey, string registryValue, object valueDataEnabled, object valueDataDisabled, RegistryValueType valueType,
                                OverridingRegistryHive overridingHive)
        {
            RegistryKey = registryKey;
            RegistryValue = registryValue;
            ValueDataEnabled = valueDataEnabled;
            ValueDataDisabled = valueDataDisabled;
            ValueType = valueType;
            OverridingHive = overridingHive;
        }
    }
}

/*
 * Reports whether one registry setting is currently on by asking RegistryService.SettingIsEnabled,
 * then stores the answer in the setting's SettingEnabled flag. A setting may name an
 * HKEY_LOCAL_MACHINE key and list HKCU as its overriding hive; in that case the matching
 * HKEY_CURRENT_USER key is read first and the machine key serves as the fallback. RegistryService
 * gives a tri-state answer, where null means the stored data matches neither the enabled nor the
 * disabled data, and this answer is collapsed to a plain true or false.
 */
using System;
using DoNotSpy11.Model;

namespace DoNotSpy11.Service
{
    internal class RegistrySettingService
    {
        private readonly RegistryService _registryService;

        public RegistrySettingService()
        {
            _registryService = new RegistryService();
        }

        /// <summary>
        /// Checks if a RegistrySetting is enabled
        /// </summary>
        /// <param name="registrySetting"></param>
        public void CheckIfRegistrySettingIsEnabled(ref RegistrySetting registrySetting)
        {
            try
            {
                var state = RegistrySettingIsEnabled(registrySetting);
                // Unknown data (null) is reported as disabled, the same as an explicit false. An
                // exception from the lookup is logged and rethrown.
                if (state == null)
                {
                    registrySetting.SettingEnabled = false;
                }
                else if (state == true)
                {
                    registrySetting.SettingEnabled = true;
                }
                else if (state == false)
                {
                    registrySetting.SettingEnabled = false;
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        private bool? RegistrySettingIsEnabled(RegistrySetting registrySetting)
        {
            try
            {
                bool? enabled;

                //Scoping. We try to find the setting in HKCU first, if its available
                if (registrySetting.OverridingHive == OverridingRegistryHive.HKCU &&
                    registrySetting.RegistryKey.Contains("HKEY_LOCAL_MACHINE"))
                {
                    // Only the hive name changes. For example,
                    // HKEY_LOCAL_MACHINE\SOFTWARE\Policies\X becomes
                    // HKEY_CURRENT_USER\SOFTWARE\Policies\X.
                    var regKeyHkcu = registrySetting.RegistryKey.Replace("HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER");
                    // The user key is consulted only when the value is actually present there;
                    // otherwise the machine key decides alone.
                    if (_registryService.RegistryValueExists(regKeyHkcu, registrySetting.RegistryValue))
                    {
                        enabled = _registryService.SettingIsEnabled(regKeyHkcu, registrySetting.RegistryValue,
                            registrySetting.ValueDataEnabled.ToString(), registrySetting.ValueDataDisabled.ToString());
                        // If the HKCU data matches neither the enabled nor the disabled data, it
                        // does not settle the state, so the machine key is asked instead.
                        if (enabled == null)
                        {
                            enabled = _registryService.SettingIsEnabled(registrySetting.RegistryKey,
                                registrySetting.RegistryValue, registrySetting.ValueDataEnabled.ToString(),
                                registrySetting.ValueDataDisabled.ToString());
                        }
                    }
                    else
                    {
                        enabled = _registryService.SettingIsEnabled(registrySetting.RegistryKey,
                            registrySetting.RegistryValue, registrySetting.ValueDataEnabled.ToString(),
                            registrySetting.ValueDataDisabled.ToString());
                    }
                }
                else
                {
                    enabled = _registryService.SettingIsEnabled(registrySetting.RegistryKey,
                        registrySetting.RegistryValue, registrySetting.ValueDataEnabled.ToString(),
                        registrySetting.ValueDataDisabled.ToString());
                }

                return enabled;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }
    }
}

using System;
using System.Globalization;
using DoNotSpy11.Model;
using DoNotSpy11.Properties;
using Microsoft.Win32;

namespace DoNotSpy11.Service
{
    /// <summary>
    /// Service for modifying and removing registry entries
    /// </summary>
    internal class RegistryService
    {
        /// <summary>
        /// Set only when applying a tweak fails with UnauthorizedAccessException; once true it
        /// stays true for the life of this instance, so the missing-rights case is recorded once
        /// and not again for later tweaks.
        /// </summary>
        private bool _missingRightsErrorShown;

        /// <summary>
        /// Splits the RegKeyRootBranch and RegKeyPath from the full Path (full key) into two separate strings, to use the RegistryKey.OpenSubKey method
        /// </summary>
        /// <param name="regKeyRootBranch"></param>
        /// <param name="regPath"></param>
        /// <param name="totalPath"></param>
        private void GetRegPathWithoutKeyRootBranch(ref RegistryKey regKeyRootBranch, ref string regPath, string totalPath)
        {
            // Matching uses Contains, not StartsWith, and the first hive name found wins. A path
            // with no known hive name leaves both ref arguments unchanged, so callers that passed
            // null get a NullReferenceException when they use the root key.
            try
            {
                if (totalPath.Contains("HKEY_LOCAL_MACHINE"))
                {
                    regKeyRootBranch = Microsoft.Win32.Registry.LocalMachine;
                    // Only the hive name followed by a backslash is removed, so
                    // "HKEY_LOCAL_MACHINE\SOFTWARE\X" gives "SOFTWARE\X". A bare
                    // "HKEY_LOCAL_MACHINE" with no trailing backslash is left whole as the subkey
                    // path.
                    regPath = totalPath.Replace("HKEY_LOCAL_MACHINE\\", null);
                }
                else if (totalPath.Contains("HKEY_CURRENT_USER"))
                {
                    regKeyRootBranch = Microsoft.Win32.Registry.CurrentUser;
                    regPath = totalPath.Replace("HKEY_CURRENT_USER\\", null);
                }
                else if (totalPath.Contains("HKEY_USERS"))
                {
                    regKeyRootBranch = Microsoft.Win32.Registry.Users;
                    regPath = totalPath.Replace("HKEY_USERS\\", null);
                }
                else if (totalPath.Contains("HKEY_CURRENT_CONFIG"))
                {
                    regKeyRootBranch = Microsoft.Win32.Registry.CurrentConfig;
                    regPath = totalPath.Replace("HKEY_CURRENT_CONFIG\\", null);
                }
                else if (totalPath.Contains("HKEY_CLASSES_ROOT"))
                {
                    regKeyRootBranch = Microsoft.Win32.Registry.ClassesRoot;
                    regPath = totalPath.Replace("HKEY_CLASSES_ROOT\\", null);
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes a registry value (string). Ignores registry values that dont exist (!)
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void DeleteRegistryValue(string key, string value)
        {
            try
            {
                // Checking first makes a missing value a silent no-op.
                if (RegistryValueExists(key, value))
                {
                    RegistryKey regKeyRootBranch = null;
                    string regPath = null;

                    GetRegPathWithoutKeyRootBranch(ref regKeyRootBranch, ref regPath, key);
                    // If the value was found but the key cannot be opened for writing, OpenSubKey
                    // throws for missing rights; a null result would fail on the next line.
                    var deleteRegValueKey = regKeyRootBranch.OpenSubKey(regPath, true);

                    // The false argument keeps DeleteValue quiet if the value disappears between
                    // the existence check and this call.
                    deleteRegValueKey.DeleteValue(value, false);

                    deleteRegValueKey.Close();
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes a registry key
        /// </summary>
        /// <param name="key"></param>
        private void DeleteRegistryKey(string key)
        {
            try
            {
                RegistryKey regKeyRootBranch = null;
                string regPath = null;

                GetRegPathWithoutKeyRootBranch(ref regKeyRootBranch, ref regPath, key);

                // Opening for write acts only as an existence test; the key it returns is closed
                // at once.
                var existingKey = regKeyRootBranch.OpenSubKey(regPath, true);
                if (existingKey != null)
                {
                    existingKey.Close();
                    // DeleteSubKeyTree is called on the root hive with the whole path, so it
                    // removes the nested key at regPath. The false argument ignores a missing
                    // subkey.
                    regKeyRootBranch.DeleteSubKeyTree(regPath, false);
                }

                regKeyRootBranch.Close();
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Checks if a registry value (string) exists
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool RegistryValueExists(string key, string value)
        {
            try
            {
                // "-1" is the default Registry.GetValue returns when the value name is absent.
                // GetValue returns null when the key itself is missing, so null means the key does
                // not exist.
                if (Microsoft.Win32.Registry.GetValue(key, value, "-1") == null)
                {
                    return false;
                }

                // With no default, GetValue returns null for an absent value, so stored data such
                // as "-1" still counts as present. Any exception, such as missing rights or a
                // malformed hive name, is logged and reported as absent.
                return Microsoft.Win32.Registry.GetValue(key, value, null) != null;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// Applies a RegistryTweak
        /// </summary>
        /// <param name="registryTweak"></param>
        /// <param name="disable"></param>
        public void SetRegistryTweak(ref RegistryTweak registryTweak, bool disable)
        {
            try
            {
                //iterate over registry settings
                foreach (var curRegSetting in registryTweak.RegistrySettings)
                {
                    //prepare variables
                    var ignore = false;
                    var removeKey = false;
                    var exists = false;
                    // The data written comes from the opposite side of the flag: disable=false
                    // uses the enabled data and disable=true uses the disabled data. The same
                    // field may also hold the markers "removed", "removedKey", "exists" and
                    // "ignore" instead of real data.
                    var val = !disable ? curRegSetting.ValueDataEnabled.ToString() : curRegSetting.ValueDataDisabled.ToString();

                    // Markers are compared after trimming, so surrounding spaces in the data do
                    // not stop a match.
                    if (val.Trim() == "removed")
                    {
                        ignore = true;
                    }

                    if (val.Trim() == "removedKey")
                    {
                        removeKey = true;
                    }

                    // "exists" and "ignore" take priority over the removal markers: when exists is
                    // set, none of the three branches below runs and the setting is left
                    // untouched.
                    if (val.Trim() == "exists" || val.Trim() == "ignore")
                    {
                        exists = true;
                    }

                    if (ignore && !exists)
                    {
                        //modifies value data of values to removed
                        DeleteRegistryValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue);

                        //Check if setting has a HKCU equivalent
                        if (curRegSetting.OverridingHive == OverridingRegistryHive.HKCU && curRegSetting.RegistryKey.Contains("HKEY_LOCAL_MACHINE"))
                        {
                            // When a setting has an HKCU counterpart, the same path under
                            // HKEY_CURRENT_USER is handled too. The HKCU copy is removed only if
                            // it already holds the value, so no new HKCU value is created.
                            var regKeyHkcu = curRegSetting.RegistryKey.Replace("HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER");
                            if (RegistryValueExists(regKeyHkcu, curRegSetting.RegistryValue))
                            {
                                DeleteRegistryValue(regKeyHkcu, curRegSetting.RegistryValue);
                            }
                        }
                    }
                    else if (removeKey && !exists)
                    {
                        // The HKLM key is deleted first, then the HKCU counterpart. Neither step
                        // checks first; DeleteRegistryKey skips keys it cannot find.
                        DeleteRegistryKey(curRegSetting.RegistryKey);

                        //Check if setting has a HKCU equivalent
                        if (curRegSetting.OverridingHive == OverridingRegistryHive.HKCU && curRegSetting.RegistryKey.Contains("HKEY_LOCAL_MACHINE"))
                        {
                            var regKeyHkcu = curRegSetting.RegistryKey.Replace("HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER");
                            DeleteRegistryKey(regKeyHkcu);
                        }
                    }
                    else if (!exists)
                    {
                        //Check what data type it is
                        switch (curRegSetting.ValueType)
                        {
                            // Only one byte can be written. Convert.ToByte accepts a decimal
                            // string from "0" to "255"; any other input throws and aborts the
                            // whole tweak.
                            case RegistryValueType.Binary:
                                //Because all values are a single string, we transform it to a byte-array with just one entry
                                byte[] binData = { Convert.ToByte(val, CultureInfo.InvariantCulture) };
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, binData, Microsoft.Win32.RegistryValueKind.Binary);

                                break;
                            case RegistryValueType.DWord:
                                // The data is passed as a string. Registry.SetValue converts it to
                                // the DWORD kind and throws if it is not a valid number, which
                                // aborts the remaining settings of this tweak.
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.DWord);

                                break;
                            case RegistryValueType.ExpandString:
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.ExpandString);
                                break;

                            case RegistryValueType.MultiString:
                                //Because all values are a single string, we write a string-array with just one entry
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, new[] { val }, Microsoft.Win32.RegistryValueKind.MultiString);
                                break;

                            case RegistryValueType.QWord:
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.QWord);
                                break;
                            case RegistryValueType.String:
                                Microsoft.Win32.Registry.SetValue(curRegSetting.RegistryKey, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.String);
                                break;
                            // An unrecognised value type writes nothing and is not reported.
                            default:
                                break;
                        }

                        // The HKCU copy is written only if it already exists. This keeps a
                        // user-level value from overriding the machine value with stale data,
                        // without creating a new HKCU entry.
                        if (curRegSetting.OverridingHive == OverridingRegistryHive.HKCU && curRegSetting.RegistryKey.Contains("HKEY_LOCAL_MACHINE"))
                        {
                            //Check if setting has a HKCU equivalent
                            var regKeyHkcu = curRegSetting.RegistryKey.Replace("HKEY_LOCAL_MACHINE", "HKEY_CURRENT_USER");

                            if (RegistryValueExists(regKeyHkcu, curRegSetting.RegistryValue))
                            {
                                //Check what data type it is
                                switch (curRegSetting.ValueType)
                                {
                                    case RegistryValueType.Binary:
                                        //Because all values are a single string, we transform it to a byte-array with just one entry
                                        byte[] binData = { Convert.ToByte(val, CultureInfo.InvariantCulture) };

                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, binData, Microsoft.Win32.RegistryValueKind.Binary);

                                        break;
                                    case RegistryValueType.DWord:
                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.DWord);

                                        break;
                                    case RegistryValueType.ExpandString:
                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.ExpandString);
                                        break;

                                    case RegistryValueType.MultiString:
                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, new[] { val }, Microsoft.Win32.RegistryValueKind.MultiString);
                                        break;

                                    case RegistryValueType.QWord:
                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.QWord);
                                        break;
                                    case RegistryValueType.String:
                                        Microsoft.Win32.Registry.SetValue(regKeyHkcu, curRegSetting.RegistryValue, val, Microsoft.Win32.RegistryValueKind.String);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }

                //Everything worked fine => set the tweak status to enabled if the tweak was disabled and to disabled if the tweak was enabled
                registryTweak.TweakEnabled = !disable;
            }
            catch (Exception ex)
            {
                // The tweak id is logged with the error so a failed setting can be traced to its
                // tweak. Settings already written before the failure are not rolled back.
                LogService.LogError(ex, "Tweak ID:" + registryTweak.Id);
                // The exception type is matched by its full name instead of using a typed catch;
                // the exception is still rethrown after the flag is set.
                if (ex.GetType().ToString() == "System.UnauthorizedAccessException")
                {
                    if (!_missingRightsErrorShown)
                    {
                        _missingRightsErrorShown = true;
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Checks if a setting is enabled. Returns null if it doesn't know about the value-data.
        /// </summary>
        /// <param name="regKey"></param>
        /// <param name="regValue"></param>
        /// <param name="regValEnabled"></param>
        /// <param name="regValDisabled"></param>
        /// <returns></returns>
        public bool? SettingIsEnabled(string regKey, string regValue, string regValEnabled, string regValDisabled)
        {
            // The result has three states. true means the data matches the enabled form or a
            // marker is satisfied. false means the data matches the disabled form or the value is
            // absent. null means the data matches neither. Any exception returns false.
            try
            {
                //variables
                var removeValue = false; //if the registry value is supposed to be removed when it's enabled

                var removeKey = false;

                var isBinary = false; //if the registry value is binary

                // "exists" here is only set by the markers "exists" and "ignore", spelled as the
                // writer in SetRegistryTweak checks them.
                var exists = false; //if the setting will enabled if it is already there

                //the return value
                bool? enabled = false;

                //get the registry value
                var curVal = Microsoft.Win32.Registry.GetValue(regKey, regValue, 99);

                //a MultiString value is written with just one entry, which is compared as the value data
                if (curVal is string[] multiString)
                {
                    curVal = string.Join(Environment.NewLine, multiString);
                }

                //check if setting is supposed to be removed when enabled, and the registry setting has indeed been removed (or the whole key has been removed)
                if ((curVal == null || curVal.ToString() == 99.ToString(CultureInfo.InvariantCulture)) && regValEnabled == "removed")
                {
                    removeValue = true;
                }

                //check if setting is supposed to indicate if the setting is enabled when a value for the setting is present
                if (curVal != null && curVal.ToString() != 99.ToString(CultureInfo.InvariantCulture) && regValEnabled == "exists")
                {
                    exists = true;
                }

                //check if setting is supposed to be treated as enabled whether a value for the setting is present or not
                if ((curVal == null || curVal.ToString() == 99.ToString(CultureInfo.InvariantCulture) || curVal.ToString() != 99.ToString(CultureInfo.InvariantCulture)) && regValEnabled == "ignore")
                {
                    exists = true;
                }

                //check if the setting might be a binary data value
                if (curVal != null && curVal.ToString() == "System.Byte[]" && !removeValue && !exists)
                {
                    //then compare the RegValEnabled-string to the value data of the setting
                    if (curVal.ToString() != 99.ToString(CultureInfo.InvariantCulture))
                    {
                        isBinary = true;
                        var curValBytes = (byte[])curVal;

                        // Each character of the enabled string becomes one byte from its digit.
                        // Example: "10" gives bytes [1,0]. The enabled string must therefore be
                        // made of single digits, or Convert.ToByte throws and the method returns
                        // false.
                        var settingValBytes = new byte[regValEnabled.Length];
                        for (var i = 0; i < regValEnabled.Length; i++)
                        {
                            settingValBytes[i] = Convert.ToByte(regValEnabled.Substring(i, 1), CultureInfo.InvariantCulture);
                        }
                        // A length mismatch clears the flag, and the loop below then compares
                        // nothing.
                        if (curValBytes.Length != settingValBytes.Length)
                        {
                            isBinary = false;
                        }

                        for (var i = 0; isBinary && i < curValBytes.Length; i++)
                        {
                            if (curValBytes[i] != settingValBytes[i])
                            {
                                isBinary = false;
                                break;
                            }
                        }
                    }
                }

                //set enabled.
                if (curVal != null && curVal.ToString() == regValEnabled && !removeValue && !exists)
                {
                    enabled = true;
                }
                else
                {
                    if (removeValue || exists || isBinary)
                    {
                        enabled = true;
                    }
                    else
                    {
                        // Data that matches neither the enabled nor the disabled form gives null,
                        // so the caller can fall back to another hive. An absent value stays
                        // false.
                        if (curVal != null && curVal.ToString() != regValDisabled)
                        {
                            enabled = null;
                        }
                    }
                }

                return enabled;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                return false;
            }
        }
    }
}

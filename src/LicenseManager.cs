/*
 * Decides whether the installed license counts as paid, using a key stored under the product's
 * registry Settings key. Reads try the plain path first and then the WOW6432Node path.
 * QuickLicenseCheck works offline and only needs a 32-character key and a rearm counter below
 * RearmLimit. FullLicenseCheck posts the key to the license server and deserializes the JSON reply
 * into a License. It resets the counter on success, and when the request failed it allows a
 * limited number of counter increments before refusing. LicenseIsPro uses the quick result until
 * LicenseValidationDone is set and the full result afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using DoNotSpy11.Service;
using Microsoft.Win32;
using Newtonsoft.Json;
using static DoNotSpy11.@global.GlobalSettings;

namespace DoNotSpy11
{
    public class LicenseManager
    {
        private License localLicense;
        private bool licenseValidationDone;

        private bool _licenseValidatedAndValid;
        private bool _licenseValidationPassedQuickCheck;
        private bool _webError;

        /// <summary>
        /// The quick result counts only while no full check has completed; once
        /// LicenseValidationDone is true it is ignored, even if the full check failed.
        /// </summary>
        public bool LicenseIsProByQuickCheck => !LicenseValidationDone && _licenseValidationPassedQuickCheck;

        public bool LicenseIsProByFullCheck => LicenseValidationDone && _licenseValidatedAndValid;

        /// <summary>
        /// Example: the quick check passed and no full check has run, so this is true. If
        /// FullLicenseCheck then returns false, LicenseValidationDone is true and both terms are
        /// false.
        /// </summary>
        public bool LicenseIsPro => LicenseIsProByQuickCheck || LicenseIsProByFullCheck;
        

        public License LocalLicense
        {
            get => localLicense;
            set => localLicense = value;
        }

        public bool LicenseValidationDone
        {
            get => licenseValidationDone;
            set => licenseValidationDone = value;
        }

        public LicenseManager()
        {
            LocalLicense = new License();
        }

        /// <summary>
        /// Gets the registry product path of DoNotSpy11 for x86
        /// </summary>
        /// <returns></returns>
        private string GetRegistryProductPath86()
        {
            // Registry.GetValue takes a full path that starts with the hive name, so the root key
            // is spelled out.
            return @"HKEY_LOCAL_MACHINE\Software\lannoRel-coding\" + ProductNameRegistry;
        }

        /// <summary>
        /// Gets the registry product path of DoNotSpy11 for x64
        /// </summary>
        /// <returns></returns>
        private string GetRegistryProductPath64()
        {
            // This is the 32-bit registry view on a 64-bit system. Reads fall back to it, and
            // writes go to both paths.
            return @"HKEY_LOCAL_MACHINE\Software\WOW6432Node\lannoRel-coding\" + ProductNameRegistry;
        }

        /// <summary>
        /// Gets the license key string from registry.
        /// </summary>
        /// <returns></returns>
        private string GetLicenseKeyFromRegistry()
        {
            try
            {
                // Registry.GetValue returns the given default, null here, when the value is
                // missing, so null moves on to the second path.
                var value = Registry.GetValue(GetRegistryProductPath86() + @"\Settings", @"License", null);
                if (value == null)
                    value = Registry.GetValue(GetRegistryProductPath64() + @"\Settings", @"License", null);

                if (value == null)
                    return null;

                // The value is trimmed so that surrounding whitespace does not break the
                // 32-character length test in both checks.
                var license = value.ToString().Trim();

                return license;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                return null;
            }
        }

        /// <summary>
        /// Gets the rearm count from registry
        /// </summary>
        /// <returns></returns>
        private int GetRearmCountFromRegistry()
        {
            try
            {
                var value = Registry.GetValue(GetRegistryProductPath86() + @"\Settings", @"rc", null);
                if (value == null)
                    value = Registry.GetValue(GetRegistryProductPath64() + @"\Settings", @"rc", null);
                // A missing counter counts as zero. An unparsable value also gives zero, because
                // TryParse sets its out value to 0 on failure.
                if (value == null)
                    value = 0;
                var rearmCount = 0;
                int.TryParse(value.ToString(), out rearmCount);
                return rearmCount;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                return 0;
            }
        }

        /// <summary>
        /// Writes the rearm count to registry
        /// </summary>
        public void WriteRearmCountToRegistry(int count)
        {
            try
            {
                // Both paths get the same count, so whichever one a later read finds first holds
                // the current value.
                Registry.SetValue(GetRegistryProductPath86() + @"\Settings", @"rc", count);
                Registry.SetValue(GetRegistryProductPath64() + @"\Settings", @"rc", count);
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
            }
        }

        /// <summary>
        /// Gets the name of the user from registry.
        /// </summary>
        /// <returns></returns>
        public string GetUserNameFromRegistry()
        {
            try
            {
                var value = Registry.GetValue(GetRegistryProductPath86() + @"\Settings", @"RegisteredUser", null);
                if (value == null)
                    value = Registry.GetValue(GetRegistryProductPath64() + @"\Settings", @"RegisteredUser", null);
                if (value != null)
                    return value.ToString();
                // A missing value gives an empty string, while an exception gives null.
                return "";
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                return null;
            }
        }

        /// <summary>
        /// Converts to hex.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="upperCase">if set to <c>true</c> [upper case].</param>
        /// <returns></returns>
        private string ToHex(byte[] bytes, bool upperCase)
        {
            // Each byte becomes two hex digits, e.g. {0x0A, 0xFF} gives "0aff", or "0AFF" when
            // upperCase is set.
            var result = new StringBuilder(bytes.Length * 2);

            for (var i = 0; i < bytes.Length; i++)
                result.Append(bytes[i].ToString(upperCase ? "X2" : "x2", CultureInfo.InvariantCulture));

            return result.ToString();
        }

        /// <summary>
        /// Retrieves the local license.
        /// </summary>
        private void RetrieveLocalLicenseOnline()
        {
            try
            {
                // When no key is stored, nothing is sent: LocalLicense and _webError keep their
                // values, so FullLicenseCheck takes neither of its accepting branches.
                if (!string.IsNullOrEmpty(GetLicenseKeyFromRegistry()))
                {
                    var uri = "https://lannorel-coding.com/edd-sl-api";

                    var strPost = "edd_action=check_license&item_name=" + ProductNameLicense + "&license=" +
                                  GetLicenseKeyFromRegistry();
                    var buff = Encoding.UTF8.GetBytes(strPost);

                    var request = WebRequest.Create(uri);
                    // The request uses the system proxy settings and the default credentials.
                    request.UseDefaultCredentials = true;
                    request.Proxy = WebRequest.GetSystemWebProxy();
                    request.Method = @"POST";
                    request.ContentType = @"application/x-www-form-urlencoded";
                    request.ContentLength = buff.Length;
                    Stream reqStream;
                    using (reqStream = request.GetRequestStream())
                    {
                        reqStream.Write(buff, 0, buff.Length);
                    }
                    using (var response = request.GetResponse())
                    {
                        using (reqStream = response.GetResponseStream())
                        using (var sr = new StreamReader(reqStream ?? throw new InvalidOperationException()))
                        {
                            var result = sr.ReadToEnd();

                            // JSON fields map onto License properties by name; "license" goes to
                            // LicenseText through its JsonProperty attribute.
                            LocalLicense = JsonConvert.DeserializeObject<License>(result);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                // Any failure sets _webError, including a connection error, an error status that
                // GetResponse throws as WebException, or JSON that does not parse. That flag lets
                // FullLicenseCheck fall back to the rearm counter.
                _webError = true;
            }
        }

        /// <summary>
        /// Performs a quick offline license check.
        /// </summary>
        public void QuickLicenseCheck()
        {
            var licenseIsValid = false;
            try
            {
                var licenseKey = GetLicenseKeyFromRegistry(); // read key from registry

                // Example: a 32-character key with a stored counter of 2 passes when RearmLimit is
                // above 2. A 31-character key fails whatever the counter.
                if (!string.IsNullOrEmpty(licenseKey) && licenseKey.Length == 32 &&
                    GetRearmCountFromRegistry() < RearmLimit)
                    licenseIsValid = true;

                _licenseValidationPassedQuickCheck = licenseIsValid;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                _licenseValidationPassedQuickCheck = licenseIsValid;
            }
        }

        /// <summary>
        /// Determines whether license is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if license is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool FullLicenseCheck()
        {
            var licenseIsValid = false;
            try
            {
                var licenseKey = GetLicenseKeyFromRegistry(); // read key from registry

                // Must run before the tests below, because it replaces LocalLicense and may set
                // _webError, and both decide the branch taken.
                RetrieveLocalLicenseOnline();

                // Success together with a status other than "invalid" counts as valid, and the
                // counter is reset to 0.
                if (LocalLicense.Success && LocalLicense.LicenseText != "invalid")
                {
                    // license is valid
                    WriteRearmCountToRegistry(0);
                    licenseIsValid = true;
                }
                else if (_webError && !string.IsNullOrEmpty(licenseKey) && licenseKey.Length == 32)
                {
                    //we cant connect to web - so lets see how many grace periods were used already
                    var rearmCount = GetRearmCountFromRegistry();
                    // Example: with RearmLimit 3, stored counts 0 through 3 are each accepted and
                    // raised by one, up to 4. At 4 the warning is shown and the result stays
                    // false. QuickLicenseCheck stops passing once the counter reaches 3.
                    if (rearmCount <= RearmLimit)
                    {
                        rearmCount++;
                        WriteRearmCountToRegistry(rearmCount);
                        //ok new grace period - web cannot invalidate the license one more time
                        licenseIsValid = true;
                    }
                    else
                    {
                        MessageBox.Show(MessageTextGraceExpired, MessageTitleGraceExpired, MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }

                // Set on every return path, which makes LicenseIsPro switch from the quick result
                // to this one.
                LicenseValidationDone = true;
                _licenseValidatedAndValid = licenseIsValid;
                return licenseIsValid;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                LicenseValidationDone = true;
                _licenseValidatedAndValid = licenseIsValid;
                return licenseIsValid;
            }
        }
    }
}

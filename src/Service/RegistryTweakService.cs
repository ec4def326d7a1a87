/*
 * Loads the tweak catalogue from the repository and keeps only the tweaks this machine and license
 * support. It attaches localized title and text to each of them and reads each one's current state
 * from the registry; the constructor runs this load, so the list is filled as soon as the service
 * exists. ApplySettings then compares each UI item's check mark with the tweak's recorded
 * TweakEnabled and writes through RegistryService.SetRegistryTweak where they differ. After
 * writing, it re-reads the registry to confirm the change and puts the check mark back when the
 * change did not take. The public RegistryTweaks list and the CurrentlyApplying flag are the state
 * shared between these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DoNotSpy11.@global;
using static DoNotSpy11.@global.Sys;
using DoNotSpy11.Model;
using DoNotSpy11.Properties;
using DoNotSpy11.Repository;
using Microsoft.Win32;

namespace DoNotSpy11.Service
{
    internal class RegistryTweakService
    {
        private readonly RegistrySettingService _registrySettingService;
        private readonly RegistryService _registryService;
        private readonly RegistryTweakRepository _registryTweakRepository;
        private readonly XmlSettingsService _xmlSettingsService;
        private readonly RestorePointService _restorePointService;
        /// <summary>
        /// Replaced wholesale by PrepareAndGetRegistryTweaks. The old list object is cleared first,
        /// so a caller still holding it sees an empty list rather than the reloaded tweaks.
        /// </summary>
        public List<RegistryTweak> RegistryTweaks;
        /// <summary>
        /// Guards ApplySettings against overlapping runs. It is public, so other code can read it
        /// to tell whether an apply is in progress.
        /// </summary>
        public bool CurrentlyApplying;

        /// <summary>
        /// The repository and restore point service are passed in; the registry, setting and XML
        /// services are created here.
        /// </summary>
        public RegistryTweakService(RegistryTweakRepository registryTweakRepository, RestorePointService restorePointService)
        {
            _registryService = new RegistryService();
            _registrySettingService = new RegistrySettingService();

            // Receives this service itself, before RegistryTweaks is created or filled.
            _xmlSettingsService = new XmlSettingsService(this);

            RegistryTweaks = new List<RegistryTweak>();

            _registryTweakRepository = registryTweakRepository;
            _restorePointService = restorePointService;

            // Must stay last, because the load uses _registryTweakRepository and the
            // RegistryTweaks list assigned above.
            PrepareAndGetRegistryTweaks();
        }

        /// <summary>
        /// Linear search that returns the first tweak with the Id, or null when none matches.
        /// ApplySettings dereferences the result directly, so each UI item's Name must parse to an
        /// Id present in this list.
        /// </summary>
        public RegistryTweak GetRegistryTweakById(int id)
        {
            try
            {
                foreach (var tweak in RegistryTweaks)
                {
                    if (tweak.Id == id)
                    {
                        return tweak;
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Prepares and returns all RegistryTweaks
        /// </summary>
        public void PrepareAndGetRegistryTweaks()
        {
            try
            {
                RegistryTweaks.Clear();

                RegistryTweaks = _registryTweakRepository.GetRegistryTweaks();

                foreach (var tweak in RegistryTweaks)
                {
                    // A foreach iteration variable cannot be passed by ref, so the tweak is copied
                    // to a local first.
                    var curTweak = tweak;
                    
                    // The license gate comes first. A tweak that fails it is neither localized nor
                    // state-checked, and SupportedOnThisMachine is not set here.
                    if (CheckIfSupportedLicenseExists(ref curTweak))
                    {
                        var supportedProductExists = false;
                        var supportedOnThisMachine = false;
                        // Tweaks for any product are filtered only by OS build range.
                        // Product-specific tweaks are filtered only by whether that product is
                        // found, and their build range is not checked.
                        if (tweak.SupportedProduct == SupportedProduct.Any)
                        {
                            supportedOnThisMachine = CheckIfSupportedOnThisMachineByOsBuild(ref curTweak);
                        }
                        else
                        {
                            supportedProductExists = CheckIfSupportedProductExists(ref curTweak);
                        }

                        if (supportedProductExists || supportedOnThisMachine)
                        {
                            // Only tweaks that pass both gates are marked supported, get
                            // translated strings and have their registry state read.
                            curTweak.SupportedOnThisMachine = true;
                            GetLocalizedStringsForSetting(ref curTweak);
                            CheckIfEnabled(ref curTweak);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Check if the supported product for a Tweak does exist on the machine
        /// </summary>
        /// <param name="curTweak"></param>
        /// <returns></returns>
        public bool CheckIfSupportedProductExists(ref RegistryTweak curTweak)
        {
            try
            {
                // SupportedProduct.Any returns true here, even though PrepareAndGetRegistryTweaks
                // routes Any tweaks to the build check instead. Unknown enum values count as
                // unsupported.
                switch (curTweak.SupportedProduct)
                {
                    case SupportedProduct.Any:
                        return true;
                    case SupportedProduct.Office16:
                        return CheckIfOffice16Exists();
                    case SupportedProduct.EdgeLegacy:
                        return CheckIfEdgeLegacyExists();
                    case SupportedProduct.EdgeChromium:
                        return CheckIfEdgeChromiumExists();
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Checks if EdgeLegacy is installed
        /// </summary>
        /// <returns></returns>
        public bool CheckIfEdgeLegacyExists()
        {
            try
            {
                // Legacy Edge counts only when no Chromium Edge is found. For example, a legacy
                // package version together with a BLBeacon version gives false.
                var edgeLegacyExists = !string.IsNullOrEmpty(GetEdgeLegacyVersion());
                var edgeChromiumExists = !string.IsNullOrEmpty(GetEdgeChromiumVersion());
                return edgeLegacyExists && !edgeChromiumExists;
            }
            catch (Exception ex)
            {
                // Any failure is reported as not installed, without logging.
                return false;
            }
        }

        /// <summary>
        /// Checks if EdgeChromium is installed
        /// </summary>
        /// <returns></returns>
        public bool CheckIfEdgeChromiumExists()
        {
            try
            {
                var edgeChromiumExists = !string.IsNullOrEmpty(GetEdgeChromiumVersion());
                return edgeChromiumExists;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private string GetOfficeClickToRunVersion()
        {
            var s = "";

            //It's a ClickToRun installation
            if (_registryService.RegistryValueExists(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "ProductReleaseIds"))
            {
                var clientVersion = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration", "ProductReleaseIds", "");
                return clientVersion.ToString();
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Returns the per-user BLBeacon version text, or an empty string when that value is
        /// absent. The callers test only whether the result is empty.
        /// </summary>
        private string GetEdgeChromiumVersion()
        {
            var s = "";

            //It's a EdgeChromium installation
            if (_registryService.RegistryValueExists(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Edge\BLBeacon", "version"))
            {
                var clientVersion = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Edge\BLBeacon", "version", "");
                // The empty-string default applies only if the value disappears between the
                // existence check and this read.
                return clientVersion.ToString();
            }
            else
            {
                return s;
            }
        }

        private string GetEdgeLegacyVersion()
        {
            var s = "";

            var rkHive = Microsoft.Win32.Registry.ClassesRoot;
            // Opened read-only. When the key is absent, rk is null and the method returns an empty
            // string.
            var rk = rkHive.OpenSubKey(@"Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\PackageRepository\Packages");

            if (rk != null)
            {
                //iterate through individual entries
                foreach (var curRkEntry in rk.GetSubKeyNames())
                {
                    // The prefix test is case-sensitive. If several packages match, s ends up
                    // holding the version from the last matching name in GetSubKeyNames order.
                    if (curRkEntry.StartsWith("Microsoft.MicrosoftEdge", StringComparison.InvariantCulture))
                    {
                        //find the full version number in the string
                        //example "Microsoft.MicrosoftEdge_42.17134.85.0_neutral__8wekyb3d8bbwe"

                        Match m = null;

                        // The named group captures exactly four dot-separated number groups. Names
                        // without them leave s unchanged.
                        m = Regex.Match(curRkEntry, @"(Microsoft.MicrosoftEdge_)(?<version>\d+\.\d+\.\d+\.\d+)(_neutral__8wekyb3d8bbwe)");

                        if (m.Success)
                        {
                            s = m.Groups["version"].Value;
                        }
                    }
                }

                // Only the subkey handle is closed here; the ClassesRoot hive object is left as
                // is.
                rk.Close();
            }

            return s;
        }

        /// <summary>
        /// Checks if Office16 is installed
        /// </summary>
        /// <returns></returns>
        private bool CheckIfOffice16Exists()
        {
            try
            {
                //Currently only checking for ClickToRun installations
                var c2RVersion =
                    Microsoft.Win32.Registry.GetValue(
                        @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\ClickToRun\Configuration",
                        "VersionToReport", "-1");
                // Registry.GetValue returns null when the Configuration key itself is missing, and
                // returns the "-1" default when only the value is missing. Both cases end as
                // false.
                if (c2RVersion == null)
                {
                    return false;
                }

                // This is a substring test, so any version text containing 16, such as 16.0.x,
                // passes.
                if (c2RVersion.ToString().Contains("16"))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if a tweak is supported by license (pro only or any for all free tweaks)
        /// </summary>
        /// <param name="curTweak"></param>
        /// <returns></returns>
        public bool CheckIfSupportedLicenseExists(ref RegistryTweak curTweak)
        {
            try
            {
                // Any returns true, Pro returns true only when Form1.Licman reports a pro license,
                // and any other enum value falls through to false.
                switch (curTweak.SupportedUserLicense)
                {
                    case SupportedUserLicense.Any:
                        return true;
                    case SupportedUserLicense.Pro:
                        if (Form1.Licman.LicenseIsPro)
                        {
                            return true;
                        }

                        break;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the Text and Help-String depending on language for all RegistryTweaks
        /// </summary>
        public void GetRegistryTweaksWithDifferentLanguage()
        {
            try
            {
                // Unlike the load, this loop relocalizes every tweak in the list, including ones
                // not supported on this machine.
                foreach (var curTweak in RegistryTweaks)
                {
                    var tweak = curTweak;
                    GetLocalizedStringsForSetting(ref tweak);
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the Enabled-State of a RegistryTweak
        /// </summary>
        /// <param name="registryTweak"></param>
        /// <returns></returns>
        public bool TweakIsEnabledAndShouldBeChecked(ref RegistryTweak registryTweak)
        {
            try
            {
                // Setting states are read fresh from the registry so the state after a write can
                // be checked. Any error is rethrown, so a failed check is not read as a state.
                var tweakIsEnabled = true;
                //get settings of current tweak, check if current tweak is enabled
                var regSettingsBools = new bool?[registryTweak.RegistrySettings.Count];

                //iterate over registry settings
                for (var ii = 0; ii < registryTweak.RegistrySettings.Count; ii++)
                {
                    // The list element is copied to a local so it can be passed by ref, and the
                    // state is then read back from that local.
                    var curRegSetting = registryTweak.RegistrySettings[ii];

                    _registrySettingService.CheckIfRegistrySettingIsEnabled(ref curRegSetting);
                    regSettingsBools[ii] = curRegSetting.SettingEnabled;
                }

                //check if settings are set as a whole on registry level
                foreach (var curRegSetting in regSettingsBools)
                {
                    // Only an explicit false disables the tweak, and the loop stops at the first
                    // one. With no settings the loop never runs and the tweak reads as enabled.
                    if (curRegSetting == false)
                    {
                        //one setting is disabled => the tweak cannot be enabled
                        tweakIsEnabled = false;
                        break;
                    }
                }

                //Everything worked fine => set the tweak status
                registryTweak.TweakEnabled = tweakIsEnabled;
                // The result is also stored in TweakEnabled, replacing the value SetRegistryTweak
                // set just before. The recorded state therefore reflects what the registry holds,
                // not the intended write.
                return tweakIsEnabled;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the RegistryTweak with all its settings and the TweakEnabled information
        /// </summary>
        /// <param name="registryTweak"></param>
        /// <returns></returns>
        public void CheckIfEnabled(ref RegistryTweak registryTweak)
        {
            // Uses the same aggregation as TweakIsEnabledAndShouldBeChecked but returns nothing.
            // The load uses it to set TweakEnabled for each supported tweak.
            try
            {
                //get settings of current tweak, check if current tweak is enabled
                var regSettingsBools = new bool?[registryTweak.RegistrySettings.Count];

                //iterate over registry settings
                for (var ii = 0; ii < registryTweak.RegistrySettings.Count; ii++)
                {
                    var curRegSetting = registryTweak.RegistrySettings[ii];

                    _registrySettingService.CheckIfRegistrySettingIsEnabled(ref curRegSetting);
                    regSettingsBools[ii] = curRegSetting.SettingEnabled;
                }

                //check if settings are set as a whole on registry level
                var tweakIsEnabled = true;
                foreach (var curRegSetting in regSettingsBools)
                {
                    if (curRegSetting == false)
                    {
                        //one setting is disabled => the tweak cannot be enabled => exit the loop.
                        tweakIsEnabled = false;
                        break;
                    }
                }

                //Everything worked fine => set the tweak status
                registryTweak.TweakEnabled = tweakIsEnabled;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        public void GetLocalizedStringsForSetting(ref RegistryTweak registryTweak)
        {
            try
            {
                // Keys are built from the Id with the invariant culture; for example, Id 12 looks
                // up Tweak_Title_12 and Tweak_Text_12.
                registryTweak.Title = LocalizationService.GetTranslation("Tweak_Title_" + registryTweak.Id.ToString(CultureInfo.InvariantCulture));
                registryTweak.Text = LocalizationService.GetTranslation("Tweak_Text_" + registryTweak.Id.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Checks if a registry tweak is enabled on this machine, based on its supported OS Build
        /// </summary>
        /// <param name="registryTweak"></param>
        /// <returns></returns>
        public bool CheckIfSupportedOnThisMachineByOsBuild(ref RegistryTweak registryTweak)
        {
            try
            {
                //dev fake build number
                if (GlobalSettings.DevFakeBuildNumber)
                {
                    // This overwrites the shared SysInfo build, so every later reader, not just
                    // this check, sees the configured build.
                    SysInfo.Info.Build = GlobalSettings.DevFakeBuild;
                }

                // A value of -1 leaves that side unbounded, and both bounds are exclusive. For
                // example, SupportedBuildAfter 22000 with SupportedBuildBefore -1 rejects build
                // 22000 and accepts 22621.
                if (registryTweak.SupportedBuildBefore == -1 && registryTweak.SupportedBuildAfter == -1)
                {
                    return true;
                }
                else if (registryTweak.SupportedBuildAfter == -1)
                {
                    if (SysInfo.Info.Build < registryTweak.SupportedBuildBefore)
                    {
                        return true;
                    }
                }
                else if (registryTweak.SupportedBuildBefore == -1)
                {
                    if (SysInfo.Info.Build > registryTweak.SupportedBuildAfter)
                    {
                        return true;
                    }
                }
                else
                {
                    if (SysInfo.Info.Build > registryTweak.SupportedBuildAfter &&
                        SysInfo.Info.Build < registryTweak.SupportedBuildBefore)
                    {
                        return true;
                    }
                }

                // Reached when the build lies outside the range, including when it equals either
                // bound.
                return false;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// Applies tweaks
        /// </summary>
        /// <param name="silent"></param>
        /// <param name="originalLvItems"></param>
        /// <param name="originalTreeNodes"></param>
        /// <param name="aI"></param>
        public void ApplySettings(bool silent, ref List<ListViewItem> originalLvItems, ref List<TreeNode> originalTreeNodes, AssemblyInfo aI)
        {
            try
            {
                // CurrentlyApplying blocks a second run while one is in progress. It is also
                // cleared when an exception escapes, so a failed run does not block later ones.
                if (!CurrentlyApplying)
                {
                    CurrentlyApplying = true;
                    bool restorePoint;

                    // Interactive runs first ask for a restore point, and a false result aborts
                    // before any registry write and clears the flag. Silent runs skip this step.
                    if (!silent)
                    {
                        restorePoint = _restorePointService.RestorePoint(false);
                        if (!restorePoint)
                        {
                            CurrentlyApplying = false;
                            return;
                        }
                    }

                    // Only one of the two item lists is read, chosen by the global view setting.
                    if (GlobalSettings.UseListViewInsteadOfTreeView)
                    {
                        for (var curListItemNumber = 0; curListItemNumber < originalLvItems.Count; curListItemNumber++)
                        {
                            try
                            {

                                var curListItem = originalLvItems[curListItemNumber];
                                // The item Name is parsed as the tweak Id. A parse failure throws,
                                // is logged here and again by the outer catch, and stops the
                                // remaining items.
                                var curTweak = GetRegistryTweakById(int.Parse(curListItem.Name, CultureInfo.InvariantCulture));

                                //disable Tweaks, if they were deselected
                                if (curListItem.Checked == false)
                                {
                                    // Nothing is written unless the check mark differs from the
                                    // recorded TweakEnabled.
                                    if (curTweak.TweakEnabled)
                                    {
                                        // Items tagged "task" are skipped; only other items drive
                                        // registry writes.
                                        if (curListItem.Tag == null || !curListItem.Tag.Equals("task"))
                                        {
                                            // Passing true selects each setting's disabled data.
                                            // The re-read below then decides the final
                                            // TweakEnabled.
                                            _registryService.SetRegistryTweak(ref curTweak, true);

                                            //double-check if the registry change went through, if not, set the currently iterated item back to checked.
                                            if (TweakIsEnabledAndShouldBeChecked(ref curTweak))
                                            {
                                                // The check mark is restored so the UI matches the
                                                // registry, and the run continues with the next
                                                // item.
                                                curListItem.Checked = true;
                                                MessageBox.Show("error saving: " + curTweak.Id);
                                            }
                                        }
                                    }
                                }

                                //enable tweaks, that were selected
                                else if (curListItem.Checked == true)
                                {
                                    if (curTweak.TweakEnabled == false)
                                    {
                                        if (curListItem.Tag == null || !curListItem.Tag.Equals("task"))
                                        {
                                            // Passing false writes each setting's enabled data.
                                            _registryService.SetRegistryTweak(ref curTweak, false);

                                            //double-check if the registry change went through, if not, set the currently iterated item back to unchecked.
                                            if (!TweakIsEnabledAndShouldBeChecked(ref curTweak))
                                            {
                                                curListItem.Checked = false;
                                                MessageBox.Show("error saving: " + curTweak.Id);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogService.LogError(ex);
                                throw;
                            }
                        }
                    }
                    //################# START OF OLD SAVE-ROUTINE FOR TREEVIEW/#################
                    else
                    {
                        for (var curTreeNodeNumber = 0; curTreeNodeNumber < originalTreeNodes.Count; curTreeNodeNumber++)
                        {
                            try
                            {
                                // Uses the same per-item logic as the list view routine, with the
                                // state test folded into each condition.
                                var curTreeNode = originalTreeNodes[curTreeNodeNumber];
                                var curTweak = GetRegistryTweakById(int.Parse(curTreeNode.Name, CultureInfo.InvariantCulture));

                                //disable Tweaks, if they were deselected
                                if (curTreeNode.Checked == false && curTweak.TweakEnabled)
                                {
                                    if (curTreeNode.Tag == null || !curTreeNode.Tag.Equals("task"))
                                    {
                                        _registryService.SetRegistryTweak(ref curTweak, true);

                                        //double-check if the registry change went through, if not, set the currently iterated item back to checked.
                                        if (TweakIsEnabledAndShouldBeChecked(ref curTweak))
                                        {
                                            curTreeNode.Checked = true;
                                            MessageBox.Show("error saving: " + curTweak.Id);
                                        }
                                    }
                                }

                                //enable tweaks, that were selected
                                else if (curTreeNode.Checked == true && curTweak.TweakEnabled == false)
                                {
                                    if (curTreeNode.Tag == null || !curTreeNode.Tag.Equals("task"))
                                    {
                                        _registryService.SetRegistryTweak(ref curTweak, false);

                                        //double-check if the registry change went through, if not, set the currently iterated item back to unchecked.
                                        if (!TweakIsEnabledAndShouldBeChecked(ref curTweak))
                                        {
                                            curTreeNode.Checked = false;
                                            MessageBox.Show("error saving: " + curTweak.Id);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogService.LogError(ex);
                                throw;
                            }
                        }
                    }
                    //################# END OF OLD SAVE-ROUTINE FOR TREEVIEW/#################

                    //Save current settings as an XML-File
                    if (!silent && Form1.Licman.LicenseIsPro)
                    {
                        // Only interactive runs with a pro license save the settings file, written
                        // to DoNotSpy11-Settings.xml in the application's startup folder.
                        _xmlSettingsService.SaveCurrentSettings(Application.StartupPath + "\\DoNotSpy11-Settings.xml", aI);
                    }

                    if (!silent)
                    {
                        MessageBox.Show(
                            LocalizationService.GetTranslation("Msg_Text_SuccessfullyApplied"),
                            LocalizationService.GetTranslation("Msg_Title_SuccessfullyApplied"), MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    }
                    else
                    {
                        // A silent run ends the process here with exit code 0, so the flag reset
                        // below is reached only in interactive runs.
                        Environment.Exit(0);
                    }

                    CurrentlyApplying = false;
                }
            }
            catch (Exception ex)
            {
                // Every per-item failure is rethrown to here, so one bad item ends the whole run.
                // Items already written stay written, and the XML save and success message are
                // skipped.
                CurrentlyApplying = false;
                LogService.LogError(ex);
                throw;
            }
        }
    }
}

/*
 * Checks how catalogue lines become RegistryTweak objects and how build rules decide support.
 * TestMachine sets build 22631 and loads the shipped catalogue for the support and title checks.
 * The other tests parse hand-written lines with RegistryTweakSerializer.LoadArrayToRegistryTweaks
 * and compare the resulting fields.
 */
using System.Linq;
using DoNotSpy11.Model;
using DoNotSpy11.Service;
using Microsoft.Win32;
using Xunit;

namespace DoNotSpy11.Tests
{
    public class TweakListTests
    {
        /// <summary>
        /// This is the shared tail after "1-" and a build rule, so the six parsed tweaks differ
        /// only in their rule.
        /// </summary>
        private const string Line = ";6;HKEY_CURRENT_USER\\SOFTWARE\\A;V;1;0;;2;4;;;;0;0;0;0;0;0;0;0";

        [Fact]
        public void CatalogueOnWindows11ListsTheSupportedTweaksWithTheirStateAndEnglishTitles()
        {
            // Both values are written before LoadCatalogue, since TweakEnabled is not read again
            // afterwards. Tweak 1 then reads as on and tweak 10 as off.
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\AdvertisingInfo", "Enabled", 0);
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\ContentDeliveryManager", "SubscribedContent-338388Enabled", 1);

            var service = TestMachine.LoadCatalogue();

            Assert.Equal(new[] { 1, 2, 3, 5, 6, 8, 9, 10 }, service.RegistryTweaks.Where(t => t.SupportedOnThisMachine).Select(t => t.Id));
            Assert.True(service.GetRegistryTweakById(1).TweakEnabled);
            Assert.False(service.GetRegistryTweakById(10).TweakEnabled);
            Assert.Equal("Turn off the advertising ID", service.GetRegistryTweakById(1).Title);
            Assert.Equal("Turn off Game DVR", service.GetRegistryTweakById(8).Title);
        }

        [Fact]
        public void BuildRulesBecomeExclusiveBoundsThatBuild22631IsCheckedAgainst()
        {
            var rules = new[] { "22000", ">22000", "<22000", "=22621", "19041<>22621", "" };
            var service = TestMachine.LoadCatalogue();

            var tweaks = new RegistryTweakSerializer().LoadArrayToRegistryTweaks(rules.Select(rule => "1-" + rule + Line).ToArray(), 0);

            // A bare build such as 22000 becomes lower bound 21999, so 22000 itself passes. ">"
            // and "<" keep the number as given, and "=22621" becomes (22620, 22622). "a<>b" keeps
            // both numbers, and an empty rule gives (-1, -1) for no bound.
            Assert.Equal(new[] { (21999, -1), (22000, -1), (-1, 22000), (22620, 22622), (19041, 22621), (-1, -1) },
                tweaks.Select(t => (t.SupportedBuildAfter, t.SupportedBuildBefore)));
            // Against build 22631, the bounds 21999 and 22000 pass, and the empty rule passes.
            // Before 22000, below 22622 and below 22621 all fail.
            Assert.Equal(new[] { true, true, false, false, false, true },
                tweaks.Select(t => service.CheckIfSupportedOnThisMachineByOsBuild(ref t)));
        }

        [Fact]
        public void MultiSettingLineReadsSixColumnsPerSettingAndTheTrailingFieldsAfterThem()
        {
            // Each setting takes six columns: key, value, off data, on data, value type and
            // overriding hive. The fields after the last setting fill the recommendation, flags,
            // platform, product, licence and system list.
            var line = "2;8-;5;HKEY_CURRENT_USER\\A;VA;offA;onA;2;4;HKEY_LOCAL_MACHINE\\B;VB;offB;onB;6;1;;;;;1;1;1;1;1;6;5;1";

            var tweak = new RegistryTweakSerializer().LoadArrayToRegistryTweaks(new[] { line }, 0)[0];

            Assert.Equal((8, Category.GameDvr), (tweak.Id, tweak.Category));
            Assert.Equal(new[] { ("HKEY_CURRENT_USER\\A", "VA", "offA", "onA", RegistryValueType.DWord, OverridingRegistryHive.Coexisting),
                                 ("HKEY_LOCAL_MACHINE\\B", "VB", "offB", "onB", RegistryValueType.String, OverridingRegistryHive.HKCU) },
                tweak.RegistrySettings.Select(s => (s.RegistryKey, s.RegistryValue, (string)s.ValueDataDisabled, (string)s.ValueDataEnabled, s.ValueType, s.OverridingHive)));
            Assert.Equal((Recommendation.Caution, true, true, true, RegistryPlatform.X64, SupportedProduct.EdgeChromium, SupportedUserLicense.Pro),
                (tweak.Recommendation, tweak.ShowsGpoWarning, tweak.RequiresAdminRights, tweak.RequiresReboot, tweak.RegistryPlatform, tweak.SupportedProduct, tweak.SupportedUserLicense));
            Assert.Equal(new[] { SupportedSystem.Windows10 }, tweak.OperatingSystem);
        }
    }
}

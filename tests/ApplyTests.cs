/*
 * Exercises the write-and-read-back cycle for registry tweaks. TurnAndReadBack writes a tweak
 * through RegistryService.SetRegistryTweak and then asks RegistryTweakService whether it reads as
 * enabled, so each test checks both the write and the detection. The cases cover catalogue tweaks
 * with different off data, a tweak whose HKCU copy takes precedence, "exists" markers and
 * multi-string values. A separate test drives SysRestore and checks the journal file named by
 * SRCLIENT_JOURNAL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DoNotSpy11.Model;
using DoNotSpy11.Service;
using Microsoft.Win32;
using Xunit;

namespace DoNotSpy11.Tests
{
    public class ApplyTests
    {
        private readonly RegistryTweakService _service = TestMachine.LoadCatalogue();
        private readonly RegistryService _registryService = new RegistryService();

        /// <summary>
        /// Writes the tweak as ApplySettings does and reads its state back from the registry.
        /// </summary>
        private bool TurnAndReadBack(RegistryTweak tweak, bool on)
        {
            // The second argument is the negation of the wanted state, so turning a tweak on
            // passes false. The readback then goes through the same
            // TweakIsEnabledAndShouldBeChecked call that the catalogue uses for its checkboxes.
            _registryService.SetRegistryTweak(ref tweak, !on);
            return _service.TweakIsEnabledAndShouldBeChecked(ref tweak);
        }

        private static RegistryTweak TweakWith(RegistrySetting setting)
        {
            // A single-setting tweak with id 99, no listed systems and -1 for both build bounds,
            // the value an empty build rule parses to in TweakListTests. It lets a test try one
            // RegistrySetting shape without a catalogue line.
            return new RegistryTweak(99, Category.Privacy, new SupportedSystem[0], false, false, Recommendation.None, new List<RegistrySetting> { setting }, false, -1, -1,
                RegistryPlatform.Any, SupportedProduct.Any, SupportedUserLicense.Any);
        }

        [Theory]
        [InlineData(1)] // a plain value
        [InlineData(2)] // off data "removed"
        [InlineData(3)] // off data "removedKey"
        public void CatalogueTweakTurnedOnAndOffReadsBackOnAndOff(int id)
        {
            // Each direction fetches the tweak afresh by id, and on is tried before off, so the
            // final assertion also shows that turning off undoes what turning on wrote.
            Assert.True(TurnAndReadBack(_service.GetRegistryTweakById(id), true));
            Assert.False(TurnAndReadBack(_service.GetRegistryTweakById(id), false));
        }

        [Fact]
        public void HkcuCopyIsWrittenWithTheMachineValueAndOverridesIt()
        {
            const string userKey = @"HKEY_CURRENT_USER\SOFTWARE\Policies\Microsoft\Windows\WindowsCopilot";
            // The HKCU value is preset to 0, so the later check for 1 can only pass if turning
            // tweak 9 on wrote the user copy.
            Registry.SetValue(userKey, "TurnOffWindowsCopilot", 0);
            var tweak = _service.GetRegistryTweakById(9);

            Assert.True(TurnAndReadBack(tweak, true));
            Assert.Equal(1, Registry.GetValue(userKey, "TurnOffWindowsCopilot", null));
            Assert.False(TurnAndReadBack(tweak, false));
            // After the tweak is turned off, only the HKCU value is set back to 1, and the tweak
            // again reads as enabled. This shows the user copy decides the state on its own.
            Registry.SetValue(userKey, "TurnOffWindowsCopilot", 1);
            Assert.True(_service.TweakIsEnabledAndShouldBeChecked(ref tweak));
        }

        [Fact]
        public void ExistsMarkerLeavesTheValueAndCountsAsOnWhileItIsThere()
        {
            const string key = @"HKEY_CURRENT_USER\SOFTWARE\DoNotSpy11Tests";
            // The marker is preset to 5, so the check below shows that turning on with "exists"
            // leaves the existing data alone instead of writing a new value.
            Registry.SetValue(key, "Marker", 5);
            // The third constructor argument is the data for the on state, as the multi-string
            // test below shows by writing "on".
            var tweak = TweakWith(new RegistrySetting(key, "Marker", "exists", "removed", RegistryValueType.DWord, OverridingRegistryHive.Coexisting));

            Assert.True(TurnAndReadBack(tweak, true));
            Assert.Equal(5, Registry.GetValue(key, "Marker", null));
            Assert.False(TurnAndReadBack(tweak, false));
        }

        [Fact]
        public void MultiStringSettingIsWrittenAsOneEntryAndReadsBackOnAndOff()
        {
            const string key = @"HKEY_CURRENT_USER\SOFTWARE\DoNotSpy11Tests";
            var tweak = TweakWith(new RegistrySetting(key, "Lines", "on", "off", RegistryValueType.MultiString, OverridingRegistryHive.Coexisting));

            Assert.True(TurnAndReadBack(tweak, true));
            // For a MultiString setting the on data "on" is stored as a one-element string array,
            // not as a plain string.
            Assert.Equal(new[] { "on" }, Registry.GetValue(key, "Lines", null));
            Assert.False(TurnAndReadBack(tweak, false));
        }

        [Fact]
        public void RestorePointBeginsAndEndsThroughSrclient()
        {
            // Each run uses a fresh journal file named by a new Guid in the temp folder, so its
            // lines come only from this begin/end pair.
            var journal = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("SRCLIENT_JOURNAL", journal);
            long seqNum = 0;

            Assert.Equal(SysRestore.ERROR_SUCCESS, SysRestore.StartRestore("DoNotSpy11 - Backup", SysRestore.RestoreType.Checkpoint, ref seqNum));
            // The first restore point in a fresh journal receives sequence number 1. EndRestore
            // must be given that same number, and the END line repeats it.
            Assert.Equal(1, seqNum);
            Assert.Equal(SysRestore.ERROR_SUCCESS, SysRestore.EndRestore(seqNum));
            Assert.Equal(new[] { "BEGIN 1 type=7 DoNotSpy11 - Backup", "END 1 type=0 " }, File.ReadAllLines(journal));
        }
    }
}

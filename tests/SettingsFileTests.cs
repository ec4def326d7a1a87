/*
 * Covers the XML settings file both from the command line and through XmlSettingsService. Settings
 * are written as Setting elements wrapped in a DoNotSpy11-Settings root inside a per-test temp
 * folder. One test runs DoNotSpy11.exe under mono with the silent-apply switches and reads the
 * result from Mono's registry store and from log.txt. The others load a file into list items and
 * compare the list against a saved file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DoNotSpy11.Service;
using Xunit;

namespace DoNotSpy11.Tests
{
    public class SettingsFileTests
    {
        private readonly RegistryTweakService _service = TestMachine.LoadCatalogue();
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder named by a
        /// new Guid.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private string WriteSettings(string settings)
        {
            var path = Path.Combine(_folder, "settings.xml");
            File.WriteAllText(path, "<DoNotSpy11-Settings>" + settings + "</DoNotSpy11-Settings>");
            return path;
        }

        private void RunProgram(string arguments)
        {
            // The exe path is quoted so that spaces in the base directory survive. The working
            // directory is the test folder, which is where the test later looks for log.txt.
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DoNotSpy11.exe") + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = _folder
            };
            using (var program = Process.Start(startInfo))
            {
                // The program gets 120000 ms (two minutes) to finish. A timeout fails the test
                // before the exit code is read, and the exit code must be 0.
                Assert.True(program.WaitForExit(120000));
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Fact]
        public void CommandLineSwitchesApplyTheFileSilentlyAndTheLogSwitchWritesLogTxt()
        {
            // The program writes in its own process, so its result is read from Mono's store; the
            // key is removed there too (tweak off), as a write of this process would be saved late.
            var gameDvr = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "/etc/mono/registry",
                "LocalMachine", "software", "policies", "microsoft", "windows", "gamedvr");
            if (Directory.Exists(gameDvr))
            {
                // Removing the key first means the file read after the first run can only hold
                // what that run wrote.
                Directory.Delete(gameDvr, true);
            }

            gameDvr = Path.Combine(gameDvr, "values.xml");

            // Enabling tweak 8 writes DWORD 0 to the gamedvr value, and disabling it writes 1, so
            // the stored data runs opposite to the Enabled attribute.
            RunProgram("/SilentXmlApply \"" + WriteSettings("<Setting ID=\"8\" Enabled=\"1\" />") + "\"");
            Assert.Contains("type=\"int\">0<", File.ReadAllText(gameDvr));

            RunProgram("/SilentXmlApplyDoLog \"" + WriteSettings("<Setting ID=\"8\" Enabled=\"0\" />") + "\"");
            Assert.Contains("type=\"int\">1<", File.ReadAllText(gameDvr));
            // The DoLog switch writes log.txt starting with an empty line, then one block per
            // setting with its id and old and new state, and ends with a DONE line.
            Assert.Equal(new[] { "", "--- Setting (8) ---", "Was enabled", "Is disabled", "************ DONE **********" },
                File.ReadAllLines(Path.Combine(_folder, "log.txt")));
        }

        [Fact]
        public void LoadSetsTheChecksOfTheListItemsFromTheFile()
        {
            var items = TestMachine.ListItems(_service);
            // Only item "2" starts checked. The file enables 1 and 10 and disables 2, so the
            // expected result shows both that checks are set and that they are cleared.
            items.ForEach(item => item.Checked = item.Name == "2");
            var treeNodes = new List<TreeNode>();

            new XmlSettingsService(_service).LoadAndApplySettingsFromXml(false, false,
                WriteSettings("<Setting ID=\"1\" Enabled=\"1\" /><Setting ID=\"2\" Enabled=\"0\" /><Setting ID=\"10\" Enabled=\"1\" />"),
                ref items, ref treeNodes, new AssemblyInfo());

            Assert.Equal(new[] { "1", "10" }, items.Where(item => item.Checked).Select(item => item.Name));
        }

        [Fact]
        public void ComparisonWithTheSavedFileMarksExactlyTheChangedItems()
        {
            var xmlSettingsService = new XmlSettingsService(_service);
            var listView = new ListView();
            listView.Items.AddRange(TestMachine.ListItems(_service).ToArray());
            TreeView treeView = null;
            var showingSettingComparision = false;

            // The current state is saved first and then items 1 and 10 are flipped, so exactly
            // those two differ from the file.
            xmlSettingsService.SaveCurrentSettings(Application.StartupPath + "\\DoNotSpy11-Settings.xml", new AssemblyInfo());
            listView.Items["1"].Checked = !listView.Items["1"].Checked;
            listView.Items["10"].Checked = !listView.Items["10"].Checked;
            xmlSettingsService.UseXmlToShowChangedSettings(true, ref listView, ref treeView, ref showingSettingComparision);
            // The file is deleted before the assertion, so a failing assertion does not leave it
            // in the startup folder.
            File.Delete(Application.StartupPath + "\\DoNotSpy11-Settings.xml");

            // Changed items are recognised by the three spaces that UseXmlToShowChangedSettings
            // appends to their text.
            Assert.Equal(new[] { "1", "10" }, listView.Items.Cast<ListViewItem>().Where(item => item.Text.EndsWith("   ")).Select(item => item.Name));
        }
    }
}

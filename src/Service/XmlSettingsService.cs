/*
 * Saves and reloads which tweaks are enabled, using an XML file with a root element and one
 * Setting element per tweak, each carrying ID and Enabled ("1" or "0") attributes.
 * SaveCurrentSettings writes that file from the tweak list held by RegistryTweakService.
 * UseXmlToShowChangedSettings compares the file beside the executable with the current check state
 * of the list view or tree view and highlights the differences. LoadAndApplySettingsFromXml copies
 * the stored states onto the given items and can pass them to ApplySettings.
 * GlobalSettings.UseListViewInsteadOfTreeView decides which control is used, and items are matched
 * by parsing each item's Name as a tweak id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DoNotSpy11.global;

namespace DoNotSpy11.Service
{
    internal class XmlSettingsService
    {
        /// <summary>
        /// This service is the source of the tweak list written by SaveCurrentSettings, and
        /// ApplySettings is called on it after a load.
        /// </summary>
        private readonly RegistryTweakService _registryTweakService;

        public XmlSettingsService(RegistryTweakService registryTweakService)
        {
            _registryTweakService = registryTweakService;
        }

        /// <summary>
        /// Marks items whose check state differs from the saved file, without changing that check
        /// state. A missing file does nothing. Differences are counted and, unless silent is set,
        /// reported in a warning that also sets showingSettingComparision. Malformed XML deletes
        /// the file; any other exception is only logged.
        /// </summary>
        public void UseXmlToShowChangedSettings(bool silent, ref ListView listView, ref TreeView treeView, ref bool showingSettingComparision)
        {
            try
            {
                int changedSettings = 0;
                // The file is looked up in the application's startup folder, not in the current
                // directory.
                if (File.Exists(Application.StartupPath + @"\DoNotSpy11-Settings.xml"))
                {
                    using (var reader = XmlReader.Create(Application.StartupPath + @"\DoNotSpy11-Settings.xml"))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    // The root element carries no data here; only Setting elements
                                    // are processed.
                                    case "DoNotSpy11-Settings":

                                        break;

                                    case "Setting":
                                        var id = reader["ID"];
                                        var enabled = reader["Enabled"];

                                        // A Setting that has Enabled but no ID reaches the throw
                                        // below, and the general catch then stops processing of
                                        // the rest of the file.
                                        if (id != null || enabled != null)
                                        {
                                            // IDs are parsed with the invariant culture, matching
                                            // how SaveCurrentSettings writes them.
                                            var result = int.Parse(id ?? throw new InvalidOperationException(), CultureInfo.InvariantCulture);

                                            if (GlobalSettings.UseListViewInsteadOfTreeView)
                                            {
                                                var lvItemPosInList = -1;
                                                // This is a linear search for the first item whose
                                                // Name parses to this id. A non-numeric Name throws
                                                // FormatException, which also stops processing.
                                                for (var i = 0; i < listView.Items.Count; i++)
                                                {
                                                    var resultItem = int.Parse(listView.Items[i].Name, CultureInfo.InvariantCulture);
                                                    if (resultItem.CompareTo(result) == 0)
                                                    {
                                                        lvItemPosInList = i;
                                                        break;
                                                    }
                                                }

                                                if (lvItemPosInList >= 0)
                                                {
                                                    var lvItemCurrently = listView.Items[lvItemPosInList].Checked;

                                                    // Only a clear mismatch counts: saved "1" with the
                                                    // item unchecked, or saved "0" with the item
                                                    // checked. Any other Enabled value is ignored.
                                                    if (!lvItemCurrently && enabled == "1")
                                                    {
                                                        changedSettings++;

                                                        // The item is shown grey and bold, and three spaces
                                                        // are appended to its text; the spaces are added
                                                        // again on every call that finds the mismatch.
                                                        listView.Items[lvItemPosInList].ForeColor = Color.Gray;
                                                        listView.Items[lvItemPosInList].Font = new Font(listView.Font, FontStyle.Bold);
                                                        listView.Items[lvItemPosInList].Text += "   ";
                                                    }
                                                    else if (lvItemCurrently && enabled == "0")
                                                    {
                                                        changedSettings++;

                                                        listView.Items[lvItemPosInList].ForeColor = Color.Gray;
                                                        listView.Items[lvItemPosInList].Font = new Font(listView.Font, FontStyle.Bold);
                                                        listView.Items[lvItemPosInList].Text += "   ";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // IDs larger than the number of top-level nodes are
                                                // skipped, and only top-level nodes are searched,
                                                // not their children. For example, with 30 nodes a
                                                // saved ID of 31 is never compared.
                                                if (result <= treeView.Nodes.Count)
                                                {
                                                    var tnPosInList = -1;
                                                    for (var i = 0; i < treeView.Nodes.Count; i++)
                                                    {
                                                        // Node Names are parsed the same way as list view
                                                        // item Names, so a non-numeric node Name stops
                                                        // processing.
                                                        var resultNode = int.Parse(treeView.Nodes[i].Name, CultureInfo.InvariantCulture);
                                                        if (resultNode.CompareTo(result) == 0)
                                                        {
                                                            tnPosInList = i;
                                                            break;
                                                        }
                                                    }

                                                    if (tnPosInList >= 0)
                                                    {
                                                        var tnCurrently = treeView.Nodes[tnPosInList].Checked;

                                                        if (!tnCurrently && enabled == "1")
                                                        {
                                                            changedSettings++;

                                                            treeView.Nodes[tnPosInList].ForeColor = Color.Gray;
                                                            treeView.Nodes[tnPosInList].NodeFont = new Font(treeView.Font, FontStyle.Bold);
                                                            treeView.Nodes[tnPosInList].Text += "   ";
                                                        }
                                                        else if (tnCurrently && enabled == "0")
                                                        {
                                                            changedSettings++;

                                                            treeView.Nodes[tnPosInList].ForeColor = Color.Gray;
                                                            treeView.Nodes[tnPosInList].NodeFont = new Font(treeView.Font, FontStyle.Bold);
                                                            treeView.Nodes[tnPosInList].Text += "   ";
                                                        }
                                                    }
                                                }
                                            }

                                        }

                                        break;

                                }
                            }
                        }
                    }

                    // The warning shows the translated text followed by the count; for example, 3
                    // differences append "3". In silent mode the flag keeps its earlier value.
                    if ((changedSettings > 0) && !silent)
                    {
                        MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_SettingsChanged") + changedSettings.ToString(), LocalizationService.GetTranslation("Msg_Title_SettingsChanged"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        showingSettingComparision = true;
                    }
                }
            }
            catch (XmlException ex)
            {
                LogService.LogError(ex, "");
                // After a parse error the file is deleted, so later calls find no file and return
                // without comparing.
                if (File.Exists(Application.StartupPath + @"\DoNotSpy11-Settings.xml"))
                {
                    File.Delete(Application.StartupPath + @"\DoNotSpy11-Settings.xml");
                }
            }
            catch (Exception ex)
            {
                // Other failures, such as a non-numeric ID, are logged and swallowed. Items
                // already marked keep their marks.
                LogService.LogError(ex, "");
            }
        }
        /// <summary>
        /// Sets Checked on the matching entries of originalLvItems or originalTreeNodes from the
        /// settings file at xmlPath. It can also record each change in log.txt and pass the lists
        /// to ApplySettings. A missing file only shows an error box; exceptions are logged, shown
        /// and rethrown.
        /// </summary>
        public void LoadAndApplySettingsFromXml(bool parameterSilentXmlApplyDoLog, bool saveSettings, string xmlPath, ref List<ListViewItem> originalLvItems,
            ref List<TreeNode> originalTreeNodes, AssemblyInfo aI)
        {
            // Declared outside the try so that the finally block can reach it.
            StreamWriter sw = null;
            try
            {
                if (parameterSilentXmlApplyDoLog)
                {
                    // Appends to log.txt, resolved against the current directory, and creates the
                    // file when it is absent. This happens even when xmlPath turns out to be
                    // missing.
                    using (sw = File.AppendText("log.txt"))
                    {
                        if (!File.Exists(xmlPath))
                        {
                            MessageBox.Show("Settings XML not found!", "XML missing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            using (var reader = XmlReader.Create(xmlPath))
                            {
                                while (reader.Read())
                                {
                                    if (reader.IsStartElement())
                                    {
                                        switch (reader.Name)
                                        {
                                            case "DoNotSpy11-Settings":
                                                break;
                                            case "Setting":
                                                var id = reader["ID"];
                                                var enabled = reader["Enabled"];

                                                // Only a Setting with neither attribute is logged as
                                                // invalid. A Setting with Enabled but no ID throws
                                                // below, and that exception is logged, shown and
                                                // rethrown.
                                                if ((id == null) && (enabled == null))
                                                    sw.WriteLine("Invalid Settings XML!");
                                                else
                                                {
                                                    int tweakId = int.Parse(id ?? throw new InvalidOperationException(), CultureInfo.InvariantCulture);
                                                    sw.WriteLine("");
                                                    sw.WriteLine("--- Setting (" + id + ") ---");

                                                    if (GlobalSettings.UseListViewInsteadOfTreeView)
                                                    {
                                                        var itemToHandle = -1;
                                                        for (var i = 0; i < originalLvItems.Count; i++)
                                                        {
                                                            var stringId = int.Parse(originalLvItems[i].Name, CultureInfo.InvariantCulture);
                                                            if (stringId.CompareTo(tweakId) == 0)
                                                            {
                                                                itemToHandle = i;
                                                                break;
                                                            }
                                                        }

                                                        if (itemToHandle >= 0)
                                                        {
                                                            var tweakWasEnabled = originalLvItems[itemToHandle].Checked;
                                                            // Each setting is logged as its previous state
                                                            // followed by the state from the file, both as
                                                            // translated texts.
                                                            sw.WriteLine(tweakWasEnabled
                                                                ? LocalizationService.GetTranslation("Log_Status_WasEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_WasDisabled"));
                                                            sw.WriteLine(enabled == "1"
                                                                ? LocalizationService.GetTranslation("Log_Status_IsEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_IsDisabled"));
                                                            // Any Enabled value other than "1", including a
                                                            // missing attribute, unchecks the item.
                                                            originalLvItems[itemToHandle].Checked = (enabled == "1");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        var itemToHandle = -1;
                                                        for (var i = 0; i < originalTreeNodes.Count; i++)
                                                        {
                                                            var stringId = int.Parse(originalTreeNodes[i].Name, CultureInfo.InvariantCulture);
                                                            if (stringId.CompareTo(tweakId) == 0)
                                                            {
                                                                itemToHandle = i;
                                                                break;
                                                            }
                                                        }

                                                        if (itemToHandle >= 0)
                                                        {
                                                            var tweakWasEnabled = originalTreeNodes[itemToHandle].Checked;
                                                            sw.WriteLine(tweakWasEnabled
                                                                ? LocalizationService.GetTranslation("Log_Status_WasEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_WasDisabled"));
                                                            sw.WriteLine(enabled == "1"
                                                                ? LocalizationService.GetTranslation("Log_Status_IsEnabled")
                                                                : LocalizationService.GetTranslation("Log_Status_IsDisabled"));
                                                            originalTreeNodes[itemToHandle].Checked = (enabled == "1");
                                                        }
                                                    }


                                                }
                                                break;
                                        }
                                    }
                                }
                            }

                            // Flushing and closing here writes the log out before ApplySettings
                            // runs, so the log is complete even if applying throws.
                            sw.WriteLine("************ DONE **********");
                            sw.Flush();
                            sw.Close();

                            if (saveSettings == true)
                            {
                                // ApplySettings receives the same lists by reference, so it works
                                // on the states just loaded.
                                _registryTweakService.ApplySettings(true, ref originalLvItems, ref originalTreeNodes, aI);
                            }
                        }
                    }
                }
                else
                {
                    // Loads the same way as above but without logging: the file is read, matching
                    // entries take the stored check state, and unknown IDs are ignored.
                    if (!File.Exists(xmlPath))
                    {
                        MessageBox.Show("Settings XML not found!", "XML missing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        using (var reader = XmlReader.Create(xmlPath))
                        {
                            while (reader.Read())
                            {
                                if (reader.IsStartElement())
                                {
                                    switch (reader.Name)
                                    {
                                        case "DoNotSpy11-Settings":
                                            break;
                                        case "Setting":
                                            var id = reader["ID"];
                                            var enabled = reader["Enabled"];
                                            if (id != null || enabled != null)
                                            {
                                                var tweakId = int.Parse(id ?? throw new InvalidOperationException(), CultureInfo.InvariantCulture);

                                                if (GlobalSettings.UseListViewInsteadOfTreeView)
                                                {

                                                    var itemToHandle = -1;
                                                    for (var i = 0; i < originalLvItems.Count; i++)
                                                    {
                                                        // An entry whose Name is not an integer throws
                                                        // FormatException, which ends the load with an error
                                                        // box.
                                                        var stringId = int.Parse(originalLvItems[i].Name, CultureInfo.InvariantCulture);

                                                        if (stringId.CompareTo(tweakId) == 0)
                                                        {
                                                            itemToHandle = i;
                                                            break;
                                                        }
                                                    }

                                                    if (itemToHandle >= 0)
                                                    {

                                                        originalLvItems[itemToHandle].Checked = (enabled == "1");

                                                    }
                                                }
                                                else
                                                {

                                                    var itemToHandle = -1;
                                                    for (var i = 0; i < originalTreeNodes.Count; i++)
                                                    {
                                                        var stringId = int.Parse(originalTreeNodes[i].Name, CultureInfo.InvariantCulture);
                                                        if (stringId.CompareTo(tweakId) == 0)
                                                        {
                                                            itemToHandle = i;
                                                            break;
                                                        }
                                                    }

                                                    if (itemToHandle >= 0)
                                                    {

                                                        originalTreeNodes[itemToHandle].Checked = (enabled == "1");

                                                    }
                                                }

                                            }
                                            break;
                                    }
                                }
                            }
                        }

                        // Settings are applied only after the whole file has been read, so
                        // ApplySettings sees every stored state at once.
                        if (saveSettings == true)
                        {
                            _registryTweakService.ApplySettings(true, ref originalLvItems, ref originalTreeNodes, aI);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // The error is shown with its raw message and still rethrown, so the caller must
                // handle it.
                LogService.LogError(ex, "");
                MessageBox.Show(ex.Message);
                throw;
                
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
        }
        /// <summary>
        /// Writes an indented settings file to path, with the assembly version on the root and one
        /// Setting per tweak supported on this machine. Besides ID and Enabled, each element holds
        /// the tweak title in German, English and French, which the readers in this class do not
        /// use. Errors are logged and shown, not rethrown.
        /// </summary>
        public void SaveCurrentSettings(string path, AssemblyInfo aI)
        {
            try
            {
                // Indentation only affects layout, because the readers skip whitespace when
                // looking for start elements.
                var settings = new XmlWriterSettings { Indent = true };

                using (var writer = XmlWriter.Create(path, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("DoNotSpy11-Settings");
                    writer.WriteAttributeString("Version", aI.AssemblyVersion);
                    
                    foreach (var tweak in _registryTweakService.RegistryTweaks)
                    {
                        try
                        {
                            // Tweaks with SupportedOnThisMachine false are left out, so loading
                            // the file never changes their items.
                            if (tweak.SupportedOnThisMachine)
                            {
                                var id = tweak.Id;
                                writer.WriteStartElement("Setting");
                                // Titles come from resource keys made of "Tweak_Title_" plus the
                                // id, for example "Tweak_Title_12", looked up in each of the three
                                // cultures.
                                writer.WriteAttributeString("German", LocalizationService.GetTranslation("Tweak_Title_" + id.ToString(CultureInfo.InvariantCulture), new CultureInfo("de")));
                                writer.WriteAttributeString("English", LocalizationService.GetTranslation("Tweak_Title_" + id.ToString(CultureInfo.InvariantCulture), new CultureInfo("en")));
                                writer.WriteAttributeString("French", LocalizationService.GetTranslation("Tweak_Title_" + id.ToString(CultureInfo.InvariantCulture), new CultureInfo("fr")));
                                writer.WriteAttributeString("ID", id.ToString(CultureInfo.InvariantCulture));
                                // Enabled is written as "1" or "0", the only values the readers
                                // compare against.
                                writer.WriteAttributeString("Enabled", tweak.TweakEnabled ? "1" : "0");
                                writer.WriteEndElement();
                            }
                        }
                        catch (Exception ex)
                        {
                            // When a failure follows WriteStartElement, this closes the open
                            // Setting element so that the following elements stay children of the
                            // root.
                            writer.WriteEndElement();
                            LogService.LogError(ex, "");
                        }

                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();

                    writer.Flush();
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                MessageBox.Show(ex.Message);
            }
        }
    }

}

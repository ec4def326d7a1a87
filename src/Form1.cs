using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DoNotSpy11.@global;
using DoNotSpy11.Model;
using DoNotSpy11.Repository;
using DoNotSpy11.Service;
using static DoNotSpy11.@global.Sys;

namespace DoNotSpy11
{
    /// <summary>
    /// The main window: lists the tweaks that fit this machine, grouped by category, and applies
    /// the checked ones.
    /// </summary>
    public partial class Form1 : Form
    {
        public static LicenseManager Licman = new LicenseManager();

        /// <summary>
        /// The tweak catalogue beside the program, one tweak a line.
        /// </summary>
        private const string TweakCatalogue = "Tweaks.txt";

        private readonly RegistryTweakRepository _registryTweakRepository;
        private readonly RegistryTweakService _registryTweakService;
        private readonly RestorePointService _restorePointService;
        private readonly XmlSettingsService _xmlSettingsService;
        private List<ListViewItem> originalLvItems = new List<ListViewItem>();
        private List<TreeNode> originalTreeNodes = new List<TreeNode>();
        private TreeView _treeView;
        private bool _showingSettingComparision;

        /// <summary>
        /// Checks that the files the program loads from its own folder are there, and tells the
        /// user which are missing.
        /// </summary>
        public static bool CheckForAllRequiredFiles()
        {
            var missingFiles = new[] { TweakCatalogue, "Newtonsoft.Json.dll" }
                .Where(file => !File.Exists(Path.Combine(Application.StartupPath, file))).ToList();
            if (missingFiles.Count == 0)
            {
                return true;
            }

            MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_FilesMissing") + Environment.NewLine + string.Join(Environment.NewLine, missingFiles),
                LocalizationService.GetTranslation("Msg_Title_FilesMissing"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        public Form1(string[] args)
        {
            InitializeComponent();
            try
            {
                Licman.QuickLicenseCheck();
                _restorePointService = new RestorePointService();
                _registryTweakRepository = new RegistryTweakRepository(SysInfo.Info.Os, false,
                    File.ReadAllLines(Path.Combine(Application.StartupPath, TweakCatalogue)), null);
                _registryTweakService = new RegistryTweakService(_registryTweakRepository, _restorePointService);
                _xmlSettingsService = new XmlSettingsService(_registryTweakService);
                FillListView();
                SetTexts();
                ApplySettingsFromCommandLine(args);
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                throw;
            }
        }

        /// <summary>
        /// "/SilentXmlApply file.xml" applies a settings file without a window;
        /// "/SilentXmlApplyDoLog file.xml" does the same and writes log.txt.
        /// </summary>
        private void ApplySettingsFromCommandLine(string[] args)
        {
            for (var i = 0; i < args.Length - 1; i++)
            {
                var parameterSilentXmlApplyDoLog = args[i].Equals("/SilentXmlApplyDoLog", StringComparison.OrdinalIgnoreCase);
                if (parameterSilentXmlApplyDoLog || args[i].Equals("/SilentXmlApply", StringComparison.OrdinalIgnoreCase))
                {
                    // A successful silent apply ends the process; returning here means the file was missing.
                    _xmlSettingsService.LoadAndApplySettingsFromXml(parameterSilentXmlApplyDoLog, true, args[i + 1],
                        ref originalLvItems, ref originalTreeNodes, new AssemblyInfo());
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Fills the list with one group per category and one item per tweak supported on this
        /// machine.
        /// </summary>
        private void FillListView()
        {
            lvTweaks.Items.Clear();
            lvTweaks.Groups.Clear();
            originalLvItems.Clear();
            foreach (Category category in Enum.GetValues(typeof(Category)))
            {
                var tweaks = _registryTweakRepository.GetRegistryTweaksWithCategory(_registryTweakService.RegistryTweaks, category)
                    .Where(tweak => tweak.SupportedOnThisMachine).ToList();
                if (tweaks.Count == 0)
                {
                    continue;
                }

                var group = new ListViewGroup(category.ToString(), category.ToString());
                lvTweaks.Groups.Add(group);
                foreach (var tweak in tweaks)
                {
                    var item = new ListViewItem(tweak.Title, group)
                    {
                        Name = tweak.Id.ToString(CultureInfo.InvariantCulture),
                        ToolTipText = tweak.Text,
                        Checked = tweak.TweakEnabled
                    };
                    lvTweaks.Items.Add(item);
                    originalLvItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Sets the window's texts, the group headers and the items' titles and tool tips in the
        /// current language.
        /// </summary>
        private void SetTexts()
        {
            Text = GlobalSettings.ProductNameRegistry + " " + new AssemblyInfo().AssemblyVersion +
                   (Licman.LicenseIsPro ? " - " + Licman.GetUserNameFromRegistry() : "");
            fileToolStripMenuItem.Text = LocalizationService.GetTranslation("Menu_File");
            loadSettingsToolStripMenuItem.Text = LocalizationService.GetTranslation("Menu_File_LoadSettings");
            createRestorePointToolStripMenuItem.Text = LocalizationService.GetTranslation("Menu_File_CreateRestorePoint");
            languageToolStripMenuItem.Text = LocalizationService.GetTranslation("Menu_Language");
            checkForUpdatesToolStripMenuItem.Text = LocalizationService.GetTranslation("Menu_About_CheckForUpdates");
            btnApply.Text = LocalizationService.GetTranslation("Button_Apply");
            foreach (ListViewGroup group in lvTweaks.Groups)
            {
                group.Header = LocalizationService.GetTranslation("Category_" + group.Name);
            }

            foreach (var item in originalLvItems)
            {
                var tweak = _registryTweakService.GetRegistryTweakById(int.Parse(item.Name, CultureInfo.InvariantCulture));
                item.Text = tweak.Title;
                item.ToolTipText = tweak.Text;
            }
        }

        /// <summary>
        /// Once the window shows: the online steps when there is a connection, and the comparison
        /// with the saved settings file.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            try
            {
                var online = IsInternetAvailable();
                if (online)
                {
                    var licenseWasPro = Licman.LicenseIsPro;
                    Licman.FullLicenseCheck();
                    if (Licman.LicenseIsPro != licenseWasPro)
                    {
                        _registryTweakService.PrepareAndGetRegistryTweaks();
                        FillListView();
                    }

                    SetTexts();
                }

                _xmlSettingsService.UseXmlToShowChangedSettings(false, ref lvTweaks, ref _treeView, ref _showingSettingComparision);

                if (online)
                {
                    if (!Licman.LicenseIsPro)
                    {
                        new NagFrm().Load();
                    }

                    new FrmUpdate(this, false);
                }
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void BtnApply_Click(object sender, EventArgs e)
        {
            try
            {
                _registryTweakService.ApplySettings(false, ref originalLvItems, ref originalTreeNodes, new AssemblyInfo());
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void CreateRestorePointToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                _restorePointService.RestorePoint(true);
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }

        private void LoadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    _xmlSettingsService.LoadAndApplySettingsFromXml(false, false, openFileDialog1.FileName,
                        ref originalLvItems, ref originalTreeNodes, new AssemblyInfo());
                }
            }
            catch (Exception ex)
            {
                // XmlSettingsService has already shown the error.
                LogService.LogError(ex);
            }
        }

        private void CheckForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                new FrmUpdate(this, true).ShowDialog();
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Switches the language as Program.cs sets it at start, then sets all texts anew.
        /// </summary>
        private void LanguageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var culture = new CultureInfo((string)((ToolStripMenuItem)sender).Tag);
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
                Application.CurrentCulture = culture;
                _registryTweakService.GetRegistryTweaksWithDifferentLanguage();
                SetTexts();
            }
            catch (Exception ex)
            {
                LogService.LogError(ex);
                MessageBox.Show(ex.Message);
            }
        }
    }
}

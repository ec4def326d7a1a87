using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace DoNotSpy11
{
    public partial class FrmUpdate
    {
        public FrmUpdate(Form1 frm, bool manual)
        {
            InitializeComponent();
            _doNotSpy11Updater = new Updater(frm, this, Thread.CurrentThread.CurrentUICulture.ToString().StartsWith("de", StringComparison.InvariantCulture))
            {
                ManualUpdateSearch = manual
            };
            pbProgress.Maximum = 100;
        }

        private bool _usingLatestVersion = true;

        public void OutputLine(string text)
        {
            txtOutput.AppendText(
                $"{DateTime.Now.ToString(CultureInfo.InvariantCulture)}: {text}{Environment.NewLine}");
        }

        public static byte[] ReadFully(System.IO.Stream input)
        {
            if (input == null)
            {
                var exc = new ArgumentNullException("input");
                Service.LogService.LogError(exc);
                throw exc;
            }
            using (var ms = new System.IO.MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        private void FrmUpdate_Load(object sender, EventArgs e)
        {
            try
            {
                Text = Service.LocalizationService.GetTranslation("Menu_About_CheckForUpdates");
                btnClose.Text = Service.LocalizationService.GetTranslation("Menu_File_Exit");
                _downloadUrl = _doNotSpy11Updater.GetUpdateUrl(ref _canDownload);
                var updateIsAvailable = _doNotSpy11Updater.UpdateIsAvailable();
                if (_canDownload && _doNotSpy11Updater.MayAutomaticallyDownloadAndUpdate)
                {
                    btnDownload.Text = Service.LocalizationService.GetTranslation("Button_DL_DownloadInstall");
                }
                else
                {
                    btnDownload.Text = Service.LocalizationService.GetTranslation("Button_DL_DownloadWebsite");
                }
                if (updateIsAvailable)
                {
                    txtOutput.AppendText(
                        Service.LocalizationService.GetTranslation("Msg_Title_UpdateAvailableOnWebsite") +
                        Environment.NewLine);
                    txtOutput.AppendText(Environment.NewLine + _doNotSpy11Updater.GetChangelog() + Environment.NewLine);
                    _usingLatestVersion = false;
                    btnDownload.Enabled = true;
                    btnDownload.Select();
                }
                else
                {
                    txtOutput.AppendText(
                        Service.LocalizationService.GetTranslation("Msg_Text_UsingLatestVersion") +
                        Environment.NewLine);
                    _usingLatestVersion = true;
                    btnClose.Select();
                }
            }
            catch (Exception exception)
            {
                OutputLine("Error: " + exception.Message);
            }
        }

        internal void SetProgress(int progress)
        {
            pbProgress.Value = progress;
        }

        private void BtnDownload_Click(object sender, EventArgs e)
        {
            try
            {
                if (_usingLatestVersion)
                {
                    Close();
                    return;
                }

                if (_canDownload && _doNotSpy11Updater.MayAutomaticallyDownloadAndUpdate)
                {
                    _doNotSpy11Updater.DownloadUpdateExecutable(_downloadUrl);
                }
                else
                {
                    _doNotSpy11Updater.GetLatestVersionFromWebsite();
                    Close();
                }
            }
            catch (Exception exception)
            {
                OutputLine("Error: " + exception.Message);
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FrmUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }
}

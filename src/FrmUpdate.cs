/*
 * Declares the update dialog's layout and state. The download button is disabled here and is
 * enabled only when the load handler finds an update.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace DoNotSpy11
{
    public partial class FrmUpdate : Form
    {
        private readonly Updater _doNotSpy11Updater;
        private string _downloadUrl;
        /// <summary>
        /// Filled by reference through GetUpdateUrl. Together with
        /// MayAutomaticallyDownloadAndUpdate it chooses between installing directly and opening the
        /// website.
        /// </summary>
        private bool _canDownload;

        private IContainer components = null;
        private Button btnDownload;
        private Button btnClose;
        private TextBox txtOutput;
        private ProgressBar pbProgress;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmUpdate));
            this.btnDownload = new Button();
            this.btnClose = new Button();
            this.txtOutput = new TextBox();
            this.pbProgress = new ProgressBar();
            this.SuspendLayout();
            // 
            // btnDownload
            // 
            this.btnDownload.Enabled = false;
            this.btnDownload.Location = new System.Drawing.Point(12, 278);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(394, 27);
            this.btnDownload.TabIndex = 2;
            this.btnDownload.Text = "Download and Install Update";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new EventHandler(this.BtnDownload_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(412, 278);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(99, 27);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.BtnClose_Click);
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(12, 59);
            this.txtOutput.Multiline = true;
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.ReadOnly = true;
            this.txtOutput.ScrollBars = ScrollBars.Vertical;
            this.txtOutput.Size = new System.Drawing.Size(499, 213);
            this.txtOutput.TabIndex = 1;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(12, 24);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(499, 29);
            this.pbProgress.TabIndex = 0;
            // 
            // FrmUpdate
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(523, 316);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnDownload);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmUpdate";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Search for Updates";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.FrmUpdate_FormClosing);
            this.Load += new EventHandler(this.FrmUpdate_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

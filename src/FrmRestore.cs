/*
 * Shows a small window with a looping progress bar while a system restore point is created on a
 * worker thread. Loading the form starts timer1, which cycles the bar, and timer2, whose first
 * tick starts the worker and then disables itself. The worker sets _mayEnd and then posts a Close
 * to the UI thread through BeginInvoke. The closing handler keeps pumping messages until _mayEnd
 * is set, so the window stays open until the restore call has returned.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DoNotSpy11.Service;

namespace DoNotSpy11
{
    public partial class FrmRestore : Form
    {
        /// <summary>
        /// Set by the worker thread once the restore call has returned, whether or not it
        /// succeeded; FrmRestore_FormClosing waits for it.
        /// </summary>
        private bool _mayEnd;

        public FrmRestore()
        {
            InitializeComponent();
            CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Only starts the timer; Timer1_Tick does the stepping.
        /// </summary>
        private void AnimateProgressBar()
        {
            timer1.Enabled = true;
        }

        private void FrmRestore_Load(object sender, EventArgs e)
        {
            try
            {
                Text = LocalizationService.GetTranslation("Form_Restore_Title");
                label1.Text = LocalizationService.GetTranslation("Form_Restore_Label1_Text");
                progressBar1.Maximum = 100;
                AnimateProgressBar();
                // The restore work is not started here but on timer2's first tick, after Load has
                // returned.
                timer2.Enabled = true;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                throw;
            }
        }

        /// <summary>
        /// Runs on the worker thread started by Timer2_Tick. StartRestore opens a checkpoint and
        /// fills seqNum, and on success EndRestore closes that same sequence number. On both paths
        /// _mayEnd is set before the Close is posted, so the closing handler lets the form go.
        /// </summary>
        private void CreateRestorePoint()
        {
            try
            {
                long seqNum = 0;
                SysRestore.RestoreType restoreType = SysRestore.RestoreType.Checkpoint;
                int intReturnCode = SysRestore.StartRestore("DoNotSpy11 - Backup", restoreType, ref seqNum);
                if (intReturnCode != SysRestore.ERROR_SUCCESS)
                {
                    // A non-zero return code is a Win32 error code, and Win32Exception turns it
                    // into its system message text.
                    MessageBox.Show((new Win32Exception(intReturnCode)).Message);
                    _mayEnd = true;
                    // BeginInvoke queues the lambda on the UI thread that owns the form, so
                    // stopping the timer and closing run there rather than on this worker.
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        timer1.Enabled = false;
                        Close();
                    }));
                }
                else
                {
                    SysRestore.EndRestore(seqNum);
                    _mayEnd = true;
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        timer1.Enabled = false;
                        Close();
                    }));
                }
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                throw;
            }
        }

        /// <summary>
        /// Example: with Maximum 100, a Value of 100 fails the test 101 &lt;= 100, so the bar
        /// restarts at 0 and steps to 1. The bar thus cycles through 1..100 and never exceeds
        /// Maximum.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (progressBar1.Value + 1 <= progressBar1.Maximum)
                {
                    progressBar1.Value++;
                }
                else
                {
                    progressBar1.Value = 0;
                    progressBar1.Value++;
                }
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                throw;
            }
        }

        private void Timer2_Tick(object sender, EventArgs e)
        {
            try
            {
                // Every tick would start another thread, which is why timer2 is disabled right
                // after the first start.
                var t = new Thread(CreateRestorePoint);
                t.Start();
                timer2.Enabled = false;
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                throw;
            }
        }

        private void FrmRestore_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // When the worker has not finished, the loop keeps processing messages, including
                // the Close the worker posts, until _mayEnd turns true.
                if (!_mayEnd)
                {
                    while (true)
                    {
                        Application.DoEvents();
                        if (_mayEnd)
                            break;
                    }
                    Close();
                }
            }
            catch (Exception exception)
            {
                LogService.LogError(exception);
                throw;
            }
        }
    }
}

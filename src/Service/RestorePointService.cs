/*
 * Asks the user whether to create a system restore point, and offers to turn System Restore on
 * first when it is off. Two session flags record whether a point was created or declined; once
 * either is set, later calls that are not manually triggered return true without prompting. The
 * return value is false only when the user cancels, or when enabling System Restore does not
 * return 0.
 */
using System;
using System.Windows.Forms;

namespace DoNotSpy11.Service
{
    class RestorePointService
    {
        /// <summary>
        /// Set when the user answers No. Together with the other flag, it stops later automatic
        /// prompts.
        /// </summary>
        private bool _restorePointalreadyDeniedThisSession;
        private bool _restorePointCreatedThisSession;
        public bool RestorePoint(bool manuallyTriggered)
        {
            try
            {
                var returnValue = false;
                if ((!_restorePointCreatedThisSession && !_restorePointalreadyDeniedThisSession) || manuallyTriggered)
                {
                    if (SysRestore.SystemRestoreIsEnabled())
                    {
                        // True is returned whichever answer is given to this Yes/No question.
                        returnValue = true;
                        switch (MessageBox.Show(LocalizationService.GetTranslation("Msg_Text_RestoreQuestion"),
                                                    LocalizationService.GetTranslation("Msg_Title_RestoreQuestion"), MessageBoxButtons.YesNo))
                        {
                            case DialogResult.Yes:
                                var frmRestore = new FrmRestore();
                                frmRestore.ShowDialog();
                                frmRestore.Dispose();
                                _restorePointCreatedThisSession = true;
                                break;
                            case DialogResult.No:
                                _restorePointalreadyDeniedThisSession = true;
                                break;
                        }
                    }
                    else
                    {
                        switch (
                            MessageBox.Show(
                                LocalizationService.GetTranslation("Msg_Text_RestoreDisabled").Replace("(newline)", Environment.NewLine),
                                LocalizationService.GetTranslation("Msg_Title_RestoreDisabled"),
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning))
                        {
                            case DialogResult.Cancel:
                                break;
                            case DialogResult.Yes:
                                // After enabling succeeds, the method calls itself with
                                // manuallyTriggered false, so the restore question is asked unless
                                // a session flag is already set.
                                if (SysRestore.EnableSystemRestore() == 0)
                                {
                                    return RestorePoint(false);
                                }
                                break;
                            // No goes on without a restore point and marks it declined for the
                            // session. Cancel falls through with false.
                            case DialogResult.No:
                                returnValue = true;
                                _restorePointalreadyDeniedThisSession = true;
                                break;

                        }
                    }
                }
                else
                {
                    returnValue = true;
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                LogService.LogError(ex, "");
                throw;
            }
        }


    }
}

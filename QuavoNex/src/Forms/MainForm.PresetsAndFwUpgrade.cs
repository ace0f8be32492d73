/*
 * Handles the MainForm buttons for channel and preset name files, single preset names and firmware
 * upgrade packages. Name-file loads and saves go through file dialogs and the device object; the
 * channel-name save and load run as background reads or writes through IChMemManager, with a
 * completion handler subscribed and a status started by BkgActivityStart before each call. The
 * name features are gated by _isChPrsNamesEnabled. For an upgrade, Browse opens the package,
 * checks it against this device's ID and serial, shows its info and warnings, and only then
 * enables Start. Start confirms with the user, compares versions and checks the bootloader, then
 * either upgrades now or resets into bootloader mode.
 */
using System;
using System.Windows.Forms;
using QuavoNex.Classes;
using SeldeVo;
using SeldeVo.MCR42;

namespace QuavoNex.Forms
{
    public partial class MainForm : Form
    {
        #region Norberio_MCR42_Updater: channels and presets names handlers

        /// <summary>
        /// Loads preset names from a .wdc file into the device object. Any SystemException from the
        /// load is shown with its message plus a hint to check the file. Nothing happens if the
        /// dialog is cancelled.
        /// </summary>
        private void btnLoadPrsNames_Click(object sender, EventArgs e)
        {
            if (_isChPrsNamesEnabled)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Norberio device configuration file (*.wdc)|*.wdc";
                dlg.Multiselect = false;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        _device.LoadPresetFile(dlg.FileName);

                        MessageBox.Show(this, "Preset names loaded.", Global.MSG_BOX_TITLE,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    catch (SystemException ex)
                    {
                        string msg = ex.Message + "\n";
                        msg += "Please verify configuration file.";

                        MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                ShowNoChPrsNamesEnabled();
            }
        }

        private void btnSaveChNames_Click(object sender, EventArgs e)
        {
            if (_isChPrsNamesEnabled)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Norberio device configuration file (*.wdc)|*.wdc";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Kept in a field because the read below runs in the background and this
                    // method returns before it ends; the path itself is not written to here.
                    _chNamesWrFile = dlg.FileName;

                    IChMemManager memMgr = (IChMemManager)_device;
                    // Subscribed before the read is started so its completion can reach the
                    // handler.
                    memMgr.RdDone += new ActivityDoneEventHandler(ChMemMgrRdDoneHandler);

                    // Start background process for reading selected expanders names.
                    BkgActivityStart(Status.ReadingDevChNameExpMem, 100);
                    // Reads the expander channel names from the device; the UI status was set just
                    // above, so the read runs with the background activity already shown.
                    memMgr.ReadChNamesExp();
                }
            }
            else
            {
                ShowNoChPrsNamesEnabled();
            }
        }

        private void btnLoadChNames_Click(object sender, EventArgs e)
        {
            if (_isChPrsNamesEnabled)
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Norberio device configuration file (*.wdc)|*.wdc";
                dlg.Multiselect = false;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // If the file does not fit this device, the catch below also lists the
                        // expanders enabled on it, so the user can compare them with the file.
                        _device.LoadChNameFile(dlg.FileName);

                        IChMemManager memMgr = (IChMemManager)_device;
                        // Hooked up before the write starts, as with the read in the save handler.
                        memMgr.WrDone += new ActivityDoneEventHandler(ChMemMgrWrDoneHandler);

                        // Start background process for writing selected expanders names.
                        BkgActivityStart(Status.WritingDevChNameExpMem, 100);
                        // Writes the manager's current ChMem.ChNamesExp back to the device after
                        // the file has been loaded into the device object.
                        memMgr.WriteChNamesExp(memMgr.ChMem.ChNamesExp);
                    }
                    catch (SystemException ex)
                    {
                        string msg = ex.Message + "\n\n";
                        msg += "Enabled expander on this device are:\n";

                        // Lists only the entries of AvailableNr for which IsNrEnabled returns
                        // true, one indented line each, named through the static GetNrName.
                        foreach (WDevice.Nr nr in _device.AvailableNr)
                        {
                            if (_device.IsNrEnabled(nr.NrIndex))
                            {
                                msg += "  - " + WDevice.GetNrName(nr.NrIndex) + "\n";
                            }
                        }
                        msg += "\n";
                        msg += "Please verify configuration file.";

                        MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                ShowNoChPrsNamesEnabled();
            }
        }

        /// <summary>
        /// Shown by all three name-file handlers when _isChPrsNamesEnabled is false.
        /// </summary>
        private void ShowNoChPrsNamesEnabled()
        {
            string msg = "This MCR42 FW version doesn't support this feature.\n";
            msg += "Please upgrade to v3.0-rc4 or greater.";

            MessageBox.Show(this, msg, Global.MSG_BOX_TITLE,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void btnWritePrs1Name_Click(object sender, EventArgs e)
        {
            // The three preset buttons map to zero-based indexes 0, 1 and 2.
            WritePresetName(0, txtPrs1Name.Text);
        }

        private void btnWritePrs2Name_Click(object sender, EventArgs e)
        {
            WritePresetName(1, txtPrs2Name.Text);
        }

        private void btnWritePrs3Name_Click(object sender, EventArgs e)
        {
            WritePresetName(2, txtPrs3Name.Text);
        }

        private void WritePresetName(int index, string name)
        {
            // With no device or with the feature off, the write is silently skipped, unlike the
            // file handlers, which show a warning.
            if (_device != null && _isChPrsNamesEnabled)
            {
                _device.SendCmd_WritePresetName(index, name);
            }
        }

        #endregion


        #region Norberio_MCR42_Updater: FW upgrade

        #region FW upgrade procedure.

        private void ResetFwUpgrade()
        {
            // Reset FW upgrade interface
            txtFwUpgradeHexFile.Text = "";
            lblFwVerValue.Text = "";
            lblFwDateValue.Text = "";
            lblFwDescrValue.Text = "";
            lvwUpgradeWarning.Items.Clear();
        }

        /// <summary>
        /// Start is disabled whichever value is passed; only a successful browse enables it again.
        /// </summary>
        private void EnableFwUpgradePanel(bool enabled)
        {
            btnFwUpgradeBrowse.Enabled = enabled;
            btnFWUpgradeStart.Enabled = false;
        }

        private void btnFwUpgradeBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Norberio upgrade pkg file (*.upf)|*.upf";
            dlg.Multiselect = false;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Cursor = Cursors.WaitCursor;
                txtFwUpgradeHexFile.Text = dlg.FileName;
                // Start stays disabled until the new package both opens and passes verification,
                // so a failed selection leaves it off.
                btnFWUpgradeStart.Enabled = false;

                if (_fwUpgradePkg != null)
                {
                    _fwUpgradePkg = null;
                }

                // A new package object is made for each selection, so nothing from an earlier file
                // carries over.
                _fwUpgradePkg = new FwUpgradePkg();

                try
                {
                    lblFwVerValue.Text = "";
                    lblFwDateValue.Text = "";
                    lblFwDescrValue.Text = "";
                    // Info fields are cleared before opening, so a failure leaves them blank
                    // rather than showing the previous package.
                    lvwUpgradeWarning.Items.Clear();

                    _fwUpgradePkg.Open(dlg.FileName);
                }
                catch (SystemException ex)
                {
                    Cursor = Cursors.Default;

                    // The package's files are removed before the early return; the wait cursor was
                    // already restored above.
                    _fwUpgradePkg.RemoveAllFiles();

                    string msg = "Error occurred reading selected file.\n";
                    msg += ex.Message;

                    MessageBox.Show(this, msg, Global.MSG_BOX_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                try
                {
                    // Checks the opened package against this device's ID and serial. A failure is
                    // shown as a warning rather than an error and ends the browse with Start still
                    // disabled.
                    _fwUpgradePkg.Verify(_device.DeviceID, _device.Serial);
                }
                catch (SystemException ex)
                {
                    Cursor = Cursors.Default;

                    _fwUpgradePkg.RemoveAllFiles();

                    string msg = "Error occurred verifying selected file.\n";
                    msg += ex.Message;

                    MessageBox.Show(this, msg, Global.MSG_BOX_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return;
                }

                Cursor = Cursors.Default;

                lblFwVerValue.Text = "v" + _fwUpgradePkg.FwInfo.Version.ToString();
                lblFwDateValue.Text = _fwUpgradePkg.FwInfo.Date;
                lblFwDescrValue.Text = _fwUpgradePkg.FwInfo.Descr;

                // Every warning from the package's RunningTargetRule becomes one list row using
                // image index 0.
                foreach (string msg in _fwUpgradePkg.RunningTargetRule.WarningMsg)
                {
                    ListViewItem item = new ListViewItem(msg, 0);
                    lvwUpgradeWarning.Items.Add(item);
                }

                btnFWUpgradeStart.Enabled = true;
            }
        }

        private void lvwUpgradeWarning_Resize(object sender, EventArgs e)
        {
            // Keeps the single column 6 pixels narrower than the list as it resizes.
            chWarning.Width = lvwUpgradeWarning.Width - 6;
        }

        private void btnFWUpgradeStart_Click(object sender, EventArgs e)
        {
            string s = "Are you sure to start FW upgrade?";

            if (MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Verify if version is the same or previous.
            if (_device.AppVer != null)
            {
                // Zero means same version. A positive result means the device's version is higher
                // than the package's, so this is a downgrade. A negative result is an upgrade and
                // goes on without a further prompt.
                int res = _device.AppVer.CompareTo(_fwUpgradePkg.FwInfo.Version);
                if (res == 0)
                {
                    s = "Device has the same FW version contained in upgrade package file.\n";
                    s += "Continue?";

                    if (MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                       return;
                }
                else if (res > 0)
                {
                    s = string.Format("Package file contains FW version v{0}\n", _fwUpgradePkg.FwInfo.Version.ToString());
                    s += string.Format("older than the one currently loaded v{0}.\n", _device.AppVer.ToString());
                    s += "\n";
                    s += "You are downgrading FW. Continue?";

                    if (MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        return;
                }
            }

            // Checked after the version prompts: without bootloader support the upgrade ends with
            // a warning.
            if (!_device.BootloaderSupported)
            {
                s = "Connected device does not support bootloader.\n";
                s += "\n";
                s += "Can't continue with FW upgrade.";

                MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (!_device.BootloaderRunning)
            {
                s = "Device is in not bootloader mode.\n";
                s += "\n";
                s += "Press Yes to reset device and go to bootloader mode.\n";
                s += "Press No to cancel operation.\n";

                if (MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The upgrade is not started here; the flag is set before the reset is sent.
                    // FwUpgradeStart is called directly only when the bootloader is already
                    // running.
                    _startUpgrade = true;
                    SendReset(true);
                }
            }
            else FwUpgradeStart();
        }

        #endregion

        #endregion

        /// <summary>
        /// Releases the designer's component container when disposing, then lets the base form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

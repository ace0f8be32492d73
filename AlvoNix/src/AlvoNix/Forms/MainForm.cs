/*
 * Connects to a device over serial or Ethernet, shows what it reports about itself, and upgrades
 * its firmware from a package file. Each connection creates a new sender and device object. Their
 * events arrive on other threads, get marshalled to the UI thread, and are dropped when they come
 * from an earlier connection. Reads queued on connect fill the device list, and a package must
 * then be opened and verified against those reads before Start is enabled. If the bootloader is
 * not running, the upgrade goes reset → WHO request → WHO reply with the bootloader running →
 * FwUpgradeStart, and _startUpgrade carries the intent across those replies. Disconnect clears
 * this state, and window layout and connection choices are restored on load and saved on close.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Norberio.DevComm;
using SeldeVo;
using SeldeVo.MTK952;
using QuavoNex.Classes;
using AlvoNix.Classes;

namespace AlvoNix.Forms
{
    /// <summary>
    /// Main window: connects to an MTK952, shows its identity and versions, upgrades its firmware
    /// from a .upf package and lists the device's log messages below the splitter.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Holds the window bounds, maximized flag, splitter position and last connection choices.
        /// They are read in Load and written back in FormClosing.
        /// </summary>
        private Settings _settings;
        /// <summary>
        /// One instance lives for the whole form. It is reopened by Connect and closed by
        /// Disconnect, and it also gives the driver versions shown in About.
        /// </summary>
        private CommMgr _commMgr;
        /// <summary>
        /// _sender and _device are null while disconnected. The event handlers compare their sender
        /// against these fields, so events from an older connection are ignored.
        /// </summary>
        private NETv2Sender _sender;
        private MTK952 _device;
        /// <summary>
        /// Replaced on each browse. Start is enabled only after it has been opened and verified, so
        /// the upgrade code can rely on it.
        /// </summary>
        private FwUpgradePkg _fwUpgradePkg;
        /// <summary>
        /// Set when the device was reset into the bootloader to upgrade; the WHO reply that shows
        /// the bootloader running starts the upgrade.
        /// </summary>
        private bool _startUpgrade;

        public MainForm()
        {
            InitializeComponent();
            _settings = new Settings();
            _commMgr = new CommMgr();
            // Starts with the controls disabled and the list showing "not connected".
            EnableDevice(false);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            Size = _settings.MainFormSize;
            Location = _settings.MainFormLocation;
            if (_settings.MainFormMaximized)
            {
                WindowState = FormWindowState.Maximized;
            }
            // Applied after any maximize, so the distance is measured against the final window
            // size.
            splitMain.SplitterDistance = _settings.SplitterMain;
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The link is closed before the settings are saved.
            Disconnect();

            // Size and position are kept from the normal state, so a maximized window comes back
            // maximized over the same restored bounds.
            if (WindowState == FormWindowState.Normal)
            {
                _settings.MainFormSize = Size;
                _settings.MainFormLocation = Location;
            }
            _settings.MainFormMaximized = WindowState == FormWindowState.Maximized;
            _settings.SplitterMain = splitMain.SplitterDistance;
            _settings.Save();
        }

        #region Connection

        /// <summary>
        /// The dialog is pre-filled from the saved choices, and the settings change only on OK. The
        /// old connection is dropped before the new port opens.
        /// </summary>
        private void mnuFileConnect_Click(object sender, EventArgs e)
        {
            ConnectionForm dlg = new ConnectionForm();
            dlg.CommMgr = _commMgr;
            dlg.ComIndex = _settings.COMIndex;
            dlg.IP = _settings.IP;
            // The saved int is cast back to the dialog's device enum, and it is written back as an
            // int on OK.
            dlg.Device = (WDevice.Device)_settings.Device;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                _settings.COMIndex = dlg.ComIndex;
                _settings.IP = dlg.IP;
                _settings.Device = (int)dlg.Device;

                Disconnect();
                Connect(dlg.CommPort);
            }
        }

        private void mnuFileDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
            Log("Disconnected.");
        }

        private void Connect(CommMgr.CommPort port)
        {
            _commMgr.ComIndex = _settings.COMIndex;
            _commMgr.IP = _settings.IP;
            // The IP port is set whatever port kind is chosen, so CommMgr always has a complete
            // configuration.
            _commMgr.IpPort = Global.MTK952_IP_PORT;

            try
            {
                _commMgr.Open(port);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Can't connect to the device.\n" + ex.Message, Global.MSG_BOX_TITLE,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On failure the form stays disconnected, because the menu path already called
                // Disconnect.
                return;
            }

            // The sender subscribes to the opened CommMgr, whose Close drops its subscribers, so
            // every connection gets a new sender and device.
            _sender = new NETv2Sender(_commMgr);
            _sender.Timeout += new EventHandler(OnSender_Timeout);
            _device = new MTK952(_sender);
            _device.DataChanged += new WBMsgResponseEventHandler(OnDevice_DataChanged);
            _device.ErrorResponse += new WBMsgResponseEventHandler(OnDevice_ErrorResponse);
            _device.LogMessage += new LogMsgEventHandler(OnDevice_LogMessage);
            _device.Activity += new ActivityEventHandler(OnDevice_Activity);
            ((IUpgradable)_device).Done += new ActivityDoneEventHandler(OnDevice_FwUpgradeDone);

            // PortName reads the port kind from the opened CommMgr, so the log names the link that
            // was actually opened.
            Log("Connected to " + PortName() + ".");
            EnableDevice(true);
            // Only queues requests. The answers come later through DataChanged, which redraws the
            // device list each time.
            ReadDevice();
        }

        private void Disconnect()
        {
            // The link is closed first and the fields are nulled after. Events still in flight
            // then fail the sender checks. Clearing _startUpgrade stops a late WHO reply from
            // starting an upgrade.
            _commMgr.Close();
            _device = null;
            _sender = null;
            _startUpgrade = false;
            EnableDevice(false);
        }

        private void ReadDevice()
        {
            // The requests are queued one after another without waiting. Until a reply arrives,
            // its row shows "?".
            _device.SendCmd_ReadID();
            _device.SendCmd_ReadSerial();
            _device.SendCmd_ReadAppVer();
            _device.SendCmd_ReadBlVer();
            _device.SendCmd_ReadWho();
            // MTK952 decodes VERSIONS replies but has no request for them, so it goes out here.
            _sender.SendByMe(WBMsg.Create(WBMsg.CMD.VERSIONS, 0x00, null));
        }

        private string PortName()
        {
            // A serial port shows as "COM" plus the index, so index 3 gives "COM3". Ethernet shows
            // IP:port.
            return _commMgr.Port == CommMgr.CommPort.Ethernet ? _commMgr.IP + ":" + _commMgr.IpPort : "COM" + _commMgr.ComIndex;
        }

        private void EnableDevice(bool connected)
        {
            mnuFileDisconnect.Enabled = connected;
            btnFwUpgradeBrowse.Enabled = connected;
            // Start is disabled on every call, because ResetFwUpgrade clears the chosen file. A
            // new browse is needed after connecting, after an upgrade ends, or after a failure.
            btnFWUpgradeStart.Enabled = false;
            ResetFwUpgrade();
            ShowDevice();
        }

        private void ShowDevice()
        {
            // The list is rebuilt from scratch on each call, so it always matches the device
            // object's current properties.
            lvwDevice.Items.Clear();
            if (_device == null)
            {
                AddInfo("Connection", "not connected");
                return;
            }

            WDevice.ID id = _device.DeviceID;
            AddInfo("Connection", PortName());
            // The identity may not have been read yet, so id can be null. Each field then falls
            // back to "?" through AddInfo.
            AddInfo("Model", id?.Model);
            AddInfo("Option", id?.Option);
            AddInfo("HW class / rev", id == null ? null : string.Format("{0} / {1}", id.HWClass, id.HWRev));
            AddInfo("Serial", _device.Serial);
            AddInfo("Application version", _device.AppVer);
            AddInfo("Bootloader version", _device.BootVer);
            AddInfo("Bootloader supported", _device.BootloaderSupported);
            AddInfo("Bootloader running", _device.BootloaderRunning);
            AddInfo("Product version", _device.ProdVersion);
            AddInfo("Micro version", _device.MicroVersion);
            AddInfo("DSP version", _device.DspVersion);
        }

        private void AddInfo(string name, object value)
        {
            ListViewItem item = new ListViewItem(name);
            // A value not yet known is shown as "?" instead of an empty cell.
            item.SubItems.Add(value == null ? "?" : value.ToString());
            lvwDevice.Items.Add(item);
        }

        private void Log(string text)
        {
            lstLog.Items.Add(DateTime.Now.ToString("HH:mm:ss") + "  " + text);
            // Scrolls so the newest line is visible.
            lstLog.TopIndex = lstLog.Items.Count - 1;
        }

        #endregion

        #region Device events

        // Device events come from the communication threads; each handler moves to the UI thread
        // and ignores events of a device that has been disconnected since.

        private void OnDevice_DataChanged(object sender, WBMsgResponseEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new WBMsgResponseEventHandler(OnDevice_DataChanged), sender, e);
                return;
            }
            // Replies from a device object replaced by a newer connection are ignored.
            if (sender != _device)
            {
                return;
            }

            switch (e.Command)
            {
                case WBMsg.CMD.BOOTLOADER:
                    // After a reset the device is asked again whether its bootloader runs.
                    if (e.SubCommand == (byte)WDevice.BL_SUB_CMD.RESET)
                    {
                        _device.SendCmd_ReadWho();
                    }
                    break;
                case WBMsg.CMD.WHO:
                    if (_startUpgrade && _device.BootloaderRunning)
                    {
                        // The flag is cleared before the upgrade starts, so a second WHO reply
                        // cannot start it twice.
                        _startUpgrade = false;
                        FwUpgradeStart();
                    }
                    break;
            }
            // Runs for every change, not only the two handled cases, so each reply shows up in the
            // list.
            ShowDevice();
        }

        private void OnDevice_ErrorResponse(object sender, WBMsgResponseEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new WBMsgResponseEventHandler(OnDevice_ErrorResponse), sender, e);
                return;
            }
            if (sender == _device)
            {
                Log(string.Format("Error response: {0} (sub {1:X2}): {2}", e.Command, e.SubCommand, e.ErrorCode));
            }
        }

        private void OnDevice_LogMessage(object sender, LogMsgEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new LogMsgEventHandler(OnDevice_LogMessage), sender, e);
                return;
            }
            if (sender == _device)
            {
                Log(e.Level + ": " + e.Message);
            }
        }

        private void OnSender_Timeout(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnSender_Timeout), sender, e);
                return;
            }
            if (sender == _sender)
            {
                Log("Device not responding.");
            }
        }

        private void OnDevice_Activity(object sender, ActivityEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ActivityEventHandler(OnDevice_Activity), sender, e);
                return;
            }
            // Negative percentages are ignored, and values above 100 are capped so the progress
            // bar never gets an out-of-range value.
            if (sender == _device && e.Percentage >= 0)
            {
                pbFwUpgrade.Value = Math.Min(e.Percentage, 100);
                lblFwStatus.Text = e.Message;
            }
        }

        private void OnDevice_FwUpgradeDone(object sender, ActivityDoneEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ActivityDoneEventHandler(OnDevice_FwUpgradeDone), sender, e);
                return;
            }
            if (sender != _device)
            {
                return;
            }

            string msg = e.Success ? "FW upgrade completed." : "FW upgrade failed: " + e.Message;
            Log(msg);
            MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK,
                e.Success ? MessageBoxIcon.Information : MessageBoxIcon.Error);

            // The package's files are removed whatever the result. EnableDevice then clears the
            // panel, so another upgrade needs a new browse.
            _fwUpgradePkg.RemoveAllFiles();
            EnableDevice(true);
        }

        #endregion

        #region FW upgrade

        /// <summary>
        /// Only the UI is cleared here; _fwUpgradePkg keeps its last value.
        /// </summary>
        private void ResetFwUpgrade()
        {
            txtFwUpgradeFile.Text = "";
            lblFwInfo.Text = "";
            lblFwStatus.Text = "";
            pbFwUpgrade.Value = 0;
            lvwUpgradeWarning.Items.Clear();
        }

        private void btnFwUpgradeBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Norberio upgrade pkg file (*.upf)|*.upf";
            dlg.Multiselect = false;

            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                ResetFwUpgrade();
                txtFwUpgradeFile.Text = dlg.FileName;
                btnFWUpgradeStart.Enabled = false;

                // A new package object is made for each browse, so nothing from an earlier file
                // carries over.
                _fwUpgradePkg = new FwUpgradePkg();

                try
                {
                    _fwUpgradePkg.Open(dlg.FileName);
                }
                catch (SystemException ex)
                {
                    // The files the package created are removed before returning, and Start stays
                    // disabled because it was disabled above.
                    _fwUpgradePkg.RemoveAllFiles();

                    MessageBox.Show(this, "Error occurred reading selected file.\n" + ex.Message, Global.MSG_BOX_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                try
                {
                    // Checked against the identity and serial read on connection.
                    _fwUpgradePkg.Verify(_device.DeviceID, _device.Serial);
                }
                catch (SystemException ex)
                {
                    _fwUpgradePkg.RemoveAllFiles();

                    MessageBox.Show(this, "Error occurred verifying selected file.\n" + ex.Message, Global.MSG_BOX_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Shows the package's firmware version and description on two lines.
                lblFwInfo.Text = string.Format("FW v{0}  {1}\n{2}", _fwUpgradePkg.FwInfo.Version,
                    _fwUpgradePkg.FwInfo.Date, _fwUpgradePkg.FwInfo.Descr);

                // Any warnings the package rule gives for the running target are listed, and the
                // upgrade is still allowed to go on.
                foreach (string msg in _fwUpgradePkg.RunningTargetRule.WarningMsg)
                {
                    lvwUpgradeWarning.Items.Add(new ListViewItem(msg));
                }

                // Reached only when both open and verify succeeded.
                btnFWUpgradeStart.Enabled = true;
            }
        }

        private void btnFWUpgradeStart_Click(object sender, EventArgs e)
        {
            string s = "Are you sure to start FW upgrade?";

            if (MessageBox.Show(this, s, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Same version or a downgrade asks before going on.
            if (_device.AppVer != null)
            {
                // Zero means the device already has the package's version. A positive result means
                // the device's version sorts after the package's, for example device 2.1 against
                // package 2.0, which is treated as a downgrade. With no known application version,
                // the check is skipped.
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

            // Without bootloader support, only a message is shown. The package and the Start
            // button stay as they were.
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
                    // The upgrade starts once the device answers that its bootloader runs.
                    _startUpgrade = true;
                    btnFWUpgradeStart.Enabled = false;
                    Log("Resetting device into bootloader...");
                    // The reply to this reset leads DataChanged to send a WHO request, and the WHO
                    // reply then continues the upgrade.
                    _device.SendCmd_Reset(true);
                }
            }
            else FwUpgradeStart();
        }

        /// <summary>
        /// Disables both buttons while the upgrade runs. Progress arrives through Activity and
        /// completion through Done.
        /// </summary>
        private void FwUpgradeStart()
        {
            btnFwUpgradeBrowse.Enabled = false;
            btnFWUpgradeStart.Enabled = false;
            Log("FW upgrade started: " + _fwUpgradePkg.PkgInfo.FwFile);

            try
            {
                ((IUpgradable)_device).FwUpgrade(Path.Combine(Settings.WorkDir, _fwUpgradePkg.PkgInfo.FwFile),
                    WDevice.WrMemFile.SRec, true);
            }
            catch (Exception ex)
            {
                Log("FW upgrade failed: " + ex.Message);
                MessageBox.Show(this, ex.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A failure raised while starting resets the panel and re-enables Browse, just as
                // a finished upgrade does.
                EnableDevice(true);
            }
        }

        #endregion

        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            AboutForm dlg = new AboutForm();
            dlg.SilabsDllVer = _commMgr.SilabsDllVer;
            dlg.SilabsDriverVer = _commMgr.SilabsDriverVer;
            dlg.ShowDialog(this);
        }

        private void mnuFileExit_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosing, which disconnects and saves the settings.
            Close();
        }
    }
}

/*
 * Modal dialog in which the user picks a device, a link type (serial, USB or Ethernet) and then a
 * COM port, a USB device or an IP address. The caller must assign CommMgr before showing it,
 * because the port handlers ask it for COM ports and USB devices. The caller may also preset
 * ComIndex, Device, TransportProtocol and IP. On Load the device list gets its single entry, and
 * selecting it enables the allowed port radios. Checking a radio then sets the port and protocol,
 * enables that radio's group and refreshes its list, which decides whether OK is enabled. After
 * the dialog closes with OK, the caller reads CommPort, TransportProtocol, ComIndex,
 * UsbIndexDevice or IP.
 */
using System;
using System.Windows.Forms;
using SeldeVo;
using Norberio.DevComm;
using CommPort = Norberio.DevComm.CommMgr.CommPort;
using Protocol = Norberio.DevComm.CommMgr.Protocol;
using AlvoNix.Classes;

namespace AlvoNix.Forms
{
    public partial class ConnectionForm : Form
    {
        /// <summary>
        /// All port groups and OK start disabled. Checking a port radio in Load enables the
        /// matching group, and OK is enabled only by a list refresh or the Ethernet handlers.
        /// </summary>
        public ConnectionForm()
        {
            InitializeComponent();
            // Unknown until Load selects a device entry.
            _selDevice = WDevice.Device.Unknown;
            grbComSelection.Enabled = false;
            grbSiUSBSelection.Enabled = false;
            grbEthSelection.Enabled = false;
            _port = CommPort.Serial;
            // With this initial NETV2, Load checks the serial radio unless the caller sets
            // TransportProtocol first.
            _protocol = Protocol.NETV2;
            btnOK.Enabled = false;
        }

        private void ConnectionForm_Load(object sender, EventArgs e)
        {
            //Device selection
            cmbDeviceSelection.Items.Add("MTK952");
            // Both branches pick entry 0, the only item. The change from -1 raises
            // cmbDeviceSelection_SelectedIndexChanged, which enables the radios before a port
            // radio is checked below.
            switch (_selDevice)
            {
                case WDevice.Device.MTK952:
                    cmbDeviceSelection.SelectedIndex = 0;
                    break;
                default:
                    cmbDeviceSelection.SelectedIndex = 0;
                    break;
            }
            
            //Port selection
            if (_protocol == Protocol.NETV2)
            {
                // NETV2 maps to the serial radio and any other protocol to USB, or to Ethernet
                // where the device disabled USB above. Checking a radio raises its CheckedChanged
                // handler, which fills the matching list.
                rbPortSelSerial.Checked = true;
            }
            else
            {
                (rbPortSelUSB.Enabled ? rbPortSelUSB : rbPortSelEth).Checked = true;
            }
        }

        private void RefreshComPortList(bool ShowSelected)
        {
            // _commMgr must already be set through the CommMgr property.
            string[] ports = _commMgr.AvailableCOMPorts;

            if (ports.Length > 0)
            {
                Int32 indConvert;
                System.Collections.ArrayList indexes = new System.Collections.ArrayList();
                String port;

                foreach (string p in ports)
                {
                    try
                    {
                        port = p.Trim();
                        port = port.ToLower();
                        // Example: " COM3 " becomes "com3", then "3", then 3. A name that leaves
                        // no decimal number throws, is reported in a message box and is skipped.
                        indConvert = Convert.ToInt32(port.Replace("com", ""), 10);
                        indexes.Add(indConvert);
                    }
                    catch (SystemException ex)
                    {
                        String strMessage = "Error extracting index from COM port";
                        strMessage += "\n";
                        strMessage += "COM value = '" + p + "'\n\n";
                        strMessage += "Error description:\n";
                        strMessage += ex.Message;
                        MessageBox.Show(this, strMessage, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }

                // Sorting the numbers puts COM3 before COM10, which a text sort would reverse.
                indexes.Sort();

                cmbComSelect.Items.Clear();
                int i = 0;
                int IndexCom = 0;
                foreach (Int32 ind in indexes)
                {
                    // Example: with indexes 1, 3, 5 and _comIndex 3, IndexCom becomes 1.
                    if (ind == _comIndex)
                    {
                        IndexCom = i;
                    }
                    // btnOK_Click strips this "COM" prefix to get the number back.
                    cmbComSelect.Items.Add("COM" + ind.ToString());
                    i++;
                }

                // If _comIndex is not listed or is first, IndexCom stays 0 and both branches
                // select the first entry. ShowSelected false, from the Refresh button, always
                // selects the first port. When no name gave an index the list stays empty.
                if (ShowSelected && IndexCom > 0)
                {
                    cmbComSelect.SelectedIndex = IndexCom;
                }
                else if (indexes.Count > 0)
                {
                    cmbComSelect.SelectedIndex = 0;
                }
                // OK also needs a selected device and a listed port.
                btnOK.Enabled = cmbDeviceSelection.SelectedIndex >= 0 && indexes.Count > 0;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        private void RefreshUsbDevicesList()
        {
            try
            {
                // Any exception from the search or the list update goes to the catch and leaves OK
                // disabled.
                string[] usbDevicesFound = _commMgr.FindSiUSBDevices();
                cmbSiUSBSelect.Items.Clear();
                if (usbDevicesFound != null)
                {
                    for (int i = 0; i < usbDevicesFound.Length; i++)
                    {
                        cmbSiUSBSelect.Items.Add(usbDevicesFound[i]);
                    }
                }

                if (cmbSiUSBSelect.Items.Count > 0)
                {
                    cmbSiUSBSelect.SelectedIndex = 0;
                    btnOK.Enabled = cmbDeviceSelection.SelectedIndex >= 0;
                }
                else
                {
                    btnOK.Enabled = false;
                }

            }
            catch
            {
                btnOK.Enabled = false;
            }
        }

        private void cmbDeviceSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (cmbDeviceSelection.SelectedIndex)
            {
                case 0: //MTK952
                    //Select the device 
                    _selDevice = WDevice.Device.MTK952;

                    // This device offers serial and Ethernet only, so the USB radio is disabled
                    // and a checked USB radio moves to Ethernet.
                    rbPortSelSerial.Enabled = true;
                    rbPortSelUSB.Enabled = false;
                    rbPortSelEth.Enabled = true;

                    if (rbPortSelUSB.Checked)
                    {
                        rbPortSelEth.Checked = true;
                    }
                    break;
                // Reached when the default branch below clears the selection; nothing to do.
                case -1: 
                    break;
                default:
                    // Any other entry is refused and the selection cleared, which re-enters this
                    // handler with -1.
                    MessageBox.Show(this, "Device not yet supported!", Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cmbDeviceSelection.SelectedIndex = -1;
                    break;
            }
        }

        private void btnRefreshComList_Click(object sender, EventArgs e)
        {
            RefreshComPortList(false);
        }

        private void btnRefreshSiUSBList_Click(object sender, EventArgs e)
        {
            RefreshUsbDevicesList();
        }

        private void rbPortSelSerial_CheckedChanged(object sender, EventArgs e)
        {
            grbComSelection.Enabled = true;
            grbSiUSBSelection.Enabled = false;
            grbEthSelection.Enabled = false;
            _port = CommPort.Serial;
            _protocol = Protocol.NETV2;
            // Passing true keeps the preset ComIndex selected when it is in the list.
            RefreshComPortList(true);
        }

        private void rbPortSelUSB_CheckedChanged(object sender, EventArgs e)
        {
            grbComSelection.Enabled = false;
            grbSiUSBSelection.Enabled = true;
            grbEthSelection.Enabled = false;
            _port = CommPort.USB;
            // USB is the only port set to a protocol other than NETV2, which is how Load maps a
            // preset protocol back to the USB radio.
            _protocol = Protocol.UPK300;
            RefreshUsbDevicesList();
        }

        private void rbPortSelEth_CheckedChanged(object sender, EventArgs e)
        {
            grbComSelection.Enabled = false;
            grbSiUSBSelection.Enabled = false;
            grbEthSelection.Enabled = true;
            _port = CommPort.Ethernet;
            _protocol = Protocol.NETV2;
            // There is no list to refresh; OK depends only on whether an address has been typed,
            // and the caller reads the address later through IP.
            btnOK.Enabled = txtIP.Text != "";
        }

        /// <summary>
        /// Typing an address after choosing Ethernet enables OK too; the box is disabled while
        /// another port is chosen.
        /// </summary>
        private void txtIP_TextChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = txtIP.Text != "";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK already carries DialogResult.OK, so setting Cancel here turns the close into a
            // cancel when the chosen list is empty. Ethernet has no case, so it closes with OK and
            // the address comes from IP.
            switch (_port)
            {
                case CommPort.Serial:
                    if (cmbComSelect.Items.Count > 0)
                    {
                        String portName = (string)cmbComSelect.SelectedItem;
                        portName = portName.Replace("COM", "");
                        // Example: "COM7" becomes "7", and _comIndex becomes 7, which ComIndex
                        // returns.
                        _comIndex = Convert.ToInt16(portName);
                    }
                    else
                    {
                        this.DialogResult = DialogResult.Cancel;
                    }
                    break;
                case CommPort.USB:
                    if (cmbSiUSBSelect.Items.Count > 0)
                    {
                        // UsbIndexDevice returns this list position, not the device string.
                        _usbDeviceIndex = cmbSiUSBSelect.SelectedIndex;
                    }
                    else
                    {
                        this.DialogResult = DialogResult.Cancel;
                    }
                    break;
            }
        }

        public CommMgr CommMgr
        {
            // Set-only; it must be assigned before the dialog loads.
            set { _commMgr = value; }
        }

        public CommPort CommPort
        {
            get { return _port; }
        }

        public Int16 ComIndex
        {
            get { return _comIndex; }
            // Set before showing the dialog to preselect that port number when the COM list is
            // filled.
            set { _comIndex = value; }
        }

        public Int32 UsbIndexDevice
        {
            get { return _usbDeviceIndex; }
        }

        public WDevice.Device Device
        {
            get { return _selDevice; }
            set { _selDevice = value; }
        }

        public Protocol TransportProtocol
        {
            get { return _protocol; }
            set { _protocol = value; }
        }

        public String IP
        {
            get { return txtIP.Text; }
            // Passes straight through to the address box, so a preset address also raises
            // txtIP_TextChanged.
            set { txtIP.Text = value; }
        }
    }
}

using System;
using System.Windows.Forms;
using AlvoNix.Controls;

namespace AlvoNix.Forms
{
    partial class ConnectionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grbDeviceSel = new System.Windows.Forms.GroupBox();
            this.cmbDeviceSelection = new System.Windows.Forms.ComboBox();
            this.grbSiUSBSelection = new System.Windows.Forms.GroupBox();
            this.btnRefreshSiUSBList = new System.Windows.Forms.Button();
            this.cmbSiUSBSelect = new System.Windows.Forms.ComboBox();
            this.grbComSelection = new System.Windows.Forms.GroupBox();
            this.btnRefreshComList = new System.Windows.Forms.Button();
            this.cmbComSelect = new System.Windows.Forms.ComboBox();
            this.grbPortSelection = new System.Windows.Forms.GroupBox();
            this.rbPortSelEth = new System.Windows.Forms.RadioButton();
            this.rbPortSelSerial = new System.Windows.Forms.RadioButton();
            this.rbPortSelUSB = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grbEthSelection = new System.Windows.Forms.GroupBox();
            this.lblIP = new System.Windows.Forms.Label();
            this.txtIP = new AlvoNix.Controls.IPTextBox();
            this.grbDeviceSel.SuspendLayout();
            this.grbSiUSBSelection.SuspendLayout();
            this.grbComSelection.SuspendLayout();
            this.grbPortSelection.SuspendLayout();
            this.grbEthSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // grbDeviceSel
            // 
            this.grbDeviceSel.Controls.Add(this.cmbDeviceSelection);
            this.grbDeviceSel.Location = new System.Drawing.Point(12, 12);
            this.grbDeviceSel.Name = "grbDeviceSel";
            this.grbDeviceSel.Size = new System.Drawing.Size(114, 55);
            this.grbDeviceSel.TabIndex = 0;
            this.grbDeviceSel.TabStop = false;
            this.grbDeviceSel.Text = "Device selection";
            // 
            // cmbDeviceSelection
            // 
            this.cmbDeviceSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDeviceSelection.FormattingEnabled = true;
            this.cmbDeviceSelection.Location = new System.Drawing.Point(6, 19);
            this.cmbDeviceSelection.Name = "cmbDeviceSelection";
            this.cmbDeviceSelection.Size = new System.Drawing.Size(95, 21);
            this.cmbDeviceSelection.TabIndex = 0;
            this.cmbDeviceSelection.SelectedIndexChanged += new System.EventHandler(this.cmbDeviceSelection_SelectedIndexChanged);
            // 
            // grbSiUSBSelection
            // 
            this.grbSiUSBSelection.Controls.Add(this.btnRefreshSiUSBList);
            this.grbSiUSBSelection.Controls.Add(this.cmbSiUSBSelect);
            this.grbSiUSBSelection.Location = new System.Drawing.Point(140, 79);
            this.grbSiUSBSelection.Name = "grbSiUSBSelection";
            this.grbSiUSBSelection.Size = new System.Drawing.Size(186, 57);
            this.grbSiUSBSelection.TabIndex = 13;
            this.grbSiUSBSelection.TabStop = false;
            this.grbSiUSBSelection.Text = "Silabs USB devices";
            // 
            // btnRefreshSiUSBList
            // 
            this.btnRefreshSiUSBList.Location = new System.Drawing.Point(107, 23);
            this.btnRefreshSiUSBList.Name = "btnRefreshSiUSBList";
            this.btnRefreshSiUSBList.Size = new System.Drawing.Size(73, 25);
            this.btnRefreshSiUSBList.TabIndex = 4;
            this.btnRefreshSiUSBList.Text = "Refresh";
            this.btnRefreshSiUSBList.UseVisualStyleBackColor = true;
            this.btnRefreshSiUSBList.Click += new System.EventHandler(this.btnRefreshSiUSBList_Click);
            // 
            // cmbSiUSBSelect
            // 
            this.cmbSiUSBSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSiUSBSelect.FormattingEnabled = true;
            this.cmbSiUSBSelect.Location = new System.Drawing.Point(6, 23);
            this.cmbSiUSBSelect.Name = "cmbSiUSBSelect";
            this.cmbSiUSBSelect.Size = new System.Drawing.Size(80, 21);
            this.cmbSiUSBSelect.TabIndex = 3;
            // 
            // grbComSelection
            // 
            this.grbComSelection.Controls.Add(this.btnRefreshComList);
            this.grbComSelection.Controls.Add(this.cmbComSelect);
            this.grbComSelection.Location = new System.Drawing.Point(140, 12);
            this.grbComSelection.Name = "grbComSelection";
            this.grbComSelection.Size = new System.Drawing.Size(186, 59);
            this.grbComSelection.TabIndex = 12;
            this.grbComSelection.TabStop = false;
            this.grbComSelection.Text = "Select COM";
            // 
            // btnRefreshComList
            // 
            this.btnRefreshComList.Location = new System.Drawing.Point(107, 19);
            this.btnRefreshComList.Name = "btnRefreshComList";
            this.btnRefreshComList.Size = new System.Drawing.Size(73, 25);
            this.btnRefreshComList.TabIndex = 2;
            this.btnRefreshComList.Text = "Refresh";
            this.btnRefreshComList.UseVisualStyleBackColor = true;
            this.btnRefreshComList.Click += new System.EventHandler(this.btnRefreshComList_Click);
            // 
            // cmbComSelect
            // 
            this.cmbComSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbComSelect.FormattingEnabled = true;
            this.cmbComSelect.Location = new System.Drawing.Point(6, 19);
            this.cmbComSelect.Name = "cmbComSelect";
            this.cmbComSelect.Size = new System.Drawing.Size(80, 21);
            this.cmbComSelect.TabIndex = 1;
            // 
            // grbPortSelection
            // 
            this.grbPortSelection.Controls.Add(this.rbPortSelEth);
            this.grbPortSelection.Controls.Add(this.rbPortSelSerial);
            this.grbPortSelection.Controls.Add(this.rbPortSelUSB);
            this.grbPortSelection.Location = new System.Drawing.Point(12, 102);
            this.grbPortSelection.Name = "grbPortSelection";
            this.grbPortSelection.Size = new System.Drawing.Size(114, 92);
            this.grbPortSelection.TabIndex = 11;
            this.grbPortSelection.TabStop = false;
            this.grbPortSelection.Text = "Port selection";
            // 
            // rbPortSelEth
            // 
            this.rbPortSelEth.AutoSize = true;
            this.rbPortSelEth.Location = new System.Drawing.Point(9, 65);
            this.rbPortSelEth.Name = "rbPortSelEth";
            this.rbPortSelEth.Size = new System.Drawing.Size(65, 17);
            this.rbPortSelEth.TabIndex = 2;
            this.rbPortSelEth.Text = "Ethernet";
            this.rbPortSelEth.UseVisualStyleBackColor = true;
            this.rbPortSelEth.CheckedChanged += new System.EventHandler(this.rbPortSelEth_CheckedChanged);
            // 
            // rbPortSelSerial
            // 
            this.rbPortSelSerial.AutoSize = true;
            this.rbPortSelSerial.Location = new System.Drawing.Point(9, 42);
            this.rbPortSelSerial.Name = "rbPortSelSerial";
            this.rbPortSelSerial.Size = new System.Drawing.Size(51, 17);
            this.rbPortSelSerial.TabIndex = 1;
            this.rbPortSelSerial.Text = "Serial";
            this.rbPortSelSerial.UseVisualStyleBackColor = true;
            this.rbPortSelSerial.CheckedChanged += new System.EventHandler(this.rbPortSelSerial_CheckedChanged);
            // 
            // rbPortSelUSB
            // 
            this.rbPortSelUSB.AutoSize = true;
            this.rbPortSelUSB.Location = new System.Drawing.Point(9, 19);
            this.rbPortSelUSB.Name = "rbPortSelUSB";
            this.rbPortSelUSB.Size = new System.Drawing.Size(99, 17);
            this.rbPortSelUSB.TabIndex = 0;
            this.rbPortSelUSB.Text = "USB (UPK 300)";
            this.rbPortSelUSB.UseVisualStyleBackColor = true;
            this.rbPortSelUSB.CheckedChanged += new System.EventHandler(this.rbPortSelUSB_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(170, 199);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(251, 199);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grbEthSelection
            // 
            this.grbEthSelection.Controls.Add(this.txtIP);
            this.grbEthSelection.Controls.Add(this.lblIP);
            this.grbEthSelection.Location = new System.Drawing.Point(141, 142);
            this.grbEthSelection.Name = "grbEthSelection";
            this.grbEthSelection.Size = new System.Drawing.Size(185, 51);
            this.grbEthSelection.TabIndex = 14;
            this.grbEthSelection.TabStop = false;
            this.grbEthSelection.Text = "Ethernet";
            // 
            // lblIP
            // 
            this.lblIP.AutoSize = true;
            this.lblIP.Location = new System.Drawing.Point(10, 21);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(20, 13);
            this.lblIP.TabIndex = 0;
            this.lblIP.Text = "IP:";
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(51, 19);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(128, 18);
            this.txtIP.TabIndex = 2;
            this.txtIP.ToolTipText = "";
            this.txtIP.TextChanged += new System.EventHandler(this.txtIP_TextChanged);
            // 
            // ConnectionForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(334, 232);
            this.Controls.Add(this.grbComSelection);
            this.Controls.Add(this.grbSiUSBSelection);
            this.Controls.Add(this.grbEthSelection);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grbPortSelection);
            this.Controls.Add(this.grbDeviceSel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device connection";
            this.Load += new System.EventHandler(this.ConnectionForm_Load);
            this.grbDeviceSel.ResumeLayout(false);
            this.grbSiUSBSelection.ResumeLayout(false);
            this.grbComSelection.ResumeLayout(false);
            this.grbPortSelection.ResumeLayout(false);
            this.grbPortSelection.PerformLayout();
            this.grbEthSelection.ResumeLayout(false);
            this.grbEthSelection.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox grbDeviceSel;
        private System.Windows.Forms.ComboBox cmbDeviceSelection;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox grbSiUSBSelection;
        private System.Windows.Forms.Button btnRefreshSiUSBList;
        private System.Windows.Forms.ComboBox cmbSiUSBSelect;
        private System.Windows.Forms.GroupBox grbComSelection;
        private System.Windows.Forms.Button btnRefreshComList;
        private System.Windows.Forms.ComboBox cmbComSelect;
        private System.Windows.Forms.GroupBox grbPortSelection;
        private System.Windows.Forms.RadioButton rbPortSelSerial;
        private System.Windows.Forms.RadioButton rbPortSelUSB;
        private SeldeVo.WDevice.Device _selDevice;
        private Norberio.DevComm.CommMgr.CommPort _port;
        private Norberio.DevComm.CommMgr.Protocol _protocol;
        private Norberio.DevComm.CommMgr _commMgr = null;
        private Int16 _comIndex = 0;
        private int _usbDeviceIndex;
        private RadioButton rbPortSelEth;
        private GroupBox grbEthSelection;
        private Label lblIP;
        private IPTextBox txtIP;
    }
}

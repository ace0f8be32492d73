/*
 * Builds the main window's menus, toolbar, tabs and device panels.
 */
using System;

using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;


namespace QuavoNex.Forms
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Layout stays suspended until every control is configured and attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeviceReadChMem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeviceWriteChMem = new System.Windows.Forms.ToolStripMenuItem();
            this.allToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWriteChannelsNamesExp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeviceSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDeviceReset = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChMem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChMemView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChMemViewWdf = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChMemViewDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuChMemClear = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.sbConnection = new System.Windows.Forms.ToolStripStatusLabel();
            this.sbInfo = new System.Windows.Forms.ToolStripStatusLabel();
            this.sbProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tpChannels = new System.Windows.Forms.TabPage();
            this.pnlChMem = new QuavoNex.Components.GrPanel(this.components);
            this.dgvChMem = new QuavoNex.Components.MyDataGridView();
            this.tpUpgrade = new System.Windows.Forms.TabPage();
            this.pnlFrUpgrade = new QuavoNex.Components.GrPanel(this.components);
            this.btnFWUpgradeStart = new System.Windows.Forms.Button();
            this.lblUpgradePkgFile = new System.Windows.Forms.Label();
            this.txtFwUpgradeHexFile = new System.Windows.Forms.TextBox();
            this.grbFWInfo = new System.Windows.Forms.GroupBox();
            this.lvwUpgradeWarning = new System.Windows.Forms.ListView();
            this.chWarning = new System.Windows.Forms.ColumnHeader();
            this.imlWarning = new System.Windows.Forms.ImageList(this.components);
            this.lblFwDescrValue = new System.Windows.Forms.Label();
            this.lblFwDateValue = new System.Windows.Forms.Label();
            this.lblFwVerValue = new System.Windows.Forms.Label();
            this.lblUpgradeWarning = new System.Windows.Forms.Label();
            this.lblFwDescr = new System.Windows.Forms.Label();
            this.lblFwDate = new System.Windows.Forms.Label();
            this.lblFwVer = new System.Windows.Forms.Label();
            this.btnFwUpgradeBrowse = new System.Windows.Forms.Button();
            this.tpPresets = new System.Windows.Forms.TabPage();
            this.pnlDebug = new QuavoNex.Components.GrPanel(this.components);
            this.grbChNames = new System.Windows.Forms.GroupBox();
            this.btnLoadChNames = new System.Windows.Forms.Button();
            this.btnSaveChNames = new System.Windows.Forms.Button();
            this.grbPrsNames = new System.Windows.Forms.GroupBox();
            this.btnLoadPrsNames = new System.Windows.Forms.Button();
            this.btnSavePrsNames = new System.Windows.Forms.Button();
            this.imlLed = new System.Windows.Forms.ImageList(this.components);
            this.tmrHidePb = new System.Windows.Forms.Timer(this.components);
            this.tmrIrActivity = new System.Windows.Forms.Timer(this.components);
            this.tmrStatus = new System.Windows.Forms.Timer(this.components);
            this.cmsChCells = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuGridChEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridChMemHidden = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridChMemLocked = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridChMemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridChMemPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSep3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridChMemWriteToDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridChMemReadFromDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbOpen = new System.Windows.Forms.ToolStripButton();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tsbMemView = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbMemViewWdf = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbMemViewDevice = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbReadChMem = new System.Windows.Forms.ToolStripButton();
            this.tsbWrite = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsbWriteChMem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbWriteChNamesExp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsbWriteChMem1 = new System.Windows.Forms.ToolStripButton();
            this.tsbWriteChNamesExp1 = new System.Windows.Forms.ToolStripButton();
            this.cmsGrHeader = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuGridGrEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridGrCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrSep2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridGrDevWrGr = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrDevRdGr = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrDevWrGrHeader = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridGrDevRdGrHeader = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlLeft = new QuavoNex.Components.GrPanel(this.components);
            this.grbMCR42xInfo = new System.Windows.Forms.GroupBox();
            this.grbPreset = new System.Windows.Forms.GroupBox();
            this.btnWritePrs3Name = new System.Windows.Forms.Button();
            this.txtPrs3Name = new System.Windows.Forms.TextBox();
            this.btnWritePrs2Name = new System.Windows.Forms.Button();
            this.txtPrs2Name = new System.Windows.Forms.TextBox();
            this.btnWritePrs1Name = new System.Windows.Forms.Button();
            this.txtPrs1Name = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnResetDevice = new System.Windows.Forms.Button();
            this.lblModeValue = new System.Windows.Forms.Label();
            this.lblMode = new System.Windows.Forms.Label();
            this.lblHwRevValue = new System.Windows.Forms.Label();
            this.lblHwRev = new System.Windows.Forms.Label();
            this.lblOptionValue = new System.Windows.Forms.Label();
            this.lblOption = new System.Windows.Forms.Label();
            this.grbRx2 = new System.Windows.Forms.GroupBox();
            this.grbRx2Name = new System.Windows.Forms.GroupBox();
            this.btnRx2Name = new System.Windows.Forms.Button();
            this.txtRx2Name = new System.Windows.Forms.TextBox();
            this.lblRx2ChValue = new System.Windows.Forms.Label();
            this.lblRx2GrValue = new System.Windows.Forms.Label();
            this.lblRx2Ch = new System.Windows.Forms.Label();
            this.lblRx2Gr = new System.Windows.Forms.Label();
            this.grbRx1 = new System.Windows.Forms.GroupBox();
            this.grbRx1Name = new System.Windows.Forms.GroupBox();
            this.btnRx1Name = new System.Windows.Forms.Button();
            this.txtRx1Name = new System.Windows.Forms.TextBox();
            this.lblRx1ChValue = new System.Windows.Forms.Label();
            this.lblRx1GrValue = new System.Windows.Forms.Label();
            this.lblRx1Ch = new System.Windows.Forms.Label();
            this.lblRx1Gr = new System.Windows.Forms.Label();
            this.lblReceiversValue = new System.Windows.Forms.Label();
            this.lblReceivers = new System.Windows.Forms.Label();
            this.lblBootVerValue = new System.Windows.Forms.Label();
            this.lblAppVerValue = new System.Windows.Forms.Label();
            this.lblSerialValue = new System.Windows.Forms.Label();
            this.lblModelValue = new System.Windows.Forms.Label();
            this.lblBootVer = new System.Windows.Forms.Label();
            this.lblAppVer = new System.Windows.Forms.Label();
            this.lblSerial = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.grbUpkIf = new System.Windows.Forms.GroupBox();
            this.lblUpkFwVerValue = new System.Windows.Forms.Label();
            this.lblUpkFwVer = new System.Windows.Forms.Label();
            this.lblUpkCommError = new System.Windows.Forms.Label();
            this.lblUpkIrActivity = new System.Windows.Forms.Label();
            this.lblUpkIfConnection = new System.Windows.Forms.Label();
            this.pbUpkCommError = new System.Windows.Forms.PictureBox();
            this.pbUpkIrActivity = new System.Windows.Forms.PictureBox();
            this.pbUpkConnected = new System.Windows.Forms.PictureBox();
            this.mnuMain.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.tabs.SuspendLayout();
            this.tpChannels.SuspendLayout();
            this.pnlChMem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvChMem)).BeginInit();
            this.tpUpgrade.SuspendLayout();
            this.pnlFrUpgrade.SuspendLayout();
            this.grbFWInfo.SuspendLayout();
            this.tpPresets.SuspendLayout();
            this.pnlDebug.SuspendLayout();
            this.grbChNames.SuspendLayout();
            this.grbPrsNames.SuspendLayout();
            this.cmsChCells.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.cmsGrHeader.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.grbMCR42xInfo.SuspendLayout();
            this.grbPreset.SuspendLayout();
            this.grbRx2.SuspendLayout();
            this.grbRx2Name.SuspendLayout();
            this.grbRx1.SuspendLayout();
            this.grbRx1Name.SuspendLayout();
            this.grbUpkIf.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkCommError)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkIrActivity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkConnected)).BeginInit();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mnuDevice,
            this.mnuChMem,
            this.mnuHelp});
            this.mnuMain.Location = new System.Drawing.Point(0, 0);
            this.mnuMain.Name = "mnuMain";
            this.mnuMain.Size = new System.Drawing.Size(1016, 24);
            this.mnuMain.TabIndex = 0;
            this.mnuMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileOpen,
            this.mnuFileSaveAs,
            this.mnuFileSave,
            this.mnuFileSep1,
            this.mnuFileExit});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpen.Image")));
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Size = new System.Drawing.Size(123, 22);
            this.mnuFileOpen.Text = "Read from file";
            this.mnuFileOpen.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // mnuFileSaveAs
            // 
            this.mnuFileSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
            this.mnuFileSaveAs.Name = "mnuFileSaveAs";
            this.mnuFileSaveAs.Size = new System.Drawing.Size(123, 22);
            this.mnuFileSaveAs.Text = "Save to file";
            this.mnuFileSaveAs.Click += new System.EventHandler(this.mnuFileSaveAs_Click);
            // 
            // mnuFileSave
            // 
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Size = new System.Drawing.Size(123, 22);
            this.mnuFileSave.Text = "&Save";
            this.mnuFileSave.Visible = false;
            this.mnuFileSave.Click += new System.EventHandler(this.mnuFileSave_Click);
            // 
            // mnuFileSep1
            // 
            this.mnuFileSep1.Name = "mnuFileSep1";
            this.mnuFileSep1.Size = new System.Drawing.Size(120, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(123, 22);
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuDevice
            // 
            this.mnuDevice.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDeviceReadChMem,
            this.mnuDeviceWriteChMem,
            this.mnuDeviceSep1,
            this.mnuDeviceReset});
            this.mnuDevice.Name = "mnuDevice";
            this.mnuDevice.Size = new System.Drawing.Size(54, 20);
            this.mnuDevice.Text = "&Device";
            // 
            // mnuDeviceReadChMem
            // 
            this.mnuDeviceReadChMem.Image = global::QuavoNex.Properties.Resources.RdChMem;
            this.mnuDeviceReadChMem.Name = "mnuDeviceReadChMem";
            this.mnuDeviceReadChMem.Size = new System.Drawing.Size(200, 22);
            this.mnuDeviceReadChMem.Text = "Read from device";
            this.mnuDeviceReadChMem.Click += new System.EventHandler(this.mnuDeviceReadChMem_Click);
            // 
            // mnuDeviceWriteChMem
            // 
            this.mnuDeviceWriteChMem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allToolStripMenuItem,
            this.mnuWriteChannelsNamesExp});
            this.mnuDeviceWriteChMem.Image = global::QuavoNex.Properties.Resources.WrChMem;
            this.mnuDeviceWriteChMem.Name = "mnuDeviceWriteChMem";
            this.mnuDeviceWriteChMem.Size = new System.Drawing.Size(200, 22);
            this.mnuDeviceWriteChMem.Text = "Write to device";
            // 
            // allToolStripMenuItem
            // 
            this.allToolStripMenuItem.Name = "allToolStripMenuItem";
            this.allToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.allToolStripMenuItem.Text = "All";
            this.allToolStripMenuItem.Click += new System.EventHandler(this.mnuWriteChMem_Click);
            // 
            // mnuWriteChannelsNamesExp
            // 
            this.mnuWriteChannelsNamesExp.Name = "mnuWriteChannelsNamesExp";
            this.mnuWriteChannelsNamesExp.Size = new System.Drawing.Size(160, 22);
            this.mnuWriteChannelsNamesExp.Text = "Names/exp only";
            this.mnuWriteChannelsNamesExp.Click += new System.EventHandler(this.mnuWriteChannelsNamesExp_Click);
            // 
            // mnuDeviceSep1
            // 
            this.mnuDeviceSep1.Name = "mnuDeviceSep1";
            this.mnuDeviceSep1.Size = new System.Drawing.Size(197, 6);
            // 
            // mnuDeviceReset
            // 
            this.mnuDeviceReset.Name = "mnuDeviceReset";
            this.mnuDeviceReset.Size = new System.Drawing.Size(200, 22);
            this.mnuDeviceReset.Text = "Reset...";
            this.mnuDeviceReset.Click += new System.EventHandler(this.mnuDeviceReset_Click);
            // 
            // mnuChMem
            // 
            this.mnuChMem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuChMemView,
            this.mnuChMemClear});
            this.mnuChMem.Name = "mnuChMem";
            this.mnuChMem.Size = new System.Drawing.Size(116, 20);
            this.mnuChMem.Text = "&Channels";
            // 
            // mnuChMemView
            // 
            this.mnuChMemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuChMemViewWdf,
            this.mnuChMemViewDevice});
            this.mnuChMemView.Enabled = false;
            this.mnuChMemView.Image = global::QuavoNex.Properties.Resources.ChMemView;
            this.mnuChMemView.Name = "mnuChMemView";
            this.mnuChMemView.Size = new System.Drawing.Size(152, 22);
            this.mnuChMemView.Text = "View";
            this.mnuChMemView.Visible = false;
            // 
            // mnuChMemViewWdf
            // 
            this.mnuChMemViewWdf.Enabled = false;
            this.mnuChMemViewWdf.Name = "mnuChMemViewWdf";
            this.mnuChMemViewWdf.Size = new System.Drawing.Size(152, 22);
            this.mnuChMemViewWdf.Text = "Wdf";
            this.mnuChMemViewWdf.Visible = false;
            this.mnuChMemViewWdf.Click += new System.EventHandler(this.mnuChMemViewWdf_Click);
            // 
            // mnuChMemViewDevice
            // 
            this.mnuChMemViewDevice.Name = "mnuChMemViewDevice";
            this.mnuChMemViewDevice.Size = new System.Drawing.Size(152, 22);
            this.mnuChMemViewDevice.Text = "Device";
            this.mnuChMemViewDevice.Click += new System.EventHandler(this.mnuChMemViewDevice_Click);
            // 
            // mnuChMemClear
            // 
            this.mnuChMemClear.Name = "mnuChMemClear";
            this.mnuChMemClear.Size = new System.Drawing.Size(152, 22);
            this.mnuChMemClear.Text = "Clear";
            this.mnuChMemClear.Click += new System.EventHandler(this.mnuChMemClear_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpAbout});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(24, 20);
            this.mnuHelp.Text = "&?";
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(107, 22);
            this.mnuHelpAbout.Text = "&About";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // statusBar
            // 
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbConnection,
            this.sbInfo,
            this.sbProgressBar});
            this.statusBar.Location = new System.Drawing.Point(0, 671);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(1016, 22);
            this.statusBar.TabIndex = 1;
            // 
            // sbConnection
            // 
            this.sbConnection.AutoSize = false;
            this.sbConnection.Name = "sbConnection";
            this.sbConnection.Size = new System.Drawing.Size(99, 17);
            this.sbConnection.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sbInfo
            // 
            this.sbInfo.AutoSize = false;
            this.sbInfo.Name = "sbInfo";
            this.sbInfo.Size = new System.Drawing.Size(360, 17);
            this.sbInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sbProgressBar
            // 
            this.sbProgressBar.AutoSize = false;
            this.sbProgressBar.ForeColor = System.Drawing.Color.ForestGreen;
            this.sbProgressBar.Name = "sbProgressBar";
            this.sbProgressBar.Size = new System.Drawing.Size(500, 16);
            this.sbProgressBar.Step = 5;
            this.sbProgressBar.Visible = false;
            // 
            // tabs
            // 
            this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabs.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabs.Controls.Add(this.tpChannels);
            this.tabs.Controls.Add(this.tpUpgrade);
            this.tabs.Controls.Add(this.tpPresets);
            this.tabs.Location = new System.Drawing.Point(258, 52);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(759, 616);
            this.tabs.TabIndex = 4;
            // 
            // tpChannels
            // 
            this.tpChannels.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.tpChannels.Controls.Add(this.pnlChMem);
            this.tpChannels.Location = new System.Drawing.Point(4, 25);
            this.tpChannels.Name = "tpChannels";
            this.tpChannels.Padding = new System.Windows.Forms.Padding(3);
            this.tpChannels.Size = new System.Drawing.Size(751, 587);
            this.tpChannels.TabIndex = 0;
            this.tpChannels.Text = "Channels";
            // 
            // pnlChMem
            // 
            this.pnlChMem.Color1 = System.Drawing.SystemColors.ButtonShadow;
            this.pnlChMem.Color2 = System.Drawing.Color.Black;
            this.pnlChMem.Controls.Add(this.dgvChMem);
            this.pnlChMem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlChMem.ImagesList = null;
            this.pnlChMem.Location = new System.Drawing.Point(3, 3);
            this.pnlChMem.Name = "pnlChMem";
            this.pnlChMem.ShadingCenter = 0F;
            this.pnlChMem.Size = new System.Drawing.Size(745, 581);
            this.pnlChMem.TabIndex = 14;
            // 
            // dgvChMem
            // 
            this.dgvChMem.AllowUserToAddRows = false;
            this.dgvChMem.AllowUserToDeleteRows = false;
            this.dgvChMem.AllowUserToResizeColumns = false;
            this.dgvChMem.AllowUserToResizeRows = false;
            this.dgvChMem.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvChMem.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvChMem.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvChMem.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.NullValue = "\"\"";
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvChMem.DefaultCellStyle = dataGridViewCellStyle3;
            this.dgvChMem.Location = new System.Drawing.Point(3, 3);
            this.dgvChMem.Name = "dgvChMem";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dgvChMem.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dgvChMem.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToFirstHeader;
            dataGridViewCellStyle2.NullValue = null;
            this.dgvChMem.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dgvChMem.ShowCellToolTips = false;
            this.dgvChMem.ShowEditingIcon = false;
            this.dgvChMem.Size = new System.Drawing.Size(736, 578);
            this.dgvChMem.TabIndex = 9;
            this.dgvChMem.VirtualMode = true;
            this.dgvChMem.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvChMem_CellBeginEdit);
            this.dgvChMem.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.dgvCh_CellToolTipTextNeeded);
            this.dgvChMem.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvChMem_CellValidating);
            this.dgvChMem.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvChMem_CellValueChanged);
            this.dgvChMem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvChMem_KeyDown);
            this.dgvChMem.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgvCh_MouseUp);
            // 
            // tpUpgrade
            // 
            this.tpUpgrade.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.tpUpgrade.Controls.Add(this.pnlFrUpgrade);
            this.tpUpgrade.Location = new System.Drawing.Point(4, 25);
            this.tpUpgrade.Name = "tpUpgrade";
            this.tpUpgrade.Padding = new System.Windows.Forms.Padding(3);
            this.tpUpgrade.Size = new System.Drawing.Size(751, 587);
            this.tpUpgrade.TabIndex = 1;
            this.tpUpgrade.Text = "FW upgrade";
            // 
            // pnlFrUpgrade
            // 
            this.pnlFrUpgrade.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.pnlFrUpgrade.Color2 = System.Drawing.Color.Black;
            this.pnlFrUpgrade.Controls.Add(this.btnFWUpgradeStart);
            this.pnlFrUpgrade.Controls.Add(this.lblUpgradePkgFile);
            this.pnlFrUpgrade.Controls.Add(this.txtFwUpgradeHexFile);
            this.pnlFrUpgrade.Controls.Add(this.grbFWInfo);
            this.pnlFrUpgrade.Controls.Add(this.btnFwUpgradeBrowse);
            this.pnlFrUpgrade.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlFrUpgrade.ImagesList = null;
            this.pnlFrUpgrade.Location = new System.Drawing.Point(3, 3);
            this.pnlFrUpgrade.Name = "pnlFrUpgrade";
            this.pnlFrUpgrade.ShadingCenter = 0F;
            this.pnlFrUpgrade.Size = new System.Drawing.Size(745, 581);
            this.pnlFrUpgrade.TabIndex = 8;
            // 
            // btnFWUpgradeStart
            // 
            this.btnFWUpgradeStart.BackColor = System.Drawing.SystemColors.Control;
            this.btnFWUpgradeStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFWUpgradeStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnFWUpgradeStart.Location = new System.Drawing.Point(13, 309);
            this.btnFWUpgradeStart.Name = "btnFWUpgradeStart";
            this.btnFWUpgradeStart.Size = new System.Drawing.Size(182, 28);
            this.btnFWUpgradeStart.TabIndex = 7;
            this.btnFWUpgradeStart.Text = "Start FW upgrade";
            this.btnFWUpgradeStart.UseVisualStyleBackColor = false;
            this.btnFWUpgradeStart.Click += new System.EventHandler(this.btnFWUpgradeStart_Click);
            // 
            // lblUpgradePkgFile
            // 
            this.lblUpgradePkgFile.AutoSize = true;
            this.lblUpgradePkgFile.BackColor = System.Drawing.Color.Transparent;
            this.lblUpgradePkgFile.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblUpgradePkgFile.Location = new System.Drawing.Point(10, 13);
            this.lblUpgradePkgFile.Name = "lblUpgradePkgFile";
            this.lblUpgradePkgFile.Size = new System.Drawing.Size(103, 13);
            this.lblUpgradePkgFile.TabIndex = 5;
            this.lblUpgradePkgFile.Text = "FW package select:";
            // 
            // txtFwUpgradeHexFile
            // 
            this.txtFwUpgradeHexFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFwUpgradeHexFile.Location = new System.Drawing.Point(149, 9);
            this.txtFwUpgradeHexFile.Name = "txtFwUpgradeHexFile";
            this.txtFwUpgradeHexFile.ReadOnly = true;
            this.txtFwUpgradeHexFile.Size = new System.Drawing.Size(503, 20);
            this.txtFwUpgradeHexFile.TabIndex = 0;
            // 
            // grbFWInfo
            // 
            this.grbFWInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grbFWInfo.BackColor = System.Drawing.Color.Transparent;
            this.grbFWInfo.Controls.Add(this.lvwUpgradeWarning);
            this.grbFWInfo.Controls.Add(this.lblFwDescrValue);
            this.grbFWInfo.Controls.Add(this.lblFwDateValue);
            this.grbFWInfo.Controls.Add(this.lblFwVerValue);
            this.grbFWInfo.Controls.Add(this.lblUpgradeWarning);
            this.grbFWInfo.Controls.Add(this.lblFwDescr);
            this.grbFWInfo.Controls.Add(this.lblFwDate);
            this.grbFWInfo.Controls.Add(this.lblFwVer);
            this.grbFWInfo.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbFWInfo.Location = new System.Drawing.Point(13, 50);
            this.grbFWInfo.Name = "grbFWInfo";
            this.grbFWInfo.Size = new System.Drawing.Size(726, 227);
            this.grbFWInfo.TabIndex = 6;
            this.grbFWInfo.TabStop = false;
            this.grbFWInfo.Text = "FW package info";
            // 
            // lvwUpgradeWarning
            // 
            this.lvwUpgradeWarning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvwUpgradeWarning.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chWarning});
            this.lvwUpgradeWarning.GridLines = true;
            this.lvwUpgradeWarning.Location = new System.Drawing.Point(19, 103);
            this.lvwUpgradeWarning.MultiSelect = false;
            this.lvwUpgradeWarning.Name = "lvwUpgradeWarning";
            this.lvwUpgradeWarning.Size = new System.Drawing.Size(689, 110);
            this.lvwUpgradeWarning.SmallImageList = this.imlWarning;
            this.lvwUpgradeWarning.TabIndex = 9;
            this.lvwUpgradeWarning.UseCompatibleStateImageBehavior = false;
            this.lvwUpgradeWarning.View = System.Windows.Forms.View.Details;
            this.lvwUpgradeWarning.Resize += new System.EventHandler(this.lvwUpgradeWarning_Resize);
            // 
            // chWarning
            // 
            this.chWarning.Text = "";
            this.chWarning.Width = 552;
            // 
            // imlWarning
            // 
            this.imlWarning.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlWarning.ImageStream")));
            this.imlWarning.TransparentColor = System.Drawing.Color.Transparent;
            this.imlWarning.Images.SetKeyName(0, "MSGBOX03.ICO");
            // 
            // lblFwDescrValue
            // 
            this.lblFwDescrValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFwDescrValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFwDescrValue.Location = new System.Drawing.Point(118, 60);
            this.lblFwDescrValue.Name = "lblFwDescrValue";
            this.lblFwDescrValue.Size = new System.Drawing.Size(588, 13);
            this.lblFwDescrValue.TabIndex = 8;
            // 
            // lblFwDateValue
            // 
            this.lblFwDateValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFwDateValue.Location = new System.Drawing.Point(118, 40);
            this.lblFwDateValue.Name = "lblFwDateValue";
            this.lblFwDateValue.Size = new System.Drawing.Size(88, 13);
            this.lblFwDateValue.TabIndex = 7;
            // 
            // lblFwVerValue
            // 
            this.lblFwVerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFwVerValue.Location = new System.Drawing.Point(118, 20);
            this.lblFwVerValue.Name = "lblFwVerValue";
            this.lblFwVerValue.Size = new System.Drawing.Size(88, 13);
            this.lblFwVerValue.TabIndex = 6;
            // 
            // lblUpgradeWarning
            // 
            this.lblUpgradeWarning.AutoSize = true;
            this.lblUpgradeWarning.Location = new System.Drawing.Point(16, 87);
            this.lblUpgradeWarning.Name = "lblUpgradeWarning";
            this.lblUpgradeWarning.Size = new System.Drawing.Size(55, 13);
            this.lblUpgradeWarning.TabIndex = 3;
            this.lblUpgradeWarning.Text = "Warnings:";
            // 
            // lblFwDescr
            // 
            this.lblFwDescr.AutoSize = true;
            this.lblFwDescr.Location = new System.Drawing.Point(16, 60);
            this.lblFwDescr.Name = "lblFwDescr";
            this.lblFwDescr.Size = new System.Drawing.Size(63, 13);
            this.lblFwDescr.TabIndex = 2;
            this.lblFwDescr.Text = "Description:";
            // 
            // lblFwDate
            // 
            this.lblFwDate.AutoSize = true;
            this.lblFwDate.Location = new System.Drawing.Point(16, 40);
            this.lblFwDate.Name = "lblFwDate";
            this.lblFwDate.Size = new System.Drawing.Size(33, 13);
            this.lblFwDate.TabIndex = 1;
            this.lblFwDate.Text = "Date:";
            // 
            // lblFwVer
            // 
            this.lblFwVer.AutoSize = true;
            this.lblFwVer.Location = new System.Drawing.Point(16, 20);
            this.lblFwVer.Name = "lblFwVer";
            this.lblFwVer.Size = new System.Drawing.Size(45, 13);
            this.lblFwVer.TabIndex = 0;
            this.lblFwVer.Text = "Version:";
            // 
            // btnFwUpgradeBrowse
            // 
            this.btnFwUpgradeBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFwUpgradeBrowse.BackColor = System.Drawing.SystemColors.Control;
            this.btnFwUpgradeBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnFwUpgradeBrowse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnFwUpgradeBrowse.Location = new System.Drawing.Point(658, 7);
            this.btnFwUpgradeBrowse.Name = "btnFwUpgradeBrowse";
            this.btnFwUpgradeBrowse.Size = new System.Drawing.Size(81, 24);
            this.btnFwUpgradeBrowse.TabIndex = 4;
            this.btnFwUpgradeBrowse.Text = "Select...";
            this.btnFwUpgradeBrowse.UseVisualStyleBackColor = false;
            this.btnFwUpgradeBrowse.Click += new System.EventHandler(this.btnFwUpgradeBrowse_Click);
            // 
            // tpPresets
            // 
            this.tpPresets.Controls.Add(this.pnlDebug);
            this.tpPresets.Location = new System.Drawing.Point(4, 25);
            this.tpPresets.Name = "tpPresets";
            this.tpPresets.Size = new System.Drawing.Size(751, 587);
            this.tpPresets.TabIndex = 2;
            this.tpPresets.Text = "Debug preset / ch names";
            this.tpPresets.UseVisualStyleBackColor = true;
            // 
            // pnlDebug
            // 
            this.pnlDebug.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.pnlDebug.Color2 = System.Drawing.Color.Black;
            this.pnlDebug.Controls.Add(this.grbChNames);
            this.pnlDebug.Controls.Add(this.grbPrsNames);
            this.pnlDebug.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDebug.ImagesList = null;
            this.pnlDebug.Location = new System.Drawing.Point(0, 0);
            this.pnlDebug.Name = "pnlDebug";
            this.pnlDebug.ShadingCenter = 0F;
            this.pnlDebug.Size = new System.Drawing.Size(751, 587);
            this.pnlDebug.TabIndex = 9;
            // 
            // grbChNames
            // 
            this.grbChNames.BackColor = System.Drawing.Color.Transparent;
            this.grbChNames.Controls.Add(this.btnLoadChNames);
            this.grbChNames.Controls.Add(this.btnSaveChNames);
            this.grbChNames.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbChNames.Location = new System.Drawing.Point(16, 94);
            this.grbChNames.Name = "grbChNames";
            this.grbChNames.Size = new System.Drawing.Size(284, 60);
            this.grbChNames.TabIndex = 11;
            this.grbChNames.TabStop = false;
            this.grbChNames.Text = "Channel names";
            // 
            // btnLoadChNames
            // 
            this.btnLoadChNames.BackColor = System.Drawing.SystemColors.Control;
            this.btnLoadChNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadChNames.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnLoadChNames.Location = new System.Drawing.Point(6, 25);
            this.btnLoadChNames.Name = "btnLoadChNames";
            this.btnLoadChNames.Size = new System.Drawing.Size(129, 24);
            this.btnLoadChNames.TabIndex = 8;
            this.btnLoadChNames.Text = "Load from file...";
            this.btnLoadChNames.UseVisualStyleBackColor = false;
            this.btnLoadChNames.Click += new System.EventHandler(this.btnLoadChNames_Click);
            // 
            // btnSaveChNames
            // 
            this.btnSaveChNames.BackColor = System.Drawing.SystemColors.Control;
            this.btnSaveChNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSaveChNames.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnSaveChNames.Location = new System.Drawing.Point(141, 25);
            this.btnSaveChNames.Name = "btnSaveChNames";
            this.btnSaveChNames.Size = new System.Drawing.Size(129, 24);
            this.btnSaveChNames.TabIndex = 7;
            this.btnSaveChNames.Text = "Save to file...";
            this.btnSaveChNames.UseVisualStyleBackColor = false;
            this.btnSaveChNames.Click += new System.EventHandler(this.btnSaveChNames_Click);
            // 
            // grbPrsNames
            // 
            this.grbPrsNames.BackColor = System.Drawing.Color.Transparent;
            this.grbPrsNames.Controls.Add(this.btnLoadPrsNames);
            this.grbPrsNames.Controls.Add(this.btnSavePrsNames);
            this.grbPrsNames.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbPrsNames.Location = new System.Drawing.Point(16, 19);
            this.grbPrsNames.Name = "grbPrsNames";
            this.grbPrsNames.Size = new System.Drawing.Size(284, 60);
            this.grbPrsNames.TabIndex = 10;
            this.grbPrsNames.TabStop = false;
            this.grbPrsNames.Text = "Preset names";
            // 
            // btnLoadPrsNames
            // 
            this.btnLoadPrsNames.BackColor = System.Drawing.SystemColors.Control;
            this.btnLoadPrsNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadPrsNames.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnLoadPrsNames.Location = new System.Drawing.Point(6, 21);
            this.btnLoadPrsNames.Name = "btnLoadPrsNames";
            this.btnLoadPrsNames.Size = new System.Drawing.Size(129, 24);
            this.btnLoadPrsNames.TabIndex = 6;
            this.btnLoadPrsNames.Text = "Load from file...";
            this.btnLoadPrsNames.UseVisualStyleBackColor = false;
            this.btnLoadPrsNames.Click += new System.EventHandler(this.btnLoadPrsNames_Click);
            // 
            // btnSavePrsNames
            // 
            this.btnSavePrsNames.BackColor = System.Drawing.SystemColors.Control;
            this.btnSavePrsNames.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSavePrsNames.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnSavePrsNames.Location = new System.Drawing.Point(141, 21);
            this.btnSavePrsNames.Name = "btnSavePrsNames";
            this.btnSavePrsNames.Size = new System.Drawing.Size(129, 24);
            this.btnSavePrsNames.TabIndex = 5;
            this.btnSavePrsNames.Text = "Save to file...";
            this.btnSavePrsNames.UseVisualStyleBackColor = false;
            this.btnSavePrsNames.Click += new System.EventHandler(this.btnSavePrsNames_Click);
            // 
            // imlLed
            // 
            this.imlLed.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlLed.ImageStream")));
            this.imlLed.TransparentColor = System.Drawing.Color.Transparent;
            this.imlLed.Images.SetKeyName(0, "led spento.gif");
            this.imlLed.Images.SetKeyName(1, "led rosso.gif");
            this.imlLed.Images.SetKeyName(2, "led verde.gif");
            // 
            // tmrHidePb
            // 
            this.tmrHidePb.Interval = 500;
            this.tmrHidePb.Tick += new System.EventHandler(this.tmrHidePb_Tick);
            // 
            // tmrIrActivity
            // 
            this.tmrIrActivity.Tick += new System.EventHandler(this.tmrIrActivity_Tick);
            // 
            // tmrStatus
            // 
            this.tmrStatus.Interval = 2000;
            this.tmrStatus.Tick += new System.EventHandler(this.tmrStatus_Tick);
            // 
            // cmsChCells
            // 
            this.cmsChCells.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuGridChEdit,
            this.mnuGridSep1,
            this.mnuGridChMemHidden,
            this.mnuGridChMemLocked,
            this.mnuGridSep2,
            this.mnuGridChMemCopy,
            this.mnuGridChMemPaste,
            this.mnuGridSep3,
            this.mnuGridChMemWriteToDevice,
            this.mnuGridChMemReadFromDevice});
            this.cmsChCells.Name = "cmsChMem";
            this.cmsChCells.Size = new System.Drawing.Size(167, 176);
            // 
            // mnuGridChEdit
            // 
            this.mnuGridChEdit.Name = "mnuGridChEdit";
            this.mnuGridChEdit.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChEdit.Text = "Edit...";
            this.mnuGridChEdit.Click += new System.EventHandler(this.mnuGridChEdit_Click);
            // 
            // mnuGridSep1
            // 
            this.mnuGridSep1.Name = "mnuGridSep1";
            this.mnuGridSep1.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuGridChMemHidden
            // 
            this.mnuGridChMemHidden.CheckOnClick = true;
            this.mnuGridChMemHidden.Name = "mnuGridChMemHidden";
            this.mnuGridChMemHidden.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemHidden.Text = "Hidden";
            this.mnuGridChMemHidden.Click += new System.EventHandler(this.mnuChMemHidden_Click);
            // 
            // mnuGridChMemLocked
            // 
            this.mnuGridChMemLocked.CheckOnClick = true;
            this.mnuGridChMemLocked.Name = "mnuGridChMemLocked";
            this.mnuGridChMemLocked.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemLocked.Text = "Locked";
            this.mnuGridChMemLocked.Click += new System.EventHandler(this.mnuChMemLocked_Click);
            // 
            // mnuGridSep2
            // 
            this.mnuGridSep2.Name = "mnuGridSep2";
            this.mnuGridSep2.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuGridChMemCopy
            // 
            this.mnuGridChMemCopy.Name = "mnuGridChMemCopy";
            this.mnuGridChMemCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.mnuGridChMemCopy.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemCopy.Text = "Copy";
            this.mnuGridChMemCopy.Click += new System.EventHandler(this.mnuGridChMemCopy_Click);
            // 
            // mnuGridChMemPaste
            // 
            this.mnuGridChMemPaste.Name = "mnuGridChMemPaste";
            this.mnuGridChMemPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.mnuGridChMemPaste.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemPaste.Text = "Paste";
            this.mnuGridChMemPaste.Click += new System.EventHandler(this.mnuGridChMemPaste_Click);
            // 
            // mnuGridSep3
            // 
            this.mnuGridSep3.Name = "mnuGridSep3";
            this.mnuGridSep3.Size = new System.Drawing.Size(163, 6);
            // 
            // mnuGridChMemWriteToDevice
            // 
            this.mnuGridChMemWriteToDevice.Name = "mnuGridChMemWriteToDevice";
            this.mnuGridChMemWriteToDevice.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemWriteToDevice.Text = "Write to device";
            this.mnuGridChMemWriteToDevice.Click += new System.EventHandler(this.mnuChMemWriteToDevice_Click);
            // 
            // mnuGridChMemReadFromDevice
            // 
            this.mnuGridChMemReadFromDevice.Name = "mnuGridChMemReadFromDevice";
            this.mnuGridChMemReadFromDevice.Size = new System.Drawing.Size(166, 22);
            this.mnuGridChMemReadFromDevice.Text = "Read from device";
            this.mnuGridChMemReadFromDevice.Click += new System.EventHandler(this.mnuChMemReadFromDevice_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbOpen,
            this.tsbSave,
            this.toolStripSeparator,
            this.tsbMemView,
            this.toolStripSeparator1,
            this.tsbReadChMem,
            this.tsbWrite,
            this.tsbWriteChMem1,
            this.tsbWriteChNamesExp1});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1016, 25);
            this.toolStrip.TabIndex = 5;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tsbOpen
            // 
            this.tsbOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsbOpen.Image")));
            this.tsbOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Size = new System.Drawing.Size(23, 22);
            this.tsbOpen.Text = "Read from file";
            this.tsbOpen.Click += new System.EventHandler(this.tsbOpen_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.Image = ((System.Drawing.Image)(resources.GetObject("tsbSave.Image")));
            this.tsbSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new System.Drawing.Size(23, 22);
            this.tsbSave.Text = "Save to file";
            this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbMemView
            // 
            this.tsbMemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbMemViewWdf,
            this.tsbMemViewDevice});
            this.tsbMemView.Enabled = false;
            this.tsbMemView.Image = global::QuavoNex.Properties.Resources.ChMemView;
            this.tsbMemView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbMemView.Name = "tsbMemView";
            this.tsbMemView.Size = new System.Drawing.Size(108, 22);
            this.tsbMemView.Text = "Memory view";
            this.tsbMemView.ToolTipText = "Select Memory channels view";
            this.tsbMemView.Visible = false;
            // 
            // tsbMemViewWdf
            // 
            this.tsbMemViewWdf.Name = "tsbMemViewWdf";
            this.tsbMemViewWdf.Size = new System.Drawing.Size(152, 22);
            this.tsbMemViewWdf.Text = "Wdf";
            this.tsbMemViewWdf.Click += new System.EventHandler(this.tsbMemViewWdf_Click);
            // 
            // tsbMemViewDevice
            // 
            this.tsbMemViewDevice.Name = "tsbMemViewDevice";
            this.tsbMemViewDevice.Size = new System.Drawing.Size(152, 22);
            this.tsbMemViewDevice.Text = "Device";
            this.tsbMemViewDevice.Click += new System.EventHandler(this.tsbMemViewDevice_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator1.Visible = false;
            // 
            // tsbReadChMem
            // 
            this.tsbReadChMem.Image = global::QuavoNex.Properties.Resources.RdChMem;
            this.tsbReadChMem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbReadChMem.Name = "tsbReadChMem";
            this.tsbReadChMem.Size = new System.Drawing.Size(151, 22);
            this.tsbReadChMem.Text = "Read from device";
            this.tsbReadChMem.ToolTipText = "Read to device";
            this.tsbReadChMem.Click += new System.EventHandler(this.tsbReadChMem_Click);
            // 
            // tsbWrite
            // 
            this.tsbWrite.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbWriteChMem,
            this.tsbWriteChNamesExp});
            this.tsbWrite.Image = global::QuavoNex.Properties.Resources.WrChMem;
            this.tsbWrite.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbWrite.Name = "tsbWrite";
            this.tsbWrite.Size = new System.Drawing.Size(162, 22);
            this.tsbWrite.Text = "Write to device";
            // 
            // tsbWriteChMem
            // 
            this.tsbWriteChMem.Name = "tsbWriteChMem";
            this.tsbWriteChMem.Size = new System.Drawing.Size(160, 22);
            this.tsbWriteChMem.Text = "All";
            this.tsbWriteChMem.Click += new System.EventHandler(this.tsbWriteChMem_Click);
            // 
            // tsbWriteChNamesExp
            // 
            this.tsbWriteChNamesExp.Name = "tsbWriteChNamesExp";
            this.tsbWriteChNamesExp.Size = new System.Drawing.Size(160, 22);
            this.tsbWriteChNamesExp.Text = "Names/exp only";
            this.tsbWriteChNamesExp.Click += new System.EventHandler(this.tsbWriteChNamesExp_Click);
            // 
            // tsbWriteChMem1
            // 
            this.tsbWriteChMem1.Image = global::QuavoNex.Properties.Resources.WrChMem;
            this.tsbWriteChMem1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbWriteChMem1.Name = "tsbWriteChMem1";
            this.tsbWriteChMem1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tsbWriteChMem1.Size = new System.Drawing.Size(153, 22);
            this.tsbWriteChMem1.Text = "Write channels memory";
            this.tsbWriteChMem1.Visible = false;
            this.tsbWriteChMem1.Click += new System.EventHandler(this.tsbWriteChMem_Click);
            // 
            // tsbWriteChNamesExp1
            // 
            this.tsbWriteChNamesExp1.Image = global::QuavoNex.Properties.Resources.WrChMem;
            this.tsbWriteChNamesExp1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbWriteChNamesExp1.Name = "tsbWriteChNamesExp1";
            this.tsbWriteChNamesExp1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tsbWriteChNamesExp1.Size = new System.Drawing.Size(166, 22);
            this.tsbWriteChNamesExp1.Text = "Write channels names/exp";
            this.tsbWriteChNamesExp1.Visible = false;
            this.tsbWriteChNamesExp1.Click += new System.EventHandler(this.tsbWriteChNamesExp_Click);
            // 
            // cmsGrHeader
            // 
            this.cmsGrHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuGridGrEdit,
            this.mnuGridGrSep1,
            this.mnuGridGrCopy,
            this.mnuGridGrPaste,
            this.mnuGridGrSep2,
            this.mnuGridGrDevWrGr,
            this.mnuGridGrDevRdGr,
            this.mnuGridGrDevWrGrHeader,
            this.mnuGridGrDevRdGrHeader});
            this.cmsGrHeader.Name = "cmsChMem";
            this.cmsGrHeader.Size = new System.Drawing.Size(241, 170);
            // 
            // mnuGridGrEdit
            // 
            this.mnuGridGrEdit.Enabled = false;
            this.mnuGridGrEdit.Name = "mnuGridGrEdit";
            this.mnuGridGrEdit.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrEdit.Text = "Group edit...";
            // 
            // mnuGridGrSep1
            // 
            this.mnuGridGrSep1.Name = "mnuGridGrSep1";
            this.mnuGridGrSep1.Size = new System.Drawing.Size(237, 6);
            // 
            // mnuGridGrCopy
            // 
            this.mnuGridGrCopy.Enabled = false;
            this.mnuGridGrCopy.Name = "mnuGridGrCopy";
            this.mnuGridGrCopy.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrCopy.Text = "Copy";
            // 
            // mnuGridGrPaste
            // 
            this.mnuGridGrPaste.Enabled = false;
            this.mnuGridGrPaste.Name = "mnuGridGrPaste";
            this.mnuGridGrPaste.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrPaste.Text = "Paste";
            // 
            // mnuGridGrSep2
            // 
            this.mnuGridGrSep2.Name = "mnuGridGrSep2";
            this.mnuGridGrSep2.Size = new System.Drawing.Size(237, 6);
            // 
            // mnuGridGrDevWrGr
            // 
            this.mnuGridGrDevWrGr.Enabled = false;
            this.mnuGridGrDevWrGr.Name = "mnuGridGrDevWrGr";
            this.mnuGridGrDevWrGr.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrDevWrGr.Text = "Write all group to device";
            // 
            // mnuGridGrDevRdGr
            // 
            this.mnuGridGrDevRdGr.Enabled = false;
            this.mnuGridGrDevRdGr.Name = "mnuGridGrDevRdGr";
            this.mnuGridGrDevRdGr.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrDevRdGr.Text = "Read all group from device";
            // 
            // mnuGridGrDevWrGrHeader
            // 
            this.mnuGridGrDevWrGrHeader.Enabled = false;
            this.mnuGridGrDevWrGrHeader.Name = "mnuGridGrDevWrGrHeader";
            this.mnuGridGrDevWrGrHeader.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrDevWrGrHeader.Text = "Write header group to device";
            // 
            // mnuGridGrDevRdGrHeader
            // 
            this.mnuGridGrDevRdGrHeader.Enabled = false;
            this.mnuGridGrDevRdGrHeader.Name = "mnuGridGrDevRdGrHeader";
            this.mnuGridGrDevRdGrHeader.Size = new System.Drawing.Size(240, 22);
            this.mnuGridGrDevRdGrHeader.Text = "Read header group from device";
            // 
            // pnlLeft
            // 
            this.pnlLeft.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlLeft.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.pnlLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLeft.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.pnlLeft.Color2 = System.Drawing.Color.Black;
            this.pnlLeft.Controls.Add(this.grbMCR42xInfo);
            this.pnlLeft.Controls.Add(this.grbUpkIf);
            this.pnlLeft.ImagesList = null;
            this.pnlLeft.Location = new System.Drawing.Point(0, 52);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.ShadingCenter = 0F;
            this.pnlLeft.Size = new System.Drawing.Size(252, 616);
            this.pnlLeft.TabIndex = 3;
            // 
            // grbMCR42xInfo
            // 
            this.grbMCR42xInfo.BackColor = System.Drawing.Color.Transparent;
            this.grbMCR42xInfo.Controls.Add(this.grbPreset);
            this.grbMCR42xInfo.Controls.Add(this.btnConnect);
            this.grbMCR42xInfo.Controls.Add(this.btnResetDevice);
            this.grbMCR42xInfo.Controls.Add(this.lblModeValue);
            this.grbMCR42xInfo.Controls.Add(this.lblMode);
            this.grbMCR42xInfo.Controls.Add(this.lblHwRevValue);
            this.grbMCR42xInfo.Controls.Add(this.lblHwRev);
            this.grbMCR42xInfo.Controls.Add(this.lblOptionValue);
            this.grbMCR42xInfo.Controls.Add(this.lblOption);
            this.grbMCR42xInfo.Controls.Add(this.grbRx2);
            this.grbMCR42xInfo.Controls.Add(this.grbRx1);
            this.grbMCR42xInfo.Controls.Add(this.lblReceiversValue);
            this.grbMCR42xInfo.Controls.Add(this.lblReceivers);
            this.grbMCR42xInfo.Controls.Add(this.lblBootVerValue);
            this.grbMCR42xInfo.Controls.Add(this.lblAppVerValue);
            this.grbMCR42xInfo.Controls.Add(this.lblSerialValue);
            this.grbMCR42xInfo.Controls.Add(this.lblModelValue);
            this.grbMCR42xInfo.Controls.Add(this.lblBootVer);
            this.grbMCR42xInfo.Controls.Add(this.lblAppVer);
            this.grbMCR42xInfo.Controls.Add(this.lblSerial);
            this.grbMCR42xInfo.Controls.Add(this.lblModel);
            this.grbMCR42xInfo.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbMCR42xInfo.Location = new System.Drawing.Point(11, 118);
            this.grbMCR42xInfo.Name = "grbMCR42xInfo";
            this.grbMCR42xInfo.Size = new System.Drawing.Size(229, 467);
            this.grbMCR42xInfo.TabIndex = 9;
            this.grbMCR42xInfo.TabStop = false;
            this.grbMCR42xInfo.Text = "MCR4x device";
            // 
            // grbPreset
            // 
            this.grbPreset.BackColor = System.Drawing.Color.Transparent;
            this.grbPreset.Controls.Add(this.btnWritePrs3Name);
            this.grbPreset.Controls.Add(this.txtPrs3Name);
            this.grbPreset.Controls.Add(this.btnWritePrs2Name);
            this.grbPreset.Controls.Add(this.txtPrs2Name);
            this.grbPreset.Controls.Add(this.btnWritePrs1Name);
            this.grbPreset.Controls.Add(this.txtPrs1Name);
            this.grbPreset.Controls.Add(this.label1);
            this.grbPreset.Controls.Add(this.label2);
            this.grbPreset.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbPreset.Location = new System.Drawing.Point(9, 306);
            this.grbPreset.Name = "grbPreset";
            this.grbPreset.Size = new System.Drawing.Size(213, 104);
            this.grbPreset.TabIndex = 39;
            this.grbPreset.TabStop = false;
            this.grbPreset.Text = "Preset names";
            // 
            // btnWritePrs3Name
            // 
            this.btnWritePrs3Name.BackColor = System.Drawing.SystemColors.Control;
            this.btnWritePrs3Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWritePrs3Name.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnWritePrs3Name.Location = new System.Drawing.Point(120, 68);
            this.btnWritePrs3Name.Name = "btnWritePrs3Name";
            this.btnWritePrs3Name.Size = new System.Drawing.Size(84, 23);
            this.btnWritePrs3Name.TabIndex = 16;
            this.btnWritePrs3Name.Text = "Write";
            this.btnWritePrs3Name.UseVisualStyleBackColor = false;
            this.btnWritePrs3Name.Click += new System.EventHandler(this.btnWritePrs3Name_Click);
            // 
            // txtPrs3Name
            // 
            this.txtPrs3Name.Location = new System.Drawing.Point(12, 71);
            this.txtPrs3Name.MaxLength = 12;
            this.txtPrs3Name.Name = "txtPrs3Name";
            this.txtPrs3Name.Size = new System.Drawing.Size(84, 20);
            this.txtPrs3Name.TabIndex = 15;
            // 
            // btnWritePrs2Name
            // 
            this.btnWritePrs2Name.BackColor = System.Drawing.SystemColors.Control;
            this.btnWritePrs2Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWritePrs2Name.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnWritePrs2Name.Location = new System.Drawing.Point(120, 42);
            this.btnWritePrs2Name.Name = "btnWritePrs2Name";
            this.btnWritePrs2Name.Size = new System.Drawing.Size(84, 23);
            this.btnWritePrs2Name.TabIndex = 14;
            this.btnWritePrs2Name.Text = "Write";
            this.btnWritePrs2Name.UseVisualStyleBackColor = false;
            this.btnWritePrs2Name.Click += new System.EventHandler(this.btnWritePrs2Name_Click);
            // 
            // txtPrs2Name
            // 
            this.txtPrs2Name.Location = new System.Drawing.Point(12, 45);
            this.txtPrs2Name.MaxLength = 12;
            this.txtPrs2Name.Name = "txtPrs2Name";
            this.txtPrs2Name.Size = new System.Drawing.Size(84, 20);
            this.txtPrs2Name.TabIndex = 13;
            // 
            // btnWritePrs1Name
            // 
            this.btnWritePrs1Name.BackColor = System.Drawing.SystemColors.Control;
            this.btnWritePrs1Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWritePrs1Name.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnWritePrs1Name.Location = new System.Drawing.Point(120, 16);
            this.btnWritePrs1Name.Name = "btnWritePrs1Name";
            this.btnWritePrs1Name.Size = new System.Drawing.Size(84, 23);
            this.btnWritePrs1Name.TabIndex = 12;
            this.btnWritePrs1Name.Text = "Write";
            this.btnWritePrs1Name.UseVisualStyleBackColor = false;
            this.btnWritePrs1Name.Click += new System.EventHandler(this.btnWritePrs1Name_Click);
            // 
            // txtPrs1Name
            // 
            this.txtPrs1Name.Location = new System.Drawing.Point(12, 19);
            this.txtPrs1Name.MaxLength = 12;
            this.txtPrs1Name.Name = "txtPrs1Name";
            this.txtPrs1Name.Size = new System.Drawing.Size(84, 20);
            this.txtPrs1Name.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(37, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(26, 13);
            this.label1.TabIndex = 3;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(37, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 2;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnConnect
            // 
            this.btnConnect.BackColor = System.Drawing.SystemColors.Control;
            this.btnConnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnConnect.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnConnect.Location = new System.Drawing.Point(118, 429);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(104, 26);
            this.btnConnect.TabIndex = 10;
            this.btnConnect.Text = "Connect";
            this.btnConnect.UseVisualStyleBackColor = false;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnResetDevice
            // 
            this.btnResetDevice.BackColor = System.Drawing.SystemColors.Control;
            this.btnResetDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnResetDevice.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnResetDevice.Location = new System.Drawing.Point(9, 429);
            this.btnResetDevice.Name = "btnResetDevice";
            this.btnResetDevice.Size = new System.Drawing.Size(103, 26);
            this.btnResetDevice.TabIndex = 8;
            this.btnResetDevice.Text = "Reset";
            this.btnResetDevice.UseVisualStyleBackColor = false;
            this.btnResetDevice.Click += new System.EventHandler(this.btnResetDevice_Click);
            // 
            // lblModeValue
            // 
            this.lblModeValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblModeValue.Location = new System.Drawing.Point(99, 145);
            this.lblModeValue.Name = "lblModeValue";
            this.lblModeValue.Size = new System.Drawing.Size(73, 13);
            this.lblModeValue.TabIndex = 38;
            this.lblModeValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMode
            // 
            this.lblMode.AutoSize = true;
            this.lblMode.Location = new System.Drawing.Point(6, 145);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(37, 13);
            this.lblMode.TabIndex = 36;
            this.lblMode.Text = "Mode:";
            // 
            // lblHwRevValue
            // 
            this.lblHwRevValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHwRevValue.Location = new System.Drawing.Point(122, 65);
            this.lblHwRevValue.Name = "lblHwRevValue";
            this.lblHwRevValue.Size = new System.Drawing.Size(91, 13);
            this.lblHwRevValue.TabIndex = 21;
            this.lblHwRevValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblHwRev
            // 
            this.lblHwRev.AutoSize = true;
            this.lblHwRev.Location = new System.Drawing.Point(6, 65);
            this.lblHwRev.Name = "lblHwRev";
            this.lblHwRev.Size = new System.Drawing.Size(47, 13);
            this.lblHwRev.TabIndex = 20;
            this.lblHwRev.Text = "HW rev:";
            // 
            // lblOptionValue
            // 
            this.lblOptionValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOptionValue.Location = new System.Drawing.Point(122, 45);
            this.lblOptionValue.Name = "lblOptionValue";
            this.lblOptionValue.Size = new System.Drawing.Size(91, 13);
            this.lblOptionValue.TabIndex = 19;
            this.lblOptionValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblOption
            // 
            this.lblOption.AutoSize = true;
            this.lblOption.Location = new System.Drawing.Point(6, 45);
            this.lblOption.Name = "lblOption";
            this.lblOption.Size = new System.Drawing.Size(41, 13);
            this.lblOption.TabIndex = 18;
            this.lblOption.Text = "Option:";
            // 
            // grbRx2
            // 
            this.grbRx2.BackColor = System.Drawing.Color.Transparent;
            this.grbRx2.Controls.Add(this.grbRx2Name);
            this.grbRx2.Controls.Add(this.lblRx2ChValue);
            this.grbRx2.Controls.Add(this.lblRx2GrValue);
            this.grbRx2.Controls.Add(this.lblRx2Ch);
            this.grbRx2.Controls.Add(this.lblRx2Gr);
            this.grbRx2.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbRx2.Location = new System.Drawing.Point(119, 180);
            this.grbRx2.Name = "grbRx2";
            this.grbRx2.Size = new System.Drawing.Size(103, 120);
            this.grbRx2.TabIndex = 17;
            this.grbRx2.TabStop = false;
            this.grbRx2.Text = "Rx2";
            // 
            // grbRx2Name
            // 
            this.grbRx2Name.BackColor = System.Drawing.Color.Transparent;
            this.grbRx2Name.Controls.Add(this.btnRx2Name);
            this.grbRx2Name.Controls.Add(this.txtRx2Name);
            this.grbRx2Name.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbRx2Name.Location = new System.Drawing.Point(6, 51);
            this.grbRx2Name.Name = "grbRx2Name";
            this.grbRx2Name.Size = new System.Drawing.Size(91, 64);
            this.grbRx2Name.TabIndex = 13;
            this.grbRx2Name.TabStop = false;
            this.grbRx2Name.Text = "Name";
            // 
            // btnRx2Name
            // 
            this.btnRx2Name.BackColor = System.Drawing.SystemColors.Control;
            this.btnRx2Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRx2Name.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRx2Name.Location = new System.Drawing.Point(4, 38);
            this.btnRx2Name.Name = "btnRx2Name";
            this.btnRx2Name.Size = new System.Drawing.Size(84, 23);
            this.btnRx2Name.TabIndex = 12;
            this.btnRx2Name.Text = "Write";
            this.btnRx2Name.UseVisualStyleBackColor = false;
            this.btnRx2Name.Click += new System.EventHandler(this.btnRx2Name_Click);
            // 
            // txtRx2Name
            // 
            this.txtRx2Name.Location = new System.Drawing.Point(4, 14);
            this.txtRx2Name.MaxLength = 12;
            this.txtRx2Name.Name = "txtRx2Name";
            this.txtRx2Name.Size = new System.Drawing.Size(84, 20);
            this.txtRx2Name.TabIndex = 5;
            // 
            // lblRx2ChValue
            // 
            this.lblRx2ChValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblRx2ChValue.Location = new System.Drawing.Point(37, 35);
            this.lblRx2ChValue.Name = "lblRx2ChValue";
            this.lblRx2ChValue.Size = new System.Drawing.Size(26, 13);
            this.lblRx2ChValue.TabIndex = 3;
            this.lblRx2ChValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRx2GrValue
            // 
            this.lblRx2GrValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblRx2GrValue.Location = new System.Drawing.Point(37, 16);
            this.lblRx2GrValue.Name = "lblRx2GrValue";
            this.lblRx2GrValue.Size = new System.Drawing.Size(26, 13);
            this.lblRx2GrValue.TabIndex = 2;
            this.lblRx2GrValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRx2Ch
            // 
            this.lblRx2Ch.AutoSize = true;
            this.lblRx2Ch.Location = new System.Drawing.Point(5, 35);
            this.lblRx2Ch.Name = "lblRx2Ch";
            this.lblRx2Ch.Size = new System.Drawing.Size(25, 13);
            this.lblRx2Ch.TabIndex = 1;
            this.lblRx2Ch.Text = "CH:";
            // 
            // lblRx2Gr
            // 
            this.lblRx2Gr.AutoSize = true;
            this.lblRx2Gr.Location = new System.Drawing.Point(5, 16);
            this.lblRx2Gr.Name = "lblRx2Gr";
            this.lblRx2Gr.Size = new System.Drawing.Size(26, 13);
            this.lblRx2Gr.TabIndex = 0;
            this.lblRx2Gr.Text = "GR:";
            // 
            // grbRx1
            // 
            this.grbRx1.BackColor = System.Drawing.Color.Transparent;
            this.grbRx1.Controls.Add(this.grbRx1Name);
            this.grbRx1.Controls.Add(this.lblRx1ChValue);
            this.grbRx1.Controls.Add(this.lblRx1GrValue);
            this.grbRx1.Controls.Add(this.lblRx1Ch);
            this.grbRx1.Controls.Add(this.lblRx1Gr);
            this.grbRx1.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbRx1.Location = new System.Drawing.Point(9, 180);
            this.grbRx1.Name = "grbRx1";
            this.grbRx1.Size = new System.Drawing.Size(105, 120);
            this.grbRx1.TabIndex = 16;
            this.grbRx1.TabStop = false;
            this.grbRx1.Text = "Rx1";
            // 
            // grbRx1Name
            // 
            this.grbRx1Name.BackColor = System.Drawing.Color.Transparent;
            this.grbRx1Name.Controls.Add(this.btnRx1Name);
            this.grbRx1Name.Controls.Add(this.txtRx1Name);
            this.grbRx1Name.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbRx1Name.Location = new System.Drawing.Point(8, 51);
            this.grbRx1Name.Name = "grbRx1Name";
            this.grbRx1Name.Size = new System.Drawing.Size(91, 64);
            this.grbRx1Name.TabIndex = 14;
            this.grbRx1Name.TabStop = false;
            this.grbRx1Name.Text = "Name";
            // 
            // btnRx1Name
            // 
            this.btnRx1Name.BackColor = System.Drawing.SystemColors.Control;
            this.btnRx1Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRx1Name.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnRx1Name.Location = new System.Drawing.Point(4, 38);
            this.btnRx1Name.Name = "btnRx1Name";
            this.btnRx1Name.Size = new System.Drawing.Size(84, 23);
            this.btnRx1Name.TabIndex = 12;
            this.btnRx1Name.Text = "Write";
            this.btnRx1Name.UseVisualStyleBackColor = false;
            this.btnRx1Name.Click += new System.EventHandler(this.btnRx1Name_Click);
            // 
            // txtRx1Name
            // 
            this.txtRx1Name.Location = new System.Drawing.Point(4, 14);
            this.txtRx1Name.MaxLength = 12;
            this.txtRx1Name.Name = "txtRx1Name";
            this.txtRx1Name.Size = new System.Drawing.Size(84, 20);
            this.txtRx1Name.TabIndex = 5;
            // 
            // lblRx1ChValue
            // 
            this.lblRx1ChValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblRx1ChValue.Location = new System.Drawing.Point(37, 35);
            this.lblRx1ChValue.Name = "lblRx1ChValue";
            this.lblRx1ChValue.Size = new System.Drawing.Size(26, 13);
            this.lblRx1ChValue.TabIndex = 3;
            this.lblRx1ChValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRx1GrValue
            // 
            this.lblRx1GrValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblRx1GrValue.Location = new System.Drawing.Point(37, 16);
            this.lblRx1GrValue.Name = "lblRx1GrValue";
            this.lblRx1GrValue.Size = new System.Drawing.Size(26, 13);
            this.lblRx1GrValue.TabIndex = 2;
            this.lblRx1GrValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRx1Ch
            // 
            this.lblRx1Ch.AutoSize = true;
            this.lblRx1Ch.Location = new System.Drawing.Point(5, 35);
            this.lblRx1Ch.Name = "lblRx1Ch";
            this.lblRx1Ch.Size = new System.Drawing.Size(25, 13);
            this.lblRx1Ch.TabIndex = 1;
            this.lblRx1Ch.Text = "CH:";
            // 
            // lblRx1Gr
            // 
            this.lblRx1Gr.AutoSize = true;
            this.lblRx1Gr.Location = new System.Drawing.Point(5, 16);
            this.lblRx1Gr.Name = "lblRx1Gr";
            this.lblRx1Gr.Size = new System.Drawing.Size(26, 13);
            this.lblRx1Gr.TabIndex = 0;
            this.lblRx1Gr.Text = "GR:";
            // 
            // lblReceiversValue
            // 
            this.lblReceiversValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblReceiversValue.Location = new System.Drawing.Point(99, 164);
            this.lblReceiversValue.Name = "lblReceiversValue";
            this.lblReceiversValue.Size = new System.Drawing.Size(71, 13);
            this.lblReceiversValue.TabIndex = 15;
            this.lblReceiversValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblReceivers
            // 
            this.lblReceivers.AutoSize = true;
            this.lblReceivers.Location = new System.Drawing.Point(6, 164);
            this.lblReceivers.Name = "lblReceivers";
            this.lblReceivers.Size = new System.Drawing.Size(58, 13);
            this.lblReceivers.TabIndex = 14;
            this.lblReceivers.Text = "Receivers:";
            // 
            // lblBootVerValue
            // 
            this.lblBootVerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBootVerValue.Location = new System.Drawing.Point(122, 125);
            this.lblBootVerValue.Name = "lblBootVerValue";
            this.lblBootVerValue.Size = new System.Drawing.Size(91, 13);
            this.lblBootVerValue.TabIndex = 13;
            this.lblBootVerValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblAppVerValue
            // 
            this.lblAppVerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAppVerValue.Location = new System.Drawing.Point(122, 105);
            this.lblAppVerValue.Name = "lblAppVerValue";
            this.lblAppVerValue.Size = new System.Drawing.Size(91, 13);
            this.lblAppVerValue.TabIndex = 12;
            this.lblAppVerValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblSerialValue
            // 
            this.lblSerialValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSerialValue.Location = new System.Drawing.Point(122, 85);
            this.lblSerialValue.Name = "lblSerialValue";
            this.lblSerialValue.Size = new System.Drawing.Size(91, 13);
            this.lblSerialValue.TabIndex = 11;
            this.lblSerialValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblModelValue
            // 
            this.lblModelValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblModelValue.Location = new System.Drawing.Point(122, 25);
            this.lblModelValue.Name = "lblModelValue";
            this.lblModelValue.Size = new System.Drawing.Size(91, 13);
            this.lblModelValue.TabIndex = 10;
            this.lblModelValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBootVer
            // 
            this.lblBootVer.AutoSize = true;
            this.lblBootVer.Location = new System.Drawing.Point(6, 125);
            this.lblBootVer.Name = "lblBootVer";
            this.lblBootVer.Size = new System.Drawing.Size(50, 13);
            this.lblBootVer.TabIndex = 9;
            this.lblBootVer.Text = "Boot ver:";
            // 
            // lblAppVer
            // 
            this.lblAppVer.AutoSize = true;
            this.lblAppVer.Location = new System.Drawing.Point(6, 105);
            this.lblAppVer.Name = "lblAppVer";
            this.lblAppVer.Size = new System.Drawing.Size(47, 13);
            this.lblAppVer.TabIndex = 7;
            this.lblAppVer.Text = "App ver:";
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(6, 85);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(36, 13);
            this.lblSerial.TabIndex = 5;
            this.lblSerial.Text = "Serial:";
            // 
            // lblModel
            // 
            this.lblModel.AutoSize = true;
            this.lblModel.Location = new System.Drawing.Point(6, 25);
            this.lblModel.Name = "lblModel";
            this.lblModel.Size = new System.Drawing.Size(39, 13);
            this.lblModel.TabIndex = 3;
            this.lblModel.Text = "Model:";
            // 
            // grbUpkIf
            // 
            this.grbUpkIf.BackColor = System.Drawing.Color.Transparent;
            this.grbUpkIf.Controls.Add(this.lblUpkFwVerValue);
            this.grbUpkIf.Controls.Add(this.lblUpkFwVer);
            this.grbUpkIf.Controls.Add(this.lblUpkCommError);
            this.grbUpkIf.Controls.Add(this.lblUpkIrActivity);
            this.grbUpkIf.Controls.Add(this.lblUpkIfConnection);
            this.grbUpkIf.Controls.Add(this.pbUpkCommError);
            this.grbUpkIf.Controls.Add(this.pbUpkIrActivity);
            this.grbUpkIf.Controls.Add(this.pbUpkConnected);
            this.grbUpkIf.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.grbUpkIf.Location = new System.Drawing.Point(11, 2);
            this.grbUpkIf.Name = "grbUpkIf";
            this.grbUpkIf.Size = new System.Drawing.Size(229, 112);
            this.grbUpkIf.TabIndex = 0;
            this.grbUpkIf.TabStop = false;
            this.grbUpkIf.Text = "UPK300 Interface";
            // 
            // lblUpkFwVerValue
            // 
            this.lblUpkFwVerValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUpkFwVerValue.Location = new System.Drawing.Point(137, 21);
            this.lblUpkFwVerValue.Name = "lblUpkFwVerValue";
            this.lblUpkFwVerValue.Size = new System.Drawing.Size(76, 13);
            this.lblUpkFwVerValue.TabIndex = 38;
            this.lblUpkFwVerValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblUpkFwVer
            // 
            this.lblUpkFwVer.AutoSize = true;
            this.lblUpkFwVer.Location = new System.Drawing.Point(8, 21);
            this.lblUpkFwVer.Name = "lblUpkFwVer";
            this.lblUpkFwVer.Size = new System.Drawing.Size(45, 13);
            this.lblUpkFwVer.TabIndex = 37;
            this.lblUpkFwVer.Text = "FW ver:";
            // 
            // lblUpkCommError
            // 
            this.lblUpkCommError.AutoSize = true;
            this.lblUpkCommError.Location = new System.Drawing.Point(6, 88);
            this.lblUpkCommError.Name = "lblUpkCommError";
            this.lblUpkCommError.Size = new System.Drawing.Size(106, 13);
            this.lblUpkCommError.TabIndex = 36;
            this.lblUpkCommError.Text = "Communication error:";
            // 
            // lblUpkIrActivity
            // 
            this.lblUpkIrActivity.AutoSize = true;
            this.lblUpkIrActivity.Location = new System.Drawing.Point(6, 66);
            this.lblUpkIrActivity.Name = "lblUpkIrActivity";
            this.lblUpkIrActivity.Size = new System.Drawing.Size(57, 13);
            this.lblUpkIrActivity.TabIndex = 35;
            this.lblUpkIrActivity.Text = "IR activity:";
            // 
            // lblUpkIfConnection
            // 
            this.lblUpkIfConnection.AutoSize = true;
            this.lblUpkIfConnection.Location = new System.Drawing.Point(6, 43);
            this.lblUpkIfConnection.Name = "lblUpkIfConnection";
            this.lblUpkIfConnection.Size = new System.Drawing.Size(108, 13);
            this.lblUpkIfConnection.TabIndex = 34;
            this.lblUpkIfConnection.Text = "Interface connection:";
            // 
            // pbUpkCommError
            // 
            this.pbUpkCommError.Image = ((System.Drawing.Image)(resources.GetObject("pbUpkCommError.Image")));
            this.pbUpkCommError.Location = new System.Drawing.Point(197, 84);
            this.pbUpkCommError.Name = "pbUpkCommError";
            this.pbUpkCommError.Size = new System.Drawing.Size(16, 17);
            this.pbUpkCommError.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUpkCommError.TabIndex = 33;
            this.pbUpkCommError.TabStop = false;
            // 
            // pbUpkIrActivity
            // 
            this.pbUpkIrActivity.Image = ((System.Drawing.Image)(resources.GetObject("pbUpkIrActivity.Image")));
            this.pbUpkIrActivity.Location = new System.Drawing.Point(197, 62);
            this.pbUpkIrActivity.Name = "pbUpkIrActivity";
            this.pbUpkIrActivity.Size = new System.Drawing.Size(16, 17);
            this.pbUpkIrActivity.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUpkIrActivity.TabIndex = 32;
            this.pbUpkIrActivity.TabStop = false;
            // 
            // pbUpkConnected
            // 
            this.pbUpkConnected.Image = ((System.Drawing.Image)(resources.GetObject("pbUpkConnected.Image")));
            this.pbUpkConnected.Location = new System.Drawing.Point(197, 41);
            this.pbUpkConnected.Name = "pbUpkConnected";
            this.pbUpkConnected.Size = new System.Drawing.Size(16, 17);
            this.pbUpkConnected.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUpkConnected.TabIndex = 31;
            this.pbUpkConnected.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1016, 693);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.pnlLeft);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.mnuMain);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mnuMain;
            this.MinimumSize = new System.Drawing.Size(770, 560);
            this.Name = "MainForm";
            this.Text = "Norberio MCR4x Manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.tabs.ResumeLayout(false);
            this.tpChannels.ResumeLayout(false);
            this.pnlChMem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvChMem)).EndInit();
            this.tpUpgrade.ResumeLayout(false);
            this.pnlFrUpgrade.ResumeLayout(false);
            this.pnlFrUpgrade.PerformLayout();
            this.grbFWInfo.ResumeLayout(false);
            this.grbFWInfo.PerformLayout();
            this.tpPresets.ResumeLayout(false);
            this.pnlDebug.ResumeLayout(false);
            this.grbChNames.ResumeLayout(false);
            this.grbPrsNames.ResumeLayout(false);
            this.cmsChCells.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.cmsGrHeader.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.grbMCR42xInfo.ResumeLayout(false);
            this.grbMCR42xInfo.PerformLayout();
            this.grbPreset.ResumeLayout(false);
            this.grbPreset.PerformLayout();
            this.grbRx2.ResumeLayout(false);
            this.grbRx2.PerformLayout();
            this.grbRx2Name.ResumeLayout(false);
            this.grbRx2Name.PerformLayout();
            this.grbRx1.ResumeLayout(false);
            this.grbRx1.PerformLayout();
            this.grbRx1Name.ResumeLayout(false);
            this.grbRx1Name.PerformLayout();
            this.grbUpkIf.ResumeLayout(false);
            this.grbUpkIf.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkCommError)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkIrActivity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUpkConnected)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

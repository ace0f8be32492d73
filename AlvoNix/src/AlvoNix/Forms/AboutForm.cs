/*
 * Shows an about dialog. InitializeComponent builds a fixed layout and hooks AboutForm_Load. On
 * each load, that handler sets the title and version label, then fills the list with one row per
 * loadable .dll in the startup folder. It finishes with two rows taken from the Silabs fields,
 * which the two write-only properties fill in beforehand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace AlvoNix.Forms
{
    /// <summary>
    /// Dialog showing the tool version, every managed DLL in the startup folder with its version,
    /// and two Silabs entries supplied by the caller.
    /// </summary>
    public class AboutForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblAppVersion;
        private System.Windows.Forms.Label lblAppVersionValue;
        private System.Windows.Forms.Label lblInfo;
        /// <summary>
        /// Two-column Details list, name then version, filled only by AboutForm_Load.
        /// </summary>
        private System.Windows.Forms.ListView lvwAssemblies;
        private System.Windows.Forms.Label lblAssemblies;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.PictureBox pbLogo;
        /// <summary>
        /// Shown as "?" when the caller does not set the matching property before the form loads.
        /// </summary>
        private string                        _strSilabsDllVer    = "?";
        private string                        _strSilabsDriverVer = "?";
        private System.ComponentModel.IContainer components = null;

        public AboutForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once per showing, and the title set here replaces the fixed one from
        /// InitializeComponent.
        /// </summary>
        private void AboutForm_Load(object sender, System.EventArgs e)
        {
            // application version
            this.Text = "About " + Assembly.GetExecutingAssembly().GetName().Name;
            lblAppVersionValue.Text = "v. " + Application.ProductVersion;

            // list of assemblies
            ListViewItem lviAsm;
            // Lists only the top level of the startup folder, not subfolders, and the order of the
            // returned files is not guaranteed, so row order can vary.
            string[]     files = Directory.GetFiles(Application.StartupPath);
            foreach (string file in files)
            {
                // The comparison is case-sensitive, so a file ending in ".DLL" is skipped.
                if (Path.GetExtension(file) != ".dll") continue;
                try
                {
                    // LoadFile keeps the assembly loaded for the rest of the process. Native DLLs
                    // throw here, and the empty catch leaves them off the list without notice.
                    Version ver = Assembly.LoadFile(file).GetName().Version;
                    // The row name drops the folder and extension, so "C:\App\Tools.dll" lists as
                    // "Tools".
                    lviAsm = new ListViewItem(Path.GetFileNameWithoutExtension(file));
                    lviAsm.SubItems.Add("v" + ver.ToString());
                    lvwAssemblies.Items.Add(lviAsm);
                }
                catch { }
            }

            // Silabs dll version
            lviAsm = new ListViewItem("Silabs dll");
            // These rows are added after the loop, so they always follow the DLL rows whatever the
            // folder holds.
            lviAsm.SubItems.Add(_strSilabsDllVer);
            lvwAssemblies.Items.Add(lviAsm);

            // Silabs driver version
            lviAsm = new ListViewItem("Silabs driver");
            lviAsm.SubItems.Add(_strSilabsDriverVer);
            lvwAssemblies.Items.Add(lviAsm);
        }

        #region Public props
        /// <summary>
        /// Write-only, and read only in AboutForm_Load, so it must be set before the dialog is
        /// shown.
        /// </summary>
        public string SilabsDllVer
        {
            set { _strSilabsDllVer = value; }
        }

        public string SilabsDriverVer
        {
            set { _strSilabsDriverVer = value; }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Child components are released only when disposing is true, that is, on an explicit
            // Dispose call and not from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent
        /// <summary>
        /// btnOK is both AcceptButton and CancelButton with DialogResult Cancel, so Enter, Esc and
        /// OK all close with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.lblAppVersion = new System.Windows.Forms.Label();
            this.lblAppVersionValue = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lvwAssemblies = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.lblAssemblies = new System.Windows.Forms.Label();
            this.pbLogo = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.Gainsboro;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Location = new System.Drawing.Point(153, 276);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 21);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // lblAppVersion
            // 
            this.lblAppVersion.Location = new System.Drawing.Point(59, 45);
            this.lblAppVersion.Name = "lblAppVersion";
            this.lblAppVersion.Size = new System.Drawing.Size(48, 13);
            this.lblAppVersion.TabIndex = 7;
            this.lblAppVersion.Text = "Version:";
            // 
            // lblAppVersionValue
            // 
            this.lblAppVersionValue.Location = new System.Drawing.Point(145, 45);
            this.lblAppVersionValue.Name = "lblAppVersionValue";
            this.lblAppVersionValue.Size = new System.Drawing.Size(69, 13);
            this.lblAppVersionValue.TabIndex = 8;
            // 
            // lblInfo
            // 
            this.lblInfo.Location = new System.Drawing.Point(59, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(315, 21);
            this.lblInfo.TabIndex = 9;
            this.lblInfo.Text = "Debug tool for device bootloader test";
            // 
            // lvwAssemblies
            // 
            this.lvwAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chVersion});
            this.lvwAssemblies.FullRowSelect = true;
            this.lvwAssemblies.Location = new System.Drawing.Point(17, 83);
            this.lvwAssemblies.Name = "lvwAssemblies";
            this.lvwAssemblies.Size = new System.Drawing.Size(358, 171);
            this.lvwAssemblies.TabIndex = 10;
            this.lvwAssemblies.UseCompatibleStateImageBehavior = false;
            this.lvwAssemblies.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 221;
            // 
            // chVersion
            // 
            this.chVersion.Text = "Version";
            this.chVersion.Width = 89;
            // 
            // lblAssemblies
            // 
            this.lblAssemblies.Location = new System.Drawing.Point(14, 67);
            this.lblAssemblies.Name = "lblAssemblies";
            this.lblAssemblies.Size = new System.Drawing.Size(66, 13);
            this.lblAssemblies.TabIndex = 11;
            this.lblAssemblies.Text = "Assemblies:";
            // 
            // pbLogo
            // 
            this.pbLogo.Image = ((System.Drawing.Image)(resources.GetObject("pbLogo.Image")));
            this.pbLogo.Location = new System.Drawing.Point(18, 12);
            this.pbLogo.Name = "pbLogo";
            this.pbLogo.Size = new System.Drawing.Size(36, 35);
            this.pbLogo.TabIndex = 12;
            this.pbLogo.TabStop = false;
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(387, 309);
            this.Controls.Add(this.pbLogo);
            this.Controls.Add(this.lblAssemblies);
            this.Controls.Add(this.lvwAssemblies);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblAppVersionValue);
            this.Controls.Add(this.lblAppVersion);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About MCR42ChLoader";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}

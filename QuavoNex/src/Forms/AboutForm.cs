/*
 * An About dialog whose Load handler sets the title from the executing assembly's name and shows
 * the product version. It then lists the version of each .dll file in the startup folder that
 * loads as an assembly. Two Silabs rows are added last, using values passed in through write-only
 * setters. Those setters must be called before the form loads; otherwise both rows show "?".
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;

namespace QuavoNex.Forms
{
	public class AboutForm : Form
	{
		private Button btnOK;
		private Label lblAppVersion;
		private Label lblAppVersionValue;
		private Label lblInfo;
		private ListView lvwAssemblies;
		private Label lblAssemblies;
		private ColumnHeader chName;
		private ColumnHeader chVersion;
		private PictureBox pbLogo;


		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// These default to "?" and are replaced only through SilabsDllVer and SilabsDriverVer,
		/// which AboutForm_Load reads.
		/// </summary>
		private string _strSilabsDllVer = "?";
		private string _strSilabsDriverVer = "?";


		public AboutForm()
		{
			InitializeComponent();
		}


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
            this.btnOK.Location = new System.Drawing.Point(173, 276);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 21);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // lblAppVersion
            // 
            this.lblAppVersion.Location = new System.Drawing.Point(59, 34);
            this.lblAppVersion.Name = "lblAppVersion";
            this.lblAppVersion.Size = new System.Drawing.Size(48, 13);
            this.lblAppVersion.TabIndex = 7;
            this.lblAppVersion.Text = "Version:";
            // 
            // lblAppVersionValue
            // 
            this.lblAppVersionValue.Location = new System.Drawing.Point(113, 34);
            this.lblAppVersionValue.Name = "lblAppVersionValue";
            this.lblAppVersionValue.Size = new System.Drawing.Size(69, 13);
            this.lblAppVersionValue.TabIndex = 8;
            // 
            // lblInfo
            // 
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new System.Drawing.Point(59, 12);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(346, 19);
            this.lblInfo.TabIndex = 9;
            this.lblInfo.Text = "Norberio MCR4x Manager";
            // 
            // lvwAssemblies
            // 
            this.lvwAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chVersion});
            this.lvwAssemblies.FullRowSelect = true;
            this.lvwAssemblies.Location = new System.Drawing.Point(17, 83);
            this.lvwAssemblies.Name = "lvwAssemblies";
            this.lvwAssemblies.Size = new System.Drawing.Size(389, 171);
            this.lvwAssemblies.TabIndex = 10;
            this.lvwAssemblies.UseCompatibleStateImageBehavior = false;
            this.lvwAssemblies.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 274;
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
            this.pbLogo.Location = new System.Drawing.Point(17, 12);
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
            this.ClientSize = new System.Drawing.Size(427, 309);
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


		private void AboutForm_Load(object sender, EventArgs e)
		{
			this.Text = "About " + Assembly.GetExecutingAssembly().GetName().Name;
			this.lblAppVersionValue.Text = "v. " + Application.ProductVersion.ToString();

			string[] filenames = Directory.GetFiles(Application.StartupPath);
			ListViewItem item;

			foreach (string filename in filenames)
			{
				// The extension check is case-sensitive, so a file ending in ".DLL" is not listed.
				if (Path.GetExtension(filename) == ".dll")
				{
					// Files that cannot be loaded as managed assemblies throw here and are skipped
					// without a row.
					try
					{
						Version ver = Assembly.LoadFile(filename).GetName().Version;
						item = new ListViewItem(Path.GetFileNameWithoutExtension(filename));
						item.SubItems.Add("v" + ver.ToString());
						this.lvwAssemblies.Items.Add(item);
					}
					catch { }
				}
			}

			// These rows are appended after the assembly rows and show whatever strings were set
			// before Load.
			item = new ListViewItem("Silabs dll");
			item.SubItems.Add(this._strSilabsDllVer);
			this.lvwAssemblies.Items.Add(item);

			item = new ListViewItem("Silabs driver");
			item.SubItems.Add(this._strSilabsDriverVer);
			this.lvwAssemblies.Items.Add(item);
		}


		public string SilabsDllVer
		{
			set { this._strSilabsDllVer = value; }
		}


		public string SilabsDriverVer
		{
			set { this._strSilabsDriverVer = value; }
		}

	}
}

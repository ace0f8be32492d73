using System;
using System.Collections.Specialized;
using System.Windows.Forms;

using SeldeVo;

namespace QuavoNex.Forms
{
	/// <summary>
	/// Edits one channel's name and the name of its expander, picked from ExpanderList.
	/// </summary>
	public class ChNameExpEditForm : Form
	{
		private string _expander = "";

		private System.ComponentModel.IContainer components = null;

		private Label lblChName;
		private TextBox txtChName;
		private Label lblExpander;
		private ComboBox cmbExpander;
		private Button btnOK;
		private Button btnCancel;


		public ChNameExpEditForm()
		{
			InitializeComponent();
		}


		public string ChName
		{
			set { this.txtChName.Text = value; }
			get { return this.txtChName.Text; }
		}

		/// <summary>
		/// An expander name missing from ExpanderList is kept as it is unless another one is picked.
		/// </summary>
		public string Expander
		{
			set
			{
				// Kept apart from the combo box so that a name missing from the list still comes
				// back from the getter.
				_expander = value;
				this.cmbExpander.SelectedIndex = this.cmbExpander.Items.IndexOf(value);
			}
			get { return (this.cmbExpander.SelectedIndex >= 0) ? (string)this.cmbExpander.SelectedItem : _expander; }
		}

		public StringCollection ExpanderList
		{
			set
			{
				this.cmbExpander.Items.Clear();

				foreach (string name in value)
				{
					this.cmbExpander.Items.Add(name);
				}

				// Reselects the stored expander after the list is rebuilt, so Expander and
				// ExpanderList can be set in either order. A name not in the list gives -1 and
				// leaves nothing selected.
				this.cmbExpander.SelectedIndex = this.cmbExpander.Items.IndexOf(_expander);
			}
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
			this.lblChName = new System.Windows.Forms.Label();
			this.txtChName = new System.Windows.Forms.TextBox();
			this.lblExpander = new System.Windows.Forms.Label();
			this.cmbExpander = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblChName
			// 
			this.lblChName.AutoSize = true;
			this.lblChName.Location = new System.Drawing.Point(9, 15);
			this.lblChName.Name = "lblChName";
			this.lblChName.Size = new System.Drawing.Size(38, 13);
			this.lblChName.TabIndex = 0;
			this.lblChName.Text = "Name:";
			// 
			// txtChName
			// 
			this.txtChName.Location = new System.Drawing.Point(74, 12);
			this.txtChName.MaxLength = ChMem.ChNameExp.NAME_LEN;
			this.txtChName.Name = "txtChName";
			this.txtChName.Size = new System.Drawing.Size(127, 20);
			this.txtChName.TabIndex = 1;
			// 
			// lblExpander
			// 
			this.lblExpander.AutoSize = true;
			this.lblExpander.Location = new System.Drawing.Point(9, 44);
			this.lblExpander.Name = "lblExpander";
			this.lblExpander.Size = new System.Drawing.Size(55, 13);
			this.lblExpander.TabIndex = 2;
			this.lblExpander.Text = "Expander:";
			// 
			// cmbExpander
			// 
			this.cmbExpander.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExpander.Location = new System.Drawing.Point(74, 41);
			this.cmbExpander.Name = "cmbExpander";
			this.cmbExpander.Size = new System.Drawing.Size(127, 21);
			this.cmbExpander.TabIndex = 3;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(12, 76);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(92, 26);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(110, 76);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(92, 26);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// ChNameExpEditForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(214, 112);
			this.Controls.Add(this.lblChName);
			this.Controls.Add(this.txtChName);
			this.Controls.Add(this.lblExpander);
			this.Controls.Add(this.cmbExpander);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChNameExpEditForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Channel name";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}

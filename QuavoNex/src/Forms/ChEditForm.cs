/*
 * Runs a modal dialog for editing one memory channel and the group it belongs to. The caller fills
 * the index, text and check-box properties, sets the frequency limits and PLL step, and can call
 * DisableGroupEdit or DisableChannelEdit before showing the form. The OK click parses and checks
 * the channel frequency against those limits, and sets FreqValidated only when every check passes.
 * Afterwards the caller reads the same properties back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using QuavoNex.Classes;

namespace QuavoNex.Forms
{
	public class ChEditForm : Form
	{
		/// <summary>
		/// -1 marks no group; the index box then shows "-".
		/// </summary>
		int _grIndex;
		/// <summary>
		/// Negative values show "-" in the channel index box.
		/// </summary>
		int _chIndex;
		/// <summary>
		/// The frequency in MHz from the last OK click, rounded to three decimals.
		/// </summary>
		double _freq;
		bool _freqValidated = false;

		/// <summary>
		/// Limits in MHz, set through MinFreq and MaxFreq; both appear with three decimals in the
		/// range warning.
		/// </summary>
		double _minFreq = 0;
		double _maxFreq = 0;
		/// <summary>
		/// The PLL step in Hz; the frequency converted to Hz must be a whole multiple of it.
		/// </summary>
		int _pllStep = 0;

		/// <summary>
		/// DisableChannelEdit clears this flag, and the OK click then skips every frequency check.
		/// </summary>
		bool _editFreq = true;
		

		private System.ComponentModel.IContainer components = null;

		private Button btnOK;
		private GroupBox grbInfo;
		private GroupBox grbCh;
		private TextBox txtGrDescr;
		private TextBox txtGrIndex;
		private Label lblGrDescr;
		private Label lblGrIndex;
		private TextBox txtChIndex;
		private Label lblChIndex;
		private Label lblChFreq;
		private CheckBox chkChLocked;
		private CheckBox chkChHidden;
		private Button btnCancel;
		private TextBox txtChFreq;
		private TextBox txtGrName;
		private Label lblGrName;
		private CheckBox chkGrLocked;
		private CheckBox chkGrHidden;


		public ChEditForm()
		{
			InitializeComponent();
		}


		/// <summary>
		/// The OK button's DialogResult is OK, so every rejection below must reset it to None to
		/// keep the dialog open.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			// With channel editing disabled, the frequency is not checked and FreqValidated keeps
			// its current value.
			if (!_editFreq)							// Only GR edit - no hidden ch validation
				return;

			try
			{
				_freq = Convert.ToDouble(txtChFreq.Text);
				// Rounded to kHz resolution before the range and step checks.
				_freq = Math.Round(_freq, 3);

				string msg = string.Format("Frequency value must be between {0:F3} and {1:F3} MHz", _minFreq, _maxFreq);
				// A limit of 0 switches that bound's check off.
				if (_minFreq != 0 && _freq < _minFreq)
				{
					MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.DialogResult = DialogResult.None;
					return;
				}
				if (_maxFreq != 0 && _freq > _maxFreq)
				{
					MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					this.DialogResult = DialogResult.None;
					return;
				}

				// Example: 612.125 MHz becomes 612125000 Hz, which passes with a 25000 Hz step
				// because the remainder is 0.
				if (_pllStep != 0)
				{
					// Rounding before the cast stops a product that lands just below a whole
					// number from being truncated and failing the step check.
					int f = (int)Math.Round(_freq * Global.ONE_MHZ);
					if (f % _pllStep != 0)
					{
						msg = String.Format("Frequency must be multiple of PLL step: {0} Hz", _pllStep);
						MessageBox.Show(this, msg, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						this.DialogResult = DialogResult.None;
						return;
					}
				}

				// Reached only when every enabled check has passed.
				_freqValidated = true;
			}
			catch { this.DialogResult = DialogResult.None; }
		}


		public void DisableGroupEdit()
		{

			// Set through the property so that the index box also shows "-".
			GrIndex = -1;
			txtGrName.Text = "-";
			txtGrName.ReadOnly = true;
			txtGrDescr.Text = "-";
			txtGrDescr.ReadOnly = true;

			chkGrHidden.Enabled = false;
			chkGrLocked.Enabled = false;
			// Indeterminate shows the group flags as not applicable. The boxes are disabled so the
			// user cannot change them.
			chkGrHidden.CheckState = CheckState.Indeterminate;
			chkGrLocked.CheckState = CheckState.Indeterminate;
		}


		public void DisableChannelEdit()
		{
			// Disabling the group box greys out every channel control at once.
			this.grbCh.Enabled = false;
			_editFreq = false;
		}


		public int GrIndex
		{
			set
			{
				_grIndex = value;
				// Padded to two digits, so 7 shows as "07".
				if (_grIndex >= 0)
					this.txtGrIndex.Text = string.Format("{0:D2}", _grIndex);
				else
					txtGrIndex.Text = "-";
			}
			get { return _grIndex; }
		}

		public string GrName
		{
			set { this.txtGrName.Text = value; }
			get { return this.txtGrName.Text; }
		}
		
		
		public string GrDescr
		{
			set { this.txtGrDescr.Text = value; }
			get { return this.txtGrDescr.Text; }
		}

		public int ChIndex
		{
			set
			{
				_chIndex = value;
				if (_chIndex >= 0)
					this.txtChIndex.Text = string.Format("{0:D2}", _chIndex);
				else
					this.txtChIndex.Text = "-";
			}
			get { return _chIndex; }
		}

		public string ChFreq
		{
			set { this.txtChFreq.Text = value; }
			get { return this.txtChFreq.Text; }
		}

		/// <summary>
		/// The check boxes themselves are exposed, so callers read and set Checked or CheckState on
		/// them directly.
		/// </summary>
		public CheckBox ChHidden
		{
			get { return this.chkChHidden; }
		}

		public CheckBox ChLocked
		{
			get { return this.chkChLocked; }
		}

		public CheckBox GrHidden
		{
			get { return this.chkGrHidden; }
		}

		public CheckBox GrLocked
		{
			get { return this.chkGrLocked; }
		}
		

		public bool FreqValidated
		{
			// Settable so a caller can clear the flag before showing the dialog again.
			set { _freqValidated = value; }
			get { return _freqValidated; }
		}

		/// <summary>
		/// Write-only. The OK click reads these values, so they must be set before the dialog is
		/// shown.
		/// </summary>
		public double MinFreq
		{ set { _minFreq = value; } }

		public double MaxFreq
		{ set { _maxFreq = value; } }


		public int PllStep
		{ set { _pllStep = value; } }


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChEditForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.grbInfo = new System.Windows.Forms.GroupBox();
            this.txtGrName = new System.Windows.Forms.TextBox();
            this.lblGrName = new System.Windows.Forms.Label();
            this.txtGrDescr = new System.Windows.Forms.TextBox();
            this.txtGrIndex = new System.Windows.Forms.TextBox();
            this.lblGrDescr = new System.Windows.Forms.Label();
            this.lblGrIndex = new System.Windows.Forms.Label();
            this.grbCh = new System.Windows.Forms.GroupBox();
            this.txtChFreq = new System.Windows.Forms.TextBox();
            this.chkChLocked = new System.Windows.Forms.CheckBox();
            this.chkChHidden = new System.Windows.Forms.CheckBox();
            this.lblChFreq = new System.Windows.Forms.Label();
            this.txtChIndex = new System.Windows.Forms.TextBox();
            this.lblChIndex = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkGrLocked = new System.Windows.Forms.CheckBox();
            this.chkGrHidden = new System.Windows.Forms.CheckBox();
            this.grbInfo.SuspendLayout();
            this.grbCh.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(218, 149);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(92, 26);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // grbInfo
            // 
            this.grbInfo.BackColor = System.Drawing.Color.Transparent;
            this.grbInfo.Controls.Add(this.chkGrLocked);
            this.grbInfo.Controls.Add(this.chkGrHidden);
            this.grbInfo.Controls.Add(this.txtGrName);
            this.grbInfo.Controls.Add(this.lblGrName);
            this.grbInfo.Controls.Add(this.txtGrDescr);
            this.grbInfo.Controls.Add(this.txtGrIndex);
            this.grbInfo.Controls.Add(this.lblGrDescr);
            this.grbInfo.Controls.Add(this.lblGrIndex);
            this.grbInfo.Location = new System.Drawing.Point(3, 2);
            this.grbInfo.Name = "grbInfo";
            this.grbInfo.Size = new System.Drawing.Size(307, 113);
            this.grbInfo.TabIndex = 10;
            this.grbInfo.TabStop = false;
            this.grbInfo.Text = "Group";
            // 
            // txtGrName
            // 
            this.txtGrName.Location = new System.Drawing.Point(74, 41);
            this.txtGrName.MaxLength = 8;
            this.txtGrName.Multiline = true;
            this.txtGrName.Name = "txtGrName";
            this.txtGrName.Size = new System.Drawing.Size(127, 19);
            this.txtGrName.TabIndex = 3;
            // 
            // lblGrName
            // 
            this.lblGrName.AutoSize = true;
            this.lblGrName.Location = new System.Drawing.Point(6, 44);
            this.lblGrName.Name = "lblGrName";
            this.lblGrName.Size = new System.Drawing.Size(38, 13);
            this.lblGrName.TabIndex = 4;
            this.lblGrName.Text = "Name:";
            // 
            // txtGrDescr
            // 
            this.txtGrDescr.Location = new System.Drawing.Point(74, 69);
            this.txtGrDescr.MaxLength = 32;
            this.txtGrDescr.Multiline = true;
            this.txtGrDescr.Name = "txtGrDescr";
            this.txtGrDescr.Size = new System.Drawing.Size(127, 35);
            this.txtGrDescr.TabIndex = 4;
            // 
            // txtGrIndex
            // 
            this.txtGrIndex.Location = new System.Drawing.Point(74, 16);
            this.txtGrIndex.MaxLength = 2;
            this.txtGrIndex.Name = "txtGrIndex";
            this.txtGrIndex.ReadOnly = true;
            this.txtGrIndex.Size = new System.Drawing.Size(29, 20);
            this.txtGrIndex.TabIndex = 2;
            // 
            // lblGrDescr
            // 
            this.lblGrDescr.AutoSize = true;
            this.lblGrDescr.Location = new System.Drawing.Point(6, 72);
            this.lblGrDescr.Name = "lblGrDescr";
            this.lblGrDescr.Size = new System.Drawing.Size(38, 13);
            this.lblGrDescr.TabIndex = 1;
            this.lblGrDescr.Text = "Descr:";
            // 
            // lblGrIndex
            // 
            this.lblGrIndex.AutoSize = true;
            this.lblGrIndex.Location = new System.Drawing.Point(6, 22);
            this.lblGrIndex.Name = "lblGrIndex";
            this.lblGrIndex.Size = new System.Drawing.Size(26, 13);
            this.lblGrIndex.TabIndex = 0;
            this.lblGrIndex.Text = "GR:";
            // 
            // grbCh
            // 
            this.grbCh.BackColor = System.Drawing.Color.Transparent;
            this.grbCh.Controls.Add(this.txtChFreq);
            this.grbCh.Controls.Add(this.chkChLocked);
            this.grbCh.Controls.Add(this.chkChHidden);
            this.grbCh.Controls.Add(this.lblChFreq);
            this.grbCh.Controls.Add(this.txtChIndex);
            this.grbCh.Controls.Add(this.lblChIndex);
            this.grbCh.Location = new System.Drawing.Point(3, 121);
            this.grbCh.Name = "grbCh";
            this.grbCh.Size = new System.Drawing.Size(209, 86);
            this.grbCh.TabIndex = 11;
            this.grbCh.TabStop = false;
            this.grbCh.Text = "Channel";
            // 
            // txtChFreq
            // 
            this.txtChFreq.Location = new System.Drawing.Point(140, 23);
            this.txtChFreq.MaxLength = 7;
            this.txtChFreq.Name = "txtChFreq";
            this.txtChFreq.Size = new System.Drawing.Size(61, 20);
            this.txtChFreq.TabIndex = 0;
            // 
            // chkChLocked
            // 
            this.chkChLocked.AutoSize = true;
            this.chkChLocked.Location = new System.Drawing.Point(76, 59);
            this.chkChLocked.Name = "chkChLocked";
            this.chkChLocked.Size = new System.Drawing.Size(62, 17);
            this.chkChLocked.TabIndex = 2;
            this.chkChLocked.Text = "Locked";
            this.chkChLocked.UseVisualStyleBackColor = true;
            // 
            // chkChHidden
            // 
            this.chkChHidden.AutoSize = true;
            this.chkChHidden.Location = new System.Drawing.Point(9, 59);
            this.chkChHidden.Name = "chkChHidden";
            this.chkChHidden.Size = new System.Drawing.Size(60, 17);
            this.chkChHidden.TabIndex = 1;
            this.chkChHidden.Text = "Hidden";
            this.chkChHidden.UseVisualStyleBackColor = true;
            // 
            // lblChFreq
            // 
            this.lblChFreq.AutoSize = true;
            this.lblChFreq.Location = new System.Drawing.Point(73, 26);
            this.lblChFreq.Name = "lblChFreq";
            this.lblChFreq.Size = new System.Drawing.Size(62, 13);
            this.lblChFreq.TabIndex = 5;
            this.lblChFreq.Text = "Freq [MHz]:";
            // 
            // txtChIndex
            // 
            this.txtChIndex.Location = new System.Drawing.Point(37, 23);
            this.txtChIndex.MaxLength = 2;
            this.txtChIndex.Name = "txtChIndex";
            this.txtChIndex.ReadOnly = true;
            this.txtChIndex.Size = new System.Drawing.Size(29, 20);
            this.txtChIndex.TabIndex = 4;
            // 
            // lblChIndex
            // 
            this.lblChIndex.AutoSize = true;
            this.lblChIndex.Location = new System.Drawing.Point(6, 26);
            this.lblChIndex.Name = "lblChIndex";
            this.lblChIndex.Size = new System.Drawing.Size(25, 13);
            this.lblChIndex.TabIndex = 3;
            this.lblChIndex.Text = "CH:";
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(218, 181);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(92, 26);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // chkGrLocked
            // 
            this.chkGrLocked.AutoSize = true;
            this.chkGrLocked.Location = new System.Drawing.Point(215, 87);
            this.chkGrLocked.Name = "chkGrLocked";
            this.chkGrLocked.Size = new System.Drawing.Size(62, 17);
            this.chkGrLocked.TabIndex = 6;
            this.chkGrLocked.Text = "Locked";
            this.chkGrLocked.UseVisualStyleBackColor = true;
            // 
            // chkGrHidden
            // 
            this.chkGrHidden.AutoSize = true;
            this.chkGrHidden.Location = new System.Drawing.Point(215, 64);
            this.chkGrHidden.Name = "chkGrHidden";
            this.chkGrHidden.Size = new System.Drawing.Size(60, 17);
            this.chkGrHidden.TabIndex = 5;
            this.chkGrHidden.Text = "Hidden";
            this.chkGrHidden.UseVisualStyleBackColor = true;
            // 
            // ChEditForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(315, 212);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grbInfo);
            this.Controls.Add(this.grbCh);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Memory channel";
            this.grbInfo.ResumeLayout(false);
            this.grbInfo.PerformLayout();
            this.grbCh.ResumeLayout(false);
            this.grbCh.PerformLayout();
            this.ResumeLayout(false);

		}
	}
}

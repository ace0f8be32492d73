/*
 * Hosts the editor for a wireless receiver's channel memory: a grid of groups by channels, bound
 * to _dataTable, shows one ChMem at a time, and edits flow back into it through CellChanged. That
 * memory is either read from a WDF file on a worker thread or read from a connected MCR42 device
 * through IChMemManager. Connecting opens a UPK300 over USB, or else a UPKmini on a COM port,
 * builds an MCR42Device on it and fills the device panel once browsing completes, after which
 * tmrStatus polls the receivers. _status lets one background job run at a time: the jobs started
 * here set it through BkgActivityStart, and their done handlers return it to Idle. Device,
 * transmitter and file-thread events arrive off the UI thread and are marshalled with Invoke or
 * BeginInvoke before they touch controls, and MainForm_Load must build the table before any method
 * indexes its rows.
 */
namespace QuavoNex.Forms
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Threading;

	using Norberio.DevComm;
	using SeldeVo;
	using SeldeVo.MCR42;
	using SeldeVo.UPK300;
	using SeldeVo.UPKmini;
	using QuavoNex.Classes;

	public partial class MainForm : Form
	{
		#region Fields

		/// <summary>
		/// Created in MainForm_Load; until then it is null, which MainForm_Resize checks for
		/// because a resize can come before Load.
		/// </summary>
		private Settings _settings = null;

		/// <summary>
		/// A new manager is made on each connect and closed on disconnect.
		/// </summary>
		private CommMgr _commMgr = null;
		/// <summary>
		/// None means no interface is connected; btnConnect_Click reads it to choose between
		/// connecting and disconnecting.
		/// </summary>
		private ConnDev _connDev = ConnDev.None;
		/// <summary>
		/// Null while disconnected. Handlers compare the event sender with it so that events from a
		/// device since replaced are dropped.
		/// </summary>
		private MCR42Device _device = null;
		/// <summary>
		/// Set when browsing completes, cleared by SendReset and by a disconnect.
		/// </summary>
		private Boolean _mcr42Connected = false;
		/// <summary>
		/// True when the firmware supports channel and preset names; reads and writes then include
		/// the names and expanders.
		/// </summary>
		private Boolean _isChPrsNamesEnabled = false;
		/// <summary>
		/// Set once the device's memory has been read or written; the Device view can be chosen
		/// from the menu only after that.
		/// </summary>
		private Boolean _deviceChMemRead = false;

		/// <summary>
		/// The cell each receiver was last shown tuned to: X the channel, Y the group.
		/// </summary>
		private Point[] _rxTuned = new Point[2];
		/// <summary>
		/// When set, the next browse that finds the device in its bootloader starts FwUpgradeStart
		/// and clears the flag.
		/// </summary>
		private Boolean _startUpgrade = false;
		/// <summary>
		/// Its FwFile is written by FwUpgradeStart, and its files are removed when the upgrade
		/// ends.
		/// </summary>
		private FwUpgradePkg _fwUpgradePkg = null;
		/// <summary>
		/// The path that the names-and-expanders read saves to when its RdDone arrives.
		/// </summary>
		private String _chNamesWrFile;

		/// <summary>
		/// Idle lets a new job start (IsActivityEnabled); the done handlers switch on it to learn
		/// which job has just ended.
		/// </summary>
		private Status _status = Status.Idle;
		/// <summary>
		/// Set when a close was cancelled to wait for the file thread; MainForm_ThreadEnd then
		/// closes the window.
		/// </summary>
		private Boolean _closing = false;

		/// <summary>
		/// The memory the grid shows: _chMemWdf (read from _wdfFile) or the device's.
		/// </summary>
		private ChMem _chMem = null;
		/// <summary>
		/// Replaced by each file read and set to null before it starts, so a failed read leaves it
		/// null.
		/// </summary>
		private ChMem _chMemWdf = null;
		/// <summary>
		/// SelectChMemView does nothing when asked for this same view; ResetChMemView sets it to
		/// None so that the next selection reloads the grid.
		/// </summary>
		private ChMemView _chMemView = ChMemView.None;

		/// <summary>
		/// Not null while a file thread runs. ReadWdfFile and WriteWdfFile start nothing while it
		/// is set, and it is cleared on the UI thread in MainForm_ThreadEnd.
		/// </summary>
		private Thread _wdfFileThread = null;
		/// <summary>
		/// The last file read or written; Save writes to it again without asking.
		/// </summary>
		private String _wdfFile = "";
		/// <summary>
		/// Set by CellChanged only in the Wdf view; it enables Save and the toolbar save button.
		/// </summary>
		private Boolean _wdfModified = false;

		/// <summary>
		/// The grid's rows: 0 channel names, 1 expanders, then one per group from _firstChMemRow.
		/// Its columns: group name, description, hidden, locked, then one per channel.
		/// </summary>
		private DataTable _dataTable;
		/// <summary>
		/// Group gr sits on grid row gr + 2, e.g. group 5 on row 7.
		/// </summary>
		private readonly int _firstChMemRow = 2;
		private Boolean _editing = false;
		private GridContextMenu _gridCtxMenu = GridContextMenu.None;

		/// <summary>
		/// Cell backgrounds used by SetChMemCellColor and SetGrMemCellColor: hidden wins over
		/// locked, and locked over free; the select colours mark the cell a receiver is tuned to.
		/// </summary>
		private Color _chFreeColor = Color.White;
		private Color _chHiddenColor = Color.DarkGray;
		private Color _chLockedColor = Color.LightSalmon;
		private Color _chSelectColor = Color.LightGreen;
		private Color _chSelectedLockedColor = Color.YellowGreen;

		/// <summary>
		/// Raised on the WDF file thread as it starts and as it ends.
		/// </summary>
		private event EventHandler ThreadStart;
		private event EventHandler ThreadEnd;

		#endregion

		#region Methods

		/// <summary>
		/// Points _chMem at no memory, the file's or the device's, sets the matching toolbar and
		/// menu checks, then refills the grid.
		/// </summary>
		private void SelectChMemView(ChMemView view)
		{
			if (_chMemView != view)
			{
				switch (view)
				{
					case ChMemView.None :
						// Dropping the memory also blanks every cell and resets its colours.
						_chMem = null;

						ResetChMemView();

						tsbMemViewWdf.Checked = false;
						mnuChMemViewWdf.Checked = false;
						tsbMemViewDevice.Checked = false;
						mnuChMemViewDevice.Checked = false;

						break;

					case ChMemView.Wdf :
						// _chMemWdf can be null after a failed read; then no table is loaded, and
						// EnabledChannelsMemory below turns the memory actions off because it
						// tests _chMem.
						_chMem = _chMemWdf;

						tsbMemViewWdf.Checked = true;
						mnuChMemViewWdf.Checked = true;
						tsbMemViewDevice.Checked = false;
						mnuChMemViewDevice.Checked = false;

						EnabledChannelsMemory(true);

						break;

					case ChMemView.Device :
						// The device view leaves the write actions to EnablePanel, which the read
						// and write done handlers call.
						_chMem = _device.ChMem;

						tsbMemViewWdf.Checked = false;
						mnuChMemViewWdf.Checked = false;
						tsbMemViewDevice.Checked = true;
						mnuChMemViewDevice.Checked = true;

						break;
				}

				// Set before LoadChMemTable because SetChMemCellColor consults the view to mark
				// the receivers' tuned cells.
				_chMemView = view;

				if (_chMem != null)
				{
					LoadChMemTable();
				}
			}
		}

		/// <summary>
		/// Asks for a file and reads it on a worker thread, and only when no job or file thread is
		/// running. The grid is blanked first; MainForm_ThreadEnd shows the new memory.
		/// </summary>
		private void ReadWdfFile()
		{
			if (IsActivityEnabled())
			{
				if (_wdfFileThread == null)
				{
					OpenFileDialog dlg = new OpenFileDialog();
					dlg.Filter = "WDF file (*.wdf)|*.wdf";

					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						_wdfFile = dlg.FileName;

						SelectChMemView(ChMemView.None);

						BkgActivityStart(Status.ReadingWdf, 100);
						
						// Subscribed for this thread alone: OnThreadEnd empties both events, so
						// repeated opens do not stack handlers.
						ThreadStart	+= new EventHandler(MainForm_ThreadStart);
						ThreadEnd += new EventHandler(MainForm_ThreadEnd);

						// The thread reads the file named in _wdfFile, set above before it starts.
						_wdfFileThread = new Thread(new ThreadStart(WdfReadThread));
						_wdfFileThread.Start();
					}
				}
			}
		}

		/// <summary>
		/// A null or empty fileName (Save As) asks for a name; cancelling the dialog returns before
		/// any state changes. Save passes _wdfFile.
		/// </summary>
		private void WriteWdfFile (String fileName)
		{
			if (IsActivityEnabled())
			{
				if (_wdfFileThread == null)
				{
					String file = fileName;

					if (String.IsNullOrEmpty(fileName))
					{
						SaveFileDialog dlg = new SaveFileDialog();
						dlg.Filter = "WDF file (*.wdf)|*.wdf";

						if (dlg.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}

						file = dlg.FileName;
					}

					// Later Saves write to the name chosen here.
					_wdfFile = file;

					// A file job leaves the status poll and the device panel running.
					BkgActivityStart(Status.WritingWdf, 100);

					ThreadStart	+= new EventHandler(MainForm_ThreadStart);
					ThreadEnd += new EventHandler(MainForm_ThreadEnd);

					// The thread writes _chMem, whichever memory is shown, so device memory can be
					// saved to a file as well.
					_wdfFileThread = new Thread(new ThreadStart(WdfWriteThread));
					_wdfFileThread.Start();
				}
			}
		}

		/// <summary>
		/// Raised on the worker thread; the synchronous Invoke holds the worker until the wait
		/// cursor is set.
		/// </summary>
		private void MainForm_ThreadStart(Object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new EventHandler(MainForm_ThreadStart), sender, e);
			}
			else
			{
				Cursor = Cursors.WaitCursor;
			}
		}

		/// <summary>
		/// Runs on the UI thread when a file thread finishes. _status still names the job here,
		/// which tells a read from a write.
		/// </summary>
		private void MainForm_ThreadEnd(Object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new EventHandler(MainForm_ThreadEnd), sender, e);
			}
			else
			{
				// ReadWdfFile had set the view to None, so this selection always reloads the grid.
				if (_status == Status.ReadingWdf)
				{
					SelectChMemView(ChMemView.Wdf);
				}

				// Whatever the file job did, Save stays disabled until the next edit.
				_wdfModified = false;

				// A file that could not be read leaves no memory to save.
				mnuFileSaveAs.Enabled = (_chMem != null);
				mnuFileSave.Enabled = _wdfModified;
				tsbSave.Enabled = _wdfModified;
				
				// Cleared so that new file jobs and a pending close can go ahead.
				_wdfFileThread = null;

				_status = Status.Idle;

				Cursor = Cursors.Default;

				// Close runs FormClosing again, which now finds no thread and saves the settings.
				if (_closing)
				{
					_closing = false;
					Close();
				}
			}
		}

		/// <summary>
		/// Runs off the UI thread. Progress comes from the static ChMem.Activity event through
		/// OnMCR42_Activity, which marshals to the window.
		/// </summary>
		private void WdfReadThread()
		{
			OnThreadStart(this, EventArgs.Empty);

			if (_chMemWdf != null)
			{
				_chMemWdf = null;
			}

			// A static event: it is removed after the read, so the next thread's subscription does
			// not report progress twice.
			ChMem.Activity += new ActivityEventHandler(OnMCR42_Activity);
			
			try
			{
				// Reads the file into the MCR42's layout of groups and channels.
				_chMemWdf = ChMem.ReadFromWDF (_wdfFile, MCR42Device.GR_COUNT, MCR42Device.CH_COUNT);
			}
			catch (System.SystemException e)
			{
				// The box is shown on the UI thread that owns the form.
				Invoke(new MethodInvoker(delegate { MessageBox.Show(this, e.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error); }));
			}

			ChMem.Activity -= new ActivityEventHandler(OnMCR42_Activity);

			OnThreadEnd(this, EventArgs.Empty);
		}

		/// <summary>
		/// Writes the shown memory to _wdfFile off the UI thread; errors are shown through Invoke
		/// as in WdfReadThread.
		/// </summary>
		private void WdfWriteThread()
		{
			OnThreadStart(this, EventArgs.Empty);

			ChMem.Activity += new ActivityEventHandler(OnMCR42_Activity);
			
			try
			{
				_chMem.SaveToWDF(_wdfFile);

				_wdfModified = false;
			}
			catch (System.SystemException e)
			{
				Invoke(new MethodInvoker(delegate { MessageBox.Show(this, e.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error); }));
			}

			ChMem.Activity -= new ActivityEventHandler(OnMCR42_Activity);

			OnThreadEnd(this, EventArgs.Empty);
		}

		/// <summary>
		/// Copies _chMem into the table rows and colours the cells. The name and expander rows are
		/// first set to "-", so a channel with no entry shows "-".
		/// </summary>
		private void LoadChMemTable()
		{
			dgvChMem.SuspendLayout();

			DataRow row;

			for (int ch = 0; ch < _chMem.ChNum; ch++)
			{
				// Channel ch sits in column 4 + ch, after name, description, hidden and locked.
				_dataTable.Rows[0][4 + ch] = "-";
				_dataTable.Rows[1][4 + ch] = "-";

				// Clears the red left by an unavailable expander from an earlier load.
				dgvChMem.Rows[1].Cells[4 + ch].Style.ForeColor = SystemColors.ControlText;
			}

			foreach (ChMem.ChNameExp chNameExp in _chMem.ChNamesExp.Values)
			{
				row = _dataTable.Rows[0];
				row[4 + chNameExp.Channel] = chNameExp.Name;

				row = _dataTable.Rows[1];
				row[4 + chNameExp.Channel] = chNameExp.ExpanderName;

				// An expander the device library cannot place is shown in red.
				if (chNameExp.Expander == WDevice.NR.UNAVAILABLE)
				{
					dgvChMem.Rows[1].Cells[4 + chNameExp.Channel].Style.ForeColor = Color.Red;
				}
			}

			int gr;
			ChMem.Group mgr;

			for (gr = 0; gr < _chMem.GrNum; gr++)
			{
				mgr = _chMem.Groups[gr];

				row = _dataTable.Rows[_firstChMemRow + gr];
				row[0]  = mgr.Name;
				row[1]  = mgr.Descr;
				row[2]  = mgr.IsHidden;
				row[3]  = mgr.IsLocked;

				SetGrMemCellColor(gr);

				for (int ch = 0; ch < mgr.Channels.Length; ch++)
				{
					// Freq is in Hz and shown in MHz with three decimals, the reverse of
					// CellChanged. A Freq of 0 means no frequency and gives an empty cell.
					if (mgr.Channels[ch].Freq != 0)
					{
						row[4 + ch] = String.Format("{0:F3}", Math.Round(mgr.Channels[ch].Freq / Global.ONE_MHZ, 3));
					}
					else
					{
						row[4 + ch] = DBNull.Value;
					}

					SetChMemCellColor(gr, ch);
				}
			}

			dgvChMem.ResumeLayout();
		}

		/// <summary>
		/// A frequency cell's background, chosen in the order hidden, locked, free. In the Device
		/// view a cell tuned by a receiver takes the select colour, e.g. a locked cell tuned by RX1
		/// turns YellowGreen.
		/// </summary>
		private void SetChMemCellColor(int gr, int ch)
		{
			if (_chMem != null)
			{
				Boolean selected;
				ChMem.Channel chMemChannel;

				selected = false;
				chMemChannel = _chMem.Groups[gr].Channels[ch];

				if (_chMemView == ChMemView.Device)
				{
					// The second receiver is tested only on devices with two.
					selected = (_device.RX[0].Group == gr  && _device.RX[0].Channel == ch);

					if (_device.DeviceConfig.RxNum == 2)
					{
						selected |= (_device.RX[1].Group == gr && _device.RX[1].Channel == ch);
					}
				}

				if (chMemChannel.IsHidden)
				{
					dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = _chHiddenColor;
				}
				else if (chMemChannel.IsLocked)
				{
					if (selected)
					{
						dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = _chSelectedLockedColor;
					}
					else
					{
						dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = _chLockedColor;
					}
				}
				else
				{
					if (selected)
					{
						dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = _chSelectColor;
					}
					else
					{
						dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = _chFreeColor;
					}
				}
			}
		}

		/// <summary>
		/// Colours a group's name and description cells, with hidden taking precedence over locked.
		/// </summary>
		private void SetGrMemCellColor(int gr)
		{
			if (_chMem != null)
			{
				ChMem.Group chMemGroup = _chMem.Groups[gr];

				if (chMemGroup.IsHidden)
				{
					dgvChMem.Rows[_firstChMemRow + gr].Cells[0].Style.BackColor = _chHiddenColor;
					dgvChMem.Rows[_firstChMemRow + gr].Cells[1].Style.BackColor = _chHiddenColor;
				}
				else if (chMemGroup.IsLocked)
				{
					dgvChMem.Rows[_firstChMemRow + gr].Cells[0].Style.BackColor = _chLockedColor;
					dgvChMem.Rows[_firstChMemRow + gr].Cells[1].Style.BackColor = _chLockedColor;
				}
				else
				{
					dgvChMem.Rows[_firstChMemRow + gr].Cells[0].Style.BackColor = _chFreeColor;
					dgvChMem.Rows[_firstChMemRow + gr].Cells[1].Style.BackColor = _chFreeColor;
				}
			}
		}

		/// <summary>
		/// Blanks every cell of the full CH_COUNT by GR_COUNT grid, whatever the size of the memory
		/// last shown, and resets the colours.
		/// </summary>
		private void ResetChMemView()
		{
			dgvChMem.SuspendLayout();

			for (int ch = 0; ch < MCR42Device.CH_COUNT; ch++)
			{
				_dataTable.Rows[0][4 + ch] = "";
				_dataTable.Rows[1][4 + ch] = "";
			}

			DataRow row;

			for (int gr = 0; gr < MCR42Device.GR_COUNT; gr++)
			{
				row = _dataTable.Rows[_firstChMemRow + gr];
				row[1]  = "";
				row[0]  = "";
				row[2]  = false;
				row[3]  = false;

				dgvChMem.Rows[_firstChMemRow + gr].Cells[0].Style.BackColor = Color.White;
				dgvChMem.Rows[_firstChMemRow + gr].Cells[1].Style.BackColor = Color.White;

				for (int ch = 0; ch < MCR42Device.CH_COUNT; ch++)
				{
					row[4 + ch] = DBNull.Value;

					dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.BackColor = Color.White;
					dgvChMem.Rows[_firstChMemRow + gr].Cells[4 + ch].Style.ForeColor = SystemColors.ControlText;
				}
			}

			dgvChMem.ResumeLayout();

			_chMemView = ChMemView.None;
		}

		/// <summary>
		/// Writes an edited cell back into _chMem. Row r maps to group r - 2. Names are cut to 8
		/// characters and descriptions to 32, e.g. "MAINSTAGE1" becomes "MAINSTAG".
		/// </summary>
		private void CellChanged(int rowIndex, int colIndex)
		{
			if (_chMem != null)
			{
				Int32 gr = rowIndex - _firstChMemRow;

				switch (colIndex)
				{
					case 1:
						_chMem.Groups[gr].Descr = Convert.ToString(dgvChMem.Rows[rowIndex].Cells[colIndex].Value);

						if (_chMem.Groups[gr].Descr.Length > 32)
						{
							_chMem.Groups[gr].Descr = _chMem.Groups[gr].Descr.Substring(0, 32);
						}

						break;

					case 0:
						_chMem.Groups[gr].Name = Convert.ToString(dgvChMem.Rows[rowIndex].Cells[colIndex].Value);

						if (_chMem.Groups[gr].Name.Length > 8)
						{
							_chMem.Groups[gr].Name = _chMem.Groups[gr].Name.Substring(0, 8);
						}

						break;

					case 2:
						_chMem.Groups[gr].IsHidden = Convert.ToBoolean(dgvChMem.Rows[rowIndex].Cells[colIndex].Value);
						SetGrMemCellColor(gr);

						break;

					case 3:
						_chMem.Groups[gr].IsLocked = Convert.ToBoolean(dgvChMem.Rows[rowIndex].Cells[colIndex].Value);
						SetGrMemCellColor(gr);

						break;

					default:
						// Rows 0 and 1 hold names and expanders, not frequencies.
						if (rowIndex > 1)
						{
							ChMem.Channel chMemChannel =  _chMem.Groups[gr].Channels[colIndex - 4];

							// The MHz text goes back to Hz, rounded so that e.g. 823.125 gives
							// exactly 823125000 rather than a value one short from floating point
							// error. An empty cell gives 0, no frequency.
							int freq = (int)Math.Round(Convert.ToDouble(dgvChMem.Rows[rowIndex].Cells[colIndex].Value as String) * Global.ONE_MHZ, 0);
							chMemChannel.Freq = freq;
						}
						break;
				}

				// Only the file view tracks unsaved changes; device memory goes back to the device
				// through Write.
				if (_chMemView == ChMemView.Wdf)
				{
					if (_wdfModified == false)
					{
						_wdfModified = true;
						mnuFileSave.Enabled = _wdfModified;
						tsbSave.Enabled = _wdfModified;
					}
				}
			}
		}

		/// <summary>
		/// Starts an asynchronous read of the device's memory, which ends in ChMemMgrRdDoneHandler.
		/// In bootloader mode it offers a reset; answering No still goes on to try the read.
		/// </summary>
		private void ReadDeviceChMem()
		{
			if (_device != null)
			{
				if (_device.BootloaderRunning)
				{
					String details = "Device is in bootloader mode.\n";
					details += "\n";
					details += "Press Yes to reset device and go to user mode,\n";
					details += "then enable IR interface from panel.";

					if (MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						this.SendReset(false);

						return;
					}
				}

				if (IsActivityEnabled())
				{
					// Blanking the grid also sets the view to None, so the Device selection in the
					// done handler reloads it.
					this.ResetChMemView();

					this.BkgActivityStart(Status.ReadingDevChMem, 100);

					IChMemManager iChMemManager = _device as IChMemManager;

					// Subscribed per read and removed again in the done handler.
					iChMemManager.RdDone += new ActivityDoneEventHandler (this.ChMemMgrRdDoneHandler);
					iChMemManager.ReadChMem(_isChPrsNamesEnabled);
				}
			}
			else
			{
				MessageBox.Show (this, "No device connected!", Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// _status tells which read ended: memory, which is then shown, or names and expanders,
		/// which are saved to _chNamesWrFile.
		/// </summary>
		private void ChMemMgrRdDoneHandler (Object sender, ActivityDoneEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke (new ActivityDoneEventHandler(this.ChMemMgrRdDoneHandler), sender, e);
			}
			else
			{
				switch (_status)
				{
					case Status.ReadingDevChMem:
						_status = Status.Idle;
						_deviceChMemRead = true;
						// Fills the grid from the memory just read.
						SelectChMemView(ChMemView.Device);

						tmrStatus.Start();
						EnablePanel(true);
						// Device memory can now be saved as a WDF file.
						mnuFileSaveAs.Enabled = true;

						break;

					case Status.ReadingDevChNameExpMem:
						_status = Status.Idle;

						try
						{
							_device.SaveChNamesFile(_chNamesWrFile);
							MessageBox.Show (this, "File saved.", Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						catch (System.SystemException xc)
						{
							MessageBox.Show (this, xc.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

						tmrStatus.Start();

						EnablePanel(true);

						break;
				}

				((IChMemManager)_device).RdDone -= new ActivityDoneEventHandler(this.ChMemMgrRdDoneHandler);
			}
		}

		/// <summary>
		/// Ends a memory write or a names-and-expanders write, restarts the poll and the panel, and
		/// removes its own subscription.
		/// </summary>
		private void ChMemMgrWrDoneHandler (Object sender, ActivityDoneEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke (new ActivityDoneEventHandler (this.ChMemMgrWrDoneHandler), sender, e);
			}
			else
			{
				switch (_status)
				{
					case Status.WritingDevChMem:
						_status = Status.Idle;
						MessageBox.Show (this, "Channels memory writing completed, please turn-off the device.", 
							Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						
						// After a write the Device view can be chosen, as after a read.
						_deviceChMemRead = true;
						tmrStatus.Start();
						EnablePanel(true);

						break;

					case Status.WritingDevChNameExpMem:
						_status = Status.Idle;
						tmrStatus.Start();
						EnablePanel(true);

						break;
				}

				IChMemManager iChMemManager = _device as IChMemManager;
				iChMemManager.WrDone -= new ActivityDoneEventHandler (this.ChMemMgrWrDoneHandler);
			}
		}

		/// <summary>
		/// Checks in order: bootloader, all groups hidden, all channels hidden, each receiver's
		/// tuned cell, the frequency limits, then the expanders. The first check that fails shows a
		/// message and stops; otherwise the write starts and ends in ChMemMgrWrDoneHandler.
		/// </summary>
		private void WriteDeviceChMem()
		{
			if (_device != null)
			{
				String details;

				if (_device.BootloaderRunning)
				{
					details = "Device is in bootloader mode.\n";
					details += "\n";
					details += "Press Yes to reset device and go to user mode,\n";
					details += "then enable IR interface from panel.";

					if (MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						this.SendReset(false);

						return;
					}
				}

				if (_chMem.AllGroupsHidden())
				{
					details = "All groups are hidden.\n";
					details += "Please modify channels memory to have at least one group not hidden.";

					MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else if (_chMem.AllChannelsHidden())
				{
					details = "All channels are hidden.\n";
					details += "Please modify channels memory to have at least one channel not hidden.";

					MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					int gr;
					int ch;

					// A receiver's current cell must not become hidden, e.g. RX2 on group 3,
					// channel 7 of a hidden group gives "(3/7) on RX2".
					for (int rx = 0; rx < _device.DeviceConfig.RxNum; rx++)
					{
						gr = _device.RX[rx].Group;
						ch = _device.RX[rx].Channel;

						if (_chMem.Groups[gr].IsHidden)
						{
							details = String.Format("Selected channel ({0}/{1}) on RX{2} will be on hidden group.\n", gr, ch, (rx + 1));
							details += "Please modify channels memory or select new channel on receiver";
						
							MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
							
							return;
						}
						else if (_chMem.Groups[gr].Channels[ch].IsHidden)
						{
							details = String.Format("Selected channel ({0}/{1}) on RX{2} will be on hidden channel.\n", gr, ch, (rx + 1));
							details += "Please modify channels memory or select new channel on receiver";

							MessageBox.Show (this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
							
							return;
						}
					}

					try
					{
						// The limits of receiver 0 are used, turned from MHz to Hz, e.g. 500 MHz
						// gives 500000000.
						_chMem.Validate(_device.RX[0].RxConfig.MinFreqMHz * 1000000, _device.RX[0].RxConfig.MaxFreqMHz * 1000000, _device.RX[0].RxConfig.PllStepHz);
					}
					catch (System.SystemException xc)
					{
						details = xc.Message + ".\n\n";
						details += "Channels memory contains one or more values which can not be written to connected device,\n";
						details += "because of a violation of operating parameters:\n";
						details += "    * Min Freq: " + _device.RX[0].RxConfig.MinFreqMHz.ToString() + " MHz;\n";
						details += "    * Max Freq: " + _device.RX[0].RxConfig.MaxFreqMHz.ToString() + " MHz;\n";
						// The step is shown in kHz by integer division.
						details += "    * Freq Step: " + (_device.RX[0].RxConfig.PllStepHz / 1000).ToString() + " KHz.\n";

						MessageBox.Show(this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					if (_isChPrsNamesEnabled && (_chMem.ChNamesExp.Count  > 0))
					{
						if (!CheckNameExp())
						{
							return;
						}
					}

					IChMemManager iChMemManager = _device as IChMemManager;

					// Subscribed before the write starts so that its end is not missed.
					iChMemManager.WrDone += new ActivityDoneEventHandler (this.ChMemMgrWrDoneHandler);

					BkgActivityStart(Status.WritingDevChMem, 100);
					iChMemManager.WriteChMem(_chMem, false, _isChPrsNamesEnabled);
				}
			}
		}

		/// <summary>
		/// Writes only the channel names and expanders. It does nothing when the firmware lacks
		/// them or none are held.
		/// </summary>
		private void WriteDeviceChNameExp()
		{
			if (_isChPrsNamesEnabled && (_chMem.ChNamesExp.Count  > 0))
			{
				if (CheckNameExp())
				{
					IChMemManager iChMemManager = _device as IChMemManager;

					iChMemManager.WrDone += new ActivityDoneEventHandler (this.ChMemMgrWrDoneHandler);

					BkgActivityStart(Status.WritingDevChNameExpMem, 100);
					iChMemManager.WriteChNamesExp(_chMem.ChNamesExp);
				}		
			}
		}

		/// <summary>
		/// Fails on the first entry whose expander the device has not enabled. The message tells an
		/// expander the library does not know from one this device has not enabled. No entries
		/// passes.
		/// </summary>
		private Boolean CheckNameExp()
		{
			String details;

			foreach (ChMem.ChNameExp chNameExp in _chMem.ChNamesExp.Values)
			{
				if (!_device.IsNrEnabled(chNameExp.Expander))
				{
					if (chNameExp.Expander != WDevice.NR.UNAVAILABLE)
					{
						details = String.Format("CH{0:D2} contains not enabled expander on this device: '{1}'.", chNameExp.Channel, chNameExp.ExpanderName);
						MessageBox.Show(this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

						return false;
					}
					else
					{
						details = String.Format("CH{0:D2}  contains unknown expander: '{1}'.", chNameExp.Channel, chNameExp.ExpanderName);
						MessageBox.Show(this, details, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// On a right click, picks the context menu from the selection. EditCh when every selected
		/// cell is a frequency; EditNameExp for one name or expander cell, or both of one channel;
		/// EditGr for one or two fields of one group; EditAllGr for one selected row.
		/// </summary>
		private void dgvCh_MouseUp(object sender, MouseEventArgs e)
		{
			if (_chMem != null)
			{
				if (e.Button == MouseButtons.Right)
				{
					// An open cell editor would write its old text back over the menu action's value.
					dgvChMem.EndEdit();
					DataGridView.HitTestInfo i = dgvChMem.HitTest(e.X, e.Y);

					GridContextMenu gridContextMenu = GridContextMenu.None;

					switch (i.Type)
					{
						case DataGridViewHitTestType.Cell:
							// Frequencies
							if (i.ColumnIndex >= 4)
							{
								// The clicked cell joins the selection, so the menu acts on it
								// too.
								dgvChMem.Rows[i.RowIndex].Cells[i.ColumnIndex].Selected = true;
								gridContextMenu = GridContextMenu.EditCh;

								foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
								{
									if (cell.ColumnIndex < 4)
									{
										gridContextMenu = GridContextMenu.None;

										break;
									}
									else if (cell.RowIndex <= 1)
									{
										gridContextMenu = GridContextMenu.None;

										break;
									}
								}

								if (gridContextMenu == GridContextMenu.EditCh)
								{
									ShowGridContextMenu(gridContextMenu, e.Location);
								}
								else
								{
									gridContextMenu = GridContextMenu.None;

									// One cell in row 0 or 1 of a channel column.
									if (dgvChMem.SelectedCells.Count == 1)
									{
										if ((dgvChMem.SelectedCells[0].ColumnIndex >= 4) && (dgvChMem.SelectedCells[0].RowIndex <= 1))
										{
											gridContextMenu = GridContextMenu.EditNameExp;
										}
									}
									else if (dgvChMem.SelectedCells.Count == 2)
									{
										foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
										{
											if (cell.ColumnIndex < 4)
											{
												// Two cells with either outside the name rows open
												// no menu.
												return;
											}
											else if (cell.RowIndex > 1)
											{
												return;
											}
										}

										// Two cells in the same column are that channel's name and
										// expander.
										if (dgvChMem.SelectedCells[0].ColumnIndex == dgvChMem.SelectedCells[1].ColumnIndex)
										{
											gridContextMenu = GridContextMenu.EditNameExp;
										}
									}
								}

								if (gridContextMenu == GridContextMenu.EditNameExp)
								{
									ShowGridContextMenu(gridContextMenu, e.Location);
								}

							}
						
							// Name, Description
							else
							{
								// Group fields: one cell, or two on the same group row, such as
								// its name and description.
								if ((dgvChMem.SelectedCells.Count == 1) && (dgvChMem.SelectedCells[0].RowIndex > 1))
								{
									ShowGridContextMenu(GridContextMenu.EditGr, e.Location);
								}
								else if ((dgvChMem.SelectedCells.Count == 2) && (dgvChMem.SelectedCells[0].RowIndex == dgvChMem.SelectedCells[1].RowIndex)
									&& dgvChMem.SelectedCells[0].RowIndex > 1)
								{
									ShowGridContextMenu(GridContextMenu.EditGr, e.Location);
								}
							}
							break;
						
						case DataGridViewHitTestType.RowHeader:
							// A single selected row header.
							if (dgvChMem.SelectedRows.Count == 1)
							{
								ShowGridContextMenu(GridContextMenu.EditAllGr, e.Location);
							}
							break;
					}
				}
			}
		}
		#endregion

		#region Helpers

		/// <summary>
		/// Background jobs run one at a time.
		/// </summary>
		private Boolean IsActivityEnabled()
		{
			return (_status == Status.Idle);
		}

		/// <summary>
		/// Shows the progress bar for a background job of max steps and marks the job running.
		/// </summary>
		private void BkgActivityStart(Status status, int max)
		{
			_status = status;

			tmrHidePb.Stop();
			sbProgressBar.Maximum = max;
			sbProgressBar.Value = 0;
			sbProgressBar.Visible = true;

			// Device jobs hold the status poll and the device panel until their done handler
			// starts them again.
			if ((status != Status.ReadingWdf) && (status != Status.WritingWdf))
			{
				tmrStatus.Stop();
				EnablePanel(false);
			}
		}

		/// <summary>
		/// Reports progress from the device and the file threads on the UI thread.
		/// </summary>
		private void OnMCR42_Activity(Object sender, ActivityEventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new ActivityEventHandler(OnMCR42_Activity), sender, e);
			}
			else
			{
				// A percentage of -1 brings a message only.
				if (e.Percentage >= 0)
				{
					sbProgressBar.Value = e.Percentage;
				}

				sbInfo.Text = e.Message;

				// A full bar starts tmrHidePb, whose tick hides it.
				if (sbProgressBar.Value == sbProgressBar.Maximum)
				{
					tmrHidePb.Start();
				}
			}
		}

		/// <summary>
		/// Enables or disables the device controls; writing to the device also needs memory shown.
		/// </summary>
		private void EnablePanel(Boolean enabled)
		{
			grbMCR42xInfo.Enabled = enabled;
			mnuDevice.Enabled = enabled;
			tsbReadChMem.Enabled = enabled;
			// The chained assignment sets the menu item and the toolbar button alike.
			mnuDeviceWriteChMem.Enabled = tsbWrite.Enabled = enabled && (_chMem != null);
		}

		/// <summary>
		/// What acts on the shown memory: writing it to the device or to a file, and clearing it.
		/// </summary>
		private void EnabledChannelsMemory(Boolean enabled)
		{
			// Passing true still disables everything when no memory is shown.
			enabled = enabled && (_chMem != null);

			mnuDeviceWriteChMem.Enabled = enabled;
			tsbWrite.Enabled = enabled;
			mnuChMemClear.Enabled = enabled;
			mnuFileSaveAs.Enabled = enabled;
			mnuFileSave.Enabled = enabled && _wdfModified;
			tsbSave.Enabled = enabled && _wdfModified;
		}

		/// <summary>
		/// Raised on the file thread; the handler marshals itself.
		/// </summary>
		private void OnThreadStart(Object sender, EventArgs e)
		{
			if (ThreadStart != null)
			{
				ThreadStart(sender, e);
			}
		}

		/// <summary>
		/// ReadWdfFile and WriteWdfFile subscribe each time they start a thread, so both events
		/// are emptied here and each thread ends once.
		/// </summary>
		private void OnThreadEnd(Object sender, EventArgs e)
		{
			// Copied before the events are emptied, so the handlers subscribed for this thread
			// still run.
			EventHandler threadEnd = ThreadEnd;

			ThreadStart = null;
			ThreadEnd = null;

			if (threadEnd != null)
			{
				threadEnd(sender, e);
			}
		}
		#endregion

		#region Event handlers

		/// <summary>
		/// Restores the window, then builds the grid's table: four group columns and CH_COUNT
		/// channel columns, with two name rows and GR_COUNT group rows.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			_settings = new Settings();

			StartPosition = FormStartPosition.Manual;
			Location = _settings.MainFormLocation;
			Size = _settings.MainFormSize;

			if (_settings.MainFormMaximized)
			{
				WindowState = FormWindowState.Maximized;
			}

			_dataTable = new DataTable();
			_dataTable.Columns.Add("Name", typeof(String));
			_dataTable.Columns.Add("Description", typeof(String));
			_dataTable.Columns.Add("Hidden", typeof(Boolean));
			_dataTable.Columns.Add("Locked", typeof(Boolean));

			for (int ch = 0; ch < MCR42Device.CH_COUNT; ch++)
			{
				// Channel columns are named CH00, CH01 and on.
				_dataTable.Columns.Add(String.Format("CH{0:D2}", ch), typeof(String));
			}

			// The row count is GR_COUNT + 2, the name rows first.
			for (int row = 0; row < _firstChMemRow + MCR42Device.GR_COUNT; row++)
			{
				_dataTable.Rows.Add(_dataTable.NewRow());
			}

			dgvChMem.DataSource = _dataTable;
			// The FW upgrade needs a connected device.
			EnableFwUpgradePanel(false);

			// Sorting would move the groups off their rows. Group fields and the name rows are
			// edited through the context menu dialogs only.
			foreach (DataGridViewColumn column in dgvChMem.Columns)
			{
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				column.ReadOnly = (column.Index < 4);
				// The description column is wider than the rest.
				column.Width = (column.Index == 1) ? 120 : 55;
			}

			dgvChMem.Rows[0].ReadOnly = true;
			dgvChMem.Rows[1].ReadOnly = true;
			dgvChMem.Rows[0].HeaderCell.Value = "Name";
			dgvChMem.Rows[1].HeaderCell.Value = "Exp";

			for (int gr = 0; gr < MCR42Device.GR_COUNT; gr++)
			{
				dgvChMem.Rows[_firstChMemRow + gr].HeaderCell.Value = String.Format("GR{0:D2}", gr);
			}

			// Fills the new rows with blanks and falses before the grid shows them.
			ResetChMemView();
			EnabledChannelsMemory(false);
		}

		private void MainForm_Resize(object sender, EventArgs e)
		{
			// The size kept is the normal window's, the one a maximized window returns to.
			if ((_settings != null) && (WindowState == FormWindowState.Normal))
			{
				_settings.MainFormSize = Size;
			}
		}

		/// <summary>
		/// Saves the window's state and place. The location is kept only from a normal window.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A file thread is waited for: MainForm_ThreadEnd closes the window when it ends.
			if (_wdfFileThread != null)
			{
				_closing = true;
				e.Cancel = true;
				return;
			}

			_settings.MainFormMaximized = (WindowState == FormWindowState.Maximized);

			if (WindowState == FormWindowState.Normal)
			{
				_settings.MainFormLocation = Location;
			}

			_settings.Save();
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ReadWdfFile();
		}

		private void tsbOpen_Click(object sender, EventArgs e)
		{
			ReadWdfFile();
		}

		/// <summary>
		/// A null name makes WriteWdfFile ask for one.
		/// </summary>
		private void mnuFileSaveAs_Click(object sender, EventArgs e)
		{
			WriteWdfFile(null);
		}

		private void mnuFileSave_Click(object sender, EventArgs e)
		{
			// Writes again to the file last read or written.
			WriteWdfFile(_wdfFile);
		}

		private void tsbSave_Click(object sender, EventArgs e)
		{
			WriteWdfFile(_wdfFile);
		}

		private void mnuFileExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The file view can be chosen only after a file was read.
		/// </summary>
		private void mnuChMemViewWdf_Click(object sender, EventArgs e)
		{
			if (_chMemWdf != null)
			{
				SelectChMemView(ChMemView.Wdf);
			}
		}

		private void tsbMemViewWdf_Click(object sender, EventArgs e)
		{
			mnuChMemViewWdf_Click(sender, e);
		}

		/// <summary>
		/// The device view can be chosen only after the device memory was read or written.
		/// </summary>
		private void mnuChMemViewDevice_Click(object sender, EventArgs e)
		{
			if (_deviceChMemRead)
			{
				SelectChMemView(ChMemView.Device);
			}
		}

		private void tsbMemViewDevice_Click(object sender, EventArgs e)
		{
			mnuChMemViewDevice_Click(sender, e);
		}

		/// <summary>
		/// Clears the grid while idle. _chMemWdf is kept, so the file view can bring it back.
		/// </summary>
		private void mnuChMemClear_Click(object sender, EventArgs e)
		{
			if (IsActivityEnabled())
			{
				SelectChMemView(ChMemView.None);

				_wdfModified = false;
				EnabledChannelsMemory(false);
			}
		}

		private void mnuHelpAbout_Click(object sender, EventArgs e)
		{
			AboutForm frm = new AboutForm();
			frm.ShowDialog(this);
		}

		/// <summary>
		/// Hides the progress bar after a job's bar has filled.
		/// </summary>
		private void tmrHidePb_Tick(object sender, EventArgs e)
		{
			tmrHidePb.Stop();
			sbProgressBar.Visible = false;
		}
		#endregion

		#region Device handlers

		/// <summary>
		/// Toggles the connection. Connecting prefers a UPK300 on USB over a UPKmini on a COM port,
		/// builds the MCR42Device on it and starts an asynchronous browse that ends in
		/// OnMCR42_BrowseCompleted.
		/// </summary>
		private void btnConnect_Click(object sender, EventArgs e)
		{
			// Pressed again, the button disconnects.
			if (_connDev != ConnDev.None)
			{
				// The poll stops before the link closes, so no tick sends on it.
				tmrStatus.Stop();
				_commMgr.Close();

				// The device's memory leaves with the device.
				if (_chMemView == ChMemView.Device)
				{
					SelectChMemView(ChMemView.None);
				}

				_device = null;
				_connDev = ConnDev.None;
				_mcr42Connected = false;
				_isChPrsNamesEnabled = false;
				_deviceChMemRead = false;

				btnConnect.Text = "Connect";
				pbUpkConnected.Image = imlLed.Images[(int)Global.Led.OFF];
				EnableFwUpgradePanel(false);

				return;
			}

			ITransmitterDevice transmitter;
			_commMgr = new CommMgr();

			try
			{
				String[] siUsbDevices = _commMgr.FindSiUSBDevices();

				if ((siUsbDevices != null) && (siUsbDevices.Length > 0))
				{
					_commMgr.Open(CommMgr.CommPort.USB);

					UPK300Device upk300 = new UPK300Device(_commMgr);
					upk300.DataChanged += new UPK300Device.DataChangedEventHandler(OnUPK300_DataChanged);
					// The version reply arrives in OnUPK300_DataChanged.
					upk300.SendCmd_ReadID();

					transmitter = upk300;
					_connDev = ConnDev.UPK300;
				}
				else
				{
					// Without a UPK300 the first UPKmini found on a COM port relays to the device.
					List<Int16> ports = UPKmini.FindUPKminiConnected();

					if (ports.Count == 0)
					{
						// Thrown to reach the message box below; _connDev stays None.
						throw new Exception("No UPK300 or UPKmini interface found.");
					}

					_commMgr.ComIndex = ports[0];
					_commMgr.Open(CommMgr.CommPort.UPKmini);

					NETv2Sender netv2Sender = new NETv2Sender(_commMgr);
					UPKmini upkMini = new UPKmini(netv2Sender);
					upkMini.DataChanged += new WBMsgResponseEventHandler(OnUPKmini_DataChanged);
					// UPKmini has no request of its own for its version.
					netv2Sender.SendByMe(WBMsg.Create(WBMsg.CMD.CMD_VERSION));

					transmitter = upkMini;
					_connDev = ConnDev.UPKmini;
				}
			}
			catch (Exception xc)
			{
				MessageBox.Show(this, xc.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);

				return;
			}

			transmitter.TxMsg += new WBMsgEventHandler(OnTransmitter_TxMsg);
			transmitter.RxMsg += new WBMsgEventHandler(OnTransmitter_RxMsg);
			transmitter.Timeout += new EventHandler(OnTransmitter_Timeout);

			// The handlers are wired before BrowseDevice, so its completion is not missed.
			_device = new MCR42Device(transmitter);
			_device.BrowseCompleted += new EventHandler(OnMCR42_BrowseCompleted);
			_device.DataChanged += new WBMsgResponseEventHandler(OnMCR42_DataChanged);
			_device.Activity += new ActivityEventHandler(OnMCR42_Activity);
			_device.BrowseDevice("");

			// E.g. "UPK300 Interface".
			grbUpkIf.Text = _connDev.ToString() + " Interface";
			btnConnect.Text = "Disconnect";
			pbUpkConnected.Image = imlLed.Images[(int)Global.Led.Green];
		}

		/// <summary>
		/// Device and transmitter events come on the link's threads, some while it holds its lock,
		/// so they reach the window through BeginInvoke; those of a device since disconnected are
		/// dropped.
		/// </summary>
		private void OnMCR42_BrowseCompleted(Object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnMCR42_BrowseCompleted), sender, e);
			}
			else if (sender == _device)
			{
				// Fills the device panel from what the browse read.
				lblModelValue.Text = _device.DeviceID.Model.Trim();
				lblOptionValue.Text = _device.DeviceID.Option.ToString();
				lblHwRevValue.Text = _device.DeviceID.HWRev.ToString();
				lblSerialValue.Text = _device.Serial.Trim();
				lblAppVerValue.Text = "v" + _device.AppVer;
				lblBootVerValue.Text = "v" + _device.BootVer;
				lblModeValue.Text = _device.BootloaderRunning ? "Bootloader" : "Application";
				lblReceiversValue.Text = _device.DeviceConfig.RxNum.ToString();
				txtRx1Name.Text = _device.RX[0].Name;
				txtRx2Name.Text = _device.RX[1].Name;
				txtPrs1Name.Text = _device.PresetNames[0];
				txtPrs2Name.Text = _device.PresetNames[1];
				txtPrs3Name.Text = _device.PresetNames[2];

				_mcr42Connected = true;
				// Channel and preset names came with firmware v3.0-rc4.
				_isChPrsNamesEnabled = (_device.AppVer >= new Version(3, 0, 4));

				// Version compares by parts: 3.0.3 gives false, 3.0.4 and later true.
				EnabledPreset(true);
				EnablePanel(true);
				EnableFwUpgradePanel(true);

				// The receivers are polled in application mode only.
				if (!_device.BootloaderRunning)
				{
					tmrStatus.Start();
				}

				// An upgrade requested through a reset into the bootloader begins once the device
				// comes back there.
				if (_startUpgrade && _device.BootloaderRunning)
				{
					_startUpgrade = false;
					FwUpgradeStart();
				}
			}
		}

		/// <summary>
		/// A tuned-channel reply moves the labels and the selection colour. While cells are being
		/// read or written, each reply fills its cell and advances the progress bar.
		/// </summary>
		private void OnMCR42_DataChanged(Object sender, WBMsgResponseEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new WBMsgResponseEventHandler(OnMCR42_DataChanged), sender, e);
			}
			else if (sender == _device)
			{
				if (e.Command == WBMsg.CMD.TUNECHANNEL)
				{
					// X is the channel and Y the group, as in _rxTuned.
					Point tuned = new Point(_device.RX[e.Address].Channel, _device.RX[e.Address].Group);

					((e.Address == 0) ? lblRx1GrValue : lblRx2GrValue).Text = tuned.Y.ToString("D2");
					((e.Address == 0) ? lblRx1ChValue : lblRx2ChValue).Text = tuned.X.ToString("D2");

					// The cell the receiver left loses its selected colour, the one it is on gets it.
					SetChMemCellColor(_rxTuned[e.Address].Y, _rxTuned[e.Address].X);
					// Recoloured after the old cell, so a receiver still on the same cell keeps
					// the selected colour.
					SetChMemCellColor(tuned.Y, tuned.X);
					_rxTuned[e.Address] = tuned;
				}
				else if ((_status == Status.ReadingDevCells) || (_status == Status.WritingDevCells))
				{
					// The device answers a cell read or write with what it holds, which goes into
					// the grid and, through CellChanged, into the memory shown.
					switch (e.Command)
					{
						case WBMsg.CMD.MEMGROUP:
							// Payload[0] is the group and, for MEMCHANNEL, Payload[1] the channel.
							ChMem.Group gr = _device.ChMem.Groups[e.Payload[0]];
							DataGridViewCellCollection cells = dgvChMem.Rows[_firstChMemRow + e.Payload[0]].Cells;

							cells[0].Value = gr.Name;
							cells[1].Value = gr.Descr;
							cells[2].Value = gr.IsHidden;
							cells[3].Value = gr.IsLocked;

							break;

						case WBMsg.CMD.MEMCHANNEL:
							ChMem.Channel ch = _device.ChMem.Groups[e.Payload[0]].Channels[e.Payload[1]];

							dgvChMem.Rows[_firstChMemRow + e.Payload[0]].Cells[4 + e.Payload[1]].Value = String.Format("{0:F3}", Math.Round(ch.Freq / Global.ONE_MHZ, 3));
							SetChHidden(e.Payload[0], e.Payload[1], ch.IsHidden);
							SetChLocked(e.Payload[0], e.Payload[1], ch.IsLocked);

							break;

						case WBMsg.CMD.CH_MEM2:
							// Payload[1] is the key into ChNamesExp.
							ChMem.ChNameExp chNameExp = _device.ChMem.ChNamesExp[e.Payload[1]];

							dgvChMem.Rows[0].Cells[4 + chNameExp.Channel].Value = chNameExp.Name;
							dgvChMem.Rows[1].Cells[4 + chNameExp.Channel].Value = chNameExp.ExpanderName;

							break;

						default:
							// Other replies do not advance the progress.
							return;
					}

					// One progress step per reply; BkgActivityStart set as many as were asked for.
					sbProgressBar.Value++;

					// With a Maximum of 10, the tenth reply ends the job and returns it to Idle.
					if (sbProgressBar.Value == sbProgressBar.Maximum)
					{
						_status = Status.Idle;
						tmrHidePb.Start();
						tmrStatus.Start();
						EnablePanel(true);
					}
				}
			}
		}

		private void OnUPK300_DataChanged(Object sender, UPK300Device.DataChangedEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new UPK300Device.DataChangedEventHandler(OnUPK300_DataChanged), sender, e);
			}
			else
			{
				// Shows the UPK300's firmware version, asked for by SendCmd_ReadID on connect.
				lblUpkFwVerValue.Text = "v" + ((UPK300Device)sender).DeviceID.Ver;
			}
		}

		private void OnUPKmini_DataChanged(Object sender, WBMsgResponseEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new WBMsgResponseEventHandler(OnUPKmini_DataChanged), sender, e);
			}
			else if (e.Command == WBMsg.CMD.CMD_VERSION)
			{
				// Shows the UPKmini's version, asked for with CMD_VERSION on connect.
				lblUpkFwVerValue.Text = "v" + ((UPKmini)sender).AppVer;
			}
		}

		private void OnTransmitter_TxMsg(Object sender, MsgEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new WBMsgEventHandler(OnTransmitter_TxMsg), sender, e);
			}
			else
			{
				// The IR LED stays lit for one tmrIrActivity period after the last message sent.
				pbUpkIrActivity.Image = imlLed.Images[(int)Global.Led.Green];
				// Stopping before starting restarts the interval.
				tmrIrActivity.Stop();
				tmrIrActivity.Start();
			}
		}

		private void OnTransmitter_RxMsg(Object sender, MsgEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new WBMsgEventHandler(OnTransmitter_RxMsg), sender, e);
			}
			else
			{
				// A reply clears the error LED; a timeout lights it red.
				pbUpkCommError.Image = imlLed.Images[(int)Global.Led.OFF];
			}
		}

		private void OnTransmitter_Timeout(Object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(OnTransmitter_Timeout), sender, e);
			}
			else
			{
				pbUpkCommError.Image = imlLed.Images[(int)Global.Led.Red];
			}
		}

		/// <summary>
		/// Polls each receiver's tuned channel, which OnMCR42_DataChanged shows, and its status.
		/// </summary>
		private void tmrStatus_Tick(object sender, EventArgs e)
		{
			// Receiver indexes 0 and 1 map onto MCR42Device.RxAd.
			for (int rx = 0; rx < _device.DeviceConfig.RxNum; rx++)
			{
				_device.SendCmd_ReadTuneCh((MCR42Device.RxAd)rx);
				_device.SendCmd_ReadStatus((MCR42Device.RxAd)rx);
			}
		}

		private void tmrIrActivity_Tick(object sender, EventArgs e)
		{
			// Turns the IR LED off one period after the last message.
			tmrIrActivity.Stop();
			pbUpkIrActivity.Image = imlLed.Images[(int)Global.Led.OFF];
		}

		private void btnResetDevice_Click(object sender, EventArgs e)
		{
			if (_device != null)
			{
				// Resets into application mode.
				SendReset(false);
			}
		}

		private void mnuDeviceReset_Click(object sender, EventArgs e)
		{
			btnResetDevice_Click(sender, e);
		}

		/// <summary>
		/// Resets the device, into its bootloader when toBootloader is set, and browses it again:
		/// OnMCR42_BrowseCompleted refills the panel in the mode the device restarted in.
		/// </summary>
		private void SendReset(bool toBootloader)
		{
			// The poll stops and the device counts as disconnected while it restarts.
			tmrStatus.Stop();
			_mcr42Connected = false;

			_device.SendCmd_Reset(toBootloader);
			_device.ResetData();
			_device.BrowseDevice("");
		}

		private void btnRx1Name_Click(object sender, EventArgs e)
		{
			if (_device != null)
			{
				// Sends the text box's name to receiver 1.
				_device.SendCmd_WriteName(MCR42Device.RxAd.Rx1, txtRx1Name.Text);
			}
		}

		private void btnRx2Name_Click(object sender, EventArgs e)
		{
			if (_device != null)
			{
				// Sends the text box's name to receiver 2.
				_device.SendCmd_WriteName(MCR42Device.RxAd.Rx2, txtRx2Name.Text);
			}
		}

		private void mnuDeviceReadChMem_Click(object sender, EventArgs e)
		{
			ReadDeviceChMem();
		}

		private void tsbReadChMem_Click(object sender, EventArgs e)
		{
			ReadDeviceChMem();
		}

		private void mnuWriteChMem_Click(object sender, EventArgs e)
		{
			WriteDeviceChMem();
		}

		private void tsbWriteChMem_Click(object sender, EventArgs e)
		{
			WriteDeviceChMem();
		}

		private void mnuWriteChannelsNamesExp_Click(object sender, EventArgs e)
		{
			WriteDeviceChNameExp();
		}

		private void tsbWriteChNamesExp_Click(object sender, EventArgs e)
		{
			WriteDeviceChNameExp();
		}

		/// <summary>
		/// Writes the package's firmware, left in the work folder by Open, through the bootloader
		/// the device now runs, reading each record back; the progress comes through
		/// OnMCR42_Activity, the end through FwUpgradeDoneHandler.
		/// </summary>
		private void FwUpgradeStart()
		{
			// The upgrade runs through the device's IUpgradable interface.
			IUpgradable upgradable = (IUpgradable)_device;

			// The panel stays off until the upgrade ends.
			EnableFwUpgradePanel(false);
			BkgActivityStart(Status.Upgrading, 100);

			upgradable.Done += new ActivityDoneEventHandler(FwUpgradeDoneHandler);

			try
			{
				// The firmware file is taken from the work folder, by the name in the package's
				// info.
				upgradable.FwUpgrade(System.IO.Path.Combine(Settings.WorkDir, _fwUpgradePkg.PkgInfo.FwFile), WDevice.WrMemFile.SRec, true);
			}
			catch (Exception xc)
			{
				// A firmware file that does not load ends the upgrade before anything is sent.
				FwUpgradeDoneHandler(_device, new ActivityDoneEventArgs(ActivityResultCode.WrVerifyFailed, xc.Message + "\n" + xc.InnerException.Message));
			}
		}

		/// <summary>
		/// Called from the device's thread, or directly on the UI thread from FwUpgradeStart's
		/// catch.
		/// </summary>
		private void FwUpgradeDoneHandler(Object sender, ActivityDoneEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new ActivityDoneEventHandler(FwUpgradeDoneHandler), sender, e);
			}
			else
			{
				((IUpgradable)sender).Done -= new ActivityDoneEventHandler(FwUpgradeDoneHandler);

				// The device stays in its bootloader, so the status poll is not started again.
				_status = Status.Idle;
				// Hides the progress bar after its interval.
				tmrHidePb.Start();
				EnablePanel(true);

				if (e.Success)
				{
					MessageBox.Show(this, "FW upgrade completed.", Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					MessageBox.Show(this, "FW upgrade failed.\n" + e.Message, Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// A new upgrade starts from Select... again.
				_fwUpgradePkg.RemoveAllFiles();
				// Clears the chosen package so that the panel starts a new upgrade from scratch.
				ResetFwUpgrade();
				EnableFwUpgradePanel(true);
			}
		}
		#endregion
	}
}

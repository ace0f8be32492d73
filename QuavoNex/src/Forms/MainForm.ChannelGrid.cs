/*
 * Runs the channel-memory grid: it maps grid cells to the groups and channels of the in-memory
 * channel memory, checks typed frequencies, builds tooltips, and opens edit dialogs for channels,
 * names/expanders and group headers. ShowGridContextMenu sets up the shared context menu for the
 * clicked area and stores the mode in _gridCtxMenu. The edit, hidden, locked, read and write menu
 * handlers all switch on that stored mode, so the menu must have been shown for them to act. A
 * cell maps to the model by subtracting _firstChMemRow from its row to get the group and 4 from
 * its column to get the channel; columns 0 to 3 hold a group's name, description, hidden and
 * locked values, and rows 0 and 1 hold channel names and expanders. Edits go back through
 * CellChanged and SetChMemCellColor, while device reads and writes call BkgActivityStart before
 * sending their commands to _device.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuavoNex.Forms
{
    public partial class MainForm : Form
    {
        // ***** EVENTS *****
        private void ShowGridContextMenu(GridContextMenu mode, Point location)
        {
            // Each case sets the visibility, enabled state and wording of the shared menu items
            // for one kind of clicked area. The device read and write items need an attached
            // device and a completed channel-memory read, and every mode except EditCh also needs
            // channel/preset names to be enabled.
            switch (mode)
            {
                // Channel cells, one or many: the first selected cell seeds the Hidden and Locked
                // check marks, and the copy and paste items stay hidden.
                case GridContextMenu.EditCh:
                    // The row minus _firstChMemRow gives the group and the column minus 4 gives
                    // the channel. For example, if _firstChMemRow were 2, the cell at row 5,
                    // column 7 would be group 3, channel 3.
                    int r = dgvChMem.SelectedCells[0].RowIndex - _firstChMemRow;
                    int c = dgvChMem.SelectedCells[0].ColumnIndex - 4;
                        
                    // The lookup indexes the memory directly, so a cell outside the memory's
                    // groups or channels throws here.
                    SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];

                    mnuGridChMemHidden.CheckState = ch.IsHidden ? CheckState.Checked : CheckState.Unchecked;
                    mnuGridChMemLocked.CheckState = ch.IsLocked ? CheckState.Checked : CheckState.Unchecked;

                    mnuGridSep1.Visible = true;
                    mnuGridChMemHidden.Visible = true;
                    mnuGridChMemLocked.Visible = true;
                    mnuGridSep2.Visible = false;
                    mnuGridChMemCopy.Visible = false;
                    mnuGridChMemPaste.Visible = false;
                    mnuGridSep3.Visible = true;
                    mnuGridChMemWriteToDevice.Enabled = (_device != null) && _deviceChMemRead;
                    mnuGridChMemReadFromDevice.Enabled = (_device != null) && _deviceChMemRead;
                    mnuGridChEdit.Visible = true;
                      
                    mnuGridChEdit.Text = "Edit channel(s)";
                    mnuGridChMemReadFromDevice.Text = "Read channel(s) from device";
                    mnuGridChMemWriteToDevice.Text = "Write channel(s) to device";

                    // With several cells selected, any cell that disagrees with the seeded mark
                    // turns that mark Indeterminate so the menu shows mixed state. For example,
                    // hidden flags true, true, false leave Hidden Indeterminate while Locked can
                    // stay plain.
                    if (dgvChMem.SelectedCells.Count > 1)
                    {
                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            r = cell.RowIndex - _firstChMemRow;
                            c = cell.ColumnIndex - 4;

                            ch = _chMem.Groups[r].Channels[c];

                            if (mnuGridChMemHidden.CheckState != CheckState.Indeterminate)
                            {
                                if (mnuGridChMemHidden.Checked != ch.IsHidden)
                                {
                                    mnuGridChMemHidden.CheckState = CheckState.Indeterminate;
                                }
                            }

                            if (mnuGridChMemLocked.CheckState != CheckState.Indeterminate)
                            {
                                if (mnuGridChMemLocked.Checked != ch.IsLocked)
                                {
                                    mnuGridChMemLocked.CheckState = CheckState.Indeterminate;
                                }
                            }

                            // Once both marks are mixed, no later cell can change them, so the
                            // scan stops early.
                            if ((mnuGridChMemHidden.CheckState == CheckState.Indeterminate) &&
                                (mnuGridChMemLocked.CheckState == CheckState.Indeterminate))
                            {
                                break;
                            }
                        }
                    }
                    break;

                // Channel name/expander rows: the flag, copy and paste items are hidden, and the
                // edit and device items are reworded to target the name and expander of that
                // column.
                case GridContextMenu.EditNameExp:
                    mnuGridChMemHidden.Visible = false;
                    mnuGridChMemLocked.Visible = false;
                    mnuGridSep2.Visible = false;
                    mnuGridChMemCopy.Visible = false;
                    mnuGridChMemPaste.Visible = false;
                    mnuGridSep3.Visible = false;
                    mnuGridSep1.Visible = true;
                    mnuGridChMemWriteToDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChMemReadFromDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChEdit.Visible = true;

                    mnuGridChEdit.Text = "Edit channel name/exp";
                    mnuGridChMemReadFromDevice.Text = "Read channel name/exp from device";
                    mnuGridChMemWriteToDevice.Text = "Write channel name/exp to device";
                    break;

                // Group header columns: same layout as the name/expander case, with wording for
                // the group header.
                case GridContextMenu.EditGr:
                    mnuGridChMemHidden.Visible = false;
                    mnuGridChMemLocked.Visible = false;
                    mnuGridSep2.Visible = false;
                    mnuGridChMemCopy.Visible = false;
                    mnuGridChMemPaste.Visible = false;
                    mnuGridSep3.Visible = false;
                    mnuGridSep1.Visible = true;
                    mnuGridChMemWriteToDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChMemReadFromDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChEdit.Visible = true;

                    mnuGridChEdit.Text = "Edit group";
                    mnuGridChMemReadFromDevice.Text = "Read group header from device";
                    mnuGridChMemWriteToDevice.Text = "Write group header to device";
                    break;

                // Whole group row: the edit item and all three separators are hidden along with
                // the flag, copy and paste items, and the read and write items are reworded for
                // the full group.
                case GridContextMenu.EditAllGr:
                    mnuGridChMemHidden.Visible = false;
                    mnuGridChMemLocked.Visible = false;
                    mnuGridSep2.Visible = false;
                    mnuGridChMemCopy.Visible = false;
                    mnuGridChMemPaste.Visible = false;
                    mnuGridSep3.Visible = false;
                    mnuGridSep1.Visible = false;
                    mnuGridChMemWriteToDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChMemReadFromDevice.Enabled = (_device != null) && _deviceChMemRead && _isChPrsNamesEnabled;
                    mnuGridChEdit.Visible = false;

                    mnuGridChMemReadFromDevice.Text = "Read group from device";
                    mnuGridChMemWriteToDevice.Text = "Write group to device";
                    break;

                // None neither shows the menu nor updates _gridCtxMenu, so the previously stored
                // mode stays in force.
                case GridContextMenu.None:
                    return;
            }

            // The mode is recorded together with showing the menu; the click handlers below use it
            // to decide what the current selection means.
            cmsChCells.Show(dgvChMem, location);
            _gridCtxMenu = mode;
        }

        private void dgvCh_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            try
            {
                // A tooltip is built only when exactly one cell is selected and a channel memory
                // is loaded; with several cells selected or no memory, the text is cleared.
                if ((_chMem != null) && (dgvChMem.SelectedCells.Count == 1))
                {
                    // For group columns below 4 the tooltip text is left as the grid supplied it.
                    if (e.ColumnIndex >= 4)
                    {
                        string str;
                        int r = e.RowIndex - _firstChMemRow;
                        int c = e.ColumnIndex - 4;

                        SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];

                        // The stored frequency is divided by ONE_MHZ to give MHz and is shown with
                        // three decimals.
                        double freq_MHz = (float)ch.Freq / QuavoNex.Classes.Global.ONE_MHZ;
                        string freq_MHz_str = string.Format("{0:F3}", freq_MHz);

                        // Group and channel indexes are printed zero-padded to two digits,
                        // followed by a line for each of the hidden and locked flags that is set.
                        str = string.Format("GR = {0:D2}: {1};\n", r, _chMem.Groups[r].Descr);
                        str += string.Format("CH = {0:D2}: {1} MHz;", c, freq_MHz_str);

                        if (ch.IsHidden)
                        {
                            str += string.Format("\n* Hidden;");
                        }

                        if (ch.IsLocked)
                        {
                            str += string.Format("\n* Locked;");
                        }

                        e.ToolTipText = str;
                    }
                }
                else
                {
                    e.ToolTipText = "";
                }
            }
            catch
            {
                // Any failure while looking up the group or channel, such as a row or column
                // outside the memory, gives an empty tooltip rather than an exception.
                e.ToolTipText = "";
            }
        }

        private void dgvChMem_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Every committed value change is forwarded to CellChanged with the grid coordinates
            // of the cell.
            CellChanged(e.RowIndex, e.ColumnIndex);
        }

        private void dgvChMem_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // CellBeginEdit sets _editing and this handler clears it, so the checks run once per
            // edit and not on every cell-leave validation.
            if (_editing)
            {
                _editing = false;

                try
                {
                    double f;

                    // Only frequency cells (row above 1 and column 4 or more) are parsed, and
                    // anything else is cancelled. Text that does not convert throws into the catch
                    // below.
                    if ((e.RowIndex > 1) && (e.ColumnIndex >= 4))
                    {
                        // The typed text is parsed as a float and rounded to three decimals; for
                        // example, 470.0256 becomes 470.026.
                        f = Math.Round(Convert.ToSingle(e.FormattedValue), 3);
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Range and step checks apply only in the device view and use the limits of
                    // the first receiver, RX[0]. In the other views the parsed value is accepted.
                    if (_chMemView == ChMemView.Device)
                    {
                        if (e.ColumnIndex >= 4)
                        {
                            string msg;

                            int r = e.RowIndex - _firstChMemRow;
                            int c = e.ColumnIndex - 4;

                            // A value below the minimum or above the maximum is reported together
                            // with its group and channel, then rejected.
                            if ((f < _device.RX[0].RxConfig.MinFreqMHz))
                            {
                                msg = string.Format("GR = {0:D2} - CH = {1:D2}\n", r, c);
                                msg += string.Format("Value {0:F3} MHz is lesser than minimum admitted frequency: {1} MHz",
                                    f, _device.RX[0].RxConfig.MinFreqMHz);

                                MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                goto UserKO;
                            }
                            else if ((f > _device.RX[0].RxConfig.MaxFreqMHz))
                            {
                                msg = string.Format("GR = {0:D2} - CH = {1:D2}\n", r, c);
                                msg += string.Format("Value {0:F3} MHz is grater than maximum admitted frequency: {1} MHz",
                                    f, _device.RX[0].RxConfig.MaxFreqMHz);

                                MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                goto UserKO;
                            }
                        
                            // The MHz value is scaled by ONE_MHZ and rounded to a whole number,
                            // which must be an exact multiple of the PLL step. For example,
                            // 470025000 with a step of 25000 leaves 0 and passes, while 470010000
                            // leaves 10000 and is refused.
                            double hz = f * QuavoNex.Classes.Global.ONE_MHZ;
                            hz = Math.Round(hz, 0);
                            if( (hz % _device.RX[0].RxConfig.PllStepHz) != 0)
                            {
                                msg = string.Format("GR = {0:D2} - CH = {1:D2}\n", r, c);
                                msg += string.Format("Value {0:F3} MHz must be a multiple of PLL step: {1} Hz",
                                    f, _device.RX[0].RxConfig.PllStepHz);

                                MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                goto UserKO;
                            }
                        }
                    }
                    else
                    {
                        e.Cancel = false;
                    }
                }
                catch
                {
                    // A value that cannot be converted is rejected the same way as an out-of-range
                    // one.
                    goto UserKO;
                }

                // Reaching here means every check passed, and the edit commits.
                return;

            // Rejection path: cancelling stops the value from committing, and the queued Escape
            // key makes the grid abandon the edit so that the previous value is shown again.
            UserKO:
                e.Cancel = true;
                SendKeys.Send("{ESC}");
                return;
            }
        }

        private void dgvChMem_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Arms the one-shot check in CellValidating for this edit.
            _editing = true;
        }

        private void dgvChMem_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C and Ctrl+V are routed to Copy and Paste; other keys, and presses without
            // Control, are left to the grid.
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.C:
                        Copy();
                        break;
                    case Keys.V:
                        Paste();
                        break;
                }
            }
        }

        private void mnuGridChEdit_Click(object sender, EventArgs e)
        {
            int firstIndex;
            // Acts on the current selection according to the mode that ShowGridContextMenu last
            // stored.
            switch (_gridCtxMenu)
            {
                // Channel edit: the first selected cell seeds a ChEditForm with its group and
                // channel values, then every selected cell is compared so that values not shared
                // by all of them show as mixed.
                case GridContextMenu.EditCh:
                    ChEditForm frm = new ChEditForm();

                    // Init ChEditForm data
                    if (dgvChMem.SelectedCells.Count > 0)
                    {
                        firstIndex = dgvChMem.SelectedCells[0].RowIndex - _firstChMemRow;   // Store index for early end 4 indeterminate groups
                        int r = firstIndex;
                        int c = dgvChMem.SelectedCells[0].ColumnIndex - 4;

                        // Init group data
                        frm.GrIndex = r;
                        frm.GrName = _chMem.Groups[r].Name;
                        frm.GrDescr = _chMem.Groups[r].Descr;
                        frm.GrLocked.CheckState = (_chMem.Groups[r].IsLocked) ? CheckState.Checked : CheckState.Unchecked;
                        frm.GrHidden.CheckState = (_chMem.Groups[r].IsHidden) ? CheckState.Checked : CheckState.Unchecked;

                        // Init channel data
                        frm.ChIndex = c;
                        // The frequency is read from the cell's text rather than from the memory
                        // and reformatted to three decimals, so that it compares equal to the
                        // strings built the same way in the loop below.
                        frm.ChFreq = string.Format("{0:F3}", Convert.ToDouble(dgvChMem.SelectedCells[0].Value as string));

                        frm.ChHidden.CheckState = _chMem.Groups[r].Channels[c].IsHidden ? CheckState.Checked : CheckState.Unchecked;
                        frm.ChLocked.CheckState = _chMem.Groups[r].Channels[c].IsLocked ? CheckState.Checked : CheckState.Unchecked;

                        // Set group & channel indetermiate data in case of multi selection
                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            // The loop also visits the first cell again, which matches its own
                            // seeded values and changes nothing.
                            r = cell.RowIndex - _firstChMemRow;
                            c = cell.ColumnIndex - 4;

                            // Check if group edit should be disabled due to indeterminate data
                            // Set indeterminate data on edit form as applicable
                            if (frm.GrIndex >= 0)
                            {
                                // A selection spanning more than one group disables group editing
                                // on the form.
                                if (r != frm.GrIndex)
                                {
                                    frm.DisableGroupEdit();
                                }
                            }

                            if (frm.ChIndex >= 0)
                            {
                                // A selection spanning more than one channel column sets ChIndex
                                // to -1.
                                if (c != frm.ChIndex)
                                {
                                    frm.ChIndex = -1;
                                }
                            }

                            // Once the frequency text is '-', the comparison is skipped; otherwise
                            // any cell whose three-decimal text differs switches it to '-'.
                            if (frm.ChFreq != "-")       // Sometime excluding this if case make the software crash
                            {
                                string txt = string.Format("{0:F3}", Convert.ToDouble(cell.Value as string));

                                if (txt != frm.ChFreq)
                                {
                                    frm.ChFreq = "-";
                                }
                            }

                            SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];

                            // Hidden and Locked follow the same rule as the context menu, where
                            // the first cell that disagrees makes the box Indeterminate.
                            if (frm.ChHidden.CheckState != CheckState.Indeterminate)
                            {
                                if (frm.ChHidden.Checked != (ch.IsHidden))
                                {
                                    frm.ChHidden.CheckState = CheckState.Indeterminate;
                                }
                            }

                            if (frm.ChLocked.CheckState != CheckState.Indeterminate)
                            {
                                if (frm.ChLocked.Checked != (ch.IsLocked))
                                {
                                    frm.ChLocked.CheckState = CheckState.Indeterminate;
                                }
                            }
                        }

                        // The frequency limits and PLL step are passed only when the device is
                        // connected and not running its bootloader; otherwise the form keeps its
                        // own values.
                        if ((_device != null) && (_mcr42Connected) && (_device.BootloaderRunning == false))
                        {
                            // Set device frequency limits
                            frm.MinFreq = _device.RX[0].RxConfig.MinFreqMHz;
                            frm.MaxFreq = _device.RX[0].RxConfig.MaxFreqMHz;
                            frm.PllStep = _device.RX[0].RxConfig.PllStepHz;
                        }

                        // On OK, the group header is applied first if group editing stayed
                        // possible, and then the frequency and flags are applied to each selected
                        // cell.
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            // Update edited data on dsgv
                            if (frm.GrIndex >= 0)
                            {
                                AcceptGroupChanges(frm);
                            }

                            int newFreq;
                            bool chHiddenEdit;
                            bool chLockedEdit;
                            bool chHidden;
                            bool chLocked;

                            // A box left Indeterminate means the flag is left as it is, so a flag
                            // is written only when the user settled the box to checked or
                            // unchecked.
                            chHiddenEdit = frm.ChHidden.CheckState != CheckState.Indeterminate;
                            chLockedEdit = frm.ChLocked.CheckState != CheckState.Indeterminate;
                            chHidden = frm.ChHidden.Checked;
                            chLocked = frm.ChLocked.Checked;

                            foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                            {
                                r = cell.RowIndex - _firstChMemRow;
                                c = cell.ColumnIndex - 4;

                                // When the form validated a frequency, it is rounded to three
                                // decimals and scaled to the integer form kept in memory, so a
                                // typed 470.0254 is first cut to 470.025. The cell text is
                                // rewritten only for channels whose stored value differs, and that
                                // write reaches CellChanged through the value-changed handler.
                                if (frm.FreqValidated)
                                {
                                    double f = Math.Round(Convert.ToDouble(frm.ChFreq), 3);
                                    newFreq = (int)Math.Round(QuavoNex.Classes.Global.ONE_MHZ * f);
                                    if (_chMem.Groups[r].Channels[c].Freq != newFreq)
                                    {
                                        cell.Value = string.Format("{0:F3}", f);
                                    }
                                }

                                if (chHiddenEdit)
                                {
                                    // Flags are set only on cells whose current value differs, so
                                    // channels that already match are not reported as changed.
                                    if (_chMem.Groups[r].Channels[c].IsHidden != chHidden)
                                    {
                                        SetChHidden(r, c, chHidden);
                                    }
                                }

                                if (chLockedEdit)
                                {
                                    if (_chMem.Groups[r].Channels[c].IsLocked != chLocked)
                                    {
                                        SetChLocked(r, c, chLocked);
                                    }
                                }
                            }
                        }
                    }
                    // The form is disposed whether or not the dialog was shown or accepted.
                    frm.Dispose();
                    break;

                case GridContextMenu.EditNameExp:
                    // Name/expander edit works on the column of the first selected cell; iCh is
                    // that column minus 4.
                    ChNameExpEditForm frmNe = new ChNameExpEditForm();

                    // Init ChNameExpEditForm data
                    int iCh = dgvChMem.SelectedCells[0].ColumnIndex - 4;

                    // Check if data is already present in the chmem ...
                    if (_chMem.ChNamesExp.Count > iCh)
                    {
                        frmNe.ChName = _chMem.ChNamesExp[iCh].Name;
                        frmNe.Expander = _chMem.ChNamesExp[iCh].ExpanderName;
                    }
                    // ... otherwise read data from grid
                    else
                    {
                        frmNe.ChName = (string)dgvChMem.Rows[0].Cells[dgvChMem.SelectedCells[0].ColumnIndex].Value;
                        frmNe.Expander = (string)dgvChMem.Rows[1].Cells[dgvChMem.SelectedCells[0].ColumnIndex].Value;
                    }

                    // Build string list of expanders
                    StringCollection strCol = new StringCollection();

                    // The expander choices come from the attached device's AvailableNr list, or
                    // from SeldeVo.MCR42.MCR42Device.NrList when no device is attached.
                    if (_device != null)
                    {
                        foreach (SeldeVo.WDevice.Nr n in _device.AvailableNr)
                        {
                            strCol.Add(n.Name);
                        }
                    }
                    else
                    {
                        foreach (SeldeVo.WDevice.Nr n in SeldeVo.MCR42.MCR42Device.NrList)
                        {
                            strCol.Add(n.Name);
                        }
                    }

                    frmNe.ExpanderList = strCol;

                    if (frmNe.ShowDialog(this) == DialogResult.OK)
                    {
                        string nChName = frmNe.ChName;
                        string nExpander = frmNe.Expander;

                        // Update ch mem (if it is already present in ch mem)
                        if (_chMem.ChNamesExp.Count > iCh)
                        {
                            _chMem.ChNamesExp[iCh].Name = nChName;
                            _chMem.ChNamesExp[iCh].ExpanderName = nExpander;
                        }

                        // Update ch name and expander in dsgv
                        dgvChMem.Rows[0].Cells[dgvChMem.SelectedCells[0].ColumnIndex].Value = nChName;
                        dgvChMem.Rows[1].Cells[dgvChMem.SelectedCells[0].ColumnIndex].Value = nExpander;

                        // Column 4 + iCh is the selected column, so this resets the expander
                        // cell's text colour to the normal control text colour.
                        DataGridViewCellStyle style = dgvChMem.Rows[1].Cells[4 + iCh].Style;
                        style.ForeColor = SystemColors.ControlText;
                    }
                    frmNe.Dispose();
                    break;

                case GridContextMenu.EditGr:
                    // Group edit is accepted only with one or two selected cells. It takes the
                    // group from the first cell and disables the channel part of the form.
                    ChEditForm frmGr = new ChEditForm();

                    // Init ChEditForm data
                    if ((dgvChMem.SelectedCells.Count == 1) || (dgvChMem.SelectedCells.Count == 2))
                    {
                        firstIndex = dgvChMem.SelectedCells[0].RowIndex - _firstChMemRow;   // Store index for early end 4 indeterminate groups
                        int r = firstIndex;

                        // Init group data
                        frmGr.GrIndex = r;
                        frmGr.GrName = _chMem.Groups[r].Name;
                        frmGr.GrDescr = _chMem.Groups[r].Descr;
                        frmGr.GrLocked.CheckState = (_chMem.Groups[r].IsLocked) ? CheckState.Checked : CheckState.Unchecked;
                        frmGr.GrHidden.CheckState = (_chMem.Groups[r].IsHidden) ? CheckState.Checked : CheckState.Unchecked;

                        // Disable channel data
                        frmGr.DisableChannelEdit();

                        if (frmGr.ShowDialog(this) == DialogResult.OK)
                        {
                            // Update edited data on dsgv
                            AcceptGroupChanges(frmGr);
                        }
                    }
                    // Disposed on every path, including when the selection size skipped the
                    // dialog.
                    frmGr.Dispose();
                    break;
            }
        }

        private void AcceptGroupChanges(ChEditForm form)
        {
            // Compares the form's name, description, locked and hidden values with columns 0, 1, 3
            // and 2 of the group's row, and writes and reports through CellChanged only the values
            // that differ. The casts below need columns 2 and 3 to hold bool values.
            if (dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[0].Value.ToString() != form.GrName)
            {
                dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[0].Value = form.GrName;
                CellChanged(_firstChMemRow + form.GrIndex, 0);
            }
            if (dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[1].Value.ToString() != form.GrDescr)
            {
                dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[1].Value = form.GrDescr;
                CellChanged(_firstChMemRow + form.GrIndex, 1);
            }

            if ((bool)dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[3].Value != form.GrLocked.Checked)
            {
                dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[3].Value = form.GrLocked.Checked;
                CellChanged(_firstChMemRow + form.GrIndex, 3);
            }

            if ((bool)dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[2].Value != form.GrHidden.Checked)
            {
                dgvChMem.Rows[_firstChMemRow + form.GrIndex].Cells[2].Value = form.GrHidden.Checked;
                CellChanged(_firstChMemRow + form.GrIndex, 2);
            }
        }

        private void mnuChMemHidden_Click(object sender, EventArgs e)
        {
            // Applies the menu item's current check state to every selected channel; only the
            // channel-edit mode does anything.
            switch (_gridCtxMenu)
            {
                case GridContextMenu.EditCh:
                    foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                    {
                        int r = cell.RowIndex - _firstChMemRow;
                        int c = cell.ColumnIndex - 4;

                        SetChHidden(r, c, mnuGridChMemHidden.Checked);
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates the flag in memory, tells the grid the cell changed, and recolours the cell. The
        /// grid row is the group index plus _firstChMemRow, the grid column the channel plus 4.
        /// </summary>
        private void SetChHidden(int gr, int ch, bool enabled)
        {
            _chMem.Groups[gr].Channels[ch].IsHidden = enabled;
            CellChanged(_firstChMemRow + gr, 4 + ch);
            SetChMemCellColor(gr, ch);
        }

        private void mnuChMemLocked_Click(object sender, EventArgs e)
        {
            // Same as the hidden handler, but applies the locked mark to every selected channel in
            // channel-edit mode.
            switch (_gridCtxMenu)
            {
                case GridContextMenu.EditCh:
                    foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                    {
                        int r = cell.RowIndex - _firstChMemRow;
                        int c = cell.ColumnIndex - 4;

                        SetChLocked(r, c, mnuGridChMemLocked.Checked);
                    }
                    break;
            }
        }

        private void SetChLocked(int gr, int ch, bool enabled)
        {
            // Same sequence as SetChHidden for the locked flag: memory first, then CellChanged,
            // then recolouring of the cell.
            _chMem.Groups[gr].Channels[ch].IsLocked = enabled;
            CellChanged(_firstChMemRow + gr, 4 + ch);
            SetChMemCellColor(gr, ch);
        }

        private void mnuChMemWriteToDevice_Click(object sender, EventArgs e)
        {
            int c, r;

            // Nothing is sent without a device and a selection. Each mode first checks that no
            // receiver is tuned to a group or channel about to be written as hidden, and any match
            // jumps to UserAbort before BkgActivityStart or any command is sent.
            if ((_device != null) && (dgvChMem.SelectedCells.Count > 0))
            {
                switch (_gridCtxMenu)
                {
                    case GridContextMenu.EditCh:
                        // This first pass only checks; writing starts after every selected cell
                        // has passed, so a single conflict cancels the whole batch.
                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            r = cell.RowIndex - _firstChMemRow;
                            c = cell.ColumnIndex - 4;

                            SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];
                            if (ch.IsHidden)            // Look for a hidden ch in device
                            {
                                // Receivers are checked by index from 0 to RxNum-1, while the
                                // message numbers them from 1.
                                for (int i = 0; i < _device.DeviceConfig.RxNum; i++)
                                {
                                    if ((_device.RX[i].Group == r) && (_device.RX[i].Channel == c))
                                    {
                                        string msg = string.Format("Receiver Rx{0} is tuned on GR {1:D2} / CH {2:D2} which is going to be set hidden.\n", i + 1, r, c);
                                        msg += "Please modify channels memory or select new channel on receiver";

                                        MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                            MessageBoxButtons.OK, MessageBoxIcon.Stop);

                                        goto UserAbort;
                                    }
                                }
                            }
                        }

                        // The background activity is sized to the number of selected cells, though
                        // cells in columns below 4 send nothing.
                        BkgActivityStart(Status.WritingDevCells, dgvChMem.SelectedCells.Count);

                        double mHz;
                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            if (cell.ColumnIndex >= 4)
                            {
                                c = cell.ColumnIndex - 4;
                                r = cell.RowIndex - _firstChMemRow;

                                SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];

                                // The stored frequency is converted to MHz with three decimals and
                                // sent together with the channel's Flags.
                                mHz = Math.Round(ch.Freq / QuavoNex.Classes.Global.ONE_MHZ, 3);

                                _device.SendCmd_WriteCh(r, c, ch.Flags, mHz);
                            }

                            // Every selected cell is deselected, whether or not a command was sent
                            // for it.
                            cell.Selected = false;
                        }
                        break;

                    case GridContextMenu.EditNameExp:
                        // Uses the column of the first selected cell. The write goes out only if
                        // the device reports the entry's expander as enabled; otherwise a warning
                        // names the expander.
                        c = dgvChMem.SelectedCells[0].ColumnIndex - 4;

                        if (_device.IsNrEnabled(_chMem.ChNamesExp[c].Expander))
                        {
                            BkgActivityStart(Status.WritingDevCells, 1);
                            _device.SendCmd_WriteChName(c, _chMem.ChNamesExp[c].Name, _chMem.ChNamesExp[c].Expander);

                            // Deselect all cells
                            foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                            {
                                cell.Selected = false;
                            }
                        }
                        else
                        {
                            string msg = string.Format("Expander '{0}' not enabled  on this device.", _chMem.ChNamesExp[c].ExpanderName);
                            MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        break;

                    case GridContextMenu.EditGr:
                        // The group header is written only for one or two selected cells. A hidden
                        // group is refused if any receiver is tuned to it, on any channel.
                        if ((dgvChMem.SelectedCells.Count == 1) || (dgvChMem.SelectedCells.Count == 2))
                        {
                            r = dgvChMem.SelectedCells[0].RowIndex - _firstChMemRow;
                            SeldeVo.ChMem.Group gr = _chMem.Groups[r];

                            if (gr.IsHidden)            // Look for a hidden group in device
                            {
                                for (int i = 0; i < _device.DeviceConfig.RxNum; i++)
                                {
                                    if (_device.RX[i].Group == r)
                                    {
                                        string msg = string.Format("Receiver Rx{0} is tuned on GR {1:D2} which is going to be set hidden.\n", i + 1, r);
                                        msg += "Please modify channels memory or select new channel on receiver";

                                        MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                            MessageBoxButtons.OK, MessageBoxIcon.Hand);

                                        goto UserAbort;
                                    }
                                }
                            }

                            BkgActivityStart(Status.WritingDevCells, 1);
                            _device.SendCmd_WriteGrHeader(r, gr.IsLocked, gr.IsHidden, gr.Name, gr.Descr);
                        }
                        break;

                    case GridContextMenu.EditAllGr:
                        // Whole group: needs exactly one selected row. It checks the group and
                        // then every hidden channel in the selection against the receivers, then
                        // writes the header followed by each selected channel.
                        if (dgvChMem.SelectedRows.Count == 1)
                        {
                            r = dgvChMem.SelectedRows[0].Index - _firstChMemRow;

                            SeldeVo.ChMem.Group gr = _chMem.Groups[r];

                            if (gr.IsHidden)            // Look for a hidden group in device
                            {
                                for (int i = 0; i < _device.DeviceConfig.RxNum; i++)
                                {
                                    if (_device.RX[i].Group == r)
                                    {
                                        string msg = string.Format("Receiver Rx{0} is tuned on GR {1:D2} which is going to be set hidden.\n", i + 1, r);
                                        msg += "Please modify channels memory or select new channel on receiver";

                                        MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                            MessageBoxButtons.OK, MessageBoxIcon.Hand);

                                        goto UserAbort;
                                    }
                                }
                            }

                            foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                            {
                                if (cell.ColumnIndex >= 4)
                                {
                                    c = cell.ColumnIndex - 4;

                                    SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];
                                    if (ch.IsHidden)            // Look for a hidden ch in device
                                    {
                                        for (int i = 0; i < _device.DeviceConfig.RxNum; i++)
                                        {
                                            if ((_device.RX[i].Group == r) && (_device.RX[i].Channel == c))
                                            {
                                                string msg = string.Format("Receiver Rx{0} is tuned on GR {1:D2} / CH {2:D2} which is going to be set hidden.\n", i + 1, r, c);
                                                msg += "Please modify channels memory or select new channel on receiver";

                                                MessageBox.Show(this, msg, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);

                                                goto UserAbort;
                                            }
                                        }
                                    }
                                }
                            }

                            BkgActivityStart(Status.WritingDevCells, 61);
                            _device.SendCmd_WriteGrHeader(r, gr.IsLocked, gr.IsHidden, gr.Name, gr.Descr);

                            // Only cells in channel columns are written; the group columns of the
                            // row are skipped.
                            foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                            {
                                if (cell.ColumnIndex >= 4)
                                {
                                    c = cell.ColumnIndex - 4;

                                    SeldeVo.ChMem.Channel ch = _chMem.Groups[r].Channels[c];

                                    mHz = Math.Round(ch.Freq / QuavoNex.Classes.Global.ONE_MHZ, 3);
                                    _device.SendCmd_WriteCh(r, c, ch.Flags, mHz);
                                }
                            }
                        }
                        break;
                }
                
            // Jump target for refused writes, leaving the method with nothing sent.
            UserAbort:
                ;
            }
        }

        private void mnuChMemReadFromDevice_Click(object sender, EventArgs e)
        {
            int c, r;

            // Read requests follow the same modes as writes but need no hidden check.
            if ((_device != null) && (dgvChMem.SelectedCells.Count > 0))
            {
                switch (_gridCtxMenu)
                {
                    case GridContextMenu.EditCh:
                        // One read request per selected cell, and each cell is deselected after
                        // its request is sent.
                        BkgActivityStart(Status.ReadingDevCells, dgvChMem.SelectedCells.Count);

                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            c = cell.ColumnIndex - 4;
                            r = cell.RowIndex - _firstChMemRow;

                            _device.SendCmd_ReadCh(r, c);

                            cell.Selected = false;
                        }
                        break;

                    case GridContextMenu.EditNameExp:
                        BkgActivityStart(Status.ReadingDevCells, 1);

                        // Reads the name/expander of the first selected cell's column, then
                        // deselects the whole selection.
                        c = dgvChMem.SelectedCells[0].ColumnIndex - 4;
                        _device.SendCmd_ReadChName(c);

                        // Deselect all cells
                        foreach (DataGridViewCell cell in dgvChMem.SelectedCells)
                        {
                            cell.Selected = false;
                        }
                        break;

                    case GridContextMenu.EditGr:
                        // Header read for the first selected cell's group, allowed with one or two
                        // selected cells.
                        if ((dgvChMem.SelectedCells.Count == 1) || (dgvChMem.SelectedCells.Count == 2))
                        {
                            r = dgvChMem.SelectedCells[0].RowIndex - _firstChMemRow;

                            BkgActivityStart(Status.ReadingDevCells, 1);
                            _device.SendCmd_ReadGrHeader(r);
                        }
                        break;

                    case GridContextMenu.EditAllGr:
                        // Whole-group read needs exactly one selected row and requests the header
                        // plus every channel from 0 to CH_COUNT-1, whatever cells are selected.
                        if (dgvChMem.SelectedRows.Count == 1)
                        {
                            r = dgvChMem.SelectedRows[0].Index - _firstChMemRow;

                            BkgActivityStart(Status.ReadingDevCells, 61);
                            _device.SendCmd_ReadGrHeader(r);

                            for (int i = 0; i < SeldeVo.MCR42.MCR42Device.CH_COUNT; i++)
                            {
                                _device.SendCmd_ReadCh(r, i);
                            }
                        }
                        break;
                }
            }
        }

        private void Copy()
        {
        }

        private void Paste()
        {

        }

        private void mnuGridChMemCopy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void mnuGridChMemPaste_Click(object sender, EventArgs e)
        {
            Paste();
        }

        // *** PRESETS NAMES ***
        private void EnabledPreset(Boolean enabled)
        {
            // The requested state is combined with _isChPrsNamesEnabled, so the three group boxes
            // stay disabled while names are not enabled, whatever the caller asks.
            enabled = enabled && _isChPrsNamesEnabled;

            grbChNames.Enabled = enabled;
            grbPrsNames.Enabled = enabled;
            grbPreset.Enabled = enabled;
        }

        private void btnSavePrsNames_Click(object sender, EventArgs e)
        {
            // Saving is offered only when names are enabled; otherwise the not-enabled notice is
            // shown instead.
            if (_isChPrsNamesEnabled)
            {
                SaveFileDialog saveFile = new SaveFileDialog();

                saveFile.Filter = "Norberio device configuration file (*.wdc)|*.wdc";

                if (saveFile.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The device writes its preset data to the chosen file. A SystemException
                        // is shown in an error box, and the dialog is disposed afterwards in every
                        // case, including cancel.
                        _device.SavePresetToFile(saveFile.FileName);
                        MessageBox.Show(this, "File saved.", QuavoNex.Classes.Global.MSG_BOX_TITLE,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (SystemException oEx)
                    {
                        MessageBox.Show(this, oEx.Message, QuavoNex.Classes.Global.MSG_BOX_TITLE,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                saveFile.Dispose();
            }
            else
            {
                ShowNoChPrsNamesEnabled();
            }
        }
    }
}

/*
 * Drives MainForm through reflection on its private fields and methods, clicking menu items and
 * answering the modal dialogs they open with a polling WinForms timer that keeps ticking inside
 * the dialog's message loop. Each test opens a window, can load a temporary .wdf file through the
 * file dialog, and waits for the private _wdfFileThread field to return to null before checking
 * grid cells, cell styles and the ChMem model. xUnit builds a new instance for each test, so the
 * constructor and Dispose bracket every test around the settings file. OnDialog must always be
 * armed before the click that opens a dialog, because that click blocks until the dialog closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuavoNex.Forms;
using SeldeVo;
using Xunit;

namespace Tests
{
    // QuavoNex's main window driven through its menus and dialogs, as a user would (needs a display).
    // A closing window saves the program's own settings file; whatever was there is put back afterwards.
    public class QuavoNexTests : IDisposable
    {
        readonly string _settingsFile = QuavoNex.Classes.Settings.UserSettingsFile;
        /// <summary>
        /// Null means no settings file existed before the test, which Dispose turns into a delete.
        /// </summary>
        readonly byte[] _keptSettings;

        public QuavoNexTests()
        {
            _keptSettings = File.Exists(_settingsFile) ? File.ReadAllBytes(_settingsFile) : null;
        }

        public void Dispose()
        {
            // Runs after each test, once the closed window has written its settings, so the file
            // ends up with the bytes it had before.
            if (_keptSettings != null) File.WriteAllBytes(_settingsFile, _keptSettings); else File.Delete(_settingsFile);
        }

        /// <summary>
        /// Two name slots (LEAD and BASS, with BASS's expander set to NOSUCH), group 0 with group
        /// and per-channel flags and channels 0, 1, 2 and 7 only, and group 1 with a single
        /// channel.
        /// </summary>
        const string Wdf =
            "[BYNAME]\nCH00_NAME=LEAD\nCH00_EXP=AN_NR\nCH01_NAME=BASS\nCH01_EXP=NOSUCH\n" +
            "[GROUP00]\nNAME=STAGE\nDESCRIPTION=Main stage\nLOCK=1\nHIDDEN=1\n" +
            "CH00=823125\nCH01=823500\nCH01_LOCK=0\nCH02=824000\nCH02_HIDDEN=0\nCH07=824500\n" +
            "[GROUP01]\nNAME=HIDDEN\nDESCRIPTION=Hidden group\nLOCK=1\nHIDDEN=0\nCH00=606125\n";

        static string TempFile(string text)
        {
            // A new GUID name keeps tests from sharing files; null text only reserves a name
            // without creating the file, which Save As then writes.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wdf");
            if (text != null) File.WriteAllText(file, text);
            return file;
        }

        static T Get<T>(object o, string name)
        {
            // GetField returns null for an unknown name, so renaming a MainForm field makes this
            // throw NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // Does what the user does in the next dialog that opens, while the caller's menu click waits on it.
        static void OnDialog(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing inside the modal loop
            // that the caller's click has entered.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Until a visible form matches, the tick returns and polling goes on every 50 ms.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (dlg == null) return;
                // Disposed before act runs, so no second tick can act again while act's button
                // click closes the dialog and pumps messages.
                timer.Dispose();
                act(dlg);
            };
            timer.Start();
        }

        // Types the path into the file dialog and presses its Open/Save button.
        static void AnswerFileDialog(string path)
        {
            // The file dialog is found as an ordinary open Form by its caption.
            OnDialog(f => f.Text == "Open" || f.Text == "Save As", f =>
            {
                // The exact-type check skips ComboBox subclasses, and the DropDown style picks the
                // editable file-name box.
                f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                f.AcceptButton.PerformClick();
            });
        }

        static void Click(MainForm form, string item)
        {
            // PerformClick runs the handler synchronously, so any dialog it opens must already
            // have OnDialog armed.
            Get<ToolStripItem>(form, item).PerformClick();
        }

        static void WaitFileThread(MainForm form)
        {
            // DoEvents keeps the UI thread pumping so the file work can report back; the assert
            // fails the test if the field is still set after 60 seconds.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (Get<object>(form, "_wdfFileThread") != null && DateTime.Now < end) Application.DoEvents();
            Assert.Null(Get<object>(form, "_wdfFileThread"));
        }

        static MainForm Open(string wdf)
        {
            MainForm form = new MainForm();
            form.Show();
            // The dialog answer is armed before the Open click, which blocks in the dialog; the
            // read then runs on the file thread and must end before the grid is checked.
            if (wdf != null)
            {
                AnswerFileDialog(wdf);
                Click(form, "mnuFileOpen");
                WaitFileThread(form);
            }
            return form;
        }

        // Selects one cell and right-clicks it, which picks the context menu the edit items act on.
        static void RightClick(MainForm form, int row, int col)
        {
            // As these tests assert: rows 0 and 1 hold per-slot names and expanders, row 2 + g is
            // group g, columns 0 to 3 hold group fields, and column 4 + n is channel n.
            DataGridView grid = Get<DataGridView>(form, "dgvChMem");
            grid.CurrentCell = grid.Rows[row].Cells[col];
            // Setting CurrentCell also selects it, so the selection is cleared and rebuilt as one
            // selected cell.
            grid.ClearSelection();
            grid.Rows[row].Cells[col].Selected = true;
            Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
            // Calls the private handler directly with a right-button event 2 pixels inside the
            // cell, so no real mouse input is needed.
            form.GetType().GetMethod("dgvCh_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { grid, new MouseEventArgs(MouseButtons.Right, 1, r.X + 2, r.Y + 2, 0) });
            // Closes the context menu in case the handler showed it; its items are then clicked
            // through their fields.
            Get<ContextMenuStrip>(form, "cmsChCells").Close();
        }

        [Fact]
        public void MainWindowOpensWithItsGridAndAbout()
        {
            using (MainForm form = Open(null))
            {
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");
                // 40 group rows plus the name and expander rows, and 60 channel columns plus four
                // group columns; the same 40 and 60 are passed to ReadFromWDF later.
                Assert.Equal(2 + 40, grid.Rows.Count);
                Assert.Equal(4 + 60, grid.Columns.Count);
                Assert.Equal(new[] { "Channels", "FW upgrade", "Debug preset / ch names" },
                    Get<TabControl>(form, "tabs").TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.False(Get<ToolStripItem>(form, "mnuFileSaveAs").Enabled);

                string about = null;
                // The About box blocks the click until closed, so its caption is captured and the
                // box is closed from the timer.
                OnDialog(f => f is AboutForm, f => { about = f.Text; f.Close(); });
                Click(form, "mnuHelpAbout");
                Assert.Equal("About QuavoNex", about);
            }
        }

        [Fact]
        public void ReadFromFileFillsTheGrid()
        {
            using (MainForm form = Open(TempFile(Wdf)))
            {
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");
                Assert.Equal("LEAD", grid.Rows[0].Cells[4].Value);
                Assert.Equal("AN_NR", grid.Rows[1].Cells[4].Value);
                // The cell for slot 1, whose expander in the file is NOSUCH, is drawn in red.
                Assert.Equal(Color.Red, grid.Rows[1].Cells[5].Style.ForeColor);
                Assert.Equal("STAGE", grid.Rows[2].Cells[0].Value);
                Assert.Equal("823.125", grid.Rows[2].Cells[4].Value);
                // The file leaves out channel 3 of group 0, so that cell holds DBNull rather than
                // a frequency.
                Assert.Equal(DBNull.Value, grid.Rows[2].Cells[7].Value);
                Assert.Equal(Color.LightSalmon, grid.Rows[2].Cells[5].Style.BackColor);
                Assert.Equal(Color.DarkGray, grid.Rows[2].Cells[6].Style.BackColor);
                Assert.Equal(Color.DarkGray, grid.Rows[3].Cells[0].Style.BackColor);
                Assert.Equal(true, grid.Rows[3].Cells[2].Value);
                Assert.True(Get<ToolStripItem>(form, "mnuFileSaveAs").Enabled);
            }
        }

        [Fact]
        public void GridEditsReachTheMemory()
        {
            using (MainForm form = Open(TempFile(Wdf)))
            {
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");

                // Row 4, column 5 is channel 1 of group 2, which has nothing in the file.
                grid.CurrentCell = grid.Rows[4].Cells[5];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "610.250";
                grid.EndEdit();
                // The typed "610.250" reaches the model as 610250000, the grid text times 10^6.
                Assert.Equal(610250000, Get<ChMem>(form, "_chMem").Groups[2].Channels[1].Freq);

                // Channel 7 of group 0, whose channel 3 the file left out; the memory stays fit for a device.
                RightClick(form, 2, 4 + 7);
                Click(form, "mnuGridChMemHidden");
                Assert.True(Get<ChMem>(form, "_chMem").Groups[0].Channels[7].IsHidden);
                Assert.Equal(Color.DarkGray, grid.Rows[2].Cells[4 + 7].Style.BackColor);
                Assert.True(Get<ChMem>(form, "_chMem").Validate(470e6f, 900e6f, 25000));
                RightClick(form, 2, 4 + 5);
                Click(form, "mnuGridChMemLocked");
                Assert.True(Get<ChMem>(form, "_chMem").Groups[0].Channels[5].IsLocked);

                // Row 5, column 4 is channel 0 of group 3, also absent from the file; ChEditForm
                // sets the group name and the channel together.
                RightClick(form, 5, 4);
                OnDialog(f => f is ChEditForm, f =>
                {
                    ChEditForm e = (ChEditForm)f;
                    e.GrName = "NEWGR";
                    e.ChFreq = "606.500";
                    e.ChLocked.Checked = true;
                    e.AcceptButton.PerformClick();
                });
                Click(form, "mnuGridChEdit");
                Assert.Equal("NEWGR", grid.Rows[5].Cells[0].Value);
                Assert.Equal("606.500", grid.Rows[5].Cells[4].Value);
                ChMem.Group gr = Get<ChMem>(form, "_chMem").Groups[3];
                Assert.Equal("NEWGR", gr.Name);
                Assert.Equal(606500000, gr.Channels[0].Freq);
                Assert.True(gr.Channels[0].IsLocked);

                // Column 0 of a group row opens the same dialog for the group itself; locking
                // group 0 turns its name cell LightSalmon.
                RightClick(form, 2, 0);
                OnDialog(f => f is ChEditForm, f => { ((ChEditForm)f).GrLocked.Checked = true; f.AcceptButton.PerformClick(); });
                Click(form, "mnuGridChEdit");
                Assert.True(Get<ChMem>(form, "_chMem").Groups[0].IsLocked);
                Assert.Equal(Color.LightSalmon, grid.Rows[2].Cells[0].Style.BackColor);

                // Row 0 is the name row, so mnuGridChEdit opens ChNameExpEditForm instead; column
                // 5 is name slot 1, which holds BASS.
                RightClick(form, 0, 5);
                OnDialog(f => f is ChNameExpEditForm, f =>
                {
                    ChNameExpEditForm e = (ChNameExpEditForm)f;
                    e.ChName = "GUITAR";
                    e.Expander = "AN_NR";
                    f.AcceptButton.PerformClick();
                });
                Click(form, "mnuGridChEdit");
                Assert.Equal("GUITAR", grid.Rows[0].Cells[5].Value);
                Assert.Equal("GUITAR", Get<ChMem>(form, "_chMem").ChNamesExp[1].Name);
                Assert.Equal("AN_NR", Get<ChMem>(form, "_chMem").ChNamesExp[1].ExpanderName);
            }
        }

        [Fact]
        public void SaveWritesWhatIsReadBackAndClearEmpties()
        {
            using (MainForm form = Open(TempFile(Wdf)))
            {
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");
                // Only a name is reserved here; Save As creates the file.
                string saved = TempFile(null);
                AnswerFileDialog(saved);
                Click(form, "mnuFileSaveAs");
                WaitFileThread(form);

                // Writing a cell directly must enable tsbSave; row 3, column 63 is channel 59 of
                // group 1.
                grid.Rows[3].Cells[4 + 59].Value = "865.975";
                Assert.True(Get<ToolStripItem>(form, "tsbSave").Enabled);
                Click(form, "tsbSave");
                WaitFileThread(form);
                // A finished save turns tsbSave off again.
                Assert.False(Get<ToolStripItem>(form, "tsbSave").Enabled);

                // Compares the model with a fresh read of the saved file over all 40 groups and 60
                // channels, so names, descriptions, flags and frequencies must survive the write.
                ChMem mem = Get<ChMem>(form, "_chMem"), read = ChMem.ReadFromWDF(saved, 40, 60);
                for (int g = 0; g < 40; g++)
                {
                    Assert.Equal(mem.Groups[g].Name, read.Groups[g].Name);
                    Assert.Equal(mem.Groups[g].Descr, read.Groups[g].Descr);
                    Assert.Equal(mem.Groups[g].Flags, read.Groups[g].Flags);
                    for (int c = 0; c < 60; c++)
                    {
                        Assert.Equal(mem.Groups[g].Channels[c].Freq, read.Groups[g].Channels[c].Freq);
                        Assert.Equal(mem.Groups[g].Channels[c].Flags, read.Groups[g].Channels[c].Flags);
                    }
                }
                Assert.Equal(865975000, read.Groups[1].Channels[59].Freq);
                Assert.Equal(new[] { "LEAD", "BASS" }, read.ChNamesExp.Values.Select(n => n.Name));

                // A file that cannot be written gives an error box, and the window goes on.
                string error = null;
                // The error box is matched by its type name alone.
                OnDialog(f => f.GetType().Name == "MessageBoxForm", f => { error = f.Text; f.Close(); });
                // Linux does not allow creating a new file in /proc, so the write fails on the
                // file thread.
                AnswerFileDialog("/proc/none.wdf");
                Click(form, "mnuFileSaveAs");
                WaitFileThread(form);
                Assert.Equal(QuavoNex.Classes.Global.MSG_BOX_TITLE, error);

                // Clearing blanks the group and name cells checked below, sets _chMem to null and
                // turns Save As off.
                Click(form, "mnuChMemClear");
                Assert.Equal("", grid.Rows[2].Cells[0].Value);
                Assert.Equal(DBNull.Value, grid.Rows[2].Cells[4].Value);
                Assert.Equal("", grid.Rows[0].Cells[4].Value);
                Assert.Null(Get<ChMem>(form, "_chMem"));
                Assert.False(Get<ToolStripItem>(form, "mnuFileSaveAs").Enabled);
            }
        }

        [Fact]
        public void WindowIsKeptBetweenRunsAndCloseWaitsForTheFileThread()
        {
            MainForm form = Open(TempFile(Wdf));
            // The next window must start with this position and size, read back from the settings
            // file that this close writes.
            form.Location = new Point(30, 40);
            form.Size = new Size(900, 700);
            AnswerFileDialog(TempFile(Wdf));
            // The second read starts but is not waited on, so the file thread is still running
            // when Close is called.
            Click(form, "mnuFileOpen");
            form.Close();
            // Close is held off while the file thread runs; only after it ends does a further
            // DoEvents let the close finish.
            Assert.False(form.IsDisposed);
            WaitFileThread(form);
            Application.DoEvents();
            Assert.True(form.IsDisposed);

            // Maximizing needs a window manager, which Xvfb alone does not have.
            form = Open(null);
            Assert.Equal(new Point(30, 40), form.Location);
            Assert.Equal(new Size(900, 700), form.Size);
            form.Close();
        }
    }
}

/*
 * Drives the QuavoNex MainForm end to end against a StandIn of kind "upk300" over UDP. Each test
 * connects with the Connect button, clicks buttons and menu items, and answers the modal dialogs
 * they open from timers on the UI thread. Private fields and handlers are reached by reflection,
 * and progress is awaited by pumping the message loop until a condition holds. After the form is
 * disconnected and disposed, a Link with its own CommMgr reads the device state back, so the
 * assertions cover what reached the device, not only what the form shows. Tests in the "upk300"
 * collection run one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Norberio.DevComm;
using QuavoNex.Forms;
using SeldeVo;
using SeldeVo.MCR42;
using SeldeVo.UPK300;
using Xunit;

namespace Tests
{
    // QuavoNex's device jobs (issue 5) against the device stand-in playing a UPK300 with an MCR42
    // behind it (two receivers tuned to 0/0 and 0/1, 470-790 MHz in 25 kHz steps, group g channel c
    // at 470 + 5 g + 0.075 c MHz, names CH01.., expanders MU_36 to PIL_G7 enabled). MainForm is
    // driven through its buttons and menus as a user would (needs a display); what the stand-in then
    // holds is read back through CommMgr, UPK300Device and MCR42Device as QuavoNex joins them.
    [Collection("upk300")]
    public class QuavoNexDeviceTests : IDisposable
    {
        /// <summary>
        /// 90 s: the bound for the message-loop waits, the Link's reply waits and the UDP receive.
        /// </summary>
        const int WAIT_MS = 90000;

        /// <summary>
        /// A fresh StandIn for each test, because xUnit builds a new instance per test and Dispose
        /// ends it.
        /// </summary>
        readonly StandIn _dev = new StandIn("upk300", udp: true);

        // Counts the tests, so that a dialog answer a failed test left waiting is dropped.
        static int _test;

        /// <summary>
        /// Incrementing the counter on both construction and disposal changes it between any two
        /// tests, so a timer left by an earlier test sees a value that differs from its own.
        /// </summary>
        public QuavoNexDeviceTests()
        {
            _test++;
        }

        public void Dispose()
        {
            _test++;
            _dev.Dispose();
        }

        static T Get<T>(object o, string name)
        {
            // GetField gives null for a name that doesn't exist, and GetValue then throws.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static string Text(MainForm form, string control)
        {
            return Get<Control>(form, control).Text;
        }

        static bool Idle(MainForm form)
        {
            // The form's status object is compared by its text, "Idle".
            return Get<object>(form, "_status").ToString() == "Idle";
        }

        // Runs the window's message loop until done() holds.
        static void WaitFor(Func<bool> done)
        {
            // Pumps messages with DoEvents because the form's handlers and timers run on this
            // thread, and a plain sleep would stall them. The last check turns a timeout into a
            // test failure.
            DateTime end = DateTime.Now.AddMilliseconds(WAIT_MS);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        // Does what the user does in the next dialog that opens, while the caller's click waits on it.
        static void OnDialog(Func<Form, bool> match, Action<Form> act)
        {
            // A Forms timer ticks on the UI thread whenever a message loop runs, including the
            // modal loop of a dialog opened by the caller's click. It can therefore act on that
            // dialog while PerformClick is still blocked.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            int test = _test;
            timer.Tick += (s, e) =>
            {
                // A tick from an earlier test's timer ends that timer instead of acting on this
                // test's dialog.
                if (test != _test)
                {
                    timer.Dispose();
                    return;
                }
                // Polls every 50 ms. Only visible forms match, so a form still being built is
                // passed over until it is shown.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (dlg == null) return;
                // Disposed before acting, so each timer handles one dialog.
                timer.Dispose();
                act(dlg);
            };
            timer.Start();
        }

        static void AnswerFileDialog(string path)
        {
            // Mono's dialog starts in the folder it remembers (~/.mono/mwf_config, shared by every
            // run) and refuses every answer when that folder is gone, so it starts in the file's own.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("SetValue")
                .Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(path) });
            OnDialog(f => f.Text == "Open" || f.Text == "Save As", f =>
            {
                // The file name box is the editable ComboBox of exactly that type; subclasses and
                // drop-down-list boxes are excluded.
                f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                // The accept button ends the dialog's modal loop with the typed path.
                f.AcceptButton.PerformClick();
            });
        }

        // Closes the next message box; the returned function gives its text.
        static Func<string> OnMessageBox()
        {
            // Set by the timer once the box is handled, so null means no box yet. Callers poll for
            // it, or read it right away when their click itself waited on the box.
            string text = null;
            OnDialog(f => f.GetType().Name == "MessageBoxForm" && f.Text == QuavoNex.Classes.Global.MSG_BOX_TITLE, f =>
            {
                // The private msgbox_text field holds the message and is read before Close.
                text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
            });
            return () => text;
        }

        static void Click(MainForm form, string item)
        {
            Get<ToolStripItem>(form, item).PerformClick();
        }

        static void Press(MainForm form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        // The page with the .wdc file buttons, whose buttons act only while it shows.
        static void ShowPresetsPage(MainForm form)
        {
            Get<TabControl>(form, "tabs").SelectedTab = Get<TabPage>(form, "tpPresets");
        }

        static MainForm Connect()
        {
            MainForm form = new MainForm();
            form.Show();
            Press(form, "btnConnect");
            // Returns once the form reports the MCR42 connected; the labels the tests then read
            // are filled from that connection.
            WaitFor(() => Get<bool>(form, "_mcr42Connected"));
            return form;
        }

        // Disconnects even a window left in the middle of a job, so that no link is left reading.
        static void Disconnect(MainForm form)
        {
            // Closing the CommMgr before disposal stops its link; the field may be null if the
            // form never connected.
            CommMgr comm = Get<CommMgr>(form, "_commMgr");
            if (comm != null) comm.Close();
            form.Dispose();
        }

        static void ReadDevice(MainForm form)
        {
            Click(form, "mnuDeviceReadChMem");
            // Both flags are needed: the grid has been filled and the job has also ended.
            WaitFor(() => Get<bool>(form, "_deviceChMemRead") && Idle(form));
        }

        static string TempFile(string ext, string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            // Null text leaves the file absent, for a path that a save dialog creates.
            if (text != null) File.WriteAllText(file, text);
            return file;
        }

        static void OpenWdf(MainForm form, string wdf)
        {
            AnswerFileDialog(TempFile(".wdf", wdf));
            Click(form, "mnuFileOpen");
            // The file loads on a thread kept in _wdfFileThread; a null field together with idle
            // status means loading has ended.
            WaitFor(() => Get<object>(form, "_wdfFileThread") == null && Idle(form));
        }

        // Selects the cells and right-clicks the last, which picks the context menu the items act on.
        static void RightClick(MainForm form, params Point[] cells)
        {
            DataGridView grid = Get<DataGridView>(form, "dgvChMem");
            Point last = cells.Last();
            // The current cell is set first because changing it alters the selection; the
            // selection is then rebuilt from the list.
            grid.CurrentCell = grid.Rows[last.Y].Cells[last.X];
            grid.ClearSelection();
            foreach (Point c in cells) grid.Rows[c.Y].Cells[c.X].Selected = true;
            // Two pixels into the cell's displayed rectangle, in grid coordinates, as the MouseUp
            // handler receives them.
            Rectangle r = grid.GetCellDisplayRectangle(last.X, last.Y, false);
            MouseUp(form, r.X + 2, r.Y + 2);
        }

        static void RightClickRowHeader(MainForm form, int row)
        {
            DataGridView grid = Get<DataGridView>(form, "dgvChMem");
            // Scrolling the row to the top makes it displayed, since GetRowDisplayRectangle gives
            // an empty rectangle for a row off screen; x = 2 lands in the row header.
            grid.FirstDisplayedScrollingRowIndex = row;
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
            Rectangle r = grid.GetRowDisplayRectangle(row, false);
            MouseUp(form, 2, r.Y + 2);
        }

        static void MouseUp(MainForm form, int x, int y)
        {
            // Calls the form's private MouseUp handler with a right-button event, as a real click
            // would.
            form.GetType().GetMethod("dgvCh_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { Get<DataGridView>(form, "dgvChMem"), new MouseEventArgs(MouseButtons.Right, 1, x, y, 0) });
            // Closes the menu the handler opened; its items are then fired with PerformClick, so
            // no menu is left open.
            Get<ContextMenuStrip>(form, "cmsChCells").Close();
        }

        // What the stand-in holds, read through a link of the test's own once the window has let go.
        sealed class Link : IDisposable
        {
            readonly CommMgr _comm = new CommMgr();
            public readonly MCR42Device Mcr;

            public Link()
            {
                // Opens USB, and is only used after the form has closed its own link.
                _comm.Open(CommMgr.CommPort.USB);
                Mcr = new MCR42Device(new UPK300Device(_comm));
            }

            // Sends and waits for as many replies of the command.
            public void Ask(WBMsg.CMD cmd, int replies, Action<MCR42Device> send)
            {
                // One count per expected reply; DataChanged events for other commands are ignored.
                CountdownEvent left = new CountdownEvent(replies);
                // The IsSet check keeps Signal from running once the count is zero, where it would
                // throw for extra replies.
                WBMsgResponseEventHandler seen = (s, e) => { if (e.Command == cmd && !left.IsSet) left.Signal(); };
                Mcr.DataChanged += seen;
                send(Mcr);
                Assert.True(left.Wait(WAIT_MS));
                // Unhooked so that a later Ask on the same Link is not counted by this handler.
                Mcr.DataChanged -= seen;
            }

            public ChMem.Channel Channel(int gr, int ch)
            {
                Ask(WBMsg.CMD.MEMCHANNEL, 1, m => m.SendCmd_ReadCh(gr, ch));
                // Returns the entry the device object updated from the reply.
                return Mcr.ChMem.Groups[gr].Channels[ch];
            }

            public ChMem.Group Group(int gr)
            {
                Ask(WBMsg.CMD.MEMGROUP, 1, m => m.SendCmd_ReadGrHeader(gr));
                return Mcr.ChMem.Groups[gr];
            }

            public ChMem.ChNameExp Name(int ch)
            {
                Ask(WBMsg.CMD.CH_MEM2, 1, m => m.SendCmd_ReadChName(ch));
                return Mcr.ChMem.ChNamesExp[ch];
            }

            public void Dispose()
            {
                _comm.Close();
            }
        }

        static int Hz(int gr, int ch)
        {
            // Group g channel c at 470,000 + 5,000 g + 75 c kHz, given in Hz: Hz(0, 3) =
            // 470,225,000 and Hz(5, 6) = 495,450,000.
            return (470000 + gr * 5000 + ch * 75) * 1000;
        }

        // Turns a receiver's knob: the tuning reaches the stand-in on a link of its own, unseen by the window.
        void Tune(int rx, int gr, int ch)
        {
            // Bound to port 0 on loopback, so the system picks a free port for the reply.
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // TUNECHANNEL for receiver index rx, with group and channel as payload bytes,
                // packed as a UPK300 packet; index 1 is the second receiver.
                byte[] req = Upk300Pkt.Encode(WBMsg.Create(WBMsg.CMD.TUNECHANNEL, (byte)rx, new byte[] { (byte)gr, (byte)ch })).Data;
                udp.Client.ReceiveTimeout = WAIT_MS;
                udp.Send(req, req.Length, new IPEndPoint(IPAddress.Loopback, _dev.Port));
                IPEndPoint from = null;
                // Waits for one reply; after ReceiveTimeout, Receive throws and the test fails.
                udp.Receive(ref from);
            }
        }

        [Fact]
        public void UpkIrTimeoutWrittenThenReadBackWhileAnotherManagerIsMade()
        {
            CommMgr comm = new CommMgr();
            comm.Open(CommMgr.CommPort.USB);
            try
            {
                UPK300Device upk = new UPK300Device(comm);
                // Another manager, as the next Connect makes, leaves this one's device open.
                new CommMgr();
                ManualResetEvent read = new ManualResetEvent(false);
                // Byte 1 of the raw reply holds the command; only the IR speed read reply ends the
                // wait.
                upk.RxMsg += (s, e) => { if (e.Message.Data[1] == (byte)UPK300Device.CMD.IRSPEED_R) read.Set(); };
                upk.SendCmd_WriteIrTimeout(800);
                upk.SendCmd_ReadIrTimeout();
                Assert.True(read.WaitOne(WAIT_MS));
                // The write of 800 was sent first, so the read that follows returns 800.
                Assert.Equal(800, upk.IRTimeoutMS);
            }
            finally
            {
                comm.Close();
            }
        }

        [Fact]
        public void ConnectShowsTheDeviceAndFollowsItsTunedChannel()
        {
            MainForm form = Connect();
            try
            {
                Assert.Equal("UPK300 Interface", Text(form, "grbUpkIf"));
                // The interface firmware label fills in after the connection flag is set, so it is
                // waited on.
                WaitFor(() => Text(form, "lblUpkFwVerValue") == "v1.3");
                Assert.Equal(new[] { "MCR42", "A", "2", "MC012345", "v3.1.0", "v1.2.0", "Application", "2" },
                    new[] { "lblModelValue", "lblOptionValue", "lblHwRevValue", "lblSerialValue", "lblAppVerValue",
                        "lblBootVerValue", "lblModeValue", "lblReceiversValue" }.Select(l => Text(form, l)));
                Assert.Equal(new[] { "00", "00", "Receiver 1", "00", "01", "Receiver 2", "Preset 1", "Preset 2", "Preset 3" },
                    new[] { "lblRx1GrValue", "lblRx1ChValue", "txtRx1Name", "lblRx2GrValue", "lblRx2ChValue", "txtRx2Name",
                        "txtPrs1Name", "txtPrs2Name", "txtPrs3Name" }.Select(l => Text(form, l)));
                Assert.True(Get<bool>(form, "_isChPrsNamesEnabled"));
                Assert.True(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);
                Assert.Equal("Disconnect", Text(form, "btnConnect"));

                // The form must notice the retune without being asked: Rx2's labels change to 05
                // and 09.
                Tune(1, 5, 9);
                WaitFor(() => Text(form, "lblRx2GrValue") == "05" && Text(form, "lblRx2ChValue") == "09");

                // A second press disconnects: the device object is dropped and status polling
                // stops.
                Press(form, "btnConnect");
                Assert.Equal("Connect", Text(form, "btnConnect"));
                Assert.Null(Get<MCR42Device>(form, "_device"));
                Assert.False(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);
            }
            finally
            {
                Disconnect(form);
            }
        }

        [Fact]
        public void ReadFromDeviceFillsTheGridAndMarksTheTunedCells()
        {
            MainForm form = Connect();
            try
            {
                ReadDevice(form);
                Assert.True(Get<ToolStripItem>(form, "mnuDeviceWriteChMem").Enabled);
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");
                // Rows 0 and 1 hold channel names and expanders, so group g is row 2 + g, and
                // channel c is column 4 + c. Group 2 channel 5, 480,375 kHz, shows as 480.375.
                Assert.Equal("GROUP03", grid.Rows[2 + 2].Cells[0].Value);
                Assert.Equal("480.375", grid.Rows[2 + 2].Cells[4 + 5].Value);
                Assert.Equal("669.425", grid.Rows[2 + 39].Cells[4 + 59].Value);
                // Names count from one: channel 5 shows CH06.
                Assert.Equal("CH06", grid.Rows[0].Cells[4 + 5].Value);
                Assert.Equal("MU_30", grid.Rows[1].Cells[4 + 5].Value);
                // The second receiver sits on group 0 channel 1, so that cell is LightGreen.
                Assert.Equal(Color.LightGreen, grid.Rows[2].Cells[4 + 1].Style.BackColor);

                Tune(1, 3, 7);
                // After receiver 2 moves to 3/7, its new cell turns green, its old cell 0/1 turns
                // white, and receiver 1's 0/0 stays green.
                WaitFor(() => grid.Rows[2 + 3].Cells[4 + 7].Style.BackColor == Color.LightGreen);
                Assert.Equal(Color.White, grid.Rows[2].Cells[4 + 1].Style.BackColor);
                Assert.Equal(Color.LightGreen, grid.Rows[2].Cells[4].Style.BackColor);
            }
            finally
            {
                Disconnect(form);
            }
        }

        /// <summary>
        /// Names for channels 0 and 3; group 0 with description, flags and channels 0 to 2; group 5
        /// with channels 7 and 8. No other channels are given.
        /// </summary>
        const string Wdf =
            "[BYNAME]\nCH00_NAME=LEAD\nCH00_EXP=MU_40\nCH03_NAME=BASS\nCH03_EXP=PIL_G7\n" +
            "[GROUP00]\nNAME=STAGE\nDESCRIPTION=Main stage\nLOCK=1\nHIDDEN=1\nCH00=606125\nCH01=606500\nCH02=607000\nCH02_LOCK=0\n" +
            "[GROUP05]\nNAME=SIDE\nDESCRIPTION=Side fill\nLOCK=0\nHIDDEN=1\nCH07=700250\nCH08=700275\n";

        [Fact]
        public void WriteAllLeavesTheFileInTheDevice()
        {
            MainForm form = Connect();
            Func<string> done;
            try
            {
                OpenWdf(form, Wdf);
                done = OnMessageBox();
                Click(form, "allToolStripMenuItem");
                // The write runs as a job after the click returns, so its closing message box is
                // polled for.
                WaitFor(() => done() != null);
                Assert.True(Idle(form));
            }
            finally
            {
                Disconnect(form);
            }

            // Read after disconnecting, so the form can no longer change what Link reads.
            Assert.StartsWith("Channels memory writing completed", done());
            using (Link link = new Link())
            {
                ChMem.Group gr = link.Group(0);
                // The test expects group 0 back with its name and description and with both flags
                // clear.
                Assert.Equal(new object[] { "STAGE", "Main stage", false, false }, new object[] { gr.Name, gr.Descr, gr.IsHidden, gr.IsLocked });
                Assert.Equal(606125000, link.Channel(0, 0).Freq);
                Assert.Equal(606500000, link.Channel(0, 1).Freq);
                Assert.True(link.Channel(0, 2).IsLocked);
                // Channel 3 is not in the file and keeps its pattern value, Hz(0, 3).
                Assert.Equal(Hz(0, 3), link.Channel(0, 3).Freq);
                gr = link.Group(5);
                Assert.Equal(new object[] { "SIDE", "Side fill", true }, new object[] { gr.Name, gr.Descr, gr.IsLocked });
                Assert.Equal(700275000, link.Channel(5, 8).Freq);
                Assert.Equal(Hz(5, 6), link.Channel(5, 6).Freq);
                Assert.Equal(new object[] { "LEAD", WDevice.NR.MU_40 }, new object[] { link.Name(0).Name, link.Name(0).Expander });
                Assert.Equal(new object[] { "BASS", WDevice.NR.PIL_G7 }, new object[] { link.Name(3).Name, link.Name(3).Expander });
                // Channel 1 has no file entry and keeps the name CH02.
                Assert.Equal("CH02", link.Name(1).Name);
            }
        }

        [Fact]
        public void WriteNamesOnlyLeavesTheChannelsAsTheyWere()
        {
            MainForm form = Connect();
            try
            {
                // Ends without the full write's turn-off box, and the device memory stays unread.
                OpenWdf(form, Wdf);
                Func<string> done = OnMessageBox();
                Click(form, "mnuWriteChannelsNamesExp");
                WaitFor(() => Idle(form));
                // No box was shown, so the captured text is still null.
                Assert.Null(done());
                Assert.False(Get<bool>(form, "_deviceChMemRead"));
            }
            finally
            {
                Disconnect(form);
            }

            using (Link link = new Link())
            {
                Assert.Equal(new object[] { "LEAD", WDevice.NR.MU_40 }, new object[] { link.Name(0).Name, link.Name(0).Expander });
                Assert.Equal("BASS", link.Name(3).Name);
                // Group 0's header and channel 0/0 still hold their earlier values.
                Assert.Equal("GROUP01", link.Group(0).Name);
                Assert.Equal(Hz(0, 0), link.Channel(0, 0).Freq);
            }
        }

        // Each memory breaks one rule the device needs (null: every group hidden); the write is refused
        // with its message and nothing reaches the device (it would begin with group 0's header).
        [Theory]
        [InlineData(null, "All groups are hidden.")]
        [InlineData("[GROUP00]\nNAME=STAGE\nCH00=606125\nCH00_HIDDEN=0\n", "Selected channel (0/0) on RX1 will be on hidden channel.")]
        [InlineData("[GROUP00]\nNAME=STAGE\nHIDDEN=0\nCH00=606125\n", "Selected channel (0/0) on RX1 will be on hidden group.")]
        [InlineData("[GROUP00]\nNAME=STAGE\nCH05=800000\n", "frequency (800.000 Hz) greater than maximun")]
        [InlineData("[GROUP00]\nNAME=STAGE\nCH05=469975\n", "frequency (469.975 MHz) lower than minimum")]
        [InlineData("[GROUP00]\nNAME=STAGE\nCH05=606130\n", "invalid frequency for PLL step (25000 Hz)")]
        [InlineData("[BYNAME]\nCH04_NAME=LEAD\nCH04_EXP=NOSUCH\n[GROUP00]\nNAME=STAGE\nCH00=606125\n", "CH04  contains unknown expander: 'NOSUCH'.")]
        [InlineData("[BYNAME]\nCH04_NAME=LEAD\nCH04_EXP=SONY_C\n[GROUP00]\nNAME=STAGE\nCH00=606125\n", "CH04 contains not enabled expander on this device: 'SONY_C'.")]
        public void WriteRefusedByItsChecks(string wdf, string message)
        {
            // For the null case: 40 groups, each with HIDDEN=0 and channel 0 at 606,125 kHz.
            wdf = wdf ?? string.Concat(Enumerable.Range(0, 40).Select(g => string.Format("[GROUP{0:D2}]\nNAME=STAGE\nHIDDEN=0\nCH00=606125\n", g)));
            MainForm form = Connect();
            try
            {
                OpenWdf(form, wdf);
                Func<string> refusal = OnMessageBox();
                Click(form, "allToolStripMenuItem");
                // The refusal box opens within the click, so its text is already captured when
                // Click returns.
                Assert.Contains(message, refusal());
                Assert.True(Idle(form));
                // Status polling is running again after the refused write.
                Assert.True(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);
            }
            finally
            {
                Disconnect(form);
            }

            using (Link link = new Link())
            {
                // Group 0 still named GROUP01 shows that no header was written.
                Assert.Equal("GROUP01", link.Group(0).Name);
            }
        }

        [Fact]
        public void ContextMenuReadsAndWritesChannelsGroupsAndNames()
        {
            MainForm form = Connect();
            try
            {
                ReadDevice(form);
                DataGridView grid = Get<DataGridView>(form, "dgvChMem");
                ChMem mem = Get<ChMem>(form, "_chMem");
                // Column 4 + c, row 2 + g: channels 3 and 4 of group 5.
                Point ch3 = new Point(4 + 3, 2 + 5), ch4 = new Point(4 + 4, 2 + 5);

                // Two channels of group 5: locked, one retuned, written; then changed here only and read back.
                grid.Rows[ch3.Y].Cells[ch3.X].Value = "485.500";
                // Both cells are selected, then Locked is applied to the pair.
                RightClick(form, ch3, ch4);
                Click(form, "mnuGridChMemLocked");
                RightClick(form, ch3, ch4);
                Click(form, "mnuGridChMemWriteToDevice");
                WaitFor(() => Idle(form));
                // Changed locally only: a new frequency, and Locked clicked again, which the test
                // expects to clear channel 4's lock in memory.
                grid.Rows[ch3.Y].Cells[ch3.X].Value = "486.000";
                RightClick(form, ch3, ch4);
                Click(form, "mnuGridChMemLocked");
                Assert.False(mem.Groups[5].Channels[4].IsLocked);
                RightClick(form, ch3, ch4);
                // Reading the pair back brings the device's 485.500 MHz and both locks.
                Click(form, "mnuGridChMemReadFromDevice");
                WaitFor(() => Idle(form));
                Assert.Equal("485.500", grid.Rows[ch3.Y].Cells[ch3.X].Value);
                Assert.Equal(485500000, mem.Groups[5].Channels[3].Freq);
                Assert.True(mem.Groups[5].Channels[3].IsLocked && mem.Groups[5].Channels[4].IsLocked);
                // The test expects channel 4's cell to be coloured LightSalmon after the read.
                Assert.Equal(Color.LightSalmon, grid.Rows[ch4.Y].Cells[ch4.X].Style.BackColor);

                // The current cell, whose editor a right click opens under Mono: the device's value stands.
                grid.Rows[ch3.Y].Cells[ch3.X].Value = "486.000";
                grid.CurrentCell = grid.Rows[ch3.Y].Cells[ch3.X];
                // Opens the editor on ch3 with local text, then reads ch3 alone.
                grid.BeginEdit(true);
                RightClick(form, ch3);
                Click(form, "mnuGridChMemReadFromDevice");
                WaitFor(() => Idle(form));
                // Moving the current cell ends the edit; grid and memory must still hold the
                // device's value, not the edited text.
                grid.CurrentCell = grid.Rows[ch4.Y].Cells[ch4.X];
                Assert.Equal("485.500", grid.Rows[ch3.Y].Cells[ch3.X].Value);
                Assert.Equal(485500000, mem.Groups[5].Channels[3].Freq);

                // Group 7's header.
                grid.Rows[2 + 7].Cells[0].Value = "NEWGRP";
                // Column 0 of a group row holds the group name.
                RightClick(form, new Point(0, 2 + 7));
                Click(form, "mnuGridChMemWriteToDevice");
                WaitFor(() => Idle(form));
                grid.Rows[2 + 7].Cells[0].Value = "LOCAL";
                RightClick(form, new Point(0, 2 + 7));
                Click(form, "mnuGridChMemReadFromDevice");
                WaitFor(() => Idle(form));
                Assert.Equal("NEWGRP", grid.Rows[2 + 7].Cells[0].Value);
                Assert.Equal("NEWGRP", mem.Groups[7].Name);

                // The whole of group 9.
                grid.Rows[2 + 9].Cells[1].Value = "Whole";
                grid.Rows[2 + 9].Cells[4 + 10].Value = "520.250";
                // The row header selects all of group 9, so its description and channel 10 are
                // written and read together.
                RightClickRowHeader(form, 2 + 9);
                Click(form, "mnuGridChMemWriteToDevice");
                WaitFor(() => Idle(form));
                grid.Rows[2 + 9].Cells[1].Value = "Local";
                grid.Rows[2 + 9].Cells[4 + 10].Value = "521.000";
                RightClickRowHeader(form, 2 + 9);
                Click(form, "mnuGridChMemReadFromDevice");
                WaitFor(() => Idle(form));
                Assert.Equal("Whole", grid.Rows[2 + 9].Cells[1].Value);
                Assert.Equal("520.250", grid.Rows[2 + 9].Cells[4 + 10].Value);
                Assert.Equal(520250000, mem.Groups[9].Channels[10].Freq);

                // Channel 2's name.
                mem.ChNamesExp[2].Name = "GUITAR";
                // Row 0 holds names; column 4 + 2 is channel 2.
                RightClick(form, new Point(4 + 2, 0));
                Click(form, "mnuGridChMemWriteToDevice");
                WaitFor(() => Idle(form));
                mem.ChNamesExp[2].Name = "LOCAL";
                grid.Rows[0].Cells[4 + 2].Value = "LOCAL";
                RightClick(form, new Point(4 + 2, 0));
                Click(form, "mnuGridChMemReadFromDevice");
                WaitFor(() => Idle(form));
                Assert.Equal("GUITAR", grid.Rows[0].Cells[4 + 2].Value);
                Assert.Equal("GUITAR", mem.ChNamesExp[2].Name);
                // Status polling is running again after all these jobs.
                Assert.True(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);
            }
            finally
            {
                Disconnect(form);
            }
        }

        [Fact]
        public void PresetNamesWrittenSavedAndLoaded()
        {
            // The path is reserved but not created; the save dialog writes the file.
            string wdc = TempFile(".wdc", null);
            MainForm form = Connect();
            try
            {
                MCR42Device dev = Get<MCR42Device>(form, "_device");
                Get<TextBox>(form, "txtPrs1Name").Text = "Drums";
                Get<TextBox>(form, "txtPrs2Name").Text = "Choir";
                Get<TextBox>(form, "txtPrs3Name").Text = "Brass";
                Press(form, "btnWritePrs1Name");
                Press(form, "btnWritePrs2Name");
                Press(form, "btnWritePrs3Name");
                // Each button sends one name; the wait lasts until the device object holds all
                // three in order.
                WaitFor(() => dev.PresetNames.SequenceEqual(new[] { "Drums", "Choir", "Brass" }));

                ShowPresetsPage(form);
                AnswerFileDialog(wdc);
                Func<string> saved = OnMessageBox();
                Press(form, "btnSavePrsNames");
                // The box opens within the press, so its text is ready at once.
                Assert.Equal("File saved.", saved());

                // Changed on the device after the save, so the load has something to restore.
                Get<TextBox>(form, "txtPrs1Name").Text = "Other";
                Press(form, "btnWritePrs1Name");
                WaitFor(() => dev.PresetNames[0] == "Other");

                AnswerFileDialog(wdc);
                Func<string> loaded = OnMessageBox();
                Press(form, "btnLoadPrsNames");
                Assert.Equal("Preset names loaded.", loaded());
                WaitFor(() => dev.PresetNames.SequenceEqual(new[] { "Drums", "Choir", "Brass" }));
            }
            finally
            {
                Disconnect(form);
                File.Delete(wdc);
            }
        }

        [Fact]
        public void ChannelNamesSavedAndLoaded()
        {
            string wdc = TempFile(".wdc", null);
            MainForm form = Connect();
            try
            {
                ShowPresetsPage(form);
                AnswerFileDialog(wdc);
                Func<string> saved = OnMessageBox();
                Press(form, "btnSaveChNames");
                // Here the save's box is polled for before its text is checked.
                WaitFor(() => saved() != null);
                Assert.Equal("File saved.", saved());

                MCR42Device dev = Get<MCR42Device>(form, "_device");
                // Channel 7 is changed through the device object directly, bypassing the form.
                dev.SendCmd_WriteChName(7, "OTHER", WDevice.NR.MU_42);
                WaitFor(() => dev.ChMem.ChNamesExp[7].Name == "OTHER");

                AnswerFileDialog(wdc);
                Press(form, "btnLoadChNames");
                // Loading starts a job, so the form is busy just after the press and becomes idle
                // when the job ends.
                Assert.False(Idle(form));
                WaitFor(() => Idle(form));
            }
            finally
            {
                Disconnect(form);
                File.Delete(wdc);
            }

            using (Link link = new Link())
            {
                // Channel 7 is back to the saved name CH08 and expander PIL_G7.
                Assert.Equal(new object[] { "CH08", WDevice.NR.PIL_G7 }, new object[] { link.Name(7).Name, link.Name(7).Expander });
            }
        }

        [Fact]
        public void RxNamesWritten()
        {
            MainForm form = Connect();
            try
            {
                Get<TextBox>(form, "txtRx1Name").Text = "Lead vox";
                Get<TextBox>(form, "txtRx2Name").Text = "Bass";
                Press(form, "btnRx1Name");
                Press(form, "btnRx2Name");
                MCR42Device dev = Get<MCR42Device>(form, "_device");
                WaitFor(() => dev.RX[0].Name == "Lead vox" && dev.RX[1].Name == "Bass");
            }
            finally
            {
                Disconnect(form);
            }

            using (Link link = new Link())
            {
                // Two NAME requests, one per receiver; Ask waits for both replies.
                link.Ask(WBMsg.CMD.NAME, 2, m => { m.SendCmd_ReadName(MCR42Device.RxAd.Rx1); m.SendCmd_ReadName(MCR42Device.RxAd.Rx2); });
                Assert.Equal(new[] { "Lead vox", "Bass" }, link.Mcr.RX.Select(r => r.Name));
            }
        }

        [Fact]
        public void ResetRestartsTheDeviceIntoItsApplication()
        {
            MainForm form = Connect();
            try
            {
                // A device left in its bootloader, as a broken upgrade leaves it.
                form.GetType().GetMethod("SendReset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { true });
                WaitFor(() => Text(form, "lblModeValue") == "Bootloader");
                Assert.True(Get<MCR42Device>(form, "_device").BootloaderRunning);
                Assert.False(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);

                // Cleared so that its refill after the reset shows the device was read again.
                Get<TextBox>(form, "txtRx1Name").Text = "";
                Click(form, "mnuDeviceReset");
                // Reset from the menu brings the device back to Application mode.
                WaitFor(() => Text(form, "lblModeValue") == "Application");
                Assert.False(Get<MCR42Device>(form, "_device").BootloaderRunning);
                Assert.Equal("Receiver 1", Text(form, "txtRx1Name"));
                Assert.True(Get<System.Windows.Forms.Timer>(form, "tmrStatus").Enabled);
            }
            finally
            {
                Disconnect(form);
            }
        }
    }
}

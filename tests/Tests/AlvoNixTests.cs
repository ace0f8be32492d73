extern alias AlvoNixExe;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlvoNixExe::AlvoNix.Classes;
using AlvoNixExe::AlvoNix.Forms;
using Norberio.DevComm;
using AlvoNixExe::QuavoNex.Classes;
using SeldeVo;
using SeldeVo.MTK952;
using Xunit;

namespace Tests
{
    public class AlvoNixTests
    {
        [Fact]
        public void SettingsSurviveRestart()
        {
            // The program's own settings file; whatever was there is put back afterwards.
            string file = Settings.UserSettingsFile;
            // A null here means no settings file existed, so the finally deletes the one Save
            // creates.
            byte[] kept = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                Settings s = new Settings();
                s.MainFormSize = new Size(1024, 700);
                s.MainFormLocation = new Point(30, 40);
                s.MainFormMaximized = true;
                s.SplitterMain = 333;
                s.COMIndex = 7;
                s.IP = "127.0.0.1";
                s.Device = 3;
                s.Save();

                // A fresh instance has to load the values from the file, so this checks what Save
                // wrote, not what is held in memory.
                Settings r = new Settings();
                Assert.Equal(new Size(1024, 700), r.MainFormSize);
                Assert.Equal(new Point(30, 40), r.MainFormLocation);
                Assert.True(r.MainFormMaximized);
                Assert.Equal(333, r.SplitterMain);
                Assert.Equal(7, r.COMIndex);
                Assert.Equal("127.0.0.1", r.IP);
                Assert.Equal(3, r.Device);
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(file, kept); else File.Delete(file);
            }
        }

        // Joins the classes as MainForm.Connect does, on the stand-in's port instead of Global.MTK952_IP_PORT,
        // and sends MainForm.ReadDevice's requests.
        static MTK952 Connect(CommMgr comm, int port, out NETv2Sender sender)
        {
            comm.IP = "127.0.0.1";
            comm.IpPort = port;
            comm.Open(CommMgr.CommPort.Ethernet);
            sender = new NETv2Sender(comm);
            MTK952 device = new MTK952(sender);
            // The requests go out in this order and VERSIONS last, so callers wait on DspVersion
            // as the sign that the replies are in.
            device.SendCmd_ReadID();
            device.SendCmd_ReadSerial();
            device.SendCmd_ReadAppVer();
            device.SendCmd_ReadBlVer();
            device.SendCmd_ReadWho();
            // VERSIONS is sent with sub-command 0x00 and no payload.
            sender.SendByMe(WBMsg.Create(WBMsg.CMD.VERSIONS, 0x00, null));
            return device;
        }

        static bool WaitFor(Func<bool> done)
        {
            // Polls every 20 ms for at most 20 seconds. The final call counts a condition met
            // right at the deadline.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) Thread.Sleep(20);
            return done();
        }

        [Fact]
        public void ConnectReadsIdentityAndVersions()
        {
            using (StandIn dev = new StandIn("mtk952"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender;
                    MTK952 device = Connect(comm, dev.Port, out sender);

                    Assert.True(WaitFor(() => device.DspVersion != null));
                    Assert.Equal("MTK952", device.DeviceID.Model.Trim());
                    Assert.Equal('A', device.DeviceID.Option);
                    Assert.Equal("MT900001", device.Serial.Trim());
                    Assert.Equal(new Version(2, 4, 0), device.AppVer);
                    Assert.Equal(new Version(1, 1, 0), device.BootVer);
                    Assert.True(device.BootloaderSupported);
                    Assert.False(device.BootloaderRunning);
                    Assert.Equal(new Version(1, 4, 2), device.ProdVersion);
                    Assert.Equal(new Version(2, 4, 0), device.MicroVersion);
                    Assert.Equal(new Version(1, 0, 3), device.DspVersion);
                }
                finally
                {
                    // Closing in finally keeps a failed assert from leaving the connection open
                    // for later tests.
                    comm.Close();
                }
            }
        }

        [Fact]
        public void WrongAddressFailsThenRightAddressConnects()
        {
            using (StandIn dev = new StandIn("mtk952"))
            {
                // MainForm keeps one CommMgr: after the error message the user connects again.
                CommMgr comm = new CommMgr();
                try
                {
                    // Nothing listens at this address, so Open must throw and leave the same
                    // manager closed and ready to open again.
                    comm.IP = "127.0.0.2";
                    comm.IpPort = dev.Port;
                    Assert.ThrowsAny<Exception>(() => comm.Open(CommMgr.CommPort.Ethernet));
                    Assert.False(comm.IsOpen);

                    NETv2Sender sender;
                    MTK952 device = Connect(comm, dev.Port, out sender);
                    Assert.True(WaitFor(() => device.DspVersion != null));
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void RepliesTogetherAreAllTakenAndADroppedDeviceConnectsAgain()
        {
            CommMgr comm = new CommMgr();
            try
            {
                // Two replies that arrive in one receive.
                System.Net.Sockets.TcpListener peer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                peer.Start();
                int got = 0;
                comm.IP = "127.0.0.1";
                comm.IpPort = ((System.Net.IPEndPoint)peer.LocalEndpoint).Port;
                comm.Open(CommMgr.CommPort.Ethernet);
                // Only replies with an undefined sub-command are counted, which is what the empty
                // ID messages carry.
                comm.RxMsg += (s, e) => { if (((WBMsg)e.Message).SubCommand == WBMsg.SubCmd.UNDEF) Interlocked.Increment(ref got); };
                WBMsg empty = WBMsg.Create(WBMsg.CMD.ID);
                Assert.Equal(0, empty.PayloadSize);
                byte[] reply = NETv2Pkt.Encode(empty).Data;
                using (System.Net.Sockets.Socket link = peer.AcceptSocket())
                {
                    // Both packets go in one Send, so one receive can hold two messages. got
                    // reaches 2 only if the reader splits them.
                    link.Send(reply.Concat(reply).ToArray());
                    Assert.True(WaitFor(() => got == 2));
                }
                // The accepted socket is already closed by the using block. Stopping the listener
                // as well leaves nothing to reach.
                peer.Stop();

                // The device goes away; after Disconnect the user connects again.
                Assert.True(WaitFor(() =>
                {
                    // Sends fail once the peer is gone, and the errors are swallowed. Only IsOpen
                    // going false ends the loop.
                    try { comm.SendMsg(WBMsg.Create(WBMsg.CMD.ID)); } catch { }
                    return !comm.IsOpen;
                }));
                // This mirrors Disconnect: the manager is closed before the same instance connects
                // again.
                comm.Close();
                using (StandIn dev = new StandIn("mtk952"))
                {
                    NETv2Sender sender;
                    MTK952 device = Connect(comm, dev.Port, out sender);
                    Assert.True(WaitFor(() => device.DspVersion != null));
                }
            }
            finally
            {
                comm.Close();
            }
        }

        [Fact]
        public void ChannelMemoryWrittenThenReadBack()
        {
            ChMem written = new ChMem(MTK952.GR_COUNT, MTK952.CH_COUNT);
            written.Groups[3].SetFromFile("STAGE", "", "", "Main stage");
            written.Groups[3].Channels[7].Freq = 606125000;
            written.Groups[39].SetFromFile("BACK", "", "", "");
            written.Groups[39].Channels[59].Freq = 823500000;

            using (StandIn dev = new StandIn("mtk952"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender;
                    IChMemManager device = Connect(comm, dev.Port, out sender);
                    ActivityDoneEventArgs wrDone = null, rdDone = null;
                    device.WrDone += (s, e) => wrDone = e;
                    device.RdDone += (s, e) => rdDone = e;

                    device.WriteChMem(written, false, false);
                    Assert.True(WaitFor(() => wrDone != null));
                    device.ReadChMem(false);
                    Assert.True(WaitFor(() => rdDone != null));
                    Assert.True(rdDone.Success);
                    // Group 0 was left unset in the written memory, so it still carries the
                    // device's name.
                    Assert.Equal(new[] { "GROUP01", "STAGE", "BACK" }, new[] { 0, 3, 39 }.Select(g => device.ChMem.Groups[g].Name.Trim()));
                    Assert.Equal("Main stage", device.ChMem.Groups[3].Descr);
                    // Frequencies come most significant byte first; channels not written keep the device's own.
                    Assert.Equal(new[] { 606125000, 823500000, (470000 + 75) * 1000 },
                        new[] { device.ChMem.Groups[3].Channels[7], device.ChMem.Groups[39].Channels[59], device.ChMem.Groups[0].Channels[1] }.Select(c => c.Freq));

                    // A write that ends on a group header, with no channel after it, completes too.
                    ChMem header = new ChMem(MTK952.GR_COUNT, MTK952.CH_COUNT);
                    header.Groups[39].SetFromFile("LAST", "", "", "");
                    // Clearing it first makes the wait see this write's completion, not the
                    // earlier one.
                    wrDone = null;
                    device.WriteChMem(header, false, false);
                    Assert.True(WaitFor(() => wrDone != null));
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void FwUpgradeRefusedOrWrittenByPackageRules()
        {
            // Sixteen bytes placed at 0x004000, read back later from that same address.
            byte[] fw = { 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE, 0xF0, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
            string s19 = UpfPackage.S19(0x004000, fw);
            string otherModel = UpfPackage.Write("2.5.0", s19, new UpfPackage.Rule { Model = "MCR42" });
            string otherRev = UpfPackage.Write("2.5.0", s19, new UpfPackage.Rule { Model = "MTK952", HwRevs = new[] { "01" } });
            // Only this package names model MTK952, option A and revision 00, which match the
            // identity read on connection.
            string good = UpfPackage.Write("2.5.0", s19, new UpfPackage.Rule { Model = "MTK952", Options = new[] { "A" }, HwRevs = new[] { "00" }, Warnings = new[] { "Keep the unit powered." } });

            using (StandIn dev = new StandIn("mtk952"))
            {
                CommMgr comm = new CommMgr();
                FwUpgradePkg pkg = new FwUpgradePkg();
                try
                {
                    NETv2Sender sender;
                    MTK952 device = Connect(comm, dev.Port, out sender);
                    Assert.True(WaitFor(() => device.DspVersion != null));

                    // Browse: Open, then Verify against the identity and serial read on connection.
                    pkg.Open(otherModel);
                    // Verify throws, and its message names what differs.
                    Assert.Contains("doesn't match", Assert.ThrowsAny<SystemException>(() => pkg.Verify(device.DeviceID, device.Serial)).Message);
                    pkg.Open(otherRev);
                    Assert.Contains("HW Rev", Assert.ThrowsAny<SystemException>(() => pkg.Verify(device.DeviceID, device.Serial)).Message);
                    pkg.Open(good);
                    pkg.Verify(device.DeviceID, device.Serial);
                    Assert.Equal(new Version(2, 5, 0), pkg.FwInfo.Version);
                    Assert.Equal("Keep the unit powered.", pkg.RunningTargetRule.WarningMsg[0]);

                    // Start: reset into the bootloader, ask WHO after the reset, upgrade once it runs.
                    ActivityDoneEventArgs done = null;
                    ((IUpgradable)device).Done += (s, e) => done = e;
                    // This is registered before the reset, so the reset reply cannot arrive
                    // unseen. Asking WHO again is what updates BootloaderRunning.
                    device.DataChanged += (s, e) =>
                    {
                        if (e.Command == WBMsg.CMD.BOOTLOADER && e.SubCommand == (byte)WDevice.BL_SUB_CMD.RESET) device.SendCmd_ReadWho();
                    };
                    device.SendCmd_Reset(true);
                    Assert.True(WaitFor(() => device.BootloaderRunning));
                    ((IUpgradable)device).FwUpgrade(Path.Combine(Settings.WorkDir, pkg.PkgInfo.FwFile), WDevice.WrMemFile.SRec, true);
                    Assert.True(WaitFor(() => done != null));
                    Assert.True(done.Success, done.Message);

                    // The flash holds the firmware.
                    WBMsg read = null;
                    // Registered before the read request so the reply is caught. Payload[0] is the
                    // sub-command and the bytes read follow it, hence Skip(1).
                    sender.RxByMe += (s, e) =>
                    {
                        WBMsg m = e.Message as WBMsg;
                        if (m != null && m.Command == WBMsg.CMD.BOOTLOADER && m.Payload[0] == (byte)WDevice.BL_SUB_CMD.READ) read = m;
                    };
                    device.SendCmd_ReadMemory(0x004000, fw.Length);
                    Assert.True(WaitFor(() => read != null));
                    Assert.Equal(fw, read.Payload.Skip(1).ToArray());

                    // A file with no data inside the device memories is done once erased.
                    File.WriteAllText(Path.Combine(Settings.WorkDir, "outside.s19"), UpfPackage.S19(0x100000, fw));
                    // Reset so the wait reflects this upgrade, not the previous Done.
                    done = null;
                    ((IUpgradable)device).FwUpgrade(Path.Combine(Settings.WorkDir, "outside.s19"), WDevice.WrMemFile.SRec, true);
                    Assert.True(WaitFor(() => done != null));
                }
                finally
                {
                    comm.Close();
                    pkg.RemoveAllFiles();
                    File.Delete(otherModel);
                    File.Delete(otherRev);
                    File.Delete(good);
                }
            }
        }

        [Fact]
        public void AboutOpens()
        {
            CommMgr comm = new CommMgr();
            using (AboutForm about = new AboutForm())
            {
                // The About list shows these versions, and the test checks that a "Silabs dll" row
                // exists.
                about.SilabsDllVer = comm.SilabsDllVer;
                about.SilabsDriverVer = comm.SilabsDriverVer;
                about.Show();
                // No message loop runs in a test, so queued window messages are handled here once
                // before the checks.
                Application.DoEvents();

                Assert.True(about.Visible);
                Assert.Equal("About AlvoNix", about.Text);
                Assert.Contains(about.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>(), i => i.Text == "Silabs dll");
                about.Close();
            }
        }
    }
}

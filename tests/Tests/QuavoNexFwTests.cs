/*
 * Runs firmware upgrade packages end to end. UpfPackage.Write builds a package file,
 * FwUpgradePkg.Open extracts and checks it, and Verify matches its target rules against the
 * DeviceID and Serial of an MCR42Device browsed through a UPK300Device over a CommMgr USB
 * connection. The device tests work inside a StandIn scope and must call Connect before Verify,
 * because the identity comes from the browse. The upgrade test resets into the bootloader, runs
 * IUpgradable.FwUpgrade on the extracted file, and reads the flash back from bootloader READ
 * replies caught on RxByMe. Each test deletes its package files and calls RemoveAllFiles in
 * finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Norberio.DevComm;
using QuavoNex.Classes;
using SeldeVo;
using SeldeVo.MCR42;
using SeldeVo.UPK300;
using Xunit;

namespace Tests
{
    // The FW upgrade tab of QuavoNex (issue 6) through the program's own classes: FwUpgradePkg opened
    // and verified against an MCR42 read through a UPK300 from the device stand-in, and the upgrade
    // through IUpgradable.FwUpgrade, with the stand-in's flash read back.
    [Collection("upk300")]
    public class QuavoNexFwTests
    {
        /// <summary>
        /// One bound shared by WaitFor and the browse wait, so a silent device fails the test after
        /// a minute instead of hanging it.
        /// </summary>
        const int WAIT_MS = 60000;

        /// <summary>
        /// Polls every 20 ms until the condition holds or the wall-clock deadline passes.
        /// </summary>
        static bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddMilliseconds(WAIT_MS);
            while (!done() && DateTime.Now < end) Thread.Sleep(20);
            // The condition is asked once more after the loop, so one that turns true right at the
            // deadline still counts.
            return done();
        }

        // Connects as QuavoNex does: CommMgr over USB, UPK300Device, MCR42Device browsed.
        static MCR42Device Connect(CommMgr comm, out UPK300Device upk)
        {
            Assert.True(comm.Open(CommMgr.CommPort.USB));
            upk = new UPK300Device(comm);
            MCR42Device mcr = new MCR42Device(upk);
            // The handler is attached before BrowseDevice so a completion raised during that call
            // is not missed.
            ManualResetEvent browsed = new ManualResetEvent(false);
            mcr.BrowseCompleted += (s, e) => browsed.Set();
            mcr.BrowseDevice("");
            Assert.True(browsed.WaitOne(WAIT_MS));
            return mcr;
        }

        /// <summary>
        /// Opens a one-rule package into the caller's pkg and returns the message Verify throws;
        /// ThrowsAny accepts any SystemException subclass, and the file is deleted even when Open
        /// throws.
        /// </summary>
        static string Refusal(FwUpgradePkg pkg, MCR42Device mcr, UpfPackage.Rule rule)
        {
            string file = UpfPackage.Write("3.2.0", UpfPackage.S19(0x5C00, new byte[] { 1, 2 }), rule);
            try
            {
                pkg.Open(file);
                return Assert.ThrowsAny<SystemException>(() => pkg.Verify(mcr.DeviceID, mcr.Serial)).Message;
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void PackageShownOrRefusedByItsTargetRules()
        {
            // Two rules with MTK952 first; the warnings checked below come from the MCR42 rule, so
            // Verify must pick the rule by model, not by position.
            string good = UpfPackage.Write("3.2.0", UpfPackage.S19(0x5C00, new byte[] { 1, 2 }),
                new UpfPackage.Rule { Model = "MTK952" },
                new UpfPackage.Rule { Model = "MCR42", Options = new[] { "A" }, HwRevs = new[] { "02" }, SerialsAllowed = new[] { "MC012345" },
                    RangesAllowed = new[] { new[] { "MC012000", "MC013000" } }, Warnings = new[] { "Keep the receiver powered.", "Settings are kept." } });

            using (new StandIn("upk300", udp: true))
            {
                CommMgr comm = new CommMgr();
                FwUpgradePkg pkg = new FwUpgradePkg();
                try
                {
                    UPK300Device upk;
                    MCR42Device mcr = Connect(comm, out upk);

                    pkg.Open(good);
                    pkg.Verify(mcr.DeviceID, mcr.Serial);
                    Assert.Equal(new Version(3, 2, 0), pkg.FwInfo.Version);
                    Assert.Equal("2024-01-01", pkg.FwInfo.Date);
                    Assert.Equal("Test firmware 3.2.0", pkg.FwInfo.Descr);
                    Assert.Equal(new[] { "Keep the receiver powered.", "Settings are kept." }, pkg.RunningTargetRule.WarningMsg.Cast<string>());
                    // After Open only fw.s19 is left in Settings.WorkDir.
                    Assert.Equal(new[] { "fw.s19" }, Directory.GetFiles(Settings.WorkDir).Select(Path.GetFileName));

                    // Each refusal changes one rule field, and the message fragment shows which
                    // check turned the device down.
                    Assert.Contains("doesn't match", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MTK952" }));
                    Assert.Contains("option", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", Options = new[] { "B" } }));
                    Assert.Contains("HW Rev", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", HwRevs = new[] { "01" } }));
                    Assert.Contains("not supported", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", SerialsAllowed = new[] { "MC000001" } }));
                    Assert.Contains("not allowed", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", SerialsDenied = new[] { "XX012345" } }));
                    Assert.Contains("out of allowed", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", RangesAllowed = new[] { new[] { "MC000001", "MC000100" } } }));
                    // Denies the very range the good package allowed, so the device falls inside
                    // it.
                    Assert.Contains("is in serials range", Refusal(pkg, mcr, new UpfPackage.Rule { Model = "MCR42", RangesDenied = new[] { new[] { "MC012000", "MC013000" } } }));
                }
                finally
                {
                    // Extracted files are removed even if an assertion failed, so later tests
                    // start with an empty WorkDir.
                    comm.Close();
                    pkg.RemoveAllFiles();
                    File.Delete(good);
                }
            }
        }

        [Fact]
        public void DamagedPackageRefused()
        {
            // Three packages built from the same image, each then damaged in its own way.
            string badHash = UpfPackage.Write("3.2.0", UpfPackage.S19(0x5C00, new byte[] { 1, 2 }), new UpfPackage.Rule { Model = "MCR42" });
            string missing = UpfPackage.Write("3.2.0", UpfPackage.S19(0x5C00, new byte[] { 1, 2 }), new UpfPackage.Rule { Model = "MCR42" });
            // This overload takes two more strings; Open is expected to fail at extraction, as it
            // does for a non-zip file.
            string badPassword = UpfPackage.Write("3.2.0", UpfPackage.S19(0x5C00, new byte[] { 1, 2 }), "MSP430", "other", new UpfPackage.Rule { Model = "MCR42" });
            using (ZipFile zip = ZipFile.Read(badHash))
            {
                // The password is set before UpdateEntry so the new entry is stored like the
                // others; only one data byte changes (2 to 3), so the stored fw.md5 no longer
                // matches.
                zip.Password = UpfPackage.Password;
                zip.UpdateEntry("fw.s19", Encoding.ASCII.GetBytes(UpfPackage.S19(0x5C00, new byte[] { 1, 3 })));
                zip.Save();
            }
            using (ZipFile zip = ZipFile.Read(missing))
            {
                // Dropping fw.md5 leaves the archive with fewer entries than Open accepts.
                zip.RemoveEntry("fw.md5");
                zip.Save();
            }

            // GetTempFileName creates the file, which is then filled with plain text.
            string notZip = Path.GetTempFileName();
            File.WriteAllText(notZip, "not a zip");

            // No device is needed, because every damaged package is refused inside Open.
            FwUpgradePkg pkg = new FwUpgradePkg();
            try
            {
                Assert.Contains("extracting", Assert.ThrowsAny<SystemException>(() => pkg.Open(notZip)).Message);
                Assert.Contains("corrupted", Assert.ThrowsAny<SystemException>(() => pkg.Open(badHash)).Message);
                Assert.Contains("more than four", Assert.ThrowsAny<SystemException>(() => pkg.Open(missing)).Message);
                Assert.Contains("extracting", Assert.ThrowsAny<SystemException>(() => pkg.Open(badPassword)).Message);
            }
            finally
            {
                pkg.RemoveAllFiles();
                File.Delete(badHash);
                File.Delete(missing);
                File.Delete(badPassword);
                File.Delete(notZip);
            }
        }

        [Fact]
        public void UpgradeWritesThePackageIntoTheBootloaderFlash()
        {
            // As a firmware image is laid out: an S0 header, code records of 64 bytes, the last one
            // padded with erased bytes (0xFF), a record in the upper flash, then the end record.
            byte[] code = Enumerable.Range(0, 64).Select(i => (byte)(i * 7 + 0xC0)).ToArray();
            // 20 data bytes (0x40 to 0x53) followed by 44 bytes of 0xFF.
            byte[] tail = Enumerable.Range(0, 64).Select(i => i < 20 ? (byte)(0x40 + i) : (byte)0xFF).ToArray();
            // Descends from 0xFF to 0xE0.
            byte[] upper = Enumerable.Range(0, 32).Select(i => (byte)(0xFF - i)).ToArray();
            // Split('\n')[0] keeps only the first line of the first two S19 results, so only the
            // last call adds lines after its data record; 0x010000 lies above the 16-bit range.
            string s19 = "S00F000068656C6C6F202020202000003C\r\n"
                + UpfPackage.S19(0x005C00, code).Split('\n')[0] + "\n"
                + UpfPackage.S19(0x005C40, tail).Split('\n')[0] + "\n"
                + UpfPackage.S19(0x010000, upper);
            string file = UpfPackage.Write("3.2.0", s19, new UpfPackage.Rule { Model = "MCR42" });

            using (new StandIn("upk300", udp: true))
            {
                CommMgr comm = new CommMgr();
                FwUpgradePkg pkg = new FwUpgradePkg();
                try
                {
                    UPK300Device upk;
                    MCR42Device mcr = Connect(comm, out upk);
                    pkg.Open(file);
                    pkg.Verify(mcr.DeviceID, mcr.Serial);

                    // Start: reset into the bootloader, ask WHO after the reset, upgrade once it runs.
                    mcr.DataChanged += (s, e) =>
                    {
                        // Attached before SendCmd_Reset so the reset reply is caught as it
                        // arrives.
                        if (e.Command == WBMsg.CMD.BOOTLOADER && e.SubCommand == (byte)WDevice.BL_SUB_CMD.RESET) mcr.SendCmd_ReadWho();
                    };
                    mcr.SendCmd_Reset(true);
                    Assert.True(WaitFor(() => mcr.BootloaderRunning));

                    // Counted so that a second Done arriving during the read-back fails the final
                    // check.
                    int dones = 0;
                    ActivityDoneEventArgs done = null;
                    ((IUpgradable)mcr).Done += (s, e) => { done = e; dones++; };
                    ((IUpgradable)mcr).FwUpgrade(Path.Combine(Settings.WorkDir, pkg.PkgInfo.FwFile), WDevice.WrMemFile.SRec, true);
                    // done.Message becomes the failure text if the upgrade reports an error.
                    Assert.True(WaitFor(() => done != null));
                    Assert.True(done.Success, done.Message);

                    // The flash holds the image, read back in pieces a USB reply carries.
                    WBMsg read = null;
                    // Attached only after the upgrade, so bootloader traffic from the upgrade
                    // cannot fill read.
                    upk.RxByMe += (s, e) =>
                    {
                        WBMsg m = e.Message as WBMsg;
                        // Payload[0] is the sub-command; the bytes after it are the memory data.
                        if (m.Command == WBMsg.CMD.BOOTLOADER && m.Payload[0] == (byte)WDevice.BL_SUB_CMD.READ) read = m;
                    };
                    Func<int, int, byte[]> readBack = (ad, size) =>
                    {
                        // Cleared before each request so the previous reply is not taken for this
                        // one.
                        read = null;
                        mcr.SendCmd_ReadMemory(ad, size);
                        Assert.True(WaitFor(() => read != null));
                        return read.Payload.Skip(1).ToArray();
                    };
                    // Four 32-byte reads from 0x5C00 to 0x5C7F cover 128 bytes: code (64) plus
                    // tail (64), with the 0xFF padding included.
                    Assert.Equal(code.Concat(tail), readBack(0x5C00, 32).Concat(readBack(0x5C20, 32)).Concat(readBack(0x5C40, 32)).Concat(readBack(0x5C60, 32)));
                    // The upper record has to land at 0x10000 as well.
                    Assert.Equal(upper, readBack(0x10000, 32));
                    Assert.Equal(1, dones);
                }
                finally
                {
                    // Closing comm comes before removing files and deleting the package, whatever
                    // the outcome.
                    comm.Close();
                    pkg.RemoveAllFiles();
                    File.Delete(file);
                }
            }
        }
    }
}

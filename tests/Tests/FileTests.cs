/*
 * Checks that the Common library's file formats survive a round trip: WDF channel memory through
 * ChMem and IniFile, .wdc preset and channel-name files, Intel HEX and Motorola S-record images,
 * and the XML settings store. Each test writes to a fresh temp path, reads back through a new
 * object or a fresh load, and compares the results. Refusals are checked with Assert.Throws, which
 * passes only on the exact exception type given.
 */
using System;
using System.Drawing;
using System.IO;
using Norberio.Common.File;
using Norberio.Common.Settings;
using SeldeVo;
using Xunit;

namespace Tests
{
    public class FileTests
    {
        /// <summary>
        /// A GUID in "N" form gives a unique name without dashes. The file is not created here,
        /// which the missing-file test relies on.
        /// </summary>
        static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>
        /// Builds a name entry the way a reply payload carries it: 11 bytes, with the channel in
        /// byte 1 and ASCII name bytes from byte 2. At most nine characters fit before CopyTo
        /// throws.
        /// </summary>
        static ChMem.ChNameExp NameExp(int ch, string name)
        {
            byte[] payload = new byte[11];
            payload[1] = (byte)ch;
            System.Text.Encoding.ASCII.GetBytes(name).CopyTo(payload, 2);
            return ChMem.ChNameExp.CreateFromPayload(payload);
        }

        [Fact]
        public void WdfFileKeepsGroupsChannelsAndNames()
        {
            // 3 groups of 4 channels; ReadFromWDF is given the same sizes.
            ChMem mem = new ChMem(3, 4);
            // Only group 1 gets a header from file fields; the test expects it back hidden and
            // locked, and group 0 not hidden.
            mem.Groups[1].SetFromFile("Stage", "0", "0", "Main stage");
            mem.Groups[1].Channels[2].Freq = 823125000;
            mem.Groups[1].Channels[2].IsHidden = true;
            mem.Groups[2].Channels[0].Freq = 790500000;
            mem.Groups[2].Channels[0].IsLocked = true;
            // A single name entry, so exactly one must come back.
            mem.ChNamesExp.Add(1, NameExp(1, "Vocal"));
            string file = TempFile(".wdf");

            mem.SaveToWDF(file);
            ChMem read = ChMem.ReadFromWDF(file, 3, 4);

            Assert.Equal("Stage", read.Groups[1].Name);
            Assert.Equal("Main stage", read.Groups[1].Descr);
            Assert.True(read.Groups[1].IsHidden);
            Assert.True(read.Groups[1].IsLocked);
            Assert.False(read.Groups[0].IsHidden);
            Assert.Equal(823125000, read.Groups[1].Channels[2].Freq);
            Assert.True(read.Groups[1].Channels[2].IsHidden);
            Assert.False(read.Groups[1].Channels[2].IsLocked);
            Assert.True(read.Groups[2].Channels[0].IsLocked);
            Assert.Equal("Vocal", read.ChNamesExp[1].Name);
            Assert.Single(read.ChNamesExp);

            // The same IniFile written again after a close starts with its section header again.
            IniFile ini = new IniFile(file);
            ini.IniAppendValue("GROUP01", "NAME", "A");
            ini.IniClose();
            ini.IniAppendValue("GROUP01", "NAME", "B");
            ini.IniClose();
            // After two append-and-close rounds on one key, the read gives the later value.
            Assert.Equal("B", ini.IniReadValue("GROUP01", "NAME"));
        }

        [Fact]
        public void WdfFileMissingIsRefused()
        {
            // The temp path is never written, so there is no file to read; the exact type
            // Exception is required.
            Assert.Throws<Exception>(() => ChMem.ReadFromWDF(TempFile(".wdf"), 1, 1));
        }

        [Fact]
        public void PresetFileRoundTripAndRefusals()
        {
            NorberioDeviceConfigFile cfg = new NorberioDeviceConfigFile();
            string file = TempFile(".wdc");
            cfg.SavePreset(file, "MCR42", new[] { "Live", "Studio" });

            Assert.Equal(new[] { "Live", "Studio" }, cfg.LoadPreset(file, "MCR42", 2));
            // A model that doesn't match, or more names than the file holds, is refused with
            // SystemException.
            Assert.Throws<SystemException>(() => cfg.LoadPreset(file, "OTHER", 2));
            Assert.Throws<SystemException>(() => cfg.LoadPreset(file, "MCR42", 3));

            // Renaming every "Index=" key to "Place=" makes the file unreadable as a preset file.
            System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("Index=", "Place="));
            Assert.Throws<SystemException>(() => cfg.LoadPreset(file, "MCR42", 2));
        }

        [Fact]
        public void ChannelNamesFileRoundTrip()
        {
            ChMem mem = new ChMem(1, 3);
            mem.ChNamesExp.Add(0, NameExp(0, "Gtr"));
            mem.ChNamesExp.Add(1, NameExp(1, "Bass"));
            string file = TempFile(".wdc");
            // Saved under a model name, which LoadChNamesFile is given again.
            mem.SaveChNamesFile(file, "MCR42");

            ChMem read = new ChMem(1, 3);
            read.LoadChNamesFile(file, "MCR42");
            Assert.Equal("Bass", read.ChNamesExp[1].Name);
            // A count of exactly 2 shows the load adds no entries beyond the two saved.
            Assert.Equal(2, read.ChNamesExp.Count);
        }

        [Fact]
        public void HexFileParsesAddressesAndRefusesBadChecksum()
        {
            string file = TempFile(".hex");
            // Three records: an extended address record, a four-byte data record at offset 0x10,
            // and an end record.
            System.IO.File.WriteAllLines(file, new[] {
                ":020000040001F9",
                ":0400100001020304E2",
                ":00000001FF" });
            Hex hex = new Hex();
            hex.Load(file);

            Assert.Equal(3, hex.Records.Count);
            // LoadOffset is the data record's own offset field, 0x10.
            Assert.Equal(0x10u, hex.Records[1].LoadOffset);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, hex.Records[1].Data);
            // The same data record with its checksum byte raised by one is refused.
            Assert.Throws<Exception>(() => Hex.Record.Create(":0400100001020304E3"));
        }

        [Fact]
        public void SRecFileParsesAddressesAndRefusesBadChecksum()
        {
            string file = TempFile(".s19");
            // An S1 record with a 16-bit address, an S2 record with a 24-bit address, and an S9
            // end record.
            System.IO.File.WriteAllLines(file, new[] {
                "S107100001020304DE",
                "S2070100200A0B0CB6",
                "S9030000FC" });
            SRec srec = new SRec();
            srec.Load(file);

            Assert.Equal(0x1000u, srec.Records[0].LoadOffset);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, srec.Records[0].Data);
            // The S2 address keeps all three of its bytes.
            Assert.Equal(0x010020u, srec.Records[1].LoadOffset);
            // The first record with its last checksum digit changed is refused.
            Assert.Throws<Exception>(() => SRec.Record.Create("S107100001020304DF"));
        }

        [Fact]
        public void SettingsKeepValuesAndTypes()
        {
            string file = TempFile(".xml");
            AppSettings settings = new AppSettings(file);
            settings.SetVal("Main", "Size", new Size(640, 480));
            settings.SetVal("Main", "Location", new Point(10, 20));
            settings.SetVal("Main", "Maximized", true);
            settings.SetVal("Conn", "Port", 3);
            // Stored as a short and read back with a short default, so the type must survive the
            // file.
            settings.SetVal("Conn", "Timeout", (short)7);
            settings.SetVal("Conn", "IP", "127.0.0.1");
            settings.Save();

            // A second instance on the same path sees only what Save wrote.
            AppSettings read = new AppSettings(file);
            read.Load();
            Assert.Equal(new Size(640, 480), read.GetVal("Main", "Size", Size.Empty));
            Assert.Equal(new Point(10, 20), read.GetVal("Main", "Location", Point.Empty));
            Assert.Equal(true, read.GetVal("Main", "Maximized", false));
            Assert.Equal(3, read.GetVal("Conn", "Port", 0));
            Assert.Equal((short)7, read.GetVal("Conn", "Timeout", (short)0));
            Assert.Equal("127.0.0.1", read.GetVal("Conn", "IP", ""));
            // A key that was never set yields the default passed in.
            Assert.Equal(5, read.GetVal("Conn", "Absent", 5));
        }
    }
}

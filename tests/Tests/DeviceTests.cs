using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Norberio.DevComm;
using SeldeVo;
using SeldeVo.MCR42;
using SeldeVo.MPR30Eng;
using SeldeVo.UPKmini;
using Xunit;

namespace Tests
{
    // The library device parts of issue 8 against the device stand-in: a UPKmini relaying an MCR42,
    // and an MPR30, each over CommMgr Ethernet and NETv2Sender as the programs join them.
    public class DeviceTests
    {
        /// <summary>
        /// Upper bound for each wait on a reply event. WaitOne returns false after 30 s, and the
        /// Assert.True around it then fails the test rather than letting it hang.
        /// </summary>
        const int WAIT_MS = 30000;

        /// <summary>
        /// Sets address and port before Open so the Ethernet port is opened with them. The returned
        /// NETv2Sender is what every device object in these tests is built on.
        /// </summary>
        static NETv2Sender Connect(CommMgr comm, int port)
        {
            comm.IP = "127.0.0.1";
            comm.IpPort = port;
            comm.Open(CommMgr.CommPort.Ethernet);
            return new NETv2Sender(comm);
        }

        [Fact]
        public void UpkMiniRelaysMcr42Browse()
        {
            using (StandIn dev = new StandIn("upkmini"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender = Connect(comm, dev.Port);
                    // MCR42 requests go through the UPKmini object, which carries them over the
                    // sender.
                    MCR42Device mcr = new MCR42Device(new UPKmini(sender));
                    ManualResetEvent browsed = new ManualResetEvent(false);
                    // The handler runs on the link's thread, so the test waits on the event
                    // instead of reading state right after the call.
                    mcr.BrowseCompleted += (s, e) => browsed.Set();

                    // An empty string is passed as the browse argument; the assertions then check
                    // the identity fields the completed browse filled in.
                    mcr.BrowseDevice("");
                    Assert.True(browsed.WaitOne(WAIT_MS));
                    Assert.Equal("MCR42", mcr.DeviceID.Model.Trim());
                    Assert.Equal("MC012345", mcr.Serial.Trim());
                    Assert.Equal(new Version(3, 1, 0), mcr.AppVer);
                    Assert.Equal(new Version(1, 2, 0), mcr.BootVer);
                    Assert.False(mcr.BootloaderRunning);

                    // A scan in 25 kHz steps asks for steps of 100 x 250 Hz.
                    WBMsg scan = null;
                    ManualResetEvent sent = new ManualResetEvent(false);
                    // Taps outgoing traffic. Each sent packet is decoded as NETv2, its first
                    // payload byte is dropped, and the rest is read as the carried WBMsg; only a
                    // SCAN command is kept.
                    sender.TxMsg += (s, e) =>
                    {
                        WBMsg m = new NETv2Pkt().Decode(e.Message.Data, e.Message.Size), inner = new WBMsg(m.Payload.Skip(1).ToArray(), m.PayloadSize - 1);
                        if (inner.Command == WBMsg.CMD.SCAN) { scan = inner; sent.Set(); }
                    };
                    // Rx1, 470 to 790 MHz, a 25 kHz step, last argument 1000. 25,000 Hz / 250 Hz =
                    // 100, the count the next assertion expects.
                    mcr.SendCmd_StartRemoteScan(MCR42Device.RxAd.Rx1, 470, 790, 25, 1000);
                    Assert.True(sent.WaitOne(WAIT_MS));
                    // Payload bytes 6 to 8 hold the step count: 100 in the first and zero in the
                    // other two.
                    Assert.Equal(new byte[] { 100, 0, 0 }, scan.Payload.Skip(6).Take(3));

                    // A file written to receivers from 470 and, as read now, 480 MHz: 475 MHz is left out.
                    mcr.RxMsg(null, new MsgEventArgs(new WBMsg(new WBMsgHeader(1, 0, 0, 6, 0), WBMsg.CMD.RXCONFIG, new byte[] { 0xE0, 0x01, 0x16, 0x03, 0xA8, 0x61 })));
                    ManualResetEvent written = new ManualResetEvent(false);
                    mcr.AllChMemWritten += (s, e) => written.Set();
                    string wdf = System.IO.Path.GetTempFileName();
                    // The file's frequencies are in kHz: CH01=606125 becomes 606,125,000 Hz on the
                    // channel.
                    System.IO.File.WriteAllText(wdf, "[GROUP00]\nNAME=STAGE\nCH00=475000\nCH01=606125\n");
                    mcr.WriteChMemFromWDF(wdf);
                    Assert.True(written.WaitOne(WAIT_MS));
                    Assert.Equal(606125000, mcr.ChMem.Groups[0].Channels[1].Freq);
                    // Channel 0 is left not read, because its 475 MHz was not written.
                    Assert.False(mcr.ChMem.Groups[0].Channels[0].IsRead);
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void UpkMiniRelaysMcr42ChannelMemoryRead()
        {
            using (StandIn dev = new StandIn("upkmini"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    // Used through IChMemManager, which provides the channel-memory read and its
                    // RdDone event.
                    IChMemManager mcr = new MCR42Device(new UPKmini(Connect(comm, dev.Port)));
                    ActivityDoneEventArgs done = null;
                    ManualResetEvent read = new ManualResetEvent(false);
                    mcr.RdDone += (s, e) => { done = e; read.Set(); };

                    // Completion is reported once through RdDone, whose arguments carry Success.
                    mcr.ReadChMem(false);
                    Assert.True(read.WaitOne(WAIT_MS));
                    Assert.True(done.Success);
                    // Group indexes start at zero, while group names count from one: index 2 is
                    // GROUP03.
                    Assert.Equal("GROUP03", mcr.ChMem.Groups[2].Name.Trim());
                    // The expected pattern puts group g channel c at 470,000 + 5,000 g + 75 c kHz.
                    // Group 2 channel 5 is 470,000 + 10,000 + 375 = 480,375 kHz, or 480,375,000
                    // Hz.
                    Assert.Equal((470000 + 2 * 5000 + 5 * 75) * 1000, mcr.ChMem.Groups[2].Channels[5].Freq);
                    // The last group and channel, 669,425,000 Hz, show that the whole memory was
                    // read.
                    Assert.Equal((470000 + 39 * 5000 + 59 * 75) * 1000, mcr.ChMem.Groups[39].Channels[59].Freq);
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void UpkMiniIrTimeoutWrittenThenReadBack()
        {
            using (StandIn dev = new StandIn("upkmini"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender = Connect(comm, dev.Port);
                    UPKmini upk = new UPKmini(sender);
                    // UPKmini parses its replies first, so each entry is IrTimeout after one reply.
                    List<ushort> seen = new List<ushort>();
                    ManualResetEvent three = new ManualResetEvent(false);
                    // Keeps only replies to the IR timeout commands; other replies pass through
                    // the same event.
                    sender.RxByMe += (s, e) =>
                    {
                        WBMsg m = (WBMsg)e.Message;
                        if (m.Command != WBMsg.CMD.CMD_ACT_OR_BYME || m.SubCommand != WBMsg.SubCmd.NET_TIMEOUT) return;
                        // Reads the parsed value as each reply arrives, so the list holds the
                        // state after each of the three replies in turn.
                        seen.Add(upk.IrTimeout);
                        if (seen.Count == 3) three.Set();
                    };

                    // Three requests are queued back to back: read, write 0x1234 (4660), read. The
                    // expected 500, 0x1234, 0x1234 shows the value before the write and that the
                    // write took effect.
                    upk.SendCmd_ReadIrTimeout();
                    upk.SendCmd_WriteIrTimeout(0x1234);
                    upk.SendCmd_ReadIrTimeout();
                    Assert.True(three.WaitOne(WAIT_MS));
                    Assert.Equal(new ushort[] { 500, 0x1234, 0x1234 }, seen);
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void UpkMiniResendsOnCrcErrorThenTimesOut()
        {
            using (StandIn dev = new StandIn("upkmini"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender = Connect(comm, dev.Port);
                    UPKmini upk = new UPKmini(sender);
                    new MCR42Device(upk);
                    int relayed = 0;
                    // Counts messages the UPKmini passes up; the spoilt message must never be
                    // passed up.
                    upk.RxByMe += (s, e) => relayed++;
                    List<Msg> sent = new List<Msg>();
                    // Records every send so the tries can be counted and compared.
                    sender.TxMsg += (s, e) => sent.Add(e.Message);
                    ManualResetEvent timeout = new ManualResetEvent(false);
                    upk.Timeout += (s, e) => timeout.Set();

                    // A relayed message spoilt on the way: the UPKmini answers INVALID_CRC to each send.
                    WBMsg spoilt = WBMsg.Create(WBMsg.CMD.SERIAL);
                    // Flips every bit of the message's last byte, so the message no longer matches
                    // its check value.
                    spoilt.Data[spoilt.Size - 1] ^= 0xFF;
                    upk.SendByMe(spoilt);

                    Assert.True(timeout.WaitOne(WAIT_MS));
                    // One send per try up to CommMgr.SendMaxTries, then Timeout fires, and each
                    // try resends the very same Msg object.
                    Assert.Equal(comm.SendMaxTries, sent.Count);
                    Assert.All(sent, m => Assert.Same(sent[0], m));
                    Assert.Equal(0, relayed);
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void Mpr30AntennaSuggestionDataWrittenThenReadBack()
        {
            using (StandIn dev = new StandIn("mpr30"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    MPR30Eng mpr = new MPR30Eng(Connect(comm, dev.Port));
                    List<MPR30Eng.AntennaSuggestionData> seen = new List<MPR30Eng.AntennaSuggestionData>();
                    ManualResetEvent two = new ManualResetEvent(false);
                    mpr.DataChanged += (s, e) =>
                    {
                        // Only DEBUG replies with subcommand 0x23 are the antenna suggestion data.
                        if (e.Command != WBMsg.CMD.DEBUG || e.SubCommand != 0x23) return;
                        // Stores the object reference. Assert.NotSame below then shows the read
                        // reply set a new object instead of refilling the first.
                        seen.Add(mpr._antennaSuggestionData);
                        if (seen.Count == 2) two.Set();
                    };

                    // Two frequencies in MHz and three strings. The write's reply gives the first
                    // entry and the read's reply the second.
                    mpr.SendCmd_WriteAntennaSuggestionData(512, 698, "LOW", "MID", "TOP");
                    mpr.SendCmd_ReadAntennaSuggestionData();
                    Assert.True(two.WaitOne(WAIT_MS));
                    MPR30Eng.AntennaSuggestionData a = seen[1];
                    Assert.NotSame(seen[0], a);
                    // Compared as object arrays, so the frequency fields must be ushort as well as
                    // equal in value.
                    Assert.Equal(new object[] { (ushort)512, (ushort)698, "LOW", "MID", "TOP" },
                        new object[] { a.freq1MHz, a.freq2MHz, a.str1, a.str2, a.str3 });
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void Mpr30NrBitMaskWrittenThenReadBack()
        {
            using (StandIn dev = new StandIn("mpr30"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    NETv2Sender sender = Connect(comm, dev.Port);
                    MPR30Eng mpr = new MPR30Eng(sender);
                    List<byte[]> seen = new List<byte[]>();
                    ManualResetEvent two = new ManualResetEvent(false);
                    // Listens on the sender so the reply is checked raw: a DEBUG message with
                    // payload byte 0 equal to 0x0B carries the mask in the bytes after it.
                    sender.RxByMe += (s, e) =>
                    {
                        WBMsg m = (WBMsg)e.Message;
                        if (m.Command != WBMsg.CMD.DEBUG || m.Payload[0] != 0x0B) return;
                        seen.Add(m.Payload.Skip(1).ToArray());
                        if (seen.Count == 2) two.Set();
                    };
                    // Bits are set in bytes 0, 2 and 31, so a reply that drops or shifts bytes
                    // cannot match. Index 31 needs the mask to be at least 32 bytes long.
                    byte[] mask = new byte[MPR30Eng.NR_EN_BIT_MASK_BYTE_SIZE];
                    mask[0] = 0x81;
                    mask[2] = 0x0C;
                    mask[31] = 0x40;

                    mpr.SendCmd_WriteNrBitMask(mask);
                    // MPR30Eng has no read request; this is the one MCR42Device.SendCmd_ReadNrEnBitMask sends.
                    sender.SendByMe(WBMsg.Create(WBMsg.CMD.DEBUG, new byte[] { 0x0B }));
                    Assert.True(two.WaitOne(WAIT_MS));
                    // seen[1] is the read's reply; seen[0] answered the write.
                    Assert.Equal(mask, seen[1]);
                }
                finally
                {
                    comm.Close();
                }
            }
        }

        [Fact]
        public void Mpr30ChannelMemoryRead()
        {
            using (StandIn dev = new StandIn("mpr30"))
            {
                CommMgr comm = new CommMgr();
                try
                {
                    IChMemManager mpr = new MPR30Eng(Connect(comm, dev.Port));
                    ActivityDoneEventArgs done = null;
                    ManualResetEvent read = new ManualResetEvent(false);
                    mpr.RdDone += (s, e) => { done = e; read.Set(); };

                    mpr.ReadChMem(false);
                    Assert.True(read.WaitOne(WAIT_MS));
                    Assert.True(done.Success);
                    Assert.Equal("GROUP40", mpr.ChMem.Groups[39].Name.Trim());
                    // Every group and every channel must be marked read, not only the ones
                    // sampled.
                    Assert.True(mpr.ChMem.Groups.All(g => g.IsRead && g.Channels.All(c => c.IsRead)));
                    // Group 7 channel 11: 470,000 + 35,000 + 825 = 505,825 kHz.
                    Assert.Equal((470000 + 7 * 5000 + 11 * 75) * 1000, mpr.ChMem.Groups[7].Channels[11].Freq);
                    Assert.Equal((470000 + 39 * 5000 + 59 * 75) * 1000, mpr.ChMem.Groups[39].Channels[59].Freq);
                }
                finally
                {
                    comm.Close();
                }
            }
        }
    }
}

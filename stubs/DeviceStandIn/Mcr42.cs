// Stands in for an MCR42 receiver (read by SeldeVo.MCR42.MCR42Device, MCR42Rx and
// SeldeVo.ChMemWrRd) with two receivers and 40 groups x 60 channels: address 0 is the device and
// receiver 1, address 1 receiver 2. It keeps its configuration, channel memory with flags, group
// headers, channel names and expanders, preset names, receiver names and settings, tuned
// group/channel and status; a write answers with what is then held, as a read does. Preset save and
// load are not played.
using System;
using System.Collections.Generic;
using System.Text;
using Norberio.DevComm;
using SeldeVo;

namespace DeviceStandIn
{
    class Mcr42 : WbNode
    {
        const int RX_NUM = 2, GR_COUNT = 40, CH_COUNT = 60, PRESET_NUM = 3;
        const int MIN_MHZ = 470, MAX_MHZ = 790, PLL_STEP_HZ = 25000;
        const byte COM_SUPPLY = 5;    // MCR42Device.Base
        // Expanders enabled on this device (PIL_G9, SONY_C and GEN are not).
        static readonly byte[] NR_CODES = Array.ConvertAll(new[] { WDevice.NR.MU_36, WDevice.NR.MU_38, WDevice.NR.MU_40,
            WDevice.NR.MU_42, WDevice.NR.MU_28, WDevice.NR.MU_30, WDevice.NR.MU_36HI, WDevice.NR.PIL_G7 }, nr => (byte)nr);

        readonly byte[] _nrEnum = new byte[33];                 // sub-command 0, then one bit per NR code
        readonly byte[][] _grHeader = new byte[GR_COUNT][];     // group, flags, name (8), description (32)
        readonly byte[,][] _ch = new byte[GR_COUNT, CH_COUNT][];  // group, channel, flags, frequency (3, in 250 Hz)
        readonly byte[][] _chName = new byte[CH_COUNT][];       // 0, channel, name (8), expander
        readonly byte[][] _presetName = new byte[PRESET_NUM][]; // 2, index, name (12)
        readonly Dictionary<WBMsg.CMD, byte[]> _dev;            // device settings
        readonly Dictionary<WBMsg.CMD, byte[]>[] _rx = new Dictionary<WBMsg.CMD, byte[]>[RX_NUM];    // receiver settings
        readonly byte[][] _tuned = new byte[RX_NUM][];          // group, channel

        public Mcr42()
            : base("MCR42", 'A', 1, 2, "MC012345", new Version(3, 1, 0), new Version(1, 2, 0),
                WDevice.NodeType.Receiver, WDevice.Processor.TI_MSP430F543X)
        {
            foreach (byte nr in NR_CODES) _nrEnum[1 + nr / 8] |= (byte)(1 << (nr % 8));

            InitChMem(_grHeader, _ch, MIN_MHZ);

            for (int ch = 0; ch < CH_COUNT; ch++)
            {
                _chName[ch] = new byte[11];
                _chName[ch][1] = (byte)ch;
                Encoding.ASCII.GetBytes(string.Format("CH{0:D2}", ch + 1).PadRight(8), 0, 8, _chName[ch], 2);
                _chName[ch][10] = NR_CODES[ch % NR_CODES.Length];
            }

            for (int i = 0; i < PRESET_NUM; i++)
            {
                _presetName[i] = new byte[14];
                _presetName[i][0] = 2;
                _presetName[i][1] = (byte)i;
                Encoding.ASCII.GetBytes("Preset " + (i + 1), 0, 8, _presetName[i], 2);
            }

            _dev = new Dictionary<WBMsg.CMD, byte[]>
            {
                { WBMsg.CMD.CONFIG, new byte[] { RX_NUM, GR_COUNT, CH_COUNT, COM_SUPPLY } },
                { WBMsg.CMD.RXPWR, new byte[] { 0x03 } },           // both receivers on
                { WBMsg.CMD.DISPLAY, new byte[] { 8, 10 } },        // contrast, timeout
                { WBMsg.CMD.HPCONFIG, new byte[] { 0xF6, 0, 0 } },  // volume, receiver, signal
                { WBMsg.CMD.LINE_MODE, new byte[] { 1 } },          // analog
            };

            byte[] rxConfig = new byte[6];    // min MHz, max MHz, PLL step Hz (Int16 each)
            BitConverter.GetBytes((short)MIN_MHZ).CopyTo(rxConfig, 0);
            BitConverter.GetBytes((short)MAX_MHZ).CopyTo(rxConfig, 2);
            BitConverter.GetBytes((short)PLL_STEP_HZ).CopyTo(rxConfig, 4);

            for (int rx = 0; rx < RX_NUM; rx++)
            {
                _rx[rx] = new Dictionary<WBMsg.CMD, byte[]>
                {
                    { WBMsg.CMD.NAME, Encoding.ASCII.GetBytes("Receiver " + (rx + 1)) },
                    { WBMsg.CMD.RXCONFIG, (byte[])rxConfig.Clone() },
                    { WBMsg.CMD.NRSYSTEM, new byte[] { 2, NR_CODES[0] } },     // sub-command 2, selected NR
                    { WBMsg.CMD.SQUELCH, new byte[] { 4 } },
                    { WBMsg.CMD.PILOT_TONE, new byte[] { 0, 0, 0 } },           // tone squelch mode, 2 option bytes
                    { WBMsg.CMD.SIG_INVERSION, new byte[] { 0 } },
                    { WBMsg.CMD.COM_LEVEL, new byte[] { 0 } },
                    { WBMsg.CMD.LINE_LEVEL, new byte[] { 0 } },
                    { WBMsg.CMD.AES3_LEVEL, new byte[] { 0xEC } },
                    { WBMsg.CMD.CAL_TONE, new byte[] { 0 } },
                };
                _tuned[rx] = new byte[] { 0, (byte)rx };
            }
        }

        protected override bool HasAddress(byte ad)
        {
            return ad < RX_NUM;
        }

        /// <summary>
        /// Fills a channel memory as a new device holds it: groups GROUP01.., visible and unlocked,
        /// channels from minMhz up, frequencies little-endian or, for bigEndian, most significant
        /// byte first. Mpr30 and Mtk952 share it.
        /// </summary>
        internal static void InitChMem(byte[][] grHeader, byte[,][] chMem, int minMhz, bool bigEndian = false)
        {
            for (int gr = 0; gr < grHeader.Length; gr++)
            {
                grHeader[gr] = new byte[42];
                grHeader[gr][0] = (byte)gr;
                grHeader[gr][1] = 0x03;    // flags clear when set: bit 0 hidden, bit 1 locked
                Encoding.ASCII.GetBytes(string.Format("GROUP{0:D2}", gr + 1).PadRight(8), 0, 8, grHeader[gr], 2);

                for (int ch = 0; ch < chMem.GetLength(1); ch++)
                {
                    int f = (minMhz * 1000 + gr * 5000 + ch * 75) * 4;    // kHz to 250 Hz units
                    chMem[gr, ch] = new byte[] { (byte)gr, (byte)ch, 0x03, (byte)f, (byte)(f >> 8), (byte)(f >> 16) };
                    if (bigEndian) Array.Reverse(chMem[gr, ch], 3, 3);
                }
            }
        }

        /// <summary>
        /// MEMGROUP or MEMCHANNEL as SeldeVo.ChMemWrRd reads and writes them: a payload past the
        /// group (and channel) is a write, held and answered as a read is. Mpr30 and Mtk952 share it.
        /// </summary>
        internal static WBMsg AnswerChMem(WBMsg req, byte[][] grHeader, byte[,][] chMem)
        {
            byte[] p = req.Payload;

            if (req.Command == WBMsg.CMD.MEMGROUP)
            {
                if (p.Length > 1) grHeader[p[0]] = Padded(p, 42);
                return Reply(req, grHeader[p[0]]);
            }

            byte[] channel = chMem[p[0], p[1]];
            if (p.Length > 2) Array.Copy(p, 2, channel, 2, 4);
            return Reply(req, channel);
        }

        protected override WBMsg AnswerApp(WBMsg req)
        {
            byte[] p = req.Payload;
            int rx = req.Header.Dest;

            switch (req.Command)
            {
                case WBMsg.CMD.MEMGROUP:
                case WBMsg.CMD.MEMCHANNEL:
                    return AnswerChMem(req, _grHeader, _ch);

                case WBMsg.CMD.CH_MEM2:
                    if (p[0] != 0) break;
                    byte[] name = _chName[p[1]];
                    if (p.Length > 2)
                    {
                        if (Array.IndexOf(NR_CODES, p[10]) < 0) return Error(req, WBMsg.RespCode.INVALID_PARAM);
                        Array.Copy(p, 2, name, 2, 9);
                    }
                    return Reply(req, name);

                case WBMsg.CMD.PRESET:
                    if (p[0] != 2) return Error(req, WBMsg.RespCode.NOT_SUPPORTED);
                    if (p.Length > 2) _presetName[p[1]] = Padded(p, 14);
                    return Reply(req, _presetName[p[1]]);

                case WBMsg.CMD.NRSYSTEM:
                    if (p[0] == 0) return Reply(req, _nrEnum);
                    if (p[0] != 2) break;
                    if (p.Length > 1 && Array.IndexOf(NR_CODES, p[1]) < 0) return Error(req, WBMsg.RespCode.INVALID_PARAM);
                    return Setting(req, _rx[rx]);

                case WBMsg.CMD.TUNECHANNEL:
                    if (p.Length > 0) _tuned[rx] = new byte[] { _ch[p[0], p[1]][0], p[1] };    // indexing refuses a channel past the memory
                    byte[] tuned = _ch[_tuned[rx][0], _tuned[rx][1]];
                    return Reply(req, new byte[] { tuned[0], tuned[1], tuned[3], tuned[4], tuned[5] });

                case WBMsg.CMD.STATUS:
                    // Bit 2 of byte 0: PLL locked, when the tuned frequency lies in range and on the step.
                    byte[] t = _ch[_tuned[rx][0], _tuned[rx][1]];
                    long hz = ((t[5] << 16) + (t[4] << 8) + t[3]) * 250L;
                    bool locked = hz >= MIN_MHZ * 1000000L && hz <= MAX_MHZ * 1000000L && hz % PLL_STEP_HZ == 0;
                    return Reply(req, new byte[] { (byte)(locked ? 0x04 : 0x00), 0, 0, 0, 0, 0 });

                case WBMsg.CMD.NAME:
                    if (p.Length > 12) break;
                    if (p.Length > 0) _rx[rx][WBMsg.CMD.NAME] = p;
                    return Reply(req, _rx[rx][WBMsg.CMD.NAME]);

                default:
                    if (_dev.ContainsKey(req.Command)) return Setting(req, _dev);
                    if (_rx[rx].ContainsKey(req.Command)) return Setting(req, _rx[rx]);
                    return Error(req, WBMsg.RespCode.UNKNOWN_CMD);
            }
            return Error(req, WBMsg.RespCode.INVALID_PARAM);
        }

        /// <summary>
        /// What was written, zero-padded to the size a read answers with.
        /// </summary>
        static byte[] Padded(byte[] p, int size)
        {
            byte[] b = new byte[size];
            Array.Copy(p, b, p.Length);
            return b;
        }

        /// <summary>
        /// A setting read whole: a write (a non-empty payload) overwrites it from its first byte.
        /// </summary>
        static WBMsg Setting(WBMsg req, Dictionary<WBMsg.CMD, byte[]> settings)
        {
            Array.Copy(req.Payload, settings[req.Command], req.PayloadSize);
            return Reply(req, settings[req.Command]);
        }
    }
}

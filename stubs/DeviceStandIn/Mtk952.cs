// Stands in for an MTK952 rack transmitter (read by SeldeVo.MTK952.MTK952 through CommMgr Ethernet
// and NETv2Sender, reached over Netv2Tcp): identity, OPEN/CLOSE and the bootloader with its flash
// memory through WbNode, with bootloader addresses and sizes big-endian as MTK952 sets them,
// VERSIONS, and channel memory of 40 groups x 60 channels (MEMGROUP, MEMCHANNEL as SeldeVo.ChMemWrRd
// reads and writes them, frequencies big-endian), held and read back as Mcr42 and Mpr30 hold theirs.
using System;
using Norberio.DevComm;
using SeldeVo;

namespace DeviceStandIn
{
    class Mtk952 : WbNode
    {
        static readonly Version APP_VER = new Version(2, 4, 0);
        static readonly Version PROD_VER = new Version(1, 4, 2), DSP_VER = new Version(1, 0, 3);
        const int GR_COUNT = 40, CH_COUNT = 60;    // SeldeVo.MTK952.MTK952's counts

        readonly byte[][] _grHeader = new byte[GR_COUNT][];       // group, flags, name (8), description (32)
        readonly byte[,][] _ch = new byte[GR_COUNT, CH_COUNT][];    // group, channel, flags, frequency (3, in 250 Hz)

        public Mtk952()
            : base("MTK952", 'A', 1, 0, "MT900001", APP_VER, new Version(1, 1, 0),
                WDevice.NodeType.Transmitter, WDevice.Processor.Freescale_HC12A)
        {
            BigEndian = true;
            Mcr42.InitChMem(_grHeader, _ch, 470, BigEndian);
        }

        protected override WBMsg AnswerApp(WBMsg req)
        {
            if (req.Command == WBMsg.CMD.VERSIONS) return Reply(req, VersionGroups(PROD_VER, APP_VER, DSP_VER));
            if (req.Command == WBMsg.CMD.MEMGROUP || req.Command == WBMsg.CMD.MEMCHANNEL) return Mcr42.AnswerChMem(req, _grHeader, _ch);
            return Error(req, WBMsg.RespCode.UNKNOWN_CMD);
        }

        /// <summary>
        /// Versions as the devices' version replies carry them: 4 bytes each, build, minor, major, 0.
        /// </summary>
        internal static byte[] VersionGroups(params Version[] versions)
        {
            byte[] p = new byte[4 * versions.Length];
            for (int i = 0; i < versions.Length; i++)
            {
                p[4 * i] = (byte)versions[i].Build;
                p[4 * i + 1] = (byte)versions[i].Minor;
                p[4 * i + 2] = (byte)versions[i].Major;
            }
            return p;
        }
    }
}

// Stands in for an MTK952 rack transmitter (read by SeldeVo.MTK952.MTK952 through CommMgr Ethernet
// and NETv2Sender, reached over Netv2Tcp): identity, OPEN/CLOSE and the bootloader with its flash
// memory through WbNode, with bootloader addresses and sizes big-endian as MTK952 sets them, and
// VERSIONS.
using System;
using Norberio.DevComm;
using SeldeVo;

namespace DeviceStandIn
{
    class Mtk952 : WbNode
    {
        static readonly Version APP_VER = new Version(2, 4, 0);
        static readonly Version PROD_VER = new Version(1, 4, 2), DSP_VER = new Version(1, 0, 3);

        public Mtk952()
            : base("MTK952", 'A', 1, 0, "MT900001", APP_VER, new Version(1, 1, 0),
                WDevice.NodeType.Transmitter, WDevice.Processor.Freescale_HC12A)
        {
            BigEndian = true;
        }

        protected override WBMsg AnswerApp(WBMsg req)
        {
            if (req.Command == WBMsg.CMD.VERSIONS) return Reply(req, VersionGroups(PROD_VER, APP_VER, DSP_VER));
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

// Stands in for a UPKmini IR interface (SeldeVo.UPKmini.UPKmini through CommMgr Ethernet and
// NETv2Sender, reached over Netv2Tcp) with a node behind it: identity and the bootloader with its
// flash through WbNode, CMD_VERSION, and CMD_ACT_OR_BYME, whose sub-command 5 reads or writes the IR
// timeout (ms, little-endian) and sub-command 6 relays the WBMsg inside to the node and returns the
// node's answer inside; a message inside that fails its checksum is answered INVALID_CRC, one that
// no node answers TIMEOUT.
using System;
using Norberio.DevComm;
using SeldeVo;

namespace DeviceStandIn
{
    class UpkMini : WbNode
    {
        const byte IR_TIMEOUT = 5, RELAY = 6;    // sub-commands of CMD_ACT_OR_BYME
        static readonly Version PROD_VER = new Version(2, 1, 0), MICRO_VER = new Version(1, 3, 0);

        readonly WbNode _node;
        ushort _irTimeout = 500;

        public UpkMini(WbNode node)
            : base("UPKmini", 'A', 1, 0, "UM000001", PROD_VER, new Version(1, 0, 2),
                WDevice.NodeType.Generic, WDevice.Processor.TI_MSP430FX5XX)
        {
            _node = node;
        }

        protected override WBMsg AnswerApp(WBMsg req)
        {
            byte[] p = req.Payload;

            switch (req.Command)
            {
                case WBMsg.CMD.CMD_VERSION:
                    return Reply(req, Mtk952.VersionGroups(PROD_VER, MICRO_VER));

                case WBMsg.CMD.CMD_ACT_OR_BYME:
                    if (p[0] == IR_TIMEOUT)
                    {
                        if (p.Length > 1) _irTimeout = (ushort)(p[1] | p[2] << 8);
                        return Reply(req, new byte[] { p[0], (byte)_irTimeout, (byte)(_irTimeout >> 8) });
                    }
                    if (p[0] != RELAY) break;

                    byte[] inner = new byte[p.Length - 1];
                    Array.Copy(p, 1, inner, 0, inner.Length);
                    WBMsg msg = WBMsg.CreateFromStream(inner, inner.Length);
                    if (msg == null) return Error(req, WBMsg.RespCode.INVALID_CRC);

                    WBMsg answer = _node.Answer(msg);
                    if (answer == null) return Error(req, WBMsg.RespCode.TIMEOUT);

                    byte[] relayed = new byte[1 + answer.Size];
                    relayed[0] = RELAY;
                    Array.Copy(answer.Data, 0, relayed, 1, answer.Size);
                    return Reply(req, relayed);

                default:
                    return Error(req, WBMsg.RespCode.UNKNOWN_CMD);
            }
            return Error(req, WBMsg.RespCode.INVALID_PARAM);
        }
    }
}

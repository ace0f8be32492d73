// Stands in for what every device on the WB link shares (read by SeldeVo.WDevice and
// Netv2FwUpgrader): identity (ID, SERIAL, WHO, APPVER, BOOTVER), OPEN/CLOSE, and the bootloader
// (command BOOTLOADER: reset into the application or the bootloader, processor query, and erase,
// write and read of the flash memory it keeps, answered only while the bootloader runs). A device
// role derives from it and answers its application commands in AnswerApp.
using System;
using System.Collections.Generic;
using System.Text;
using Norberio.DevComm;
using SeldeVo;

namespace DeviceStandIn
{
    abstract class WbNode
    {
        readonly byte[] _id;        // model (7), option, HW class, HW revision
        readonly byte[] _serial;    // 10 characters
        readonly byte[] _appVer;    // major, minor, build
        readonly byte[] _bootVer;
        readonly WDevice.NodeType _nodeType;
        readonly WDevice.Processor _processor;
        readonly Dictionary<int, byte> _flash = new Dictionary<int, byte>();    // bytes not held read 0xFF (erased)
        bool _bootloader;
        protected bool BigEndian;   // bootloader addresses and sizes most significant byte first

        protected WbNode(string model, char option, byte hwClass, byte hwRev, string serial, Version appVer, Version bootVer,
            WDevice.NodeType nodeType, WDevice.Processor processor)
        {
            _id = Encoding.ASCII.GetBytes(model.PadRight(7) + option + "  ");
            _id[8] = hwClass;
            _id[9] = hwRev;
            _serial = Encoding.ASCII.GetBytes(serial.PadRight(10));
            _appVer = new byte[] { (byte)appVer.Major, (byte)appVer.Minor, (byte)appVer.Build };
            _bootVer = new byte[] { (byte)bootVer.Major, (byte)bootVer.Minor, (byte)bootVer.Build };
            _nodeType = nodeType;
            _processor = processor;
        }

        /// <summary>
        /// The answer to a request, or null when no node has the address it is sent to.
        /// </summary>
        public WBMsg Answer(WBMsg req)
        {
            if (!HasAddress(req.Header.Dest)) return null;

            try
            {
                switch (req.Command)
                {
                    case WBMsg.CMD.ID: return Reply(req, _id);
                    case WBMsg.CMD.SERIAL: return Reply(req, _serial);
                    // Bit 0: bootloader supported, bit 1: bootloader running.
                    case WBMsg.CMD.WHO: return Reply(req, new byte[] { (byte)_nodeType, (byte)(_bootloader ? 0x03 : 0x01) });
                    case WBMsg.CMD.APPVER: return Reply(req, _appVer);
                    case WBMsg.CMD.BOOTVER: return Reply(req, _bootVer);
                    case WBMsg.CMD.OPEN: return Reply(req, new byte[] { 0x00 });   // bit 0 clear: opened
                    case WBMsg.CMD.CLOSE: return Reply(req, new byte[0]);
                    case WBMsg.CMD.BOOTLOADER: return Bootloader(req);
                }
                return _bootloader ? Error(req, WBMsg.RespCode.UNKNOWN_CMD) : AnswerApp(req);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException)
            {
                // A payload too short or too long, or an index past the device's memory.
                return Error(req, WBMsg.RespCode.INVALID_PARAM);
            }
        }

        protected virtual bool HasAddress(byte ad)
        {
            return ad == 0;
        }

        protected abstract WBMsg AnswerApp(WBMsg req);

        /// <summary>
        /// Payload: sub-command, then for erase address (4) and size (4), for read address (4) and
        /// size (1), for write address (4), size (1) and data; multi-byte values little-endian, or
        /// big-endian when BigEndian is set.
        /// </summary>
        WBMsg Bootloader(WBMsg req)
        {
            byte[] p = req.Payload;
            WDevice.BL_SUB_CMD sub = (WDevice.BL_SUB_CMD)p[0];

            if (sub == WDevice.BL_SUB_CMD.RESET)
            {
                _bootloader = p[1] == 0x01;
                return Reply(req, p);
            }
            if (sub == WDevice.BL_SUB_CMD.MICRO) return Reply(req, new byte[] { p[0], (byte)_processor });
            if (!_bootloader) return Error(req, WBMsg.RespCode.NOT_SUPPORTED);

            int ad = ToInt32(p, 1);
            switch (sub)
            {
                case WDevice.BL_SUB_CMD.ERASE:
                    for (int i = 0, size = ToInt32(p, 5); i < size; i++) _flash.Remove(ad + i);
                    return Reply(req, new byte[] { p[0] });
                case WDevice.BL_SUB_CMD.WRITE:
                    // Flash bits only go from 1 to 0; erasing sets them back.
                    for (int i = 0; i < p[5]; i++) _flash[ad + i] = (byte)(Flash(ad + i) & p[6 + i]);
                    return Reply(req, new byte[] { p[0] });
                case WDevice.BL_SUB_CMD.READ:
                    byte[] data = new byte[1 + p[5]];
                    data[0] = p[0];
                    for (int i = 0; i < p[5]; i++) data[1 + i] = Flash(ad + i);
                    return Reply(req, data);
            }
            return Error(req, WBMsg.RespCode.INVALID_PARAM);
        }

        byte Flash(int ad)
        {
            byte b;
            return _flash.TryGetValue(ad, out b) ? b : (byte)0xFF;
        }

        int ToInt32(byte[] p, int i)
        {
            return BigEndian ? (p[i] << 24) | (p[i + 1] << 16) | (p[i + 2] << 8) | p[i + 3] : BitConverter.ToInt32(p, i);
        }

        protected static WBMsg Reply(WBMsg req, byte[] payload)
        {
            return Reply(req, payload, WBMsg.RespCode.OK);
        }

        /// <summary>
        /// An error answer carries the request's sub-command byte, if any, as MCR42Device reads it.
        /// </summary>
        protected static WBMsg Error(WBMsg req, WBMsg.RespCode code)
        {
            return Reply(req, req.PayloadSize > 0 ? new byte[] { req.Payload[0] } : new byte[0], code);
        }

        static WBMsg Reply(WBMsg req, byte[] payload, WBMsg.RespCode code)
        {
            WBMsgHeader h = new WBMsgHeader(req.Header.Dest, req.Header.Source, req.Header.Token, (byte)payload.Length, (byte)code);
            return new WBMsg(h, req.Command, payload);
        }
    }
}

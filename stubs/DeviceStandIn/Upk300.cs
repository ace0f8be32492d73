// Stands in for the UPK300 USB IR interface (SeldeVo.UPK300.UPK300Device over CommMgr USB): answers
// ID, IR timeout read/write and IR, which relays the WBMsg inside to the node behind it and returns
// its answer. Each UDP datagram from stubs/SiUSBXp.c is one USB transfer: a request 55 cmd ... 04,
// answered by one datagram 55 cmd ... 06 (ACK), or 55 cmd 15 when the IR message got no answer.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Norberio.DevComm;
using SeldeVo.UPK300;

namespace DeviceStandIn
{
    class Upk300
    {
        // Model (7), HW option, HW revision (2), FW version (3), FW option, DHW revision, build.
        const string ID = "UPK300 A011.3A10";

        readonly UdpClient _udp;
        readonly WbNode _node;
        byte _irTimeout = 5;    // in 100 ms steps

        public Upk300(int port, WbNode node)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            _node = node;
        }

        public void Run()
        {
            Console.WriteLine("upk300: UDP 127.0.0.1:{0}", ((IPEndPoint)_udp.Client.LocalEndPoint).Port);

            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    byte[] req = _udp.Receive(ref from);
                    Msg reply = Answer(req);
                    _udp.Send(reply.Data, reply.Data.Length, from);
                }
                catch (SocketException e)
                {
                    Console.Error.WriteLine("upk300: " + e.Message);
                }
            }
        }

        Msg Answer(byte[] req)
        {
            byte cmd = req.Length > 1 ? req[1] : (byte)0;

            switch ((UPK300Device.CMD)cmd)
            {
                case UPK300Device.CMD.ID:
                    return Reply(cmd, Encoding.ASCII.GetBytes(ID), Upk300Pkt.ACK);
                case UPK300Device.CMD.IRSPEED_R:
                    return Reply(cmd, new byte[] { _irTimeout }, Upk300Pkt.ACK);
                case UPK300Device.CMD.IRSPEED_W:
                    _irTimeout = req[2];
                    return Reply(cmd, null, Upk300Pkt.ACK);
                case UPK300Device.CMD.IR:
                    WBMsg msg = Upk300Pkt.Decode(req, req.Length);
                    WBMsg answer = msg != null ? _node.Answer(msg) : null;
                    if (answer != null)
                    {
                        Upk300Pkt pkt = Upk300Pkt.Encode(answer);
                        pkt.Data[pkt.Data.Length - 1] = Upk300Pkt.ACK;
                        return pkt;
                    }
                    break;
            }
            return Reply(cmd, null, Upk300Pkt.TIMEOUT);
        }

        static Upk300Pkt Reply(byte cmd, byte[] payload, byte end)
        {
            Upk300Pkt pkt = Upk300Pkt.Create(cmd, payload);
            pkt.Data[pkt.Data.Length - 1] = end;
            return pkt;
        }
    }
}

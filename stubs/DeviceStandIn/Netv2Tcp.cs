// Stands in for the Ethernet link of a NETv2 device (Norberio.DevComm.CommMgr Ethernet: TCP to
// IP:IpPort, NETv2Pkt frames): listens on 127.0.0.1, decodes the WBMsg requests of each connection
// in order and sends each answer of its node back as one NETv2Pkt frame. A request to an address
// no node has gets no answer, as on the device's network.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Norberio.DevComm;

namespace DeviceStandIn
{
    class Netv2Tcp
    {
        readonly string _name;
        readonly TcpListener _listener;
        readonly WbNode _node;

        public Netv2Tcp(string name, int port, WbNode node)
        {
            _name = name;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _node = node;
        }

        public void Run()
        {
            _listener.Start();
            Console.WriteLine("{0}: TCP 127.0.0.1:{1}", _name, ((IPEndPoint)_listener.LocalEndpoint).Port);

            while (true)
            {
                Socket client = _listener.AcceptSocket();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// One connection: the node's state is shared by all, so requests are answered one at a time.
        /// </summary>
        void Serve(Socket client)
        {
            NETv2Pkt decoder = new NETv2Pkt();    // keeps a frame split across reads
            byte[] buffer = new byte[256];

            try
            {
                using (client)
                {
                    client.NoDelay = true;
                    int read;
                    while ((read = client.Receive(buffer)) > 0)
                    {
                        for (int start = 0; start < read; )
                        {
                            WBMsg req = decoder.Decode(buffer, read, ref start);
                            if (req == null) continue;

                            WBMsg answer;
                            lock (_node) answer = _node.Answer(req);
                            if (answer == null) continue;

                            NETv2Pkt reply = NETv2Pkt.Encode(answer);
                            client.Send(reply.Data, reply.Size, SocketFlags.None);
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine(_name + ": " + e.Message);
            }
        }
    }
}

// Device stand-in: plays on 127.0.0.1 the devices the project's programs talk to, so that they run
// without hardware. One role per device link, each in its own thread:
//   upk300  port from SIUSBXP_PORT (default 47300), UDP: the UPK300 USB IR interface with an MCR42
//           behind it, reached through stubs/SiUSBXp.c (Upk300.cs, Mcr42.cs, WbNode.cs).
//   mtk952  port from MTK952_PORT (default 10001), TCP: an MTK952 rack transmitter (Mtk952.cs, Netv2Tcp.cs).
//   upkmini port from UPKMINI_PORT (default 10002), TCP: a UPKmini IR interface with an MCR42 behind it (UpkMini.cs).
//   mpr30   port from MPR30_PORT (default 10003), TCP: an MPR30 (Mpr30.cs).
// Usage: mono DeviceStandIn.exe [role[=port] ...]. Without arguments every role runs; a port given
// as argument wins over the role's environment variable, which wins over its default.
using System;
using System.Collections.Generic;
using System.Threading;

namespace DeviceStandIn
{
    static class Program
    {
        class Role
        {
            public string Name;
            public string PortVar;
            public int DefaultPort;
            public Action<int> Run;
        }

        static readonly Role[] Roles =
        {
            new Role { Name = "upk300", PortVar = "SIUSBXP_PORT", DefaultPort = 47300, Run = port => new Upk300(port, new Mcr42()).Run() },
            new Role { Name = "mtk952", PortVar = "MTK952_PORT", DefaultPort = 10001, Run = port => new Netv2Tcp("mtk952", port, new Mtk952()).Run() },
            new Role { Name = "upkmini", PortVar = "UPKMINI_PORT", DefaultPort = 10002, Run = port => new Netv2Tcp("upkmini", port, new UpkMini(new Mcr42())).Run() },
            new Role { Name = "mpr30", PortVar = "MPR30_PORT", DefaultPort = 10003, Run = port => new Netv2Tcp("mpr30", port, new Mpr30()).Run() },
        };

        static int Main(string[] args)
        {
            List<Thread> threads = new List<Thread>();

            foreach (Role role in Roles)
            {
                string port = Environment.GetEnvironmentVariable(role.PortVar);
                bool run = args.Length == 0;

                foreach (string arg in args)
                {
                    string[] parts = arg.Split('=');
                    if (parts[0] == role.Name)
                    {
                        run = true;
                        if (parts.Length > 1) port = parts[1];
                    }
                }

                if (run)
                {
                    int p = string.IsNullOrEmpty(port) ? role.DefaultPort : int.Parse(port);
                    Thread t = new Thread(() => role.Run(p));
                    t.Start();
                    threads.Add(t);
                }
            }

            if (threads.Count == 0)
            {
                Console.Error.WriteLine("Unknown role; roles: " + string.Join(", ", Array.ConvertAll(Roles, r => r.Name)));
                return 1;
            }

            foreach (Thread t in threads) t.Join();
            return 0;
        }
    }
}

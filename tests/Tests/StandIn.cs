/*
 * Starts DeviceStandIn.exe under mono as a child process for one role, with a loopback port from
 * FreePort, and blocks until the child prints its first line. For UDP the port also goes into the
 * SIUSBXP_PORT environment variable, which this process and any process it later starts inherit.
 * Dispose kills the child if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>
    /// Runs one role of the device stand-in (stubs/DeviceStandIn) on a free loopback port for a test.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly Process _process;
        public int Port { get; private set; }

        public StandIn(string role, bool udp = false)
        {
            Port = FreePort(udp);
            if (udp) Environment.SetEnvironmentVariable("SIUSBXP_PORT", Port.ToString());
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceStandIn.exe");
            _process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1}={2}", exe, role, Port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The role prints one line once it listens.
            _process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the socket is closed again so the
        /// child can bind that port.
        /// </summary>
        static int FreePort(bool udp)
        {
            if (udp)
            {
                using (UdpClient u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                    return ((IPEndPoint)u.Client.LocalEndPoint).Port;
            }
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.Dispose();
        }
    }
}

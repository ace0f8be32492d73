using System;
using System.Collections.Generic;
using System.Management;

namespace Norberio.DevComm
{
	/// <summary>
	/// A serial port as Windows lists it: its number and its device description.
	/// </summary>
	public class COMPortInfo
	{
		public string Description { get; private set; }
		public Int16 COM { get; private set; }

		/// <summary>
		/// Lists the Plug and Play devices whose WMI name ends in "(COMn)", such as
		/// "USB Serial Port (COM3)". WMI errors are not caught.
		/// </summary>
		public static List<COMPortInfo> GetCOMPortsInfo()
		{
			List<COMPortInfo> ports = new List<COMPortInfo>();

			ConnectionOptions options = ProcessConnection.ProcessConnectionOptions();
			ManagementScope scope = ProcessConnection.ConnectionScope(Environment.MachineName, options, @"\root\CIMV2");
			ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'");

			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
			{
				foreach (ManagementObject obj in searcher.Get())
				{
					string name = (string)obj["Name"];
					int i = name.LastIndexOf("(COM");
					Int16 com;
					if (Int16.TryParse(name.Substring(i + 4).TrimEnd(')'), out com))
					{
						ports.Add(new COMPortInfo { Description = name, COM = com });
					}
				}
			}

			return ports;
		}
	}
}

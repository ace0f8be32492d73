using System.Management;

namespace Norberio.DevComm
{
	/// <summary>
	/// Help class to connect to WMI
	/// </summary>
	class ProcessConnection
	{
		/// <summary>
		/// Management connection options
		/// </summary>
		/// <returns>Connection Options</returns>
		public static ConnectionOptions ProcessConnectionOptions()
		{
			ConnectionOptions options = new ConnectionOptions();

			// Impersonation with privileges enabled lets WMI queries run as the calling user.
			options.Impersonation = ImpersonationLevel.Impersonate;
			options.Authentication = AuthenticationLevel.Default;
			options.EnablePrivileges = true;

			return options;
		}
 
		/// <summary>
		/// Management connection scope
		/// </summary>
		/// <param name="machineName">Machine neame</param>
		/// <param name="options">Connection options</param>
		/// <param name="path">Path tree to WMI</param>
		/// <returns>Management scope</returns>
		public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
		{
			ManagementScope connectScope = new ManagementScope();
			// Builds a path such as \\machine\root\cimv2; path must start with a backslash.
			connectScope.Path = new ManagementPath("\\\\" + machineName + path);
			connectScope.Options = options;
			// Connects at once, so a bad machine name or access error throws here.
			connectScope.Connect();
			return connectScope;
		}
	}
}

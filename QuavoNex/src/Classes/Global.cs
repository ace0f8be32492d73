/*
 * Shared application constants: LED states, a megahertz factor, and a message-box title taken from
 * the executing assembly's name.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Reflection;

namespace QuavoNex.Classes
{
	public class Global
	{
		public enum Led
		{
			OFF = 0,
			Red,
			Green,
		}

		public const double ONE_MHZ = 1000000.0;

		public static string MSG_BOX_TITLE = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
	}
}

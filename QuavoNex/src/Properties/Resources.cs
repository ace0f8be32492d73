using System.Drawing;
using System.Resources;

namespace QuavoNex.Properties
{
	/// <summary>
	/// Images shared by the forms, kept in Resources.resx.
	/// </summary>
	internal class Resources
	{
		private static ResourceManager _resourceMan;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (_resourceMan == null)
				{
					// The name must match the embedded resource's root name, namespace included.
					_resourceMan = new ResourceManager("QuavoNex.Properties.Resources", typeof(Resources).Assembly);
				}
				return _resourceMan;
			}
		}

		internal static Bitmap RdChMem
		{
			// GetObject gives null for a missing name, so these return null.
			get { return (Bitmap)ResourceManager.GetObject("RdChMem"); }
		}

		internal static Bitmap WrChMem
		{
			get { return (Bitmap)ResourceManager.GetObject("WrChMem"); }
		}

		internal static Bitmap ChMemView
		{
			get { return (Bitmap)ResourceManager.GetObject("ChMemView"); }
		}
	}
}

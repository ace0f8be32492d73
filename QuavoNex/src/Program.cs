using System;
using System.Windows.Forms;

using QuavoNex.Forms;

namespace QuavoNex
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			// Must be called before the first window is created, or it throws.
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}

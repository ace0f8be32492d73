using System.Windows.Forms;

namespace QuavoNex.Components
{
	/// <summary>
	/// The channel memory grid.
	/// </summary>
	public class MyDataGridView : DataGridView
	{
	}
}

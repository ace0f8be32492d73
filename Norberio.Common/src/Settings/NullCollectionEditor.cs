/*
 * UI type editor whose None edit style gives a property grid no button or dropdown for the
 * property, hidden from IntelliSense and browsing.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Norberio.Common.Settings
{
	[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
	public class NullCollectionEditor: UITypeEditor
	{
		public NullCollectionEditor()
		{
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
	}
}

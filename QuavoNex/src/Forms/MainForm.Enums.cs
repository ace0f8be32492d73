/*
 * Private enums of the main form: the operation in progress, which channel memory source is shown,
 * the connected device type, and the grid context-menu edit action.
 */
using System.Windows.Forms;

namespace QuavoNex.Forms
{
	public partial class MainForm : Form
	{
		enum Status
		{
			Idle,
			ReadingWdf,
			WritingWdf,
			ReadingDevChMem,
			WritingDevChMem,
			ReadingDevChNameExpMem,
			WritingDevChNameExpMem,
			ReadingDevCells,
			WritingDevCells,
			Upgrading,
			Closing,
		}

		enum ChMemView
		{
			None,
			Wdf,
			Device
		}

		enum ConnDev
		{
			None,
			UPK300,
			UPKmini
		}

		enum GridContextMenu
		{
			None,
			EditCh,
			EditNameExp,
			EditGr,
			EditAllGr
		}
	}
}

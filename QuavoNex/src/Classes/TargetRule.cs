/*
 * Holds one rule for target devices. The rule has a model name and options, allowed and denied
 * serial numbers (as single values and as ranges), hardware revisions and warning messages.
 */
using System.Collections.Specialized;
using System.Collections;


namespace QuavoNex.Classes
{
	public class TargetRule 
	{
		private string _model;
		private StringCollection _scOptions;
		private StringCollection _scSerialAllowed;
		private StringCollection _scSerialDenied;
		private ArrayList _alSerialRangeAllowed;
		private ArrayList _alSerialRangeDenied;
		private StringCollection _scHwRev;
		private StringCollection _scWarningMsg;

		/// <summary>
		/// No argument is checked, so any collection may be null, and its getter then returns null.
		/// The collections are stored by reference, not copied.
		/// </summary>
		public TargetRule(string model, StringCollection scOptions, StringCollection scSerialAllowed, StringCollection scSerialDenied,
			ArrayList alSerialRangeAllowed, ArrayList alSerialRangeDenied, StringCollection scHwRev, StringCollection scWarningMsg) 
		{
			_model = model;
			_scOptions = scOptions;
			_scSerialAllowed = scSerialAllowed;
			_scSerialDenied = scSerialDenied;
			_alSerialRangeAllowed = alSerialRangeAllowed;
			_alSerialRangeDenied = alSerialRangeDenied;
			_scHwRev = scHwRev;
			_scWarningMsg = scWarningMsg;
		}
		//----------------------------------------------------------------


		public string Model
		{
			get { return _model; }
		}

		public StringCollection Options
		{
			// Each getter returns the stored object itself, so changes made through it, or by the
			// caller that built the rule, are seen by every holder of this rule.
			get { return _scOptions; }
		}

		/// <summary>
		/// Возвращает разрешённые серийные номера
		/// </summary>
		public StringCollection SerialAllowed
		{
			get { return _scSerialAllowed; }
		}

		/// <summary>
		/// Возвращает запрещённые серийные номера
		/// </summary>
		public StringCollection SerialDenied
		{
			get { return _scSerialDenied; }
		}

		/// <summary>
		/// The range lists are untyped ArrayLists, and this class does not check what type their
		/// elements are.
		/// </summary>
		public ArrayList SerialRangeAllowed
		{
			get { return _alSerialRangeAllowed; }
		}

		public ArrayList SerialRangeDenied
		{
			get { return _alSerialRangeDenied; }
		}

		public StringCollection HwRev
		{
			get { return _scHwRev; }
		}

		/// <summary>
		/// Возвращает сообщения, которые выдаются при выполнении этого правила
		/// </summary>
		public StringCollection WarningMsg
		{
			get { return _scWarningMsg; }
		}
	}
}

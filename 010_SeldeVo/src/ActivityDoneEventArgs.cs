using System;

namespace SeldeVo
{
	/// <summary>
	/// Event used by asychronus background code to return value.
	/// </summary>
	public class ActivityDoneEventArgs : EventArgs
	{
		ActivityResultCode _result;
		string _message;

		/// <summary>
		/// Carries the final result code and text from background work to the listener; message may
		/// be null.
		/// </summary>
		public ActivityDoneEventArgs(ActivityResultCode result, string message)
		{
			_result = result;
			_message = message;
		}

		public ActivityResultCode Result
		{
			get { return _result; }
		}
		public string Message
		{
			get { return _message; }
		}
	}
}

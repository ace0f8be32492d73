/*
 * Carries the outcome of background work, a result code and a message, to a handler. Success reads
 * Code, which starts equal to Result but can be reassigned, while Result stays fixed.
 */
using System;

namespace SeldeVo
{
    public enum ActivityResultCode
    {
        Success,
        WrVerifyFailed
    }

	/// <summary>
	/// Event used by asychronus background code to return value.
	/// </summary>
	public class ActivityDoneEventArgs : EventArgs
	{
		ActivityResultCode _result;
		string _message;

		public ActivityDoneEventArgs(ActivityResultCode result, string message)
		{
			_result = result;
			_message = message;
			Code = result;
		}

        public bool Success
        {
            get { return Code == ActivityResultCode.Success; }
        }

        public ActivityResultCode Code { get; set; }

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

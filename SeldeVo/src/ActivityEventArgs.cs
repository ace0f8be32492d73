/*
 * Carries a progress report for background work as a percentage, a message or both. The
 * message-only constructor sets the percentage to -1, and the percentage-only constructor sets an
 * empty message.
 */
using System;

namespace SeldeVo
{
	public class ActivityEventArgs : EventArgs
	{
		private int _percentage;
		private string _msg;

		public ActivityEventArgs(int percentage)
		{
			_percentage = percentage;
			_msg = "";
		}
		public ActivityEventArgs(string msg)
		{
			_msg = msg;
			_percentage = -1;
		}
		public ActivityEventArgs(int percentage, string msg)
		{
			_percentage = percentage;
			_msg = msg;
		}

		public int Percentage
		{
			get{return _percentage;}
		}

		public string Message
		{
			get { return _msg; }
		}

        public string State { get; set; }
	}
}

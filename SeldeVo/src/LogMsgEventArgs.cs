/*
 * Carries one log message and its level, Info, Warning or Error, to event handlers.
 */
using System;

namespace SeldeVo
{
    public enum LogLevel { Info, Warning, Error };

	public class LogMsgEventArgs : EventArgs
	{
		private string _msg;
		private LogLevel _level;

		public LogMsgEventArgs(string msg, LogLevel level)
		{
			_msg = msg;
			_level = level;
		}

		public string Message
		{
			get { return _msg; }
		}

		public LogLevel Level
		{
			get { return _level; }
		}

	}
}

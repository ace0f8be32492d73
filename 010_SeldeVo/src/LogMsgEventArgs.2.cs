using System;

namespace SeldeVo
{
    /// <summary>
    /// Ordered by severity, from Info to Error.
    /// </summary>
    public enum LogLevel { Info, Warning, Error };

    public class LogMsgEventArgs : EventArgs
    {
        #region Props & Vars

        public LogLevel Level { get; set; }

        public string Message { get; set; }

        #endregion
    }
}

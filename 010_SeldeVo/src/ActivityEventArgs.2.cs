using System;

namespace SeldeVo
{
    public class ActivityEventArgs : EventArgs
    {
        /// <summary>
        /// Free-text description of the current activity step, not a result code.
        /// </summary>
        public string State { get; set; }
    }
}

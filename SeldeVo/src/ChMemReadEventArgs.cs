using System;

namespace SeldeVo
{
    public partial class ChMemReadEventArgs : EventArgs
    {
        #region Props & Vars

        /// <summary>
        /// Carries the channel memory produced by a completed read.
        /// </summary>
        public ChMem ChMem { get; set; }

        #endregion
    }
}

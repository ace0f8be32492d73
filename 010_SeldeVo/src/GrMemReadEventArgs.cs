using System;

namespace SeldeVo
{
    public class GrMemReadEventArgs : EventArgs
    {
        #region Props and Vars

        /// <summary>
        /// Carries the group memory produced by a completed read.
        /// </summary>
        public GrMem GrMem { get; set; }

        #endregion
    }
}

using System;

namespace SeldeVo
{
    public partial class GrMemReadEventArgs : EventArgs
    {
        #region Props and Vars

        /// <summary>
        /// Carries the group memory produced by a completed read.
        /// </summary>
        public ChMem.Group GrMem { get; set; }

        #endregion
    }
}

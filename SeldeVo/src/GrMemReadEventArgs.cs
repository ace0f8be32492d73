/*
 * Carries a group number, fixed at construction and read through Group, plus a settable
 * ChMem.Group value for GrMemReadEventHandler subscribers.
 */
using System;

namespace SeldeVo
{
    public class GrMemReadEventArgs : EventArgs
    {
        private int _gr;

        public GrMemReadEventArgs(int gr)
        {
            _gr = gr;
        }

        public int Group
        {
            get
            {
                return _gr;
            }
        }

        #region Props and Vars

        public ChMem.Group GrMem { get; set; }

        #endregion
    }
}

/*
 * Event arguments that fix a group and channel number at construction and expose them read-only,
 * alongside a settable channel memory slot.
 */
using System;

namespace SeldeVo
{
    public class ChMemReadEventArgs : EventArgs
    {
        private int _gr,_ch;

        /// <summary>
        /// Both numbers are stored as given, with no range check on either.
        /// </summary>
        public ChMemReadEventArgs(int gr,int ch)
        {
            _gr = gr;
            _ch = ch;
        }

        public int Group
        {
            get
            {
                return _gr;
            }
        }
        public int Channel
        {
            get
            {
                return _ch;
            }
        }

        #region Props & Vars

        /// <summary>
        /// Carries the channel memory produced by a completed read.
        /// </summary>
        public ChMem ChMem { get; set; }

        #endregion
    }
}

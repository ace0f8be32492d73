/*
 * Carries an unsigned tick count as event data, set once at construction and only readable
 * afterwards.
 */
using System;

namespace SeldeVo.MCR42
{
    public class TimerTickEventArgs : EventArgs {
        private uint _tick;

        public TimerTickEventArgs(uint tick) {
            _tick = tick;
        }

        public uint Tick {
            get { return _tick; }
        }
    }
}

/*
 * Event data that carries one Msg, set at construction and read through Message.
 */
using System;
namespace Norberio.DevComm
{	
	public class MsgEventArgs : EventArgs
	{
		private Msg _msg;		
		
		public MsgEventArgs(Msg msg)
		{
      _msg = msg;
		}
		
		public Msg Message
		{
      get { return _msg; }
    }
	}
}

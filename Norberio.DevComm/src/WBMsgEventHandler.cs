/*
 * Signature for handlers of events that deliver one message in MsgEventArgs.
 */
namespace Norberio.DevComm
{
	public delegate void WBMsgEventHandler(object sender, MsgEventArgs e);
}

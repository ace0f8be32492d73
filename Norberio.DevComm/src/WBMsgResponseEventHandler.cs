/*
 * Signature for handlers of device response events that carry WBMsgResponseEventArgs.
 */
namespace Norberio.DevComm
{
	public delegate void WBMsgResponseEventHandler(object sender, WBMsgResponseEventArgs e);
}

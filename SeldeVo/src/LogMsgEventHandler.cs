/*
 * Declares the callback signature for handlers that receive LogMsgEventArgs from a sender.
 */
namespace SeldeVo
{
    public delegate void LogMsgEventHandler(object sender, LogMsgEventArgs e);
}

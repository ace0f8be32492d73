/*
 * Declares the callback signature for handlers that receive ActivityEventArgs from a sender.
 */
namespace SeldeVo
{
    public delegate void ActivityEventHandler(object sender, ActivityEventArgs e);
}

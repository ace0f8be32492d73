/*
 * Declares the callback signature for handlers that receive ChMemReadEventArgs from a sender.
 */
namespace SeldeVo
{
    public delegate void ChMemReadEventHandler(object sender, ChMemReadEventArgs e);
}

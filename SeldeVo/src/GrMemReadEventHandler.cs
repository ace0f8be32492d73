/*
 * Declares the callback signature for handlers that receive GrMemReadEventArgs from a sender.
 */
namespace SeldeVo
{
    public delegate void GrMemReadEventHandler(object sender, GrMemReadEventArgs e);
}

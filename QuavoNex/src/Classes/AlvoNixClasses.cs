// FwUpgradePkg.cs, compiled from AlvoNix, opens AlvoNix.Classes. What it uses from there it
// finds in QuavoNex.Classes, so in this program the namespace is declared empty.
namespace AlvoNix.Classes
{
}

// Stands in for Microsoft.Xna.Framework.Net (XNA 3.1 networking): the game only names it in a
// using directive and calls nothing from it, so the namespace is empty.
namespace Microsoft.Xna.Framework.Net
{
}

// Stands in for XNA 3.1's Color.TransparentBlack, which MonoGame (the XNA 4.0 shape) names
// Color.Transparent.
namespace Microsoft.Xna.Framework
{
    public static class Xna31ColorExtensions
    {
        extension(Color)
        {
            public static Color TransparentBlack
            {
                get { return Color.Transparent; }
            }
        }
    }
}

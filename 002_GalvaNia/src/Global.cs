using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Static shortcuts to the graphics device, the title-safe area and small helpers used across
    /// the game.
    /// </summary>
    class Global
    {
        // the game - global
        public static GraphicsDeviceManager Graphics = null;

        public static int LevelId = 0;

        public static Vector2 TileSize = new Vector2(3.5f, 3.5f);

        // handle game setup
        // this function is called once at the start of the game
        public void Initialise(GraphicsDeviceManager graphics)
        {
            // store Graphics
            Global.Graphics = graphics;
        }

        // shortcut to get variuos points
        public static Rectangle SafeArea
        {
            // Graphics is null until Initialise runs, so none of these properties may be read
            // before game setup.
            get { return Graphics.GraphicsDevice.Viewport.TitleSafeArea; }
        }

        public static float Top
        {
            get { return SafeArea.Top; }
        }

        public static float Bottom
        {
            get { return SafeArea.Bottom; }
        }

        public static float Left
        {
            get { return SafeArea.Left; }
        }

        public static float Right
        {
            get { return SafeArea.Right; }
        }

        public static Vector2 Center
        {
            get { return new Vector2(Global.SafeArea.Center.X, Global.SafeArea.Center.Y); }
        }

        /// <summary>
        /// When min is greater than max the result is always max, because the upper bound is
        /// applied last.
        /// </summary>
        public static int Clamp(int val, int min, int max)
        {
            if (val < min)
            {
                val = min;
            }
            if (val > max)
            {
                val = max;
            }

            return val;
        }

        /// <summary>
        /// Integer division rounds odd sizes down; a 5x5 texture gives an origin of (2, 2).
        /// </summary>
        public static Vector2 GetTextureOrigin(Texture2D texture)
        {
            return new Vector2(texture.Width / 2, texture.Height / 2);
        }
    }
}

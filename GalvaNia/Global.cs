/*
 * Static values shared across the game: the graphics manager, the current level id and a tile
 * size. It also gives bounds of the title-safe area and two small math helpers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GalvaNia
{
    class Global
    {
        public static GraphicsDeviceManager Graphics = null;

        public static int LevelId = 0;

        public static Vector2 TileSize = new Vector2(3.5f, 3.5f);

        /// <summary>
        /// Must run before any safe-area property is read, since they all go through Graphics.
        /// </summary>
        public void Initialise(GraphicsDeviceManager graphics)
        {
            Graphics = graphics;
        }

        /// <summary>
        /// Read from the viewport on every access, so it follows any viewport change.
        /// </summary>
        public static Rectangle SafeArea
        {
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

        /// <summary>
        /// Gets the center of the title safe area.
        /// </summary>
        public static Vector2 Center
        {
            get
            {
                Rectangle safeArea = SafeArea;
                return new Vector2(safeArea.Center.X, safeArea.Center.Y);
            }
        }

        /// <summary>
        /// Checks min and then max, so when min exceeds max the result is max. For example,
        /// Clamp(5, 10, 3) becomes 10 and then 3.
        /// </summary>
        public static int Clamp(int val, int min, int max)
        {
            if (val < min) val = min;
            if (val > max) val = max;
            return val;

        }

        public static Vector2 GetTextureOrigin(Texture2D texture)
        {
            // Integer division floors odd sizes, so a 33x21 texture gives origin (16, 10).
            return new Vector2(texture.Width / 2, texture.Height / 2);
        }


    }
}

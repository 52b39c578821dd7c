/*
 * Draws HUD text for a level. An instance keeps the level so it can read the current time for the
 * finish prompt. The static helpers centre a string on a point by using half its measured size as
 * the origin, and some add a half-transparent black drop shadow.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GalvaNia;


namespace GalvaNia
{
    /// <summary>
    /// A UI in game overlay for the game
    /// </summary>
    partial class Hud
    {
        Level level;
        SpriteFont hudFont;

        /// <summary>
        /// Hud constructor
        /// </summary>
        /// <param name="level"></param>
        public Hud(Level level)
        {
            this.level = level;
            // Load the hud font
            hudFont = AssetManager.GetFont("hudFont");
        }

        /// <summary>
        /// Draws the hud
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void DrawFinish(SpriteBatch spriteBatch)
        {
            Vector2 position;

            // Draw "press continue" prompt.
            position = new Vector2(Global.Center.X, Global.Bottom - 50);
            DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, "Press A to continue", position, Color.White);

            // Record time
            position = Global.Center;
            // Minutes are unpadded and seconds padded to two digits, so 1 minute 5 seconds shows
            // as "1:05".
            string text = level.CurrentTime.Minutes.ToString("0") + ":" + level.CurrentTime.Seconds.ToString("00");
            DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, text, position, Color.White);
        }

        public static void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font,
            string text, Vector2 position, Color color)
        {
            // The shadow is drawn first, 3 units right and down in black at half alpha, so the
            // real text covers it.
            spriteBatch.DrawString(font, text,
                position + new Vector2(3.0f), new Color(Color.Black, 0.5f));
            spriteBatch.DrawString(font, text, position, color);
        }

        /// <summary>
        /// Same shadow as DrawShadowedString, but with the text centred on position.
        /// </summary>
        public static void DrawShadowedCenteredString(SpriteBatch spriteBatch, SpriteFont font,
            string text, Vector2 position, Color color)
        {
            Vector2 origin = GetTextOrigin(font, text);

            spriteBatch.DrawString(font, text, position + new Vector2(3.0f, 3.0f), new Color(Color.Black, 0.5f),
                0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(font, text, position, color,
                0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
        public static void DrawShadowedCenteredString(SpriteBatch spriteBatch, SpriteFont font,
            string text, Vector2 position, Color color, float scale)
        {
            Vector2 origin = GetTextOrigin(font, text);

            // The origin is in unscaled units and is scaled along with the text, so the centring
            // holds at any scale; the 3-unit shadow offset does not scale.
            spriteBatch.DrawString(font, text, position + new Vector2(3.0f, 3.0f), new Color(Color.Black, 0.5f),
                0.0f, origin, scale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(font, text, position, color,
                0.0f, origin, scale, SpriteEffects.None, 0.0f);
        }

        public static void DrawCenteredString(SpriteBatch spriteBatch, SpriteFont font,
string text, Vector2 position, Color color)
        {
            Vector2 origin = GetTextOrigin(font, text);

            spriteBatch.DrawString(font, text, position, color,
                0.0f, origin, 1.0f, SpriteEffects.None, 0.0f);
        }
        public static void DrawCenteredString(SpriteBatch spriteBatch, SpriteFont font,
            string text, Vector2 position, Color color, float scale)
        {
            Vector2 origin = GetTextOrigin(font, text);

            spriteBatch.DrawString(font, text, position, color,
                0.0f, origin, scale, SpriteEffects.None, 0.0f);
        }


        /// <summary>
        /// Takes half of the measured size: text measuring 120 by 30 gives origin (60, 15), which
        /// puts its middle on the draw position. Multi-line text is measured as one block.
        /// </summary>
        public static Vector2 GetTextOrigin(SpriteFont font, string text)
        {
            Vector2 textSize = font.MeasureString(text);
            return textSize / 2;
        }
    }
}

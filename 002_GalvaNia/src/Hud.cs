#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace GalvaNia
{
    /// <summary>
    /// Draws the in-game coin count and the finish screen, along with static helpers for shadowed
    /// and centred text.
    /// </summary>
    class Hud
    {
        #region Fields
        private Level level;
        // Text
        SpriteFont hudFont;
        
        #endregion

        #region Constructor
        public Hud(Level level)
        {
            this.level = level;
            hudFont = AssetManager.GetFont("hudFont");
        }

        #endregion

        #region Methods
        public void Draw(SpriteBatch spriteBatch)
        {
            DrawShadowedString(spriteBatch, hudFont, level.Player.CoinsCollected.ToString(), new Vector2(20), Color.White);
        }
        public void DrawFinish(SpriteBatch spriteBatch)
        {
            Vector2 position = new Vector2(Global.Center.X,
                Global.Bottom - 50);
            DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, "Press A to continue", position, Color.White);
            Vector2 message = Global.Center;
            // Formats as m:ss, for example 1 minute 5 seconds as 1:05. Whole hours are dropped.
            string display = level.CurrentTime.Minutes.ToString("0") + ":" + level.CurrentTime.Seconds.ToString("00");
            DrawShadowedCenteredString(spriteBatch,Fonts.HudFont, display,
                message, Color.White);
        }

        public static void DrawShadowedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            // The shadow is drawn first, offset by 3 pixels at half-opacity black, so the main
            // text covers it.
            spriteBatch.DrawString(font, text, position + new Vector2(3), new Color(Color.Black, .5f));
            spriteBatch.DrawString(font, text, position, color);
        }
        public static void DrawShadowedCenteredString(SpriteBatch spriteBatch,SpriteFont font, string text, Vector2 position, Color color)
        {
            Vector2 origin = GetTextOrigin(font, text);
            spriteBatch.DrawString(font, text, position + new Vector2(3, 3),
                                    new Color(Color.Black, 0.5f), 0,
                                    origin, 1.0f, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, 1.0f, SpriteEffects.None, 0);
        }

        public static void DrawShadowedCenteredString(SpriteBatch spriteBatch, SpriteFont font, string text, 
            Vector2 position, Color color, float scale)
        {
            Vector2 origin = GetTextOrigin(font, text);
            spriteBatch.DrawString(font, text, position + new Vector2(3, 3),
                                    new Color(Color.Black, 0.5f), 0,
                                    origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, scale, SpriteEffects.None, 0);
        }

        public static void DrawCenteredString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            Vector2 origin = GetTextOrigin(font, text);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, 1.0f, SpriteEffects.None, 0);
        }

        public static void DrawCenteredString(SpriteBatch spriteBatch, SpriteFont font, string text, 
            Vector2 position, Color color, float scale)
        {
            Vector2 origin = GetTextOrigin(font, text);
            spriteBatch.DrawString(font, text, position, color,
                                   0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Half the measured size, so a string drawn with this origin is centred on its position.
        /// </summary>
        public static Vector2 GetTextOrigin(SpriteFont font, string text)
        {
            return font.MeasureString(text) / 2;
        }
        #endregion
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// The credits screen scrolls the team's names up the screen.
    /// </summary>
    class CreditsMenuScreen : MenuScreen
    {
        private Texture2D tex_panel;
        private Texture2D tex_bg;
        static string credits = "Sample Studio";
        static string progHead = "Programmers";
        ParallaxClouds clouds;

        Vector2 vec_CreditsPos = Vector2.Zero;
        Vector2 vec_CreditsVel = Vector2.Zero;


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public CreditsMenuScreen()
            : base("Credits")
        {

        }

        public override void LoadContent()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Clouds get the full viewport height here, where the main menu passes 200.
            clouds = new ParallaxClouds(ScreenManager, 27, ScreenManager.GraphicsDevice.Viewport.Height);

            tex_panel = AssetManager.GetTexture("Spring");
            tex_bg = AssetManager.GetTexture("background");

            // The block is centred on the heading's width and starts just below the bottom edge.
            vec_CreditsPos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.Font.MeasureString(credits).X / 2, ScreenManager.GraphicsDevice.Viewport.Height);
            // Velocity is per millisecond: -0.05 px/ms is 50 px/s upward.
            vec_CreditsVel = new Vector2(0, -.05f);

            base.LoadContent();
        }

        /// <summary>
        /// Update clouds and scroll the credits.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            clouds.Update(gameTime);

            // This is scaled by raw milliseconds, not seconds, to match the per-millisecond
            // velocity.
            vec_CreditsPos += vec_CreditsVel * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The lowest line is 310 px below the anchor, so at -400 it sits at -90 before the
            // block restarts at the bottom. With a 720 px viewport, the loop covers 1120 px and
            // repeats every 22.4 s.
            if (vec_CreditsPos.Y < -400)
            {
                vec_CreditsPos.Y = ScreenManager.Game.GraphicsDevice.Viewport.Height;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241));

            // Clouds are drawn before the batch opens, so they stay behind the text.
            clouds.Draw(gameTime, TransitionAlpha);

            spriteBatch.Begin();

            // Lines sit at multiples of 30 px below the anchor, and names get an extra 10. Skipped
            // multiples leave gaps between sections.
            float credits1Padding = 30;

            DrawOutlinedText(spriteBatch, font, credits, (int)vec_CreditsPos.X, (int)vec_CreditsPos.Y, new Color(Color.Yellow, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            // Fixed X offsets nudge each line relative to the heading's left edge.
            DrawOutlinedText(spriteBatch, font, "Game Design", (int)vec_CreditsPos.X + 5, (int)vec_CreditsPos.Y + (int)credits1Padding * 3, new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            DrawOutlinedText(spriteBatch, font, "Alex Morgan", (int)vec_CreditsPos.X - 10, (int)vec_CreditsPos.Y + (int)credits1Padding * 4 + 10, new Color(Color.Yellow, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            DrawOutlinedText(spriteBatch, font, progHead, (int)vec_CreditsPos.X + 5, (int)vec_CreditsPos.Y + (int)credits1Padding * 7, new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            DrawOutlinedText(spriteBatch, font, "Jordan Blake", (int)vec_CreditsPos.X - 30, (int)vec_CreditsPos.Y + (int)credits1Padding * 8 + 10, new Color(Color.Yellow, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            DrawOutlinedText(spriteBatch, font, "Sam Carter", (int)vec_CreditsPos.X + 17, (int)vec_CreditsPos.Y + (int)credits1Padding * 9 + 10, new Color(Color.Yellow, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            DrawOutlinedText(spriteBatch, font, "Taylor Reed", (int)vec_CreditsPos.X + 5, (int)vec_CreditsPos.Y + (int)credits1Padding * 10 + 10, new Color(Color.Yellow, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            spriteBatch.End();

            base.Draw(gameTime);
        }


        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            // The four diagonal one-pixel copies form the outline, and the fill drawn last covers
            // their middle.
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
    }
}

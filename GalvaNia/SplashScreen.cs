/*
 * Shows the splash image with a "Press 'Start' or 'A'!" prompt. On each update it asks
 * SYTAREL_Statics to pick up player one until a player is reported selected. Once one is, the
 * screen removes itself and opens the main menu for that player. The prompt fades in and out with
 * the screen's transition alpha.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
#endregion

namespace GalvaNia
{
    internal class SplashScreen : GameScreen
    {
        private Texture2D _splashtexture;
        public SplashScreen()
        {

        }
        public override void LoadContent()
        {
            // Transition times are set here rather than in the constructor. They apply from load
            // onward.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _splashtexture = AssetManager.GetTexture("360splashscreen");
           
            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!(SYTAREL_Statics.playerOneSelected))
            {
                // Polled every update until a player is chosen, so nothing else on this screen
                // waits on input.
                SYTAREL_Statics.GetPlayerOne();
            }
            else
            {
                ScreenManager.RemoveScreen(this);
                // The main menu is controlled by whichever player was just selected.
                ScreenManager.AddScreen(new MainMenuScreen(), SYTAREL_Statics.playerOne);
            }
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        public override void Draw(GameTime gameTime)
        {
            var spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();
            spriteBatch.Draw(_splashtexture, Vector2.Zero, Color.White);
            // Fixed placement: 170 pixels left of centre and 80 pixels above the bottom edge,
            // whatever the text's measured width.
            DrawOutlinedText(spriteBatch, ScreenManager.Font, "Press 'Start' or 'A'!", 
                        ScreenManager.GraphicsDevice.Viewport.Width / 2 - 170,
                        ScreenManager.GraphicsDevice.Viewport.Height - 80,
                        new Color(Color.White, TransitionAlpha),
                                new Color(Color.Black, TransitionAlpha));
            spriteBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws four copies one pixel away on each diagonal in the outline colour, then the text
        /// on top.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
    }
}

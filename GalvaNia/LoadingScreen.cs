/*
 * Shows a transition screen while one set of screens is swapped for another. Load tells every
 * current screen to exit and adds this screen. Draw notices once this is the only screen left and
 * sets a flag, and the next Update removes this screen, adds the queued screens and resets the
 * game's elapsed time. When loadingIsSlow is set, it draws a random background, the title and an
 * outlined "Loading..." message; otherwise it draws nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    class LoadingScreen : GameScreen
    {
        #region Fields
        bool loadingIsSlow;
        /// <summary>
        /// Set by Draw and read by Update, so the hand-off happens only after a frame in which this
        /// was the sole screen.
        /// </summary>
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;
        Texture2D _kBackground;
        Texture2D _kTitle;
        Vector2 _kTitlePos;
        #endregion
        #region Initialization

        /// <summary>
        /// Private, so instances come only from Load, which first asks the current screens to exit.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);

            // Textures
            _kTitle = AssetManager.GetTexture("title-text");

            // Positions
            _kTitlePos = new Vector2(screenManager.GraphicsDevice.Viewport.Width / 2 - _kTitle.Width / 2, 10);

            // Next(1, 4) picks 1, 2 or 3 for the theme, and Next(1, 3) picks 1 or 2 for the
            // variant, giving names such as "lava-bg2".
            Random lk_Random = new Random();
            int li_Number = lk_Random.Next(1, 4);

            switch (li_Number)
            {
                case 1: _kBackground = AssetManager.GetTexture("grassy-bg" + lk_Random.Next(1, 3)); break;
                case 2: _kBackground = AssetManager.GetTexture("lava-bg" + lk_Random.Next(1, 3)); break;
                case 3: _kBackground = AssetManager.GetTexture("icy-bg" + lk_Random.Next(1, 3)); break;
                default: _kBackground = AssetManager.GetTexture("grassy-bg1"); break;
            }
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            // Draw later waits until this screen is the only one left before the queued screens
            // are added.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }
        #endregion
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone == true)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                }

                // Stops XNA from running catch-up updates for the time spent adding the new
                // screens.
                ScreenManager.Game.ResetElapsedTime();
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // Setting the flag in Draw rather than Update means a frame of this screen is drawn
            // before Update switches to the queued screens.
            if (ScreenState == ScreenState.Active)
            {
                if (ScreenManager.GetScreens().Length == 1)
                    otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                // The clear colour, background, title and text all take TransitionAlpha as their
                // alpha.
                ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241, (int)TransitionAlpha));
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;
                const string message = "Loading...";
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Places the far corner of the text 60 pixels in from the right edge and 30 up
                // from the bottom.
                Vector2 textPosition = new Vector2(viewportSize.X - textSize.X - 60, viewportSize.Y - textSize.Y - 30);

                spriteBatch.Begin();
                spriteBatch.Draw(_kBackground, Vector2.Zero, new Color(Color.White, TransitionAlpha));
                // The title was placed in the constructor, centred horizontally and 10 pixels from
                // the top: a 400-wide title in a 1280-wide viewport sits at x = 440.
                spriteBatch.Draw(_kTitle, _kTitlePos, new Color(Color.White, TransitionAlpha));
                DrawOutlinedText(spriteBatch, font, message, (int)textPosition.X, (int)textPosition.Y, Color.White, Color.Black);
                spriteBatch.End();
            }
        }
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            textColor = new Color(textColor, TransitionAlpha);
            outlineColor = new Color(outlineColor, TransitionAlpha);

            // Four copies offset one pixel diagonally form the outline; the text drawn last sits
            // on top of them.
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
        #endregion
    }
}

using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace GalvaNia
{
    #region Screen

    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Properties

        /// <summary>
        /// Level being played; created in LoadContent, so Update and Draw rely on LoadContent
        /// having run.
        /// </summary>
        protected Level level;
        protected Texture2D background;

        protected string levelFileName;
        #endregion

        #region Content

        private InputState keyInput;

        private ParallaxClouds clouds;
        private RainStorm2D storm;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // Fades in over 1.5 s and out over 0.5 s.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(string levelFileName)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.levelFileName = levelFileName;
        }

        public override void LoadContent()
        {
            // After this pause, resetting the elapsed time keeps the game from trying to catch up
            // on the time spent loading.
            Thread.Sleep(1000);

            ScreenManager.Game.ResetElapsedTime();

            level = new Level(ScreenManager, levelFileName);

            background = AssetManager.GetTexture("background");
            clouds = new ParallaxClouds(ScreenManager, 50, ScreenManager.GraphicsDevice.Viewport.Height);

            storm = new RainStorm2D(ScreenManager, 250, "Snowflake", 3);
        }
        #endregion
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The level, clouds and storm advance only while this screen is active, so the level's
            // clock and physics stop under the pause or completion popup.
            if (IsActive)
            {
                level.Update(gameTime);
                clouds.Update(gameTime, level.Camera);

                // Levels with Id 20 and above use the snow storm.
                if (level.Data.Id >= 20)
                {
                    storm.Update(gameTime, level.Camera);
                }

                // Reaching the finish state opens the completion popup over this screen.
                if (level.CurrentState == LevelState.Finish)
                {
                    ScreenManager.AddScreen(new CompletionScreen(level), ControllingPlayer);
                }
            }

            if (keyInput != null)
            {
                if (keyInput.CurrentKeyboardStates[1].IsKeyDown(Keys.F12))
                {
                    TakeScreenShot(gameTime);
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            // Kept so Update can read the keyboard state outside HandleInput.
            keyInput = input;
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(level), ControllingPlayer);
            }
            else
            {     
                level.HandleInput(input);          
            }
        }

        private void TakeScreenShot(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(new Color((byte)42, (byte)168, (byte)241, 255));

            // Sky colour depends on the level Id: default blue below 10 and for level 99, dark
            // slate grey for 10 to 19, pale green-blue from 20 up; each later Clear overrides the
            // earlier one.
            if (level.Data.Id >= 10 && level.Data.Id != 99)
            {
                ScreenManager.GraphicsDevice.Clear(Color.DarkSlateGray);

                if (level.Data.Id >= 20)
                {
                    ScreenManager.GraphicsDevice.Clear(new Color((byte)178, (byte)236, (byte)225, 255));
                }
            }

            // Storm levels (20 and above, except 99) draw snow instead of clouds.
            if (level.Data.Id >= 20 && level.Data.Id != 99)
                storm.Draw(gameTime, level.Camera);
            else
                clouds.Draw(gameTime, TransitionAlpha);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            level.Draw(gameTime, spriteBatch);

            spriteBatch.Begin();
            // Elapsed time, drawn in red with a black outline in the top-left corner on top of the
            // level.
            DrawOutlinedText(spriteBatch, ScreenManager.Font, Fonts.TSToString(level.CurrentTime), 20, 20, Color.Red, Color.Black);
            spriteBatch.End();
            // If the game is transitioning between screens, it will let us 
            // know how much to fade out and into the rendering.
            if (TransitionPosition > 0)
            {
                // Fades the whole frame by the inverse of the transition alpha: fully black at the
                // start of the fade-in, no fade once the transition is complete.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            textColor = new Color(textColor, TransitionAlpha);
            outlineColor = new Color(outlineColor, TransitionAlpha);

            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);

            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
    }
    #endregion
}

/*
 * Runs one level on screen: it builds the Level, updates it only while the screen is active, and
 * sends input to it unless a pause is asked for. Around the level it keeps per-world scenery
 * (clouds, a background variant and snow), tutorial help popups, and a level title that fades in,
 * holds and fades out. Level id picks the world: 0-9 tutorials, 10-19 grassy, 20-29 lava, 30 and
 * up icy. HandleInput stores the latest InputState so that Update can watch the screenshot key.
 * Completion and pausing are handed off to other screens, and each is given the level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO;

namespace GalvaNia
{
    /// <summary>
    /// This screen implements the actual game logic. 
    /// </summary>
    internal partial class GameplayScreen : GameScreen
    {
        /// <summary>
        /// Used when no level file is given. Level must be set before LoadContent runs, as
        /// EditorGameplayScreen does, and the background variant is fixed at 1.
        /// </summary>
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            bgID = 1;
        }

        /// <summary>
        /// Random.Next(1, 4) excludes 4, so bgID is 1, 2 or 3. Draw appends it to the world's
        /// background name, for example "lava-bg2".
        /// </summary>
        public GameplayScreen(string levelFileName)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            this.levelFileName = levelFileName;
            this.bgID = (new Random()).Next(1, 4);
        }

        /// <summary>
        /// Indexed by level id: ids 0-9 are tutorials, 10-19 world 1, 20-29 world 2 and 30-39 world
        /// 3. Any id of 40 or more, such as 99, has no entry here and shows its level's own Name.
        /// </summary>
        private string[] levelNames =
        {
            "Tutorial 1 - Basic Controls",        
            "Tutorial 2 - Advanced Jumping",
            "Tutorial 3 - Active Platforms",
            "Tutorial 4 - Switches I",
            "Tutorial 5 - Switches II", 
            "Tutorial 6 - Boulders", 
            "Tutorial 7 - Boulders II",     
            "Tutorial 8 - Boulders III",
            "Tutorial 9 - Splitting 101",
            "Tutorial 10 - Adv. Splitting",
            "Level 1 - The Hills Are Alive",
            "Level 2 - Piece of Cake!",
            "Level 3 - Forth and Back",
            "Level 4 - You Shall Not Pass!",
            "Level 5 - Switchboard",
            "Level 6 - Filtered",
            "Level 7 - Up and Over",
            "Level 8 - Inside Out",
            "Level 9 - Switchboard II",
            "Level 10 - Jacob's Ladder",
            "Level 1 - Beat the Boulder",
            "Level 2 - Dual Control",
            "Level 3 - Boobytrapped",
            "Level 4 - Deception",
            "Level 5 - Fork in the Road",
            "Level 6 - Splitters of the Lost Ark",
            "Level 7 - Rise Above It",
            "Level 8 - Through the Top",
            "Level 9 - Labyrinth",
            "Level 10 - LockDown",
            "Level 1 - Cool Off",
            "Level 2 - Bridging the Gap",
            "Level 3 - Shelter",
            "Level 4 - Crossroads",
            "Level 5 - Switchboard III",
            "Level 6 - Look Out Below!",
            "Level 7 - Look Before You Leap!",
            "Level 8 - A Helping Hand",
            "Level 9 - Outside In",
            "Level 10 - Finale"            
        };

        #region Variables

        /// <summary>
        /// Protected so a subclass can build it before calling base.LoadContent. The help popups,
        /// pause menu and completion screen all receive this same instance.
        /// </summary>
        protected Level level;

        protected Texture2D background;

        protected string levelFileName;

        // Title display timing.
        private float displayTimer;         // Time the title has been shown at full strength
        /// <summary>
        /// In seconds, counted from when titleAlpha reaches 1.7 and before the fade-out starts.
        /// </summary>
        private float displayTime = .5f;  // Time to show the title at full strength
        // Key input.
        private InputState keyInput;

        // Cloud Parallax
        ParallaxClouds clouds;
        /// <summary>
        /// There is one cloud layer per world, and all three are built whatever the level. Update
        /// and Draw pick among them by level id.
        /// </summary>
        ParallaxClouds lavaClouds;
        ParallaxClouds icyClouds;

        Vector3 ScreenPos;
        /// <summary>
        /// Suffix of the background texture, 1 to 3.
        /// </summary>
        int bgID;

        // Tooltip
        Tooltip splitTip;

        // Help
        HelpPopup help_controls;
        /// <summary>
        /// help_split and help_split2 are both shown on tutorial id 8, one after the other.
        /// </summary>
        HelpPopup help_split;
        HelpPopup help_split2;
        /// <summary>
        /// Each flag keeps its popup to one showing. They are reset only in LoadContent.
        /// </summary>
        bool hasRead1;
        bool hasRead2;
        bool hasRead3;

        // Title String
        string levelTitle;
        /// <summary>
        /// Rises past 1 to 1.7, so the title holds at full strength for part of its climb. It is
        /// passed as the alpha of every title colour.
        /// </summary>
        float titleAlpha;
        bool titleTransIn;
        bool displayTitle;

        #endregion

        #region Load

        public override void LoadContent()
        {
            // Resets the game clock so that the time spent loading is not counted as one long
            // first frame.
            ScreenManager.Game.ResetElapsedTime();

            // Create the Level class to manage the gameplay aspects, unless a subclass already
            // made it from its own data (EditorGameplayScreen).
            if (level == null)
                level = new Level(ScreenManager, levelFileName);

            // Load the background
            background = AssetManager.GetTexture("gradientbg");

            // Cloud initialization
            clouds = new ParallaxClouds(ScreenManager, 15, ScreenManager.GraphicsDevice.Viewport.Height / 2, "clouds-grassy-");
            // The lava and icy layers use the same count and height as the grassy one and differ
            // only in their texture prefix.
            lavaClouds = new ParallaxClouds(ScreenManager, 15, ScreenManager.GraphicsDevice.Viewport.Height / 2, "clouds-lava-");
            icyClouds = new ParallaxClouds(ScreenManager, 15, ScreenManager.GraphicsDevice.Viewport.Height / 2, "clouds-icy-");
            // Snow falls in the icy world (levels 30 to 39) only.
            storm = new RainStorm2D(ScreenManager, 250, "Snowflake", 3);

            // Tooltip initialization
            splitTip = new Tooltip();

            // Help popup initialization
            this.help_controls = new HelpPopup(level, AssetManager.GetTexture("help-screen-1"));
            this.help_split = new HelpPopup(level, AssetManager.GetTexture("help-screen-2"));
            this.help_split2 = new HelpPopup(level, AssetManager.GetTexture("help-screen-3"));
            hasRead1 = false;
            hasRead2 = false;
            hasRead3 = false;

            // Title string
            this.levelTitle = level.Data.Id < levelNames.Length ? levelNames[level.Data.Id] : level.Data.Name;
            // The title starts invisible and fading in. Update runs it through fade-in, hold and
            // fade-out, after which displayTitle turns false.
            this.titleTransIn = true;
            this.displayTitle = true;
            this.titleAlpha = 0f;
        }


        #endregion

        #region Update

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Check if the game is active
            if (IsActive)
            {
                // Called only while active, so a pause menu or help popup on top freezes the
                // level.
                level.Update(gameTime);

                // Update the clouds (parallax)
                if (level.Data.Id > 19)
                {
                    // Id 20 and above updates lavaClouds. Id 30 and above also updates icyClouds
                    // and the storm. For example, id 35 updates all three, while id 12 updates
                    // only the grassy clouds.
                    lavaClouds.Update(gameTime, level.Camera);
                    if (level.Data.Id > 29)
                    {
                        icyClouds.Update(gameTime, level.Camera);
                        storm.Update(gameTime, level.Camera);
                    }
                }
                else
                {
                    clouds.Update(gameTime, level.Camera);
                }

                // Display help screens...
                if (level.Data.Id < 10)
                {
                    // Controls help plays once, on the first active update of tutorial id 0.
                    if (level.Data.Id == 0 && !this.hasRead1)
                    {
                        hasRead1 = true;
                        Sound.Play("help1");
                        ScreenManager.AddScreen(help_controls, SYTAREL_Statics.playerOne);
                    }

                    else if (level.Data.Id == 8 && !this.hasRead2)
                    {
                        // First active update on tutorial id 8: shows the split help and marks it
                        // read.
                        Sound.Play("help2");
                        hasRead2 = true;
                        ScreenManager.AddScreen(help_split, SYTAREL_Statics.playerOne);
                    }
                    else
                    {
                        // On the next update that reaches this point, hasRead2 is already set, so
                        // help_split2 is added once and hasRead3 then blocks it. Other tutorial
                        // ids just set hasRead3, which only matters on id 8.
                        if (level.Data.Id == 8 && hasRead2 && !hasRead3)
                        {
                            ScreenManager.AddScreen(help_split2, SYTAREL_Statics.playerOne);
                        }
                        hasRead3 = true;
                    }
                }

                // Title logic
                if (level.CurrentState == LevelState.InGame && displayTitle)
                {
                    // The title advances only while the level is in play. Each step is 0.03 per
                    // update, not scaled by time, so the fade-in takes about 57 updates to pass
                    // 1.7.
                    if (titleTransIn)
                    {
                        if (titleAlpha < 1.7f)
                        {
                            titleAlpha += 0.03f;
                        }
                        else
                        {
                            // The hold uses real elapsed seconds, unlike the per-update alpha
                            // steps.
                            displayTimer += (float)(gameTime.ElapsedGameTime.TotalSeconds);

                            if (displayTimer > displayTime)
                            {
                                // displayTimer is zeroed so the count is clean. Nothing turns
                                // titleTransIn back on until LoadContent runs again.
                                titleTransIn = false;
                                displayTimer = 0.0f;
                            }
                        }
                    }
                    else
                    {
                        if (titleAlpha > 0f)
                        {
                            // Fades at the same 0.03 per update. The last step can leave alpha
                            // slightly below zero before the title is switched off.
                            titleAlpha -= 0.03f;
                        }
                        else
                        {
                            // Once this is false the title logic and the title drawing stop for
                            // the rest of the level.
                            displayTitle = false;
                        }
                    }
                }

                // Check to see if the level has completed...
                if (level.CurrentState == LevelState.Completed)
                {
                    // Checked every active update while the level reports Completed.
                    ScreenManager.AddScreen(new CompletionScreen(level), ControllingPlayer);
                }
            }
            
            // Works even when the screen is inactive. keyInput is null until the first HandleInput
            // call. Holding F12 saves on every update and overwrites the same file.
            if (keyInput != null && (keyInput.CurrentKeyboardStates[(int)PlayerIndex.Two].IsKeyDown(Keys.F12)))
            {
                 TakeScreenShot(gameTime);
            }
        }


        #endregion

        #region Handle Input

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

            // Kept so that Update, which gets no InputState, can read the keyboard.
            keyInput = input;
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];
            // A gamepad that was connected and now is not counts as a pause, but one never plugged
            // in does not.
            if (input.IsPauseGame(SYTAREL_Statics.playerOne) || gamePadDisconnected)
            {
                // The pause menu gets the level itself.
                ScreenManager.AddScreen(new PauseMenuScreen(level), SYTAREL_Statics.playerOne);
            }
            else
            {
                level.HandleInput(input);
            }
        }


        #endregion

        #region Screenshot..
        /// <summary>
        /// Saves the last frame drawn as Screenshots/&lt;level id&gt;.png under the working directory,
        /// the name the level select's previews go by.
        /// </summary>
        private void TakeScreenShot(GameTime gameTime)
        {
            GraphicsDevice device = ScreenManager.GraphicsDevice;
            int width = device.PresentationParameters.BackBufferWidth;
            int height = device.PresentationParameters.BackBufferHeight;
            Color[] pixels = new Color[width * height];
            // Copies the current back buffer into a pixel array of width × height entries.
            device.GetBackBufferData(pixels);

            // Creates the folder if it is missing and does nothing if it exists.
            Directory.CreateDirectory("Screenshots");
            // The using blocks dispose the texture and close the file even if saving fails.
            using (Texture2D shot = new Texture2D(device, width, height))
            using (FileStream file = File.Create(Path.Combine("Screenshots", level.Data.Id + ".png")))
            {
                // The pixels pass through a texture because the PNG encoder works on Texture2D.
                shot.SetData(pixels);
                shot.SaveAsPng(file, width, height);
            }
        }
        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Sky-blue clear for the grassy world. The lava and icy branches clear again with
            // their own colour.
            ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241, 255));

            spriteBatch.Begin();

            // Draw the background
            if (level.Data.Id > 19 && level.Data.Id != 99)
            {
                if (level.Data.Id > 29)
                {
                    ScreenManager.GraphicsDevice.Clear(new Color(178, 236, 225, 255));
                    spriteBatch.Draw(AssetManager.GetTexture("icy-bg" + bgID), Vector2.Zero, new Color(Color.White, TransitionAlpha));
                    // The batch is ended here because the clouds take no batch and level.Draw is
                    // handed this batch closed.
                    spriteBatch.End();

                    icyClouds.Draw(gameTime, TransitionAlpha);
                    // Snow is drawn after the icy clouds, so it falls in front of them.
                    storm.Draw(gameTime, level.Camera);
                }
                else
                {
                    ScreenManager.GraphicsDevice.Clear(new Color(24, 38, 38, 255));
                    spriteBatch.Draw(AssetManager.GetTexture("lava-bg" + bgID), Vector2.Zero, new Color(Color.White, TransitionAlpha));
                    spriteBatch.End();

                    lavaClouds.Draw(gameTime, TransitionAlpha);
                }
            }
            else
            {
                spriteBatch.Draw(AssetManager.GetTexture("grassy-bg" + bgID), Vector2.Zero, new Color(Color.White, TransitionAlpha));
                spriteBatch.End();

                clouds.Draw(gameTime, TransitionAlpha);
            }
                    
            // Draw the game level
            level.Draw(gameTime, spriteBatch);

            // Drawn after the level, so the title sits on top of the play field.
            if (displayTitle && level.CurrentState == LevelState.InGame)
            {
                Vector2 titleSize = ScreenManager.Font.MeasureString(levelTitle);
                // All three world labels are centred using the width of "World 1". The strings
                // differ only in their last digit.
                Vector2 worldLabelSize = ScreenManager.Font.MeasureString("World 1");
                spriteBatch.Begin();

                if (level.Data.Id > 9)
                {
                    if (level.Data.Id > 29)
                    {
                        // The world label is centred horizontally and raised one font line above
                        // the vertical centre, so it stacks over the level title. Tutorials get no
                        // world label.
                        DrawOutlinedText(spriteBatch, ScreenManager.Font, "World 3", ScreenManager.GraphicsDevice.Viewport.Width / 2 - (int)worldLabelSize.X / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - (int)worldLabelSize.Y / 2 - ScreenManager.Font.LineSpacing, new Color(Color.SkyBlue, titleAlpha), new Color(Color.Black, titleAlpha));
                    }
                    else if (level.Data.Id > 19)
                    {
                        DrawOutlinedText(spriteBatch, ScreenManager.Font, "World 2", ScreenManager.GraphicsDevice.Viewport.Width / 2 - (int)worldLabelSize.X / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - (int)worldLabelSize.Y / 2 - ScreenManager.Font.LineSpacing, new Color(Color.Firebrick, titleAlpha), new Color(Color.Black, titleAlpha));
                    }
                    else
                    {
                        DrawOutlinedText(spriteBatch, ScreenManager.Font, "World 1", ScreenManager.GraphicsDevice.Viewport.Width / 2 - (int)worldLabelSize.X / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - (int)worldLabelSize.Y / 2 - ScreenManager.Font.LineSpacing, new Color(Color.GreenYellow, titleAlpha), new Color(Color.Black, titleAlpha));
                    }
                }
                // The title text is centred on the viewport.
                DrawOutlinedText(spriteBatch, ScreenManager.Font, levelTitle, ScreenManager.GraphicsDevice.Viewport.Width / 2 - (int)titleSize.X / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 - (int)titleSize.Y / 2, new Color(Color.White, titleAlpha), new Color(Color.Black, titleAlpha));
               
                spriteBatch.End();
            }

            // During a transition this darkens the whole frame by the inverse of TransitionAlpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

        /// <summary>
        /// Draws the text four times in the outline colour, offset one pixel on each diagonal, then
        /// draws it once in the text colour on top.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }

        #endregion
    }
}

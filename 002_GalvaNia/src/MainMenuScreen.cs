#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        private Texture2D tex_panel;
        private Texture2D tex_bg;
        private Texture2D tex_splitter;
        private Texture2D tex_mountains;
        private Texture2D tex_mountains2;
        private Texture2D tex_grass;

        private Vector2[] vec_mountainsPos;
        private Vector2 vec_mountainsVel;

        private Vector2[] vec_mountLayer2Pos;
        private Vector2 vec_mountLayer2Vel;

        private Vector2[] vec_mountLayer3Pos;
        private Vector2 vec_mountLayer3Vel;

        private Vector2[] vec_grassPos;
        private Vector2 vec_grassVel;

        private Vector2 vec_splitterPos;
        private Vector2 vec_splitterVel;

        private float rotationAngle; // angle of rotation (radians)

        ParallaxClouds clouds;


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Create our menu entries.
            MenuEntry PlayGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry TutorialMenuEntry = new MenuEntry("Tutorial");
            MenuEntry CreditsMenuEntry = new MenuEntry("Credits");
            MenuEntry UnlockMenuEntry = new MenuEntry("Unlock Full Game");
            MenuEntry ExitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            PlayGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            TutorialMenuEntry.Selected += TutorialMenuEntrySelected;
            CreditsMenuEntry.Selected += CreditsMenuEntrySelected;
            UnlockMenuEntry.Selected += UnlockGameEntrySelected;
            // Exit uses the cancel path, so it quits the same way as backing out of this menu.
            ExitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(PlayGameMenuEntry);   
            MenuEntries.Add(TutorialMenuEntry);   
            MenuEntries.Add(CreditsMenuEntry);
            MenuEntries.Add(UnlockMenuEntry);
            MenuEntries.Add(ExitMenuEntry);

            vec_mountainsPos = new Vector2[2];

            vec_mountLayer2Pos = new Vector2[2];

            vec_mountLayer3Pos = new Vector2[2];
        }

        public override void LoadContent()
        {
            tex_panel = AssetManager.GetTexture("Spring");
            tex_bg = AssetManager.GetTexture("gradientbg");
            tex_splitter = AssetManager.GetTexture("splittereyes");
            tex_mountains = AssetManager.GetTexture("mountains_02");
            tex_mountains2 = AssetManager.GetTexture("mountains_01");
            tex_grass = AssetManager.GetTexture("grassblades");

            vec_splitterPos = Vector2.Zero;
            vec_splitterVel = Vector2.Zero;
            // The centre sits one sprite width plus 20 px in, which leaves the left edge 20 px
            // plus half a width from the screen side.
            vec_splitterPos.X = 20 + tex_splitter.Width;
            // Draw spins the sprite about its centre, so putting the centre half a height above
            // the bottom edge rests the unrotated sprite on that edge.
            vec_splitterPos.Y = ScreenManager.GraphicsDevice.Viewport.Height - tex_splitter.Height/2;
                

            // Integer division plus one tile makes the row at least as wide as the screen, with a
            // spare tile to wrap. For example, 800 / 256 = 3, so 4 tiles cover 1024 px.
            int grassXCount = ScreenManager.GraphicsDevice.Viewport.Width / tex_grass.Width + 1;
            vec_grassPos = new Vector2[grassXCount];

            for (int i = 0; i < grassXCount; i++)
            {
                vec_grassPos[i] = new Vector2(i * tex_grass.Width, ScreenManager.GraphicsDevice.Viewport.Height - tex_grass.Height);
            }

            vec_grassVel.X = -120.0f;

            // Each layer keeps two copies one viewport width apart, so one fills the screen as the
            // other slides off.
            vec_mountainsPos[0].X = 0;
            vec_mountainsPos[0].Y = ScreenManager.GraphicsDevice.Viewport.Height - tex_mountains.Height;
            vec_mountainsPos[1].X = ScreenManager.GraphicsDevice.Viewport.Width;
            vec_mountainsPos[1].Y = ScreenManager.GraphicsDevice.Viewport.Height - tex_mountains.Height;

            // Layer speeds of 120, 60 and 30 px/s halve toward the back, which gives the parallax
            // depth.
            vec_mountainsVel.X = -120f;

            // The middle layer sits 50 px right of and 40 px above the front layer.
            vec_mountLayer2Pos[0].X = vec_mountainsPos[0].X + 50;
            vec_mountLayer2Pos[0].Y = vec_mountainsPos[0].Y - 40;
            vec_mountLayer2Pos[1].X = vec_mountainsPos[1].X + 50;
            vec_mountLayer2Pos[1].Y = vec_mountainsPos[1].Y - 40;

            vec_mountLayer2Vel.X = -60f;

            // The far layer sits 90 px left and 100 px up, so farther hills peak higher.
            vec_mountLayer3Pos[0].X = vec_mountainsPos[0].X - 90;
            vec_mountLayer3Pos[0].Y = vec_mountainsPos[0].Y - 100;
            vec_mountLayer3Pos[1].X = vec_mountainsPos[1].X - 90;
            vec_mountLayer3Pos[1].Y = vec_mountainsPos[1].Y - 100;

            vec_mountLayer3Vel.X = -30f;

            rotationAngle = 0.0f;

            clouds = new ParallaxClouds(ScreenManager, 30, 200);

            TransitionOffTime = TimeSpan.FromSeconds(0.7);
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            ScreenState = ScreenState.TransitionOn;

            // Entries stack down from y = 125 at half the viewport width, one font line apart.
            Vector2 MenuEntryPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 125);

            foreach (MenuEntry menuItem in MenuEntries)
            {
                menuItem.UserDefinedPosition = true;
                menuItem.Position = MenuEntryPosition;
                MenuEntryPosition.Y += ScreenManager.Font.LineSpacing;
            }

            base.LoadContent();
        }

        #region Handle Input

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LevelSelectScreen(),e.PlayerIndex);
        }

        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The tutorial runs as level id 99. The id is stored globally, and its string form
            // names the level given to GameplayScreen.
            Global.LevelId = 99;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(Global.LevelId.ToString()));
        }

        /// <summary>
        /// Level editor is disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void EditorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }

        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This screen begins fading out as the credits screen is added above it.
            ScreenState = ScreenState.TransitionOff;
            ScreenManager.AddScreen(new CreditsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Unlocking the full game is currently disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UnlockGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
        }


        /// <summary>
        /// When the user cancels the main menu, exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Update mountains and clouds.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Milliseconds over 1000 gives seconds, so the velocities are in px/s. At 60 fps, 120
            // px/s is 2 px per frame.
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;

            // All layers move before any are limited, so a copy that left this frame wraps in the
            // same frame.
            MoveMountains(ref vec_mountainsPos, vec_mountainsVel, time);
            MoveMountains(ref vec_mountLayer2Pos, vec_mountLayer2Vel, time);
            MoveMountains(ref vec_mountLayer3Pos, vec_mountLayer3Vel, time);

            LimitMountains(ref vec_mountainsPos);
            LimitMountains(ref vec_mountLayer2Pos);
            LimitMountains(ref vec_mountLayer3Pos);

            for (int i = 0; i < vec_grassPos.Length; i++)
            {
                vec_grassPos[i] += vec_grassVel * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;

                // A tile that has fully passed the left edge jumps back to the right edge.
                if (vec_grassPos[i].X < 0 - tex_grass.Width)
                {
                    vec_grassPos[i].X = ScreenManager.GraphicsDevice.Viewport.Width;
                }
            }

            clouds.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        private void MoveMountains(ref Vector2[] pos, Vector2 vel, float gameTime)
        {
            Vector2 velocity = vel * gameTime;
            pos[0] += velocity;
            pos[1] += velocity;
        }

        private void LimitMountains(ref Vector2[] pos)
        {
            // A copy counts as gone only once its whole width is past the left edge; it then
            // restarts at the right edge of the viewport.
            if (pos[0].X < 0 - tex_mountains.Width)
            {
                pos[0].X = ScreenManager.GraphicsDevice.Viewport.Width;
            }
            if (pos[1].X < 0 - tex_mountains.Width)
            {
                pos[1].X = ScreenManager.GraphicsDevice.Viewport.Width;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241));

            // Alpha follows the screen transition, so the whole scene fades in and out together.
            Color color = new Color(255, 255, 255, TransitionAlpha);

            spriteBatch.Begin();

            spriteBatch.Draw(tex_bg,new Vector2(0,200),color);

            // Hills are drawn back to front: the far layer, then the mirrored middle layer, then
            // the front layer.
            spriteBatch.Draw(tex_mountains, vec_mountLayer3Pos[0], color);
            spriteBatch.Draw(tex_mountains, vec_mountLayer3Pos[1], color);
            spriteBatch.Draw(tex_mountains2, vec_mountLayer2Pos[0], null,color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
            spriteBatch.Draw(tex_mountains2, vec_mountLayer2Pos[1], null,color, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.FlipHorizontally, 0.0f);
            spriteBatch.Draw(tex_mountains, vec_mountainsPos[0], color);
            spriteBatch.Draw(tex_mountains, vec_mountainsPos[1], color);

          
            // The batch is closed around clouds.Draw, so the clouds land between the hills and the
            // title, grass and spinning sprite.
            spriteBatch.End();

            clouds.Draw(gameTime, TransitionAlpha);

            spriteBatch.Begin();

            String text = "GalvaNia!";
            // X centres the title on its measured string width.
            Vector2 textPos = new Vector2(
                ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.Font.MeasureString(text).X / 2,
                50);

            //Draw shadow
            spriteBatch.DrawString(font, text, new Vector2(textPos.X + 3, textPos.Y + 3), new Color(Color.Black, 100));

            // The shadow is drawn first, 3 px down and right with a fixed alpha of 100, and the
            // outlined title goes over it.
            DrawOutlinedText(spriteBatch, font, text, (int)textPos.X, (int)textPos.Y, new Color(Color.Coral,TransitionAlpha), new Color(Color.Black,TransitionAlpha));
            
            for (int i = 0; i < vec_grassPos.Length; i++)
            {
                 spriteBatch.Draw(tex_grass, vec_grassPos[i], color);
            }

            float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            
                // Update the rotation angle, and keep it in bounds to
                // avoid floating-point precision issues.
            rotationAngle += seconds * 1.5f;// rotation speed
            // The angle advances here in Draw by elapsed time at 1.5 rad/s, so one turn takes
            // about 4.2 s.
            float circle = MathHelper.Pi * 2;
            // Wrapping by a full circle keeps the angle in [0, 2π) however long the menu stays
            // open.
            rotationAngle %= circle;


            // The pivot is the sprite's centre from integer halves of its size.
            Vector2 origin = new Vector2(tex_splitter.Width / 2, tex_splitter.Height / 2);

            spriteBatch.Draw(tex_splitter, vec_splitterPos, null, color, rotationAngle, origin, 1.0f, SpriteEffects.None, 0f);

               for (int i = 0; i < vec_grassPos.Length; i++)
            {
                // A second grass row, shifted 5 px left and 60 px down, is drawn after the sprite
                // so it covers the sprite's lower part.
                spriteBatch.Draw(tex_grass, new Vector2(vec_grassPos[i].X-5,vec_grassPos[i].Y+60), color);
            }


            spriteBatch.End();

            base.Draw(gameTime);
        }


        #endregion

        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            // Four copies offset one pixel on each diagonal form the outline. The fill is drawn
            // last so it sits on top.
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
    }
}

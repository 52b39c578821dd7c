#region File Description
//-----------------------------------------------------------------------------
// LevelSelectScreen.cs
//-----------------------------------------------------------------------------
#endregion

using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// The Level Select screen lets the user pick a level from a grid of worlds and levels.
    /// Scrolls the level previews left/right and upwards/downwards.
    /// </summary>
    class LevelSelectScreen : MenuScreen
    {
        #region Constants

        // The number of worlds.
        private const int numWorlds = 3;

        // The number of levels per world.
        private const int numLevels = 10;

        #endregion

        #region Attributes
        /// <summary>
        /// The three categories- corresponding to three different worlds
        /// Each horizontal group of buttons in the array would be the screenshots for levels for each category 
        /// </summary>
        MenuEntry[,] levels = new MenuEntry[numLevels, numWorlds];

        /// <summary>
        /// Level Screenshots.
        /// </summary>
        Texture2D[] levelPreviews = new Texture2D[numWorlds * numLevels];

        /// <summary>
        /// Determines which level must be greyed out.
        /// </summary>
        private bool[] isLevelUnlocked = new bool[numWorlds * numLevels];

        /// <summary>
        /// Backdrop for image slots.
        /// </summary>
        private Texture2D tex_background;

        /// <summary>
        /// Panel to glow.
        /// </summary>
        private Texture2D tex_panel;

        /// <summary>
        /// An instance of the ScreenManager's ContentManager. This loads all
        /// the resources needed for this screen.
        /// </summary>
        ContentManager content;

        #region Start Transition Effect Attributes

        /// <summary>
        /// Activates the scrolling to level select left.
        /// </summary>
        private bool m_bscrollLevelSelectLeft;

        /// <summary>
        /// Activates the scrolling to level select right.
        /// </summary>
        private bool m_bscrollLevelSelectRight;

        /// <summary>
        /// Activates the scrolling to level select down.
        /// </summary>
        private bool m_bscrollLevelSelectDown;

        /// <summary>
        /// Activates the scrolling to level select up.
        /// </summary>
        private bool m_bscrollLevelSelectUp;

        /// <summary>
        /// Distance of the image slots scrolled.
        /// </summary>
        private int m_iDeltaDistance;

        /// <summary>
        /// Vertical value of the image slot scrolled.
        /// </summary>
        private int m_iDeltaVerticalDistance;

        #endregion

        #region Shots Attributes

        /// <summary>
        /// This is the top-left of the menu entry grid; it moves by the same amount as
        /// m_vec_Shots_Pos during scrolling so labels and previews stay lined up.
        /// </summary>
        private Vector2 m_vec_GridPos; // Imgslots

        private Vector2 m_vec_Shots_Pos; // Shots

        /// <summary>
        /// The clouds in the background
        /// </summary>
        private ParallaxClouds m_clouds;

        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelSelectScreen()
            : base("Stage Selection")
        {
            // Create our menu entries.
            IsPopup = false;

            //Adding transition effect
            TransitionOnTime = TimeSpan.FromSeconds(1.8);
            // The screen starts Hidden and is switched to TransitionOn only in LoadContent, so it
            // does not fade in before its textures exist.
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Set Default state
            ScreenState = ScreenState.Hidden;

            // Level files are named by a flat index x + y * numLevels, so level "2-3" is file 12.
            const string LEVEL_DIR = "Content/Levels/";

            // Set Default selection
            m_vec_GridPos = new Vector2(655, 0);
            m_vec_Shots_Pos = new Vector2(425, 70);

            // Initialize screenshot scrolling selection
            m_bscrollLevelSelectLeft = false;
            m_bscrollLevelSelectRight = false;
            m_bscrollLevelSelectDown = false;
            m_bscrollLevelSelectUp = false;

            // Set difference initally to 0
            m_iDeltaDistance = 0;
            m_iDeltaVerticalDistance = 0;

            //^^^^^^^^^^^^CREATING THE IMAGE SLOTS AND SHOTS^^^^^^^^^^
            for (int y = 0; y < numWorlds; ++y)
            {
                for (int x = 0; x < numLevels; ++x)
                {

                    //Creating an instance for each image slot
                    levels[x, y] = new MenuEntry((y + 1).ToString() + "-" + (x + 1).ToString());

                    // Entries are added world by world, so an entry's index in menuEntries equals
                    // the flat level index that selectedEntry and isLevelUnlocked use.
                    levels[x, y].Selected += LevelEntrySelected;
                    levels[x, y].UserDefinedPosition = true;

                    //Adding the slots to the menu
                    menuEntries.Add(levels[x, y]);
                    // Red marks a level with no file; only levels whose .xnb exists become gray
                    // and can be selected.
                    levels[x, y].InActiveColor = Color.Red;

                    // Checks to see if any of these levels has been created already. If so, change their color.
                    if (File.Exists(LEVEL_DIR + (x + y * numLevels) + ".xnb"))
                    {
                        levels[x, y].InActiveColor = Color.Gray;
                        isLevelUnlocked[x + y * numLevels] = true;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Event handler for when a Level Screen is selected.
        /// </summary>
        void LevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Save the selected level to Global Level ID.
            Global.LevelId = selectedEntry;

            // Load the gameplay screen for the selected level.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(selectedEntry.ToString()));
        }

        /// <summary>
        /// Loads the clouds, the textures and the level screenshots.
        /// </summary>
        public override void LoadContent()
        {
            // A ContentManager made for this screen lets UnloadContent free the previews without
            // touching shared assets.
            if (null == content)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The clouds are created here, and Update calls m_clouds.Update without a check, so
            // Update must not run before LoadContent.
            m_clouds = new ParallaxClouds(ScreenManager, 30, ScreenManager.GraphicsDevice.Viewport.Height);

            //Target Level Screenshots for Loading
            tex_background = AssetManager.GetTexture("background");
            tex_panel = AssetManager.GetTexture("Spring");

            // Setting the origins and position of the image slots
            for (int y = 0; y < numWorlds; ++y)
            {
                for (int x = 0; x < numLevels; ++x)
                {
                    // The spacing here is 600 px horizontally, but Update repositions with 580
                    // once any scroll starts, so the first scroll shifts the columns.
                    levels[x, y].Position = new Vector2(m_vec_GridPos.X + x*600, m_vec_GridPos.Y + (y+1)*600);
                }
            }
        

            // Load the screenshots of the existing levels
            const string LEVEL_DIR = "Content/Levels/";
            const string SCREENSHOT_FILE_DIR = "Content/Screenshots/";

            for (int i = 0; i < numWorlds * numLevels; ++i)
            {
                // A real preview is loaded only when both the level and its screenshot exist;
                // anything else falls back to the shared "x" image.
                if (File.Exists(LEVEL_DIR + i + ".xnb") && File.Exists(SCREENSHOT_FILE_DIR + i + ".xnb"))
                {
                    levelPreviews[i] = content.Load<Texture2D>(
                        "Screenshots\\" + i);
                }
                else
                {
                    levelPreviews[i] = content.Load<Texture2D>(
                        "Screenshots\\x");
                }
            }

            //Level Transition.
            ScreenState = ScreenState.TransitionOn;
            // The state is set to TransitionOn before the base call, so the fade-in starts only
            // once all previews have loaded.
            base.LoadContent();
        }

        /// <summary>
        /// Unloads the content of this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Only this screen's own ContentManager is unloaded; textures taken from AssetManager
            // are left alone.
            content.Unload();
        }

        /// <summary>
        /// Updates the values for scrolling, if activated
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Have to update the clouds even while leaving the screen
            m_clouds.Update(gameTime);

            // Update the positions of EVERYTHING if any movement is needed
            // This wants to work with all the frames instead of just the active one
            // Do not move the camera around because there's no need
            if (m_iDeltaDistance > 0 || m_iDeltaVerticalDistance > 0)
            {
                // Labels are rebuilt from the grid position only while a scroll is in progress,
                // using a 580 px column step that matches the preview spacing in Draw.
                for (int y = 0; y < numWorlds; ++y )
                {
                    for (int x = 0; x < numLevels; ++x)
                    {
                        levels[x, y].Position = new Vector2(m_vec_GridPos.X + x * 580, m_vec_GridPos.Y + (y + 1) * 600);
                    }
                }
            }

            // Update transition to the left
            if (m_bscrollLevelSelectLeft)
            {
                // Horizontal scrolling moves 15 px a frame. The reset at 580 is crossed after 39
                // frames (585 px), so each step goes 5 px too far.
                m_vec_GridPos.X += 15;
                m_vec_Shots_Pos.X += 15;
                m_iDeltaDistance += 15;
            }

            // Update transition to the right
            if (m_bscrollLevelSelectRight)
            {
                m_vec_GridPos.X -= 15;
                m_vec_Shots_Pos.X -= 15;
                m_iDeltaDistance += 15;
            }

            // Update transition down
            if (m_bscrollLevelSelectDown)
            {
                // Vertical scrolling moves 7 px a frame. The reset at 600 is crossed after 86
                // frames (602 px), a 2 px overshoot on each step.
                m_vec_GridPos.Y -= 7;
                m_vec_Shots_Pos.Y -= 7;
                m_iDeltaVerticalDistance += 7;
            }

            // Update transition up
            if (m_bscrollLevelSelectUp)
            {
                m_vec_GridPos.Y += 7;
                m_vec_Shots_Pos.Y += 7;
                m_iDeltaVerticalDistance += 7;
            } 
            
            // Set the values back to default after successfully finishing updating translation
            if (m_iDeltaDistance >= 580)
            {
                // Left and right share one counter, so both flags are cleared together once the
                // distance is reached.
                m_iDeltaDistance = 0;
                m_bscrollLevelSelectLeft = false;
                m_bscrollLevelSelectRight = false;
            }

            // Set the values back to default after successfully finishing updating translation
            if (m_iDeltaVerticalDistance >= 600)
            {
                m_iDeltaVerticalDistance = 0;
                m_bscrollLevelSelectDown = false;
                m_bscrollLevelSelectUp = false;
            }

            // The base update runs after the positions change, so the menu draws with this frame's
            // layout.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to game input.
        /// Supports the D-pad (left, right, up, down).
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // player pressed the select button.
            if (input.IsButtonPressed(Buttons.B, 0))
            {
                // B cancels on the fixed ControllerIndex; the IsMenuCancel branch below also
                // cancels for the controlling player.
                OnCancel((PlayerIndex)GameScreen.ControllerIndex);
            }

            // Go to left screenshot if the user has not excedded the leftmost boundary
            // and no movement of the screenshots is taking place in that moment.
            // Also, update selectedEntry.
            if (input.IsButtonDown(Buttons.DPadLeft, 0) && 
                m_bscrollLevelSelectLeft == false && m_bscrollLevelSelectRight == false && m_bscrollLevelSelectDown == false && m_bscrollLevelSelectUp == false)
            {
                // selectedEntry % numLevels == 0 means the first level of a world, so moving left
                // never crosses into the world above.
                if (selectedEntry % numLevels != 0)
                {
                    --selectedEntry;
                    m_bscrollLevelSelectLeft = true;
                }
                // It returns even when nothing moved, so one D-pad action is handled per frame and
                // the select check below is skipped.
                return;
            }

            // Go to right screenshot if the user has not excedded the rightmost boundary
            // and no movement of the screenshots is taking place in that moment.
            // Also, update selectedEntry.
            if (input.IsButtonDown(Buttons.DPadRight, 0) &&
                m_bscrollLevelSelectLeft == false && m_bscrollLevelSelectRight == false && m_bscrollLevelSelectDown == false && m_bscrollLevelSelectUp == false)
            {
                // Moving right stops at the last level of each world, since (index + 1) %
                // numLevels == 0 there.
                if ((selectedEntry + 1) % numLevels != 0)
                {
                    ++selectedEntry;
                    m_bscrollLevelSelectRight = true;
                }

                if (selectedEntry >= numWorlds * numLevels)
                {
                    selectedEntry = numLevels;
                    m_bscrollLevelSelectRight = false;
                }
                return;
            }

            // Go to lower screenshot slot if the user has not excedded the boundary
            // and no movement of the screenshots is taking place in that moment.
            // Also, update selectedEntry.
            if (input.IsButtonPressed(Buttons.DPadDown, 0) &&
                m_bscrollLevelSelectLeft == false && m_bscrollLevelSelectRight == false && m_bscrollLevelSelectDown == false && m_bscrollLevelSelectUp == false)
            {
                // Moving down is only allowed from the first two worlds: indices below 20 go down
                // by one world of 10.
                if (selectedEntry < numLevels * 2)
                {
                    selectedEntry += numLevels;
                    m_bscrollLevelSelectDown = true;
                }
                if (selectedEntry >= numWorlds * numLevels)
                {
                    // Index 30 would fall past the grid, so the selection clamps to the last menu
                    // entry.
                    selectedEntry = menuEntries.Count - 1;
                    m_bscrollLevelSelectDown = true;
                }

                return;
            }
            // Go to higher screenshot slot if the user has not excedded the boundary
            // and no movement of the screenshots is taking place in that moment.
            // Also, update selectedEntry.
            if (input.IsButtonPressed(Buttons.DPadUp, 0) &&
                m_bscrollLevelSelectLeft == false && m_bscrollLevelSelectRight == false && m_bscrollLevelSelectDown == false && m_bscrollLevelSelectUp == false)
            {
                // Moving up is only allowed from world 2 or 3; from world 1 nothing changes and
                // the selection cannot go below 0.
                if (selectedEntry >= numLevels)
                {
                    selectedEntry -= numLevels;
                    m_bscrollLevelSelectUp = true;
                }
                if (selectedEntry < 0)
                {
                    selectedEntry += numLevels;
                    m_bscrollLevelSelectDown = false;
                }
                return;
            }

            PlayerIndex playerIndex;
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Locked levels ignore the select button, so a level whose file is missing can
                // never be started.
                if (isLevelUnlocked[selectedEntry])
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                    return;
                }
            }
            // Go back to the main menu.
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        #region Draw Menu

        /// <summary>
        /// Draws the sky, the clouds and the level screenshots.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Sky Blue Color correction
            ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241));

            // The clouds use their own SpriteBatch Begin/End pair, so they must be drawn before
            // this batch begins.
            m_clouds.Draw(gameTime, TransitionAlpha);

            spriteBatch.Begin();

            // Only drawing the images that should be drawn.
            for (int y = 0; y < numWorlds; ++y)
            {
                for (int x = 0; x < numLevels; ++x)
                {
                    Color color = new Color(Color.White, TransitionAlpha);
                    // Locked previews are drawn faint (alpha 55), but during TransitionOff they
                    // use TransitionAlpha so they fade out along with the rest.
                    if (isLevelUnlocked[x + y * numLevels] == false && ScreenState != ScreenState.TransitionOff)
                    {
                        color = new Color(Color.White, 55);
                    }
                   

                    // Drawing the shots.
                    spriteBatch.Draw(levelPreviews[x + (y * numLevels)],new Vector2(m_vec_Shots_Pos.X + x * 580, m_vec_Shots_Pos.Y + y * 600), color);
                }
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}

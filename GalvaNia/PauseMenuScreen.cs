/*
 * Shows a popup pause menu over the running level with image buttons to resume, restart the same
 * level or return to the main menu. The constructor builds text entries and matching MenuButtons,
 * with button textures from AssetManager, and hooks both to the same handlers. Draw darkens the
 * screens beneath, draws a backdrop chosen by the level's id, stacks the buttons beside it and
 * then lets the base menu draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Only Data.Id is read from it: Draw uses it to pick the backdrop, and the restart handler
        /// uses it to reload the same level.
        /// </summary>
        Level _level;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(Level level)
            : base("Paused")
        {
            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry replayLevelMenuEntry = new MenuEntry("Replay Level");
            MenuEntry quitGameMenuEntry = new MenuEntry("Return to Menu");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            replayLevelMenuEntry.Selected += ReplayLevelMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            resumeGameMenuEntry.UserDefinedPosition = true;
            replayLevelMenuEntry.UserDefinedPosition = true;
            quitGameMenuEntry.UserDefinedPosition = true;

            // Buttons are added in the order resume, restart, menu, and Draw places them top to
            // bottom in list order.
            MenuButton btn = new MenuButton();

            btn.userDefinedPosition = true;
            btn.OffImage = AssetManager.GetTexture("resume-OFF");
            btn.OnImage = AssetManager.GetTexture("resume-ON");
            btn.Selected += OnCancel;
            MenuButtons.Add(btn);

            btn = new MenuButton();
            btn.userDefinedPosition = true;
            btn.OffImage = AssetManager.GetTexture("restart-OFF");
            btn.OnImage = AssetManager.GetTexture("restart-ON");
            btn.Selected += ReplayLevelMenuEntrySelected;
            MenuButtons.Add(btn);

            btn = new MenuButton();
            btn.userDefinedPosition = true;
            btn.OffImage = AssetManager.GetTexture("to-menu-OFF");
            btn.OnImage = AssetManager.GetTexture("to-menu-ON");
            btn.Selected += QuitGameMenuEntrySelected;
            MenuButtons.Add(btn);

            _level = level;
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Replay Level menu entry is selected.
        /// </summary>
        void ReplayLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Closes the popup with the same handler the resume button uses, then reloads the
            // level.
            OnCancel(e.PlayerIndex);

            // Puts the shared audio emitter back at the origin before the new GameplayScreen is
            // built.
            ScreenManager.AudioEmitter.Position = Vector3.Zero;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(_level.Data.Id.ToString()));

        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex, new BackgroundScreen(),
                                                           new MainMenuScreen());
        }

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            ScreenManager.SpriteBatch.Begin();
            Vector2 pos = new Vector2(430, 245);
            // The backdrop is picked by id: 5 and 99 give grassy, 25 gives lava, and 35 draws lava
            // and then icy over it at the same spot, so icy is what shows. Id 99 fails the first
            // test, so it never reaches the icy check.
            if (_level.Data.Id > 19 && _level.Data.Id != 99)
            {
                ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("pause-screen-lava"), pos, new Color(Color.White, TransitionAlpha));
                if (_level.Data.Id > 29)
                {
                    ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("pause-screen-icy"), pos, new Color(Color.White, TransitionAlpha));
                }
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("pause-screen-grassy"), pos, new Color(Color.White, TransitionAlpha));
            }

            ScreenManager.SpriteBatch.End();

            // Buttons start 210 pixels right of the backdrop, at x 640 and y 290, and each one
            // moves the next down by its OnImage height. With 60-pixel images they sit at 290, 350
            // and 410.
            Vector2 position = new Vector2((pos.X + 210), 290);

            foreach (MenuButton button in MenuButtons)
            {
                button.Position = position;
                position.Y += button.OnImage.Height;

                // This passes false for selected, so this loop never highlights a button.
                button.Draw(this, button.Position, false, gameTime);
            }

            base.Draw(gameTime);

        }
        #endregion

        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, String text, int xPos, int yPos,
                                Color textColor, Color outlineColor)
        {

            // Both colors take the transition alpha, so the text fades with the popup. The outline
            // is drawn at the four diagonal one-pixel offsets before the text is drawn on top.
            textColor = new Color(textColor, TransitionAlpha); //transitial alpha is in GameScreen here
            outlineColor = new Color(outlineColor, TransitionAlpha);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);


        }


    }
}

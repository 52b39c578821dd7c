/*
 * Builds and runs the title menu. LoadContent lays out image buttons whose set depends on
 * Guide.IsTrialMode and wires each button's Selected event to a handler. Those handlers open
 * another screen, show the marketplace or exit the game. HandleInput replaces the base navigation,
 * so left and right cycle through the buttons in the order they were added, while select and
 * cancel go to OnSelectEntry and OnCancel. Update rebuilds the screen once trial mode ends,
 * telling the two layouts apart by button count, and Draw paints the background, centred title and
 * bottom-right tagline before the buttons.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
#endregion

namespace GalvaNia
{
    /// The main menu screen, first thing the player sees on start-up.
    partial class MainMenuScreen : MenuScreen
    {
        #region Fields

        private Texture2D tex_bg;
        private Texture2D tex_titleText;
        private List<MenuButton> menuOptions = null;

        private int selection = 0;
        /// <summary>
        /// The background is drawn at this position.
        /// </summary>
        private Vector2 bgPos = Vector2.Zero;
        #endregion
        #region Initialization

        /// Constructor.
        public MainMenuScreen()
            : base("Main Menu")
        {
        }

        public override void LoadContent()
        {
            tex_bg = AssetManager.GetTexture("main-menu");
            tex_titleText = AssetManager.GetTexture("title-text");

            TransitionOffTime = TimeSpan.FromSeconds(0.7);
            TransitionOnTime = TimeSpan.FromSeconds(1);

            ScreenState = ScreenState.TransitionOn;
            // Any text menu entries are stacked from y 300 downward, one font line apart and
            // centred horizontally, while the buttons below are positioned separately.
            Vector2 menuEntryPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 300);
            foreach (MenuEntry entry in MenuEntries)
            {
                entry.UserDefinedPosition = true;
                entry.Position = menuEntryPosition;
                menuEntryPosition.Y += ScreenManager.Font.LineSpacing;
            }

            menuOptions = new List<MenuButton>(5);
            {
                //Setup Buttons
                Vector2 nextPos;
                // Trial mode adds a buy button to the top row, so the row starts further left.
                // Trial gives play 415, buy 565, credits 715 and exit 865, while the full version
                // gives play 490, credits 640 and exit 790.
                if (Guide.IsTrialMode)
                {
                    nextPos = new Vector2(415, 355.5f);
                }
                else
                {
                    nextPos = new Vector2(490, 355);
                }
                // PlayGame Button
                MenuButton button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("start-OFF");
                button.OnImage = AssetManager.GetTexture("start-ON");
                button.Selected += PlayGameMenuEntrySelected;
                button.Position = nextPos;
                // Buttons are added in navigation order: play, buy (trial only), credits,
                // controls, options, editor, exit. That makes 6 buttons normally and 7 in trial
                // mode, a count that Update relies on.
                MenuButtons.Add(button);
                nextPos.X = nextPos.X + 150;
                // Unlock (Only if in trial mode!)
                if (Guide.IsTrialMode)
                {
                    button = new MenuButton();
                    button.UserDefinedPosition = true;
                    button.OffImage = AssetManager.GetTexture("buy-now-OFF");
                    button.OnImage = AssetManager.GetTexture("buy-now-ON");
                    button.Selected += UnlockGameEntrySelected;
                    button.Position = nextPos;
                    MenuButtons.Add(button);
                    nextPos.X = nextPos.X + 150;
                }
                // Credits Button
                button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("credits-OFF");
                button.OnImage = AssetManager.GetTexture("credits-ON");
                button.Selected += CreditsMenuEntrySelected;
                button.Position = nextPos;
                MenuButtons.Add(button);
                nextPos.X = nextPos.X + 150;
                // A second row, 100 pixels below the first, at x 490 to 790: controls, options
                // and the level editor. Left and right pass through it between credits and exit,
                // so exit stays last, left of play.
                Vector2 rowPos = new Vector2(490, 455);
                // Controls Button
                button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("controls-OFF");
                button.OnImage = AssetManager.GetTexture("controls-ON");
                button.Selected += ControlsMenuEntrySelected;
                button.Position = rowPos;
                MenuButtons.Add(button);
                rowPos.X = rowPos.X + 150;
                // Options Button
                button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("options-OFF");
                button.OnImage = AssetManager.GetTexture("options-ON");
                button.Selected += OptionsMenuEntrySelected;
                button.Position = rowPos;
                MenuButtons.Add(button);
                rowPos.X = rowPos.X + 150;
                // Editor Button
                button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("editor-OFF");
                button.OnImage = AssetManager.GetTexture("editor-ON");
                button.Selected += EditorMenuEntrySelected;
                button.Position = rowPos;
                MenuButtons.Add(button);
                // Exit Game Button
                button = new MenuButton();
                button.UserDefinedPosition = true;
                button.OffImage = AssetManager.GetTexture("exit-OFF");
                button.OnImage = AssetManager.GetTexture("exit-ON");
                button.Selected += ExitMainMenu;
                // Exit reuses nextPos, which still points one step right of credits on the top
                // row, because the second row advanced its own rowPos.
                button.Position = nextPos;
                MenuButtons.Add(button);
                base.LoadContent();
            }
        }

        #endregion

        #region Handle Input

        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Play is the only button that goes through LoadingScreen, with the level select
            // screen as the target.
            LoadingScreen.Load(ScreenManager, true, SYTAREL_Statics.playerOne, new LevelSelectScreen());
        }
        void EditorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Editor, controls and options are added on top of this screen without exiting it.
            ScreenManager.AddScreen(new EditorMenuScreen(), SYTAREL_Statics.playerOne);
        }
        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsScreen(), SYTAREL_Statics.playerOne);
        }
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), SYTAREL_Statics.playerOne);
        }
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Credits first moves this screen into its off-transition, but it does not call
            // ExitScreen.
            ScreenState = ScreenState.TransitionOff;
            ScreenManager.AddScreen(new CreditsMenuScreen(), SYTAREL_Statics.playerOne);
        }
        void UnlockGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[SYTAREL_Statics.playerOne];
            // The marketplace opens only when a gamer is signed in at that index, is signed into
            // Live and may purchase content, and failing any check shows a message box instead.
            if ((gamer != null) && (gamer.IsSignedInToLive == true) && (gamer.Privileges.AllowPurchaseContent == true))
            {
                // Show the marketplace.
                Guide.ShowMarketplace(SYTAREL_Statics.playerOne);
            }
            else
            {
                //prompt user to signin or upgrade.
                MessageBoxScreen message = new MessageBoxScreen("Sorry but you need to be signed into an full Xbox \nLive profile to purchase this game.");
                ScreenManager.AddScreen(message, SYTAREL_Statics.playerOne);
            }
        }

        void ExitMainMenu(object sender, PlayerIndexEventArgs e)
        {
            // Sets the off-transition, removes the screen, then asks the game to exit.
            ScreenState = ScreenState.TransitionOff;
            ExitScreen();
            GameStateManagementGame.MainGame.Exit();
        }

        #endregion
        #region User Input - Menu

        /// Most of the menu controls over-ride the standard ones.
        public override void HandleInput(InputState input)
        {
            // Left reads the pad at SYTAREL_Statics.playerIndex and steps selectedEntry back one.
            // With buttons it wraps from 0 to the last one, e.g. 0 to 5 (exit) with six buttons.
            // With no buttons it wraps to the second-last text entry, e.g. 0 to 2 with four
            // entries.
            if (input.IsButtonPressed(Buttons.LeftThumbstickLeft, SYTAREL_Statics.playerIndex) || input.IsButtonPressed(Buttons.DPadLeft, SYTAREL_Statics.playerIndex))
            {
                selectedEntry--;
                if (menuButtons.Count == 0)
                {
                    if (selectedEntry < 0)
                    {
                        selectedEntry = menuEntries.Count - 1;
                        selectedEntry--;
                    }
                }
                else
                {
                    if (selectedEntry < 0)
                    {
                        selectedEntry = menuButtons.Count - 1;
                    }
                }
            }
            if (input.IsButtonPressed(Buttons.LeftThumbstickRight, SYTAREL_Statics.playerIndex) || input.IsButtonPressed(Buttons.DPadRight, SYTAREL_Statics.playerIndex))
            {
                // Right steps forward and wraps past the last button to 0, but with no buttons it
                // wraps to index 1 instead.
                selectedEntry++;
                if (menuButtons.Count == 0)
                {
                    if (selectedEntry >= menuEntries.Count)
                    {
                        selectedEntry = 0;
                        selectedEntry++;
                    }
                }
                else
                {
                    if (selectedEntry >= menuButtons.Count)
                    {
                        selectedEntry = 0;
                    }
                }
            }
            // The out argument writes the player who pressed back into SYTAREL_Statics.playerOne,
            // which every handler above then uses. Select is checked first, so if both fire in one
            // frame, cancel is ignored.
            if (input.IsMenuSelect(SYTAREL_Statics.playerOne, out SYTAREL_Statics.playerOne))
            {
                OnSelectEntry(selectedEntry, SYTAREL_Statics.playerOne);
            }
            else if (input.IsMenuCancel(SYTAREL_Statics.playerOne, out SYTAREL_Statics.playerOne))
            {
                OnCancel(SYTAREL_Statics.playerOne);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Both run at the start of every Update, before the trial check.
            SYTAREL_Statics.InitDevice();
            SYTAREL_Statics.InitLoad();

            // More than six buttons means the menu was built in trial mode. Once the trial ends,
            // the screen reloads itself so the buy button disappears.
            if (menuButtons.Count > 6)
            {
                // ExitScreen runs before the load, so the trial-layout menu is removed while
                // LoadingScreen brings up a fresh MainMenuScreen whose LoadContent builds the
                // six-button layout.
                if (Guide.IsTrialMode == false)
                {
                    ExitScreen();
                    LoadingScreen.Load(ScreenManager, false, SYTAREL_Statics.playerOne, new MainMenuScreen());
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion
        #region Draw

        /// Draw
        public override void Draw(GameTime gameTime)
        {
            // Make some shortcut references to the screen components.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Fade to black in the background
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            // This colour carries TransitionAlpha, so the background fades with the screen's 1 s
            // on and 0.7 s off transitions.
            Color background = new Color(Color.White, TransitionAlpha);

            //Draw background
            spriteBatch.Begin();

            spriteBatch.Draw(tex_bg, bgPos, background);

            //title
            Vector2 titlePos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - (tex_titleText.Width / 2), 10);
            // The title is centred horizontally, 10 pixels from the top.
            spriteBatch.Draw(tex_titleText, titlePos, new Color(Color.White, TransitionAlpha));

            //string tagtoline
            string outlinedText = "Powered by Farseer Physics";
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 screenSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 taglineSize = font.MeasureString(outlinedText);
            // Aligns the tagline to the bottom-right corner with 60- and 30-pixel margins, e.g. on
            // 1280×720 a 300×30 string lands at (920, 660).
            Vector2 taglinePos = new Vector2(
                    screenSize.X - taglineSize.X - 60,
                    screenSize.Y - taglineSize.Y - 30);
            DrawOutlinedText(spriteBatch, font, outlinedText, (int)taglinePos.X, (int)taglinePos.Y, new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            spriteBatch.End();

            //Draw the buttons
            foreach (MenuButton button in MenuButtons)
            {
                // Buttons are drawn after spriteBatch.End, each at its own Position with false for
                // isSelected.
                button.Draw(this, button.Position, false, gameTime);
            }
            base.Draw(gameTime);
        }
        /// <summary>
        /// Uses the same outline scheme as the credits screen: four one-pixel diagonal copies in
        /// the outline colour, then the text on top.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, String text, int xPos, int yPos, Color textColor, Color outlineColor)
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

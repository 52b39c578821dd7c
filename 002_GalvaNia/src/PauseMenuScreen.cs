#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion Using Statements

namespace GalvaNia
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        /// <summary>
        /// Level whose elapsed time is shown in the overlay. Draw reads it every frame, so it must
        /// not be null.
        /// </summary>
        private Level _level;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(Level l)
            : base("Paused")
        {
            // As a popup, the screens underneath keep drawing. That is why Draw darkens them
            // rather than clearing the screen.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Return to Menu");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
            // Marks the entries as placed by this screen. Draw then assigns their positions every
            // frame.
            resumeGameMenuEntry.UserDefinedPosition = true;
            quitGameMenuEntry.UserDefinedPosition = true;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            _level = l;
        }

        #endregion Initialization


        #region Handle Input

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// This uses the loading screen to transition from the game
        /// back to the main menu screen.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Replaces the current screens with the background and the main menu through the
            // loading screen.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        #endregion Handle Input

        #region Draw

        /// <summary>
        /// Override Draw so we can set a semi-transparent background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
                        
            ScreenManager.SpriteBatch.Begin ();
            // The black copy is 5 px larger on every side, so it shows as a border behind the wood
            // panel. Both copies fade with TransitionAlpha.
            ScreenManager.SpriteBatch.Draw (AssetManager.GetTexture ("Wood"), new Microsoft.Xna.Framework.Rectangle (430, 245, 410, 260), new Color (Color.Black, TransitionAlpha));
            ScreenManager.SpriteBatch.Draw (AssetManager.GetTexture ("Wood"), new Microsoft.Xna.Framework.Rectangle (435, 250, 400, 250), new Color (Color.White, TransitionAlpha));
            ScreenManager.SpriteBatch.End ();

            Vector2 position;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The anchor sits 50 px below the screen centre. The two times are drawn 150 and 100
            // px above it, and the entries stack downward from it. For example, on a 720 px tall
            // viewport the anchor is at y 410, the times at 260 and 310, and the first entry at
            // 410.
            position = new Vector2 (viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 + 50);

            ScreenManager.SpriteBatch.Begin ();
            {
                // Minutes and seconds are not zero-padded, so 1 minute 5 seconds shows as "1:5".
                string timeString = "Current Time: " + _level.CurrentTime.Minutes.ToString () + ":" + _level.CurrentTime.Seconds.ToString ();
                DrawOutlinedText (ScreenManager.SpriteBatch, ScreenManager.Font, timeString,
                                  (int)(position.X - ScreenManager.Font.MeasureString (timeString).X / 2),
                                  (int)(position.Y - 150), Color.White, Color.Black);

                string bestTimeString = "Best Time: 00:00";
                DrawOutlinedText (ScreenManager.SpriteBatch, ScreenManager.Font, bestTimeString,
                                  (int)(position.X - ScreenManager.Font.MeasureString (bestTimeString).X / 2),
                                  (int)(position.Y - 100), Color.White, Color.Black);
            }
            ScreenManager.SpriteBatch.End ();

            // Positions are recomputed every frame so the entries follow the current viewport
            // size. Entries are spaced one font line apart.
            foreach (MenuEntry entry in MenuEntries) {
                entry.UserDefinedPosition = true;
                entry.Position = position;
                position.Y += ScreenManager.Font.LineSpacing;
            }

            // The base draw renders the entries, so it must come after their positions are set
            // above.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws an outline by stamping the text in the outline colour at the four diagonal 1-pixel
        /// offsets, then draws the text itself on top.
        /// </summary>
        void DrawOutlinedText(SpriteBatch spriteBatch,
                              SpriteFont font,
                              string text,
                              int xPos,
                              int yPos,
                              Color textColor,
                              Color outlineColor)
        {
            // Both colours take the screen's transition alpha so the text fades in and out with
            // the popup.
            textColor = new Color(textColor, TransitionAlpha);
            outlineColor = new Color(outlineColor, TransitionAlpha);

            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);            

            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }

        #endregion Draw
    }
}

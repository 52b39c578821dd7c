using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseEditorGameMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseEditorGameMenuScreen()
            : base("Paused")
        {
            // Shown as a popup over the editor's game view, which stays drawn beneath it.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry saveGameEntry = new MenuEntry("Save Level");
            MenuEntry quitGameMenuEntry = new MenuEntry("Return to Editor");
            
            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            // Saving leaves this menu open, so the player can still resume or return afterwards.
            saveGameEntry.Selected += SaveMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(saveGameEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }


        #endregion Initialization

        #region Handle Input

        /// <summary>
        /// Event handler for when the Save Level menu entry is selected.
        /// </summary>
        void SaveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            EditorScreen.SaveToXML ();
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Builds a fresh EditorScreen through the loading screen, passing on the player who
            // opened this menu.
            LoadingScreen.Load (ScreenManager, false, ControllingPlayer, new EditorScreen ());
        }

        #endregion
                
        #region Draw

        /// <summary>
        /// Override Draw so we can set a semi-transparent background.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // The darkening above has to come first so the entries drawn here appear over the
            // dimmed screens.
            base.Draw(gameTime);
        }

        #endregion Draw
    }
}

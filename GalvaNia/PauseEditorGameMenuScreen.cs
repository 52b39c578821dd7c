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
            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            // Entries appear in the order they are added below: resume, save, return to editor.
            MenuEntry saveMenuEntry = new MenuEntry("Save Level");
            MenuEntry returnToEditorMenuEntry = new MenuEntry("Return to Editor");



            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            saveMenuEntry.Selected += SaveMenuEntrySelected;
            returnToEditorMenuEntry.Selected += ReturnToEditorMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(saveMenuEntry);
            MenuEntries.Add(returnToEditorMenuEntry);
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Save Level menu entry is selected.
        /// </summary>
        void SaveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {

            // The level is saved without closing the popup, so the player can still resume or
            // leave afterwards.
            EditorScreen.SaveToXML();
            
        }

        /// <summary>
        /// Event handler for when the Return to Editor menu entry is selected.
        /// </summary>
        void ReturnToEditorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A new EditorScreen is built rather than returning to an earlier one, and the player
            // passed is ControllingPlayer, not e.PlayerIndex.
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                               new EditorScreen());
        }


        #endregion

        #region Draw

        /// <summary>
        /// The fade must come before base.Draw, so the menu entries are drawn over the darkened
        /// image and not under it.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }


        #endregion
    }
}

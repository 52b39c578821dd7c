using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// The editor's pause menu: resume editing, test the level, save it, or leave the editor.
    /// EditorScreen packs its tiles into EditorScreen.Data before it opens this menu.
    /// </summary>
    class PauseEditorMenuScreen : MenuScreen
    {
        public PauseEditorMenuScreen(EditorScreen editorScreen)
            : base("Paused")
        {
            IsPopup = true;

            MenuEntry resumeMenuEntry = new MenuEntry("Resume Editing");
            MenuEntry testMenuEntry = new MenuEntry("Test Level");
            MenuEntry saveMenuEntry = new MenuEntry("Save Level");
            MenuEntry quitMenuEntry = new MenuEntry("Quit Editor");

            resumeMenuEntry.Selected += OnCancel;
            testMenuEntry.Selected += TestMenuEntrySelected;
            saveMenuEntry.Selected += SaveMenuEntrySelected;
            quitMenuEntry.Selected += QuitMenuEntrySelected;

            MenuEntries.Add(resumeMenuEntry);
            MenuEntries.Add(testMenuEntry);
            MenuEntries.Add(saveMenuEntry);
            MenuEntries.Add(quitMenuEntry);
        }

        /// <summary>
        /// Plays the level as it stands in EditorScreen.Data.
        /// </summary>
        void TestMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new EditorGameplayScreen());
        }

        void SaveMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            EditorScreen.SaveToXML();
        }

        void QuitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new BackgroundScreen(), new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}

namespace GalvaNia
{
    /// <summary>
    /// Level select menu screen.
    /// </summary>
    class LevelSelectMenuScreen : GridScreen
    {
        #region Fields

        /// <summary>
        /// Exactly fills the 10 by 10 grid given to the base constructor, one slot per level
        /// number.
        /// </summary>
        const int LevelSlots = 100;
        private bool[] isFile = new bool[LevelSlots];
        private bool[] isUnlocked = new bool[LevelSlots];

        #endregion Fields

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelSelectMenuScreen()
            : base("Level Select", 10, 10)
        {
            string basePath = "Content/Levels/";
            
            for (int i = 0; i < LevelSlots; i++)
            {
                MenuEntry entry = new MenuEntry(i.ToString());
                entry.Selected += LevelMenuEntrySelected;

                menuEntries.Add(entry);
                
                // Level i counts as present when the compiled file Content/Levels/i.xnb exists,
                // relative to the working directory.
                bool currentLevelExists = System.IO.File.Exists (basePath + i + ".xnb");

                if (currentLevelExists) {
                    isFile[i] = true;
                    // Present levels are coloured green when unlocked and red otherwise. Missing
                    // levels keep the default colour.
                    if (isUnlocked[i]) {
                        menuEntries[i].InActiveColor = Microsoft.Xna.Framework.Graphics.Color.Green;
                    }
                    else {
                        menuEntries[i].InActiveColor = Microsoft.Xna.Framework.Graphics.Color.Red;
                    }
                } else {
                    isFile[i] = false;
                }
            }
        }
        #endregion Initialization
                
        #region Handle Input

        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Choosing a slot with no level file does nothing.
            if (isFile[selectedEntry])
            {
                // Stores the id before gameplay loads. The slot number is also passed as the level
                // name.
                Global.LevelId = selectedEntry;
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(selectedEntry.ToString()));
            }
        }        
        #endregion
    }
}

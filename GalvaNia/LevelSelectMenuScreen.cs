#region Using Statements
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GalvaNia
{
	/// <summary>
	/// The level select menu screen is the screen where the player can decide which level to load
    /// It provides the user with a list of currently available levels
	/// </summary>
	class LevelSelectMenuScreen : GridScreen
	{
        #region Fields

        /// <summary>
        /// 100 slots fill the 10x10 grid, and a slot number is both the menu index and the level
        /// id.
        /// </summary>
        private const int LevelSlots = 100;

        private bool[] isFile = new bool[LevelSlots];
        private bool[] isUnlocked = new bool[LevelSlots];

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public LevelSelectMenuScreen() : base("Level Select", 10, 10)
		{
            // Create appropriate amount of empty menu entries
            string levelDirectory = @"Content/Levels/"; //this is the data folder directory

            // A slot counts as a level only if Content/Levels/<i>.xnb exists relative to the
            // working directory, for example slot 7 needs Content/Levels/7.xnb.
            for (int i = 0; i < LevelSlots; i++)
            {
                MenuEntry levelEntry = new MenuEntry(i.ToString());

                levelEntry.Selected += LevelMenuEntrySelected;
                menuEntries.Add(levelEntry);

                if (File.Exists(levelDirectory + i.ToString() + ".xnb"))
                {
                    isFile[i] = true;

                    if (isUnlocked[i])
                    {
                        //if the level is unlocked, it's in active color is green
                        menuEntries[i].InActiveColor = Color.Green;
                    }
                    else
                    {
                        //if the level is locked, it's in active color is red
                        menuEntries[i].InActiveColor = Color.Red;
                    }
                }
                else
                {
                    isFile[i] = false;
                }
            }
		}

        #region Event Handlers

        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Choosing a slot with no level file does nothing.
            if (isFile[this.selectedEntry]) //if the file exists
            {
                // The id is recorded globally before the gameplay screen is queued.
                Global.LevelId = selectedEntry;
                
                LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new GameplayScreen(selectedEntry.ToString()));
            }
        }

        #endregion


    }
}

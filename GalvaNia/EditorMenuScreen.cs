using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace GalvaNia
{
	/// <summary>
	/// The editor menu screen is where a level slot is picked to open in the editor.
	/// </summary>
	class EditorMenuScreen : GridScreen
	{
        const int LevelSlots = 100;

        bool[] isFile = new bool[LevelSlots];

		/// <summary>
		/// A 10 by 10 grid holds the 100 slots.
		/// </summary>
		public EditorMenuScreen() : base("Editor Level Select", 10, 10)
        {
            // The level files in the repository's Content/Levels, three folders above the
            // program's bin/<config>/<tfm>/, while loading goes through the content pipeline as
            // "Levels/<n>".
            string path = System.AppContext.BaseDirectory + "../../../Content/Levels/";
            for(int i = 0; i < LevelSlots; i++)
            {
                MenuEntry levelEntry = new MenuEntry(i.ToString());
                levelEntry.Selected += LevelMenuEntrySelected;
                menuEntries.Add(levelEntry);
                if (File.Exists(path + i + ".xml"))
                {
                    isFile[i] = true;
                    // Slots that already have a file show green.
                    menuEntries[i].InActiveColor = Color.Green;
                }
                else
                    isFile[i] = false;
            }
        }

        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only slots with a file are loaded; other slots open the editor with null Data.
            if (isFile[selectedEntry])
                EditorScreen.Data = ScreenManager.Game.Content.Load<LevelData>("Levels/" + selectedEntry);
            else
                EditorScreen.Data = null;
            EditorScreen.LevelID = selectedEntry;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new EditorScreen());
        }
    }
}

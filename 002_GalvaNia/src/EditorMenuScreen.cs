using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace GalvaNia
{
    /// <summary>
    /// A psuedo-level select screen to grab and edit already made levels, or even create a completely new one.
    /// </summary>
    class EditorMenuScreen : GridScreen
    {
        //Stores the number of level slots available to edit.
        const int LevelSlots = 100;

        //An array of bools to determine whether the level in a slot exists or not.
        bool[] isFile = new bool[LevelSlots];

        /// <summary>
        /// The Constructor
        /// </summary>
        public EditorMenuScreen() :
            base("Editor Level Select",10,10)
        {
            // Choosing an element in the menu.
            const string LEVEL_DIR = "../../../Content/Levels/";

            // There are 100 slots for a 10x10 grid; each entry's index is its level id, which ties
            // isFile[i] to menuEntries[i].
            for (int i = 0; i < LevelSlots; ++i)
            {
                MenuEntry level = new MenuEntry(i.ToString());
                
                level.Selected += LevelMenuEntrySelected;

                menuEntries.Add(level);

                //Determine if the level exist or not and update its color.
                //Existing levels are shown in green.
                if(File.Exists(LEVEL_DIR + i +".xml"))
                {
                    isFile[i] = true;
                    // Existing levels turn green; missing ones keep their default color and open
                    // as a new empty level.
                    menuEntries[i].InActiveColor = Color.Green;
                }
                else
                {
                    isFile[i] = false;
                }
                
            }
        }
        

        /// <summary>
        /// An event handler fired when a menu entry is selected and clicked on.
        /// </summary>
        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            //Check if the level exists or not, to load either a new empty level or load and edit an existing one.
            if (isFile[selectedEntry])
            {
                // The existence check looks for an .xml under a relative source path, but loading
                // goes through the content pipeline by slot number, so both must exist for a level
                // to open.
                EditorScreen.Data = ScreenManager.Game.Content.Load<LevelData>("Levels/" + selectedEntry);
            }
            else
            {
                // Data is static and shared, so it is cleared here to keep the last edited level
                // from leaking into a new slot.
                EditorScreen.Data = null;
            }
            EditorScreen.LevelID = selectedEntry;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new EditorScreen());
        }
    }
}

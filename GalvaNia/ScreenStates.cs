/*
 * Enumerations for screen transition phases, the rank a level earns, the phases of playing a
 * level, and the kind of each placed level asset. TypeEnum gives each asset kind a fixed number.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GalvaNia
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// Serializable lets LevelRank be serialized as part of other objects; its members take 0 to 3
    /// in order, so reordering them changes the stored numbers.
    /// </summary>
    [Serializable]
    public enum LevelRank
    {
        NONE,
        ONE,
        TWO,
        THREE,
    }

    public enum LevelState
    {
        Intro,
        InGame,
        Finish,
        Completed,
    }

    //Enums for the different tile types
    //  TYPES FOR ALL OF THE ASSETS PLACED
    public enum TypeEnum
    {
        TOPFLOOR = 0,
        FLOOR = 1,
        /// <summary>
        /// TypeEnum skips 2 and 16, so its values are not contiguous and cannot be used directly as
        /// indexes into a dense array.
        /// </summary>
        SPLITTER = 3,
        BOULDER = 4,
        TOGGLE = 5,
        SPRING = 6,
        DISSAPEARING = 7,
        FALLING = 8,
        LAVA = 9,
        GOAL = 10,
        CANNON = 11,
        AIRLIFT = 12,
        LAVABALL = 13,
        LAVAMAKER = 14,
        BASKET = 15,
        COIN = 17,
        GATE = 18,
        HOLDSWITCH = 19,
        ICYCLE = 20,
        MOVING = 21,
        LAVABOULDER = 22,
        ICEBLOCK = 23,
        FILLER = 24,
        BLUEGATE = 25,
        REDGATE = 26,
        CRUSHBLOCK = 27,
        BUSHONE = 28,
        BUSHTWO = 29,
        BUSHTHREE = 30,
        ROCKONE = 31,
        ROCKTWO = 32,
        ROCKTHREE = 33,
        SNOWMANONE = 34,
        SNOWMANTWO = 35,
        TREEONE = 36,
        TREETWO = 37,
        TREETHREE = 38,
        RIDGEDFILLER = 39

    }
}

/*
 * Adds one private rain storm field to the gameplay screen's content, extending the partial screen
 * class with storage for that effect.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace GalvaNia
{
    #region Screen

    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    partial class GameplayScreen : GameScreen
    {
        #region Content

        /// <summary>
        /// Holds the screen's single storm instance; like any reference field it stays null until
        /// something assigns it.
        /// </summary>
        private RainStorm2D storm;

        #endregion
    }
    #endregion
}

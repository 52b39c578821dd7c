#region File Description
//-----------------------------------------------------------------------------
// LevelSelectScreen.cs
//-----------------------------------------------------------------------------
#endregion

using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// The Level Select screen lets the user pick a level from a grid of worlds and levels.
    /// Scrolls the level previews left/right and upwards/downwards.
    /// </summary>
    partial class LevelSelectScreen : MenuScreen
    {
        #region Attributes
        #region Start Transition Effect Attributes

        /// <summary>
        /// Activates the scrolling to level select left.
        /// </summary>
        private bool m_bscrollLevelSelectLeft;

        /// <summary>
        /// Activates the scrolling to level select right.
        /// </summary>
        private bool m_bscrollLevelSelectRight;

        /// <summary>
        /// Activates the scrolling to level select down.
        /// </summary>
        private bool m_bscrollLevelSelectDown;

        /// <summary>
        /// Activates the scrolling to level select up.
        /// </summary>
        private bool m_bscrollLevelSelectUp;

        /// <summary>
        /// Distance of the image slots scrolled.
        /// </summary>
        private int m_iDeltaDistance;

        /// <summary>
        /// Vertical value of the image slot scrolled.
        /// </summary>
        private int m_iDeltaVerticalDistance;

        #endregion

        #region Shots Attributes

        /// <summary>
        /// This is the top-left of the menu entry grid; it moves by the same amount as
        /// m_vec_Shots_Pos during scrolling so labels and previews stay lined up.
        /// </summary>
        private Vector2 m_vec_GridPos; // Imgslots

        private Vector2 m_vec_Shots_Pos; // Shots

        /// <summary>
        /// The clouds in the background
        /// </summary>
        private ParallaxClouds m_clouds;

        #endregion

        #endregion
    }
}

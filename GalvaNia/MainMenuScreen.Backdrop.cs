/*
 * Holds the main menu's scrolling backdrop state: textures, plus paired positions and a velocity
 * for each mountain, grass and splitter layer. MoveMountains advances both copies of a layer by
 * velocity times elapsed seconds. LimitMountains moves a copy that has passed fully off the left
 * edge back to the right edge of the viewport. The screen also starts the tutorial level and exits
 * the game on cancel.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    partial class MainMenuScreen : MenuScreen
    {
        private Texture2D tex_panel;
        private Texture2D tex_splitter;
        private Texture2D tex_mountains;
        private Texture2D tex_mountains2;
        private Texture2D tex_grass;

        /// <summary>
        /// Each layer position array needs at least two entries, one per texture copy, since both
        /// helpers index 0 and 1.
        /// </summary>
        private Vector2[] vec_mountainsPos;
        private Vector2 vec_mountainsVel;

        private Vector2[] vec_mountLayer2Pos;
        private Vector2 vec_mountLayer2Vel;

        private Vector2[] vec_mountLayer3Pos;
        private Vector2 vec_mountLayer3Vel;

        private Vector2[] vec_grassPos;
        private Vector2 vec_grassVel;

        private Vector2 vec_splitterPos;
        private Vector2 vec_splitterVel;

        private float rotationAngle; // angle of rotation (radians)

        ParallaxClouds clouds;

        #region Handle Input

        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The id is stored globally, and its string form is handed to the new gameplay screen.
            Global.LevelId = 99;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(Global.LevelId.ToString()));
        }

        /// <summary>
        /// When the user cancels the main menu, exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }

        #endregion

        #region Update and Draw

        private void MoveMountains(ref Vector2[] pos, Vector2 vel, float elapsedSeconds)
        {
            // With vel (-20, 0) and 0.5 seconds, both copies move by (-10, 0), so their spacing
            // never changes.
            Vector2 velocity = vel * elapsedSeconds;
            pos[0] += velocity;
            pos[1] += velocity;
        }

        private void LimitMountains(ref Vector2[] pos)
        {
            // The threshold uses the tex_mountains width for whichever layer is passed; with width
            // 512, a copy at X -600 jumps to the viewport width, such as 800.
            if (pos[0].X < 0 - tex_mountains.Width)
            {
                pos[0].X = ScreenManager.GraphicsDevice.Viewport.Width;
            }
            if (pos[1].X < 0 - tex_mountains.Width)
            {
                pos[1].X = ScreenManager.GraphicsDevice.Viewport.Width;
            }
        }

        #endregion
    }
}

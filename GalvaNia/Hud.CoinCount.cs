/*
 * Draws the player's coin total as shadowed white text on the heads-up display.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace GalvaNia
{
    partial class Hud
    {
        #region Methods
        public void Draw(SpriteBatch spriteBatch)
        {
            // new Vector2(20) sets both X and Y, placing the text at (20, 20).
            DrawShadowedString(spriteBatch, hudFont, level.Player.CoinsCollected.ToString(), new Vector2(20), Color.White);
        }
        #endregion
    }
}

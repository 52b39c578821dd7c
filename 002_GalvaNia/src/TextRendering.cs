using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Draws a string centred at a world position by projecting it to screen space each draw.
    /// </summary>
    public class TextRendering
    {
        String text;
        private Vector2 position;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public TextRendering(String text, Vector2 position)
        {
            this.text = text;
            this.position = position;
        }   
       
        public void Draw(SpriteBatch spriteBatch, Camera camera)
        {
            // Identity world matrix because position is already in world space; Z is fixed at 0 on
            // the play plane.
            Vector3 worldPosition = Global.Graphics.GraphicsDevice.Viewport.Project(new Vector3(position, 0), camera.Projection, camera.View, Matrix.Identity);
            // Projected Z, the depth, is dropped; only screen X and Y are used.
            Vector2 drawLocation = new Vector2(worldPosition.X, worldPosition.Y);
            Hud.DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, text, drawLocation, Color.White);
        }
    }
}

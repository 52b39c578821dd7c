/*
 * Text anchored at a point in the world. Draw projects the 2-D position, at z 0, through the
 * camera's view and projection into viewport pixels and draws it there as shadowed, centred HUD
 * text, so the text moves with the camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    public class TextRendering
    {
        string text;
        Vector2 position;

        #region Properties
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        #endregion

        public TextRendering(string text, Vector2 position) 
        {
            this.text = text;
            this.position = position;
        }

        public void Draw(SpriteBatch spriteBatch, Camera camera)
        {

            // The identity world matrix is used because position is already in world coordinates.
            Vector3 textProjPos = Global.Graphics.GraphicsDevice.Viewport.Project(new Vector3(position, 0), 
                camera.Projection, camera.View, Matrix.Identity);

            Vector2 screenPosition = new Vector2(textProjPos.X, textProjPos.Y);
            Hud.DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, text, screenPosition, Color.White);
        }
    }
}

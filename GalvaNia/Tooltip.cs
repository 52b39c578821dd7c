/*
 * Draws a join tooltip image as a screen-space sprite where a 3D world position lands under a
 * camera, using its own SpriteBatch made from the main game's graphics device.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    class Tooltip
    {
        private Texture2D tex_Tip;

        private Vector3 _kPosition;

        private SpriteBatch spriteBatch;

        private Effect _billBoardEffect;

        private VertexBuffer toolTipVertexBuffer;
        private VertexDeclaration toolTipVertexDeclaration;


        public Vector3 Position
        {
            set { _kPosition = value; }
            get { return _kPosition; }
        }

        public Tooltip()
        {  
            tex_Tip = AssetManager.GetTexture("join-tooltip");

            _kPosition = Vector3.Zero;

            //setup billboarding
            spriteBatch = new SpriteBatch(GameStateManagementGame.MainGame.GraphicsDevice);
        }

        public void Draw(Camera cam)
        {
            // The world matrix is identity, so Position is taken as world coordinates, and only X
            // and Y of the projected point are used.
            Vector3 screenPosition = spriteBatch.GraphicsDevice.Viewport.Project(_kPosition, cam.Projection, cam.View, Matrix.Identity);

            // This is the texture's center in pixels, found by integer division. The image is
            // drawn at 0.3 scale so its middle sits on the projected point.
            Vector2 origin = new Vector2(tex_Tip.Width / 2, tex_Tip.Height / 2);

            spriteBatch.Begin();

            spriteBatch.Draw(tex_Tip, new Vector2(screenPosition.X, screenPosition.Y), null, Color.White, 0, origin, 0.3f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}

/*
 * Loads the options menu's background and panel textures and builds a cloud layer, then lets the
 * base menu screen load its own content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GalvaNiaLibrary;

namespace GalvaNia
{
    partial class OptionsMenuScreen : MenuScreen
    {
        public override void LoadContent()
        {
            tex_bg = AssetManager.GetTexture("background");
            tex_panel = AssetManager.GetTexture("Spring");

            // The viewport height is read at load time, so the cloud layer is sized to the current
            // graphics device.
            clouds = new ParallaxClouds(ScreenManager, 50, ScreenManager.GraphicsDevice.Viewport.Height);

            // Base loading runs last, after this screen's own assets are set.
            base.LoadContent();
        }
    }
}

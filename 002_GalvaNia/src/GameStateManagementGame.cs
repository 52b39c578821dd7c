using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace GalvaNia
{
    /// <summary>
    /// Game root: sets a 1280x720 back buffer and wires up screens, assets and fonts.
    /// </summary>
    public class GameStateManagementGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        AssetManager assetManager;
        Global global;

        GamerServicesComponent gsc;

        public GameStateManagementGame()
        {
            Content.RootDirectory = "Content";

            graphics = new GraphicsDeviceManager(this);
            
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Create the gamer services component
            gsc = new GamerServicesComponent(this);
        }

        protected override void Initialize()
        {
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            // The background screen is added first so the main menu is drawn on top of it.
            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new MainMenuScreen(), null);

            // Assets, globals and fonts are set up before base.Initialize, which initialises the
            // screen manager component and loads its content.
            assetManager = new AssetManager();
            assetManager.Initialise(Content);

            global = new Global();
            global.Initialise(graphics);

            Fonts.LoadContent(Content);
            base.Initialize();
        }

        /// <summary>
        /// Draws the game from background to foreground.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black each frame before the screens draw over it.
            graphics.GraphicsDevice.Clear(Color.Black);

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }
    }
}

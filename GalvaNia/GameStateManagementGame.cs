/*
 * Creates the window, music and shared services, then hands control to the screen manager, which
 * starts on a splash screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace GalvaNia
{
    public class GameStateManagementGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        AssetManager assetManager;
        Global global;
        GamerServicesComponent gsc;
        Song bg;

        public static GameStateManagementGame MainGame;

        public GameStateManagementGame()
        {
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            Components.Add(new GamerServicesComponent(this));
            // Requests a 1280x720 back buffer, which is applied when the graphics device is
            // created.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            gsc = new GamerServicesComponent(this);
            // Static handle to the game, overwritten by each new instance.
            MainGame = this;
        }

        protected override void Initialize()
        {
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            screenManager.AddScreen(new SplashScreen(), null);

            assetManager = new AssetManager();
            // Assets load after the splash screen is queued but before base.Initialize, which
            // initialises the components, including the screen manager.
            assetManager.Initialise(Content);

            bg = Content.Load<Song>("how it begins");
            MediaPlayer.Volume = 0.2f;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(bg);

            global = new Global();
            // Global's static Graphics stays null until this call, so its safe-area properties
            // cannot be read before it.
            global.Initialise(graphics);
            Sound.Initialize();
            Fonts.LoadContent(Content);
            base.Initialize();
        }

        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);
            // Sound is ticked once per drawn frame, before base.Draw lets the screen manager draw.
            Sound.Update();
            base.Draw(gameTime);
        }
    }
}

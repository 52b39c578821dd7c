/*
 * Shows the game-complete screen titled GameOver. LoadContent fetches the splash image and HUD
 * font, and Draw paints the splash plus, in trial mode only, a centred upsell message. Either
 * selecting or cancelling closes the screen and opens a new main menu screen.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage ;


namespace GalvaNia 
{
    class FinishScreen : MenuScreen
    {
        private Texture2D _splashtexture;
        private SpriteFont _font;
        public FinishScreen()
            : base("GameOver")
        {
 
        }

        public override void LoadContent()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            _splashtexture = AssetManager.GetTexture("game-complete");
            _font = AssetManager.GetFont("hudFont");
            base.LoadContent();
        }

        /// <summary>
        /// Draws the finish screen view
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Vector2 stringPosition = new Vector2(640, 540);

            // Subtracting half the measured size centres the text on the fixed point (640, 540); a
            // message measuring 800 by 100 would start at (240, 490). The measuring runs every
            // frame, even when the text is not drawn.
            stringPosition -= this._font.MeasureString(
                "Well done, You have completed the trial! \n\nBuy the full game for a whopping 40 levels in 3 exciting worlds!") / 2.0f;

            

            spriteBatch.Begin();

            spriteBatch.Draw(_splashtexture, Vector2.Zero, Color.White);
            if (Guide.IsTrialMode)
            {
                spriteBatch.DrawString(this._font, "Well done, You have completed the trial! \n\nBuy the full game for a whopping 40 levels in 3 exciting worlds!", stringPosition , Color.LightGray);
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Both exit paths do the same thing: close this screen and push a fresh
            // MainMenuScreen.
            this.ExitScreen();
            this.ScreenManager.AddScreen(new MainMenuScreen(), SYTAREL_Statics.playerOne);
        }

        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            this.ExitScreen();
            this.ScreenManager.AddScreen(new MainMenuScreen(), SYTAREL_Statics.playerOne);
        }
    }
}

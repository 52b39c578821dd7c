/*
 * Shows the how-to-play menu screen over a sky-blue background with drifting clouds. LoadContent
 * sets half-second transitions and fetches three control images, Update advances the clouds, and
 * Draw renders an outlined title plus the images, all faded by the transition alpha. Pressing A on
 * player one pushes a gameplay screen on top.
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
    class ControlsScreen : MenuScreen
    {
        #region Private Fields
        private Texture2D tex_movement;
        private Texture2D tex_jump;
        private Texture2D tex_highJump;

        private ParallaxClouds clouds;
        #endregion

        public ControlsScreen()
            : base("Controls")
        { }

        public override void LoadContent()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            tex_movement = AssetManager.GetTexture("movement");
            tex_jump = AssetManager.GetTexture("jump");
            tex_highJump = AssetManager.GetTexture("jumpHigh");
            clouds = new ParallaxClouds(ScreenManager);

            base.LoadContent();
        }

       


        /// <summary>
        /// The gameplay screen is added on top while this one stays, and base input handling still
        /// runs afterwards.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            //if they press A, start the game!
            if (input.IsButtonPressed(Buttons.A, (int)PlayerIndex.One))
            {
                this.ScreenManager.AddScreen(new GameplayScreen("99"), SYTAREL_Statics.playerOne);
            }
            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.clouds.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Draws the controls screen view
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            this.ScreenManager.GraphicsDevice.Clear(new Color(42, 168, 241, 255));

            // The clouds are drawn after the clear and before this batch begins, so they sit
            // behind the title and images.
            this.clouds.Draw(gameTime,TransitionAlpha);

            spriteBatch.Begin();
            // The title x is the viewport centre minus a fixed 80, not a measured half-width, so
            // it is only roughly centred.
            DrawOutlinedText(spriteBatch, font, "How to Play",
                ScreenManager.GraphicsDevice.Viewport.Width / 2 - 80, 20, new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            // DrawBorderedImage centres these two images on their positions; the jump image below
            // is placed by its top-left corner.
            DrawBorderedImage(tex_movement, new Vector2(250f, 200f), Color.White, Color.Black);
            DrawBorderedImage(tex_highJump, new Vector2(1000f, 200f), Color.White, Color.Black);
            spriteBatch.Draw(tex_jump, new Vector2(150f, 400f), new Color(Color.White , TransitionAlpha));
            spriteBatch.End();
            
            base.Draw(gameTime);
        }


        //draw outlined text
        void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {

            // Four copies offset one unit diagonally in the outline colour go down first, so the
            // final copy at the exact position covers their middle and leaves a thin outline.
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }

        void DrawBorderedImage(Texture2D tex, Vector2 pos, Color drawCol, Color borderCol)
        {
             // Draws the texture twice around its centre: at full size in the border colour, then
             // at 0.95 scale in the draw colour, so a 200-wide image shows a 5-unit border on each
             // side. It uses the screen's shared SpriteBatch, so it must run between Begin and
             // End.
             this.ScreenManager.SpriteBatch.Draw(tex, pos, null, new Color(borderCol, TransitionAlpha), 0.0f,
               new Vector2(tex.Width / 2, tex.Height / 2), 1, SpriteEffects.None, 0.0f);
             this.ScreenManager.SpriteBatch.Draw(tex, pos , null, new Color(drawCol, TransitionAlpha), 0.0f,
                 new Vector2(tex.Width / 2, tex.Height / 2), 0.95f, SpriteEffects.None, 0.0f);
        }
    }
}

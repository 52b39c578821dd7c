/*
 * A popup screen that dims whatever lies behind it and shows one help image in the middle of the
 * viewport. It closes through OnCancel when Start or B is newly pressed on the pad at
 * SYTAREL_Statics.playerIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    class HelpPopup : MenuScreen
    {
        private Level _level;
        private Texture2D tex_help;

        public HelpPopup(Level level, Texture2D tex)
            : base("HelpPopup")
        {
            IsPopup = true;
            _level = level;
            tex_help = tex;
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsButtonPressed( Buttons.Start, SYTAREL_Statics.playerIndex) ||
                input.IsButtonPressed(Buttons.B, SYTAREL_Statics.playerIndex))
            {
                OnCancel(SYTAREL_Statics.playerOne);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The backdrop darkens at two thirds of the popup's transition alpha, so it fades in
            // and out along with the popup.
            this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha *2/3);
            this.ScreenManager.SpriteBatch.Begin();



            // The offsets centre a 500 by 450 image. On a 1280 by 720 viewport, for example, its
            // top-left corner lands at (390, 135).
            Vector2 texPos = new Vector2(this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - 250,
                                               this.ScreenManager.GraphicsDevice.Viewport.Height / 2-225);
            this.ScreenManager.SpriteBatch.Draw(tex_help, texPos, new Color(Color.White, TransitionAlpha));
           
            this.ScreenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// The text is drawn four times, each offset by one pixel diagonally in the outline colour,
        /// and then once in place on top, which gives a one-pixel outline. Both colours take the
        /// screen's transition alpha.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            textColor = new Color(textColor, TransitionAlpha);
            outlineColor = new Color(outlineColor, TransitionAlpha);

            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);

            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
    }
}

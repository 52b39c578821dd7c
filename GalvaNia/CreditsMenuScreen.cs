/*
 * Shows the credits page over a randomly chosen themed background. LoadContent picks the textures
 * and gives the credits block a starting position and an upward velocity. Update advances that
 * position and then pins it. Draw lays out the logo and every heading and name at offsets from
 * that position. Each text line gets a one-pixel black outline from DrawOutlinedText, and every
 * colour carries TransitionAlpha, so the whole page fades with the screen's transitions.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GalvaNia
{
    /// Credits screen is an Opposites Attract screen that shows the game credits and
    /// also displays some graphical flourishes.
    class CreditsMenuScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Its measured width is used to centre the block's starting X in LoadContent.
        /// </summary>
        static string credits = "Nimbus Works";
        static string progHead = "Programmers";

        #endregion

        #region Fields

        Texture2D tex_panel;
        private Texture2D tex_bg;
        private Texture2D tex_logo;
        ParallaxClouds clouds;

        /// <summary>
        /// Anchor of the credits block; Draw offsets the logo and every text line from it.
        /// </summary>
        Vector2 vec_CreditsPos = Vector2.Zero;
        /// <summary>
        /// Velocity in pixels per millisecond; LoadContent sets it to -0.05, which means upward.
        /// </summary>
        Vector2 vec_CreditsVel = Vector2.Zero;

        #endregion

        #region Initialization
        public CreditsMenuScreen(): base("Credits")
        {

        }

        /// Load textures.
        /// This virtual method is overidden from Menuscreen
        public override void LoadContent()
        {
            // Both transitions last 0.5 s, and TransitionAlpha, which every colour in Draw uses,
            // fades over that span.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            //load textures
            tex_panel = AssetManager.GetTexture("Spring");

            // random background selection
            tex_logo = AssetManager.GetTexture("waclogo");
            Random r = new Random();
            // Random.Next's upper bound is exclusive, so this yields 1 or 2 to pick the theme, and
            // the inner Next(1, 3) likewise appends a 1 or 2 variant suffix to the asset name.
            int randomNumber = r.Next(1, 3);
            switch (randomNumber)
            {
                case 1:
                    tex_bg = AssetManager.GetTexture("grassy-bg" + r.Next(1, 3));
                    break;
                case 2:
                    tex_bg = AssetManager.GetTexture("lava-bg" + r.Next(1, 3));
                    break;
                case 3:
                    tex_bg = AssetManager.GetTexture("icy-bg" + r.Next(1, 3));
                    break;
                default:
                    tex_bg = AssetManager.GetTexture("grassy-bg1");
                    break;
            }

            // Starts horizontally centred on the credits string's width and vertically at the
            // bottom edge, e.g. a 1280-wide viewport and a 200-pixel string give X = 540.
            vec_CreditsPos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - this.ScreenManager.Font.MeasureString(credits).X / 2, ScreenManager.GraphicsDevice.Viewport.Height);
            vec_CreditsVel = new Vector2(0f, -0.05f);
            base.LoadContent();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //update the title text position
            vec_CreditsPos += vec_CreditsVel * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The step above moves by velocity times elapsed milliseconds, e.g. -0.05 × 16.7 ≈
            // -0.83 pixels per frame at 60 fps, and a position more than 400 pixels above the top
            // wraps back to the bottom edge.
            if (vec_CreditsPos.Y < -400)
                vec_CreditsPos.Y = ScreenManager.Game.GraphicsDevice.Viewport.Height;

            // X and Y are then set to fixed values on every frame, so Draw works from (viewport
            // width / 2 - 100, 90), e.g. (540, 90) on a 1280-wide screen.
            vec_CreditsPos.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - 100;
            vec_CreditsPos.Y = 90;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        #endregion

        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont fontTitles = this.ScreenManager.Font;

            // Clearing to black first means a background drawn at low TransitionAlpha fades toward
            // black.
            this.ScreenManager.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            // The background goes first at the origin, and the logo after it is drawn at half
            // scale around its own centre, so that centre lands at (X + 95, Y + 20).
            spriteBatch.Draw(tex_bg, Vector2.Zero, new Color(Color.White, TransitionAlpha));

            // logo
            spriteBatch.Draw(tex_logo, new Vector2(vec_CreditsPos.X + 95, vec_CreditsPos.Y + 20), null, new Color(Color.White, TransitionAlpha), 0, new Vector2(tex_logo.Width / 2, tex_logo.Height / 2), .5f, SpriteEffects.None, 0);

            //draw text

            int buffer = 30;
            // Rows step down by buffer (30 px) from the anchor Y, and names and later headings add
            // 10, e.g. with Y = 90 this heading sits at 180 and the first name at 220. Each line's
            // X uses a fixed offset rather than a measured width, so changing a string means
            // adjusting its offset by hand.
            this.DrawOutlinedText(spriteBatch, fontTitles, "Game Design", (int)vec_CreditsPos.X+5, (int)vec_CreditsPos.Y + (buffer * 3), new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Avery Stone", (int)vec_CreditsPos.X-10, (int)vec_CreditsPos.Y + 10 + (buffer * 4), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            this.DrawOutlinedText(spriteBatch, fontTitles, "Programmers", (int)vec_CreditsPos.X+5, (int)vec_CreditsPos.Y + (buffer * 6), new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Jordan Pike", (int)vec_CreditsPos.X-30, (int)vec_CreditsPos.Y + 10 + (buffer * 7), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Riley Marsh", (int)vec_CreditsPos.X+17, (int)vec_CreditsPos.Y + 10 + (buffer * 8), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Casey Lund", (int)vec_CreditsPos.X+5, (int)vec_CreditsPos.Y + 10 + (buffer * 9), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            // Gaps in the multiplier (9 to 12, 14 to 16) leave blank rows between sections.
            this.DrawOutlinedText(spriteBatch, fontTitles, "Artists", (int)vec_CreditsPos.X+40, (int)vec_CreditsPos.Y + 10 + (buffer * 12), new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Morgan Vale", (int)vec_CreditsPos.X+17, (int)vec_CreditsPos.Y + 10 + (buffer * 13), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Taylor Brook", (int)vec_CreditsPos.X-35, (int)vec_CreditsPos.Y + 10 + (buffer * 14), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            this.DrawOutlinedText(spriteBatch, fontTitles, "Music", (int)vec_CreditsPos.X+50, (int)vec_CreditsPos.Y + 10 + (buffer * 16), new Color(Color.Green, TransitionAlpha), new Color(Color.Black, TransitionAlpha));
            this.DrawOutlinedText(spriteBatch, fontTitles, "Kevin MacLeod", (int)vec_CreditsPos.X-10, (int)vec_CreditsPos.Y + 10 + (buffer * 17), new Color(Color.White, TransitionAlpha), new Color(Color.Black, TransitionAlpha));

            spriteBatch.End();

            base.Draw(gameTime);
        }
        /// <summary>
        /// Draws the text four times, each shifted one pixel diagonally, in the outline colour,
        /// then once on top in the text colour. The order matters because the sprite batch paints
        /// later calls over earlier ones.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, String text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);

            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }
        #endregion
    }
}

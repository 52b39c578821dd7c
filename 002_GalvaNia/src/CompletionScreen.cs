using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using GalvaNiaLibrary;

namespace GalvaNia
{
    /// <summary>
    /// Popup shown when a level finishes; rates the finishing time with up to three eyes and offers
    /// the next actions.
    /// </summary>
    class CompletionScreen : MenuScreen
    {
        Level _level;
        int _rating;

        public CompletionScreen(Level l) : base("Completed")
        {
            IsPopup = true;

            MenuEntry playEntry;
            // Next Level is offered only when a compiled file for level Id + 1 exists, so after
            // the last level the popup has three entries instead of four.
            if (File.Exists("Content/Levels/" + (l.Data.Id + 1) + ".xnb"))
            {
                playEntry = new MenuEntry("Play Next Level");
                playEntry.Selected += NextLevelEntrySelected;
                playEntry.UserDefinedPosition = true;

                MenuEntries.Add(playEntry);
            }

            MenuEntry replayEntry = new MenuEntry("Replay Level");
            MenuEntry levelSelectEntry = new MenuEntry("Level Select");
            MenuEntry returnMenuEntry = new MenuEntry("Return to Menu");

            replayEntry.Selected += ReplayLevelEntrySelected;
            levelSelectEntry.Selected += LevelSelectEntrySelected;
            returnMenuEntry.Selected += ReturnMenuEntrySelected;

            replayEntry.UserDefinedPosition = true;
            levelSelectEntry.UserDefinedPosition = true;
            returnMenuEntry.UserDefinedPosition = true;

            MenuEntries.Add(replayEntry);
            MenuEntries.Add(levelSelectEntry);
            MenuEntries.Add(returnMenuEntry);

            _level = l;

            // Under 30 s gives 3, 30 s up to under 50 s gives 2, 50 s or more gives 1; for example
            // 42 s rates 2.
            TimeSpan time = _level.CurrentTime;

            // Rating
            if (time.TotalSeconds < 50)
            {
                _rating = 2;
                if (_level.CurrentTime.TotalSeconds < 30)
                    _rating = 3;
            }
            else
            {
                _rating = 1;
            }
        }
        #region Menu Selection Process

        void NextLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            _level.NextLevel();
        }

        void ReplayLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Closes this popup before the level restarts, so play resumes with nothing covering
            // it.
            OnCancel(e.PlayerIndex);
            _level.Reset();
            _level.CurrentState = LevelState.InGame;

            _level.CameraType = CameraType.Player;
        }

        void LevelSelectEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new LevelSelectScreen(), e.PlayerIndex);
        }

        void ReturnMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null,
                               new BackgroundScreen(),
                               new MainMenuScreen());
        }
        #endregion
        public override void Draw(GameTime gameTime)
        {
            // Dims the gameplay underneath to two thirds of the transition alpha, so the level
            // stays faintly visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            
            ScreenManager.SpriteBatch.Begin();

            // The black rectangle is 5 px larger on every side than the wood panel drawn over it,
            // giving the panel a border.
            ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("Wood"), 
                new Rectangle(390, 145, 510, 460), new Color(Color.Black, TransitionAlpha));
            ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("Wood"), 
                new Rectangle(395, 150, 500, 450), new Color(Color.White, TransitionAlpha));
        
            ScreenManager.SpriteBatch.End();

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Anchor is the screen centre moved down 50; at 1280x720 that is (640, 410), so the
            // time line sits at y 220 and the rating at y 270.
            Vector2 viewportSize = new Vector2(viewport.Width / 2,
                ScreenManager.GraphicsDevice.Viewport.Height/2 + 50);
            Vector2 position = viewportSize;

            ScreenManager.SpriteBatch.Begin();

            string timeString = "Time Completed: " + Fonts.TSToString(_level.CurrentTime);

            DrawOutlinedText(ScreenManager.SpriteBatch, ScreenManager.Font, timeString, 
                (int)(position.X - ScreenManager.Font.MeasureString(timeString).X / 2), 
                (int)position.Y - 190,
                Color.White, Color.Black);

            string ratingString = "Rating: ";

            DrawOutlinedText(ScreenManager.SpriteBatch, ScreenManager.Font, ratingString,
                (int)(position.X - ScreenManager.Font.MeasureString(ratingString).X / 2),
                (int)position.Y - 140,
                Color.White, Color.Black);
            
            Texture2D texture = AssetManager.GetTexture("splittereyes");
            // Starts half a texture width left of centre and steps half a width each time, so the
            // three eyes sit at -w/2, 0 and +w/2, centred under the rating text.
            Vector2 texturePosition = new Vector2(position.X - (texture.Width / 2),
                position.Y - (texture.Height / 4));

            for (int i = 0; i < 3; i++)
            {
                // Earned eyes are yellow and fade with the transition; the rest are drawn as fixed
                // translucent black (alpha 155).
                if (i + 1 <= _rating)
                {
                    ScreenManager.SpriteBatch.Draw(texture, texturePosition, null,
                        new Color(Color.Yellow, TransitionAlpha), 0f, new Vector2(texture.Width/2, texture.Height/2),
                        0.35f, SpriteEffects.None, 0);
                }
                else
                {
                    ScreenManager.SpriteBatch.Draw(texture, texturePosition, null,
                        new Color(Color.Black, 155), 0f,
                        new Vector2(texture.Width / 2, texture.Height / 2),
                        0.35f, SpriteEffects.None, 0);
                }
                
                texturePosition.X += texture.Width/2;
            }

            ScreenManager.SpriteBatch.End();
            
            // Entries are restacked on every draw from the anchor down, one font line apart, so
            // they stay below the rating whatever the viewport size.
            foreach (MenuEntry entry in MenuEntries)
            {
                entry.UserDefinedPosition = true;
                entry.Position = position;
                position.Y += ScreenManager.Font.LineSpacing;
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the text four times in the outline colour, offset one pixel diagonally each way,
        /// then once on top in the text colour; both colours take the transition alpha.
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

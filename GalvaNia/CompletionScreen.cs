/*
 * Shows the popup that follows a finished level. It stores that level's rank, then offers four
 * buttons: next level, replay, level select and main menu. The constructor hooks each button to a
 * handler, and Draw lays the buttons out each frame, in the order they were added, over a panel
 * chosen from the level id.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    class CompletionScreen : MenuScreen
    {
        Level _level;
        int _rating;
        public CompletionScreen(Level level)
            : base("Completed")
        {
            // Marked as a popup, so the screens beneath stay in place and Draw darkens them.
            IsPopup = true;

            _level = level;

            // Every completion writes rank THREE for this level id, replacing whatever rank was
            // stored before; the tutorial (99) has no rank.
            if (level.Data.Id < SYTAREL_Statics.googlySave.Ranking.Length)
                SYTAREL_Statics.googlySave.Ranking[level.Data.Id] = LevelRank.THREE;


            // Every button sets userDefinedPosition because Draw assigns each Position itself. The
            // order of the Add calls is the top-to-bottom order on screen.
            MenuButton button = new MenuButton();
            button.userDefinedPosition = true;

            button.OffImage = AssetManager.GetTexture("next-level-OFF");
            button.OnImage = AssetManager.GetTexture("next-level-ON");
            button.Selected += NextLevelEntrySelected;
            this.MenuButtons.Add(button);

            button = new MenuButton();
            button.userDefinedPosition = true;
            button.OffImage = AssetManager.GetTexture("complete-restart-OFF");
            button.OnImage = AssetManager.GetTexture("complete-restart-ON");
            button.Selected += ReplayLevelEntrySelected;
            this.MenuButtons.Add(button);

            button = new MenuButton();
            button.userDefinedPosition = true;
            button.OffImage = AssetManager.GetTexture("level-select-OFF");
            button.OnImage = AssetManager.GetTexture("level-select-ON");
            button.Selected += LevelSelectEntrySelected;
            this.MenuButtons.Add(button);

            button = new MenuButton();
            button.userDefinedPosition = true;
            button.OffImage = AssetManager.GetTexture("complete-to-menu-OFF");
            button.OnImage = AssetManager.GetTexture("complete-to-menu-ON");
            button.Selected += ReturnMenuEntrySelected;
            this.MenuButtons.Add(button);

            
        }

        /// <summary>
        /// Leaves the move to Level.NextLevel; this handler does not take the popup off itself.
        /// </summary>
        private void NextLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            _level.NextLevel();
        }

        private void ReplayLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // OnCancel is called before the reload. The level id then goes to a new GameplayScreen
            // as text, so id 7 becomes "7".
            OnCancel(e.PlayerIndex);
            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new GameplayScreen(_level.Data.Id.ToString()));
        }

        private void ReturnMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Unlike the other loaders, this passes false and no controlling player, and it
            // rebuilds the menu over a fresh BackgroundScreen.
            LoadingScreen.Load(this.ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }
        private void LevelSelectEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(this.ScreenManager, true, e.PlayerIndex, new LevelSelectScreen());
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            this.ScreenManager.SpriteBatch.Begin();
            Vector2 position, buttonPosition;
            

            


            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The panel's top-left corner is 250 left of and 225 above the viewport centre, which
            // is (390, 135) on a 1280x720 viewport.
            position = new Vector2(viewport.Width / 2-250, ScreenManager.GraphicsDevice.Viewport.Height / 2 -225);

            // Ids 20 to 29 draw the lava panel. Ids 30 and up draw lava and then the icy panel
            // over it at the same spot. Ids up to 19, and tutorial id 99, draw the grassy one. For
            // example, id 32 draws two textures.
            if (_level.Data.Id>19 && _level.Data.Id!=99)
            {
                ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("level-complete-lava"), position, new Color(Color.White,TransitionAlpha));
                if (_level.Data.Id>29)
                {
                    ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("level-complete-icy"), position, new Color(Color.White, TransitionAlpha));
                }
            }
            else
            {
                ScreenManager.SpriteBatch.Draw(AssetManager.GetTexture("level-complete-grassy"), position, new Color(Color.White, TransitionAlpha));
            }
            this.ScreenManager.SpriteBatch.End();
            // Buttons stack down from a fixed (750, 200), each placed below the previous by its
            // OnImage height. With four buttons 100 high, they sit at Y 200, 300, 400 and 500.
            buttonPosition = new Vector2(750, 200);
            


            foreach (MenuButton menuEntry in MenuButtons)
            {
                menuEntry.Position = buttonPosition;
                buttonPosition.Y += menuEntry.OnImage.Height;
                menuEntry.Draw(this, menuEntry.Position, false, gameTime);
            }

            base.Draw(gameTime);
        }


        /// <summary>
        /// Fakes an outline by drawing the text four times, shifted one pixel diagonally in the
        /// outline colour, then once on top. Both colours take TransitionAlpha, so the text fades
        /// with the screen.
        /// </summary>
        void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text,int xPos, int yPos,Color textColor,Color outlineColor)
        {
            textColor = new Color(textColor, TransitionAlpha);
            outlineColor = new Color(outlineColor, TransitionAlpha);
            spriteBatch.DrawString(font, text, new Vector2(xPos+1,yPos+1), outlineColor);  // offset shadow to bottom right
            spriteBatch.DrawString(font, text, new Vector2(xPos+1,yPos-1), outlineColor);  // offset shadow to top right
            spriteBatch.DrawString(font, text, new Vector2(xPos-1,yPos+1), outlineColor);  // offset shadow to bottom left
            spriteBatch.DrawString(font, text, new Vector2(xPos-1,yPos-1), outlineColor);  // offset shadow to top left
            spriteBatch.DrawString(font, text, new Vector2(xPos,yPos), textColor);         // the text itself
        }
    }
}

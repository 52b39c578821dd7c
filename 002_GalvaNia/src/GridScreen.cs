using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// Menu laid out as a width by height grid. An entry's index is row * width + column, so the
    /// entries list must hold at least width * height items before Draw runs.
    /// </summary>
    class GridScreen : MenuScreen
    {
        #region Fields
        
        protected int[,] grid;
        protected int width = 10;
        protected int height = 10;
        protected Point currentPosition = new Point (0, 0);
        protected Vector2 offset = new Vector2 (100.0f, 150.0f);
        protected Vector2 size = new Vector2 (110.0f, 50.0f);

        #endregion Fields


        #region Properties

        #endregion Properties

        #region Initialization

        public GridScreen (string menuTitle, int width, int height) : base(menuTitle) {
            this.width = width;
            this.height = height;
            // The array is indexed [column, row] to match the dimensions passed in.
            grid = new int[width, height];
        }
        
        #endregion

        #region Update

        #endregion
                
        #region Handle Input

        /// <summary>
        /// Each stick direction moves one cell and wraps at the edges. For example, moving left
        /// from column 0 goes to column width - 1.
        /// </summary>
        public override void HandleInput(InputState input) {
            if (input.IsLeftStickLeft (ControllerIndex)) {
                currentPosition.X -= 1;
                if (currentPosition.X < 0) {
                    currentPosition.X = (width - 1);
                }
            }

            if (input.IsLeftStickRight (ControllerIndex)) {
                currentPosition.X += 1;
                if (currentPosition.X >= width) {
                    currentPosition.X = 0;
                }
            }

            if (input.IsLeftStickUp (ControllerIndex)) {
                currentPosition.Y += 1;
                if (currentPosition.Y >= height) {
                    currentPosition.Y = 0;
                }
            }

            if (input.IsLeftStickDown (ControllerIndex)) {
                currentPosition.Y -= 1;
                if (currentPosition.Y < 0) {
                    currentPosition.Y = (height - 1);
                }
            }

            // Clamping keeps the position inside the grid even if it was outside before the
            // wrapping above.
            currentPosition.X = (int)Global.Clamp(currentPosition.X, 0, width - 1);
            currentPosition.Y = (int)Global.Clamp(currentPosition.Y, 0, height - 1);

            // Converts the cell to a list index. For example, with width 10, cell (3, 2) gives 2 *
            // 10 + 3 = 23.
            selectedEntry = currentPosition.Y * width + currentPosition.X;

            if (input.IsButtonPressed (Buttons.A, ControllerIndex)) {
                OnSelectEntry (selectedEntry, (PlayerIndex)ControllerIndex);
            }

            if (input.IsButtonPressed (Buttons.B, ControllerIndex)) {
                OnCancel ((PlayerIndex)ControllerIndex);
            }
        }
            
        #endregion
                
        #region Draw

        /// <summary>Draws the menu.</summary>
        /// <param name="gameTime">Snapshot of the game's timing state.</param>
        public override void Draw (GameTime gameTime)
        {
            SpriteBatch currentSpriteBatch = ScreenManager.SpriteBatch;
            SpriteFont currentFont = ScreenManager.Font;

            Vector2 pos = offset;

            // where the menu origin will end up after fanciful transitions
            float transitionOffset = (float)Math.Pow (TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn) {
                pos.X -= transitionOffset * 256;
            } else {
                pos.X += transitionOffset * 512;
            }
            
            // start drawing the menu entries
            currentSpriteBatch.Begin ();
            
            var i = 0;
            for (int y = 0; y < height; y++) {
                // Each row starts again at the left offset and moves right by one cell width per
                // column.
                pos.X = offset.X;
                for (int x = 0; x < width; x++) {
                    // A null slot leaves a gap but still uses up its index and its cell.
                    if (menuEntries [i] != null) {
                        bool isSelected = IsActive && (i == selectedEntry);
                        menuEntries [i].Draw (this, pos, isSelected, gameTime);
                    }
                    pos.X += size.X;
                    i++;
                }
                pos.Y += size.Y;
            }
            
            // Draw the menu title
            Vector2 titlePosition = new Vector2 (426.0f, 80.0f);
            Vector2 titleOrigin = currentFont.MeasureString (menuTitle) / 2;
            Color titleColor = new Color (192, 192, 192, TransitionAlpha);
            float titleScale = 1.25f;
            // The title rises by up to 100 px as the transition progresses.
            titlePosition.Y -= transitionOffset * 100;
            currentSpriteBatch.DrawString (currentFont, menuTitle, titlePosition, titleColor, 0,
                                           titleOrigin, titleScale, SpriteEffects.None, 0);

            currentSpriteBatch.End ();
        }        
        #endregion
    }
}

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GalvaNia
{
	/// <summary>
	/// Helper base class for menu screens that display menu entries in a grid arrangement.
	/// </summary>
	class GridScreen : MenuScreen
	{
		#region Fields

		// User defined information
		protected int[,] grid = null;
		/// <summary>
		/// offset is the top-left of the first cell and size is the step between cells, both in
		/// pixels.
		/// </summary>
		protected int width = 10;
		protected int height = 10;
		protected Point currentPosition = Point.Zero;
		protected Vector2 offset = new Vector2(100.0f, 150.0f);
		protected Vector2 size = new Vector2(110.0f, 50.0f);

		#endregion

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="menuTitle">Screen title</param>
		/// <param name="width">How many columns wide the menu should be</param>
		/// <param name="height">How many rows long the menu is</param>
		public GridScreen(string menuTitle, int width, int height) : base(menuTitle)
		{
			this.width = width;
			this.height = height;
			this.grid = new int[width, height];
		}

		#endregion

        #region Handle Input

		/// <summary>
		/// Responds to user input, changing the selected entry.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			// Left and right wrap around the columns, and up and down wrap around the rows, so the
			// cursor never leaves the grid.
			if (input.IsLeftStickLeft(ControllerIndex))
			{
				currentPosition.X--;
				if (currentPosition.X < 0)
					currentPosition.X = width-1;
			}

			if (input.IsLeftStickRight(ControllerIndex))
			{
				currentPosition.X++;
				if (currentPosition.X >= width)
					currentPosition.X = 0;
			}

			if (input.IsLeftStickDown(ControllerIndex))
			{
				currentPosition.Y++;
				if (currentPosition.Y >= height)
					currentPosition.Y = 0;
			}

			if (input.IsLeftStickUp(ControllerIndex))
			{
				currentPosition.Y--;
				if (currentPosition.Y < 0)
					currentPosition.Y = height-1;
			}

			// The clamp keeps the index in range even if a subclass set currentPosition outside
			// the grid.
			currentPosition.X = Global.Clamp(currentPosition.X, 0, width-1);
			currentPosition.Y = Global.Clamp(currentPosition.Y, 0, height-1);
			// Row-major index, for example width 10 at (3, 2) gives 23.
			selectedEntry = currentPosition.Y*width + currentPosition.X;

			// Check for button actions
			if (input.IsButtonPressed(Buttons.A, ControllerIndex))
				OnSelectEntry(selectedEntry, (PlayerIndex)ControllerIndex);

			if (input.IsButtonPressed(Buttons.B, ControllerIndex))
				OnCancel((PlayerIndex)ControllerIndex);
		}

		#endregion

		#region Draw

		/// <summary>
		/// Draws the menu.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.Font;

			// Make the menu slide into place during transitions, using a
			// power curve to make things look more interesting (this makes
			// the movement slow down as it nears the end).
			Vector2 pos = offset;

			// Squaring eases the slide. At TransitionPosition 0.5 the factor is 0.25, so 64 px
			// left while coming on and 128 px right while going off.
			float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

			if (ScreenState == ScreenState.TransitionOn)
				pos.X -= transitionOffset * 256;
			else
				pos.X += transitionOffset * 512;

			// Start Rendering
			spriteBatch.Begin();

			// Draw each menu entry in turn.
			int index = 0;
			// menuEntries must hold at least width * height items or indexing throws. With the
			// 10x10 grid used by LevelSelectMenuScreen this draws rows of 10 in selectedEntry
			// order.
			for (int row = 0; row < height; row++)
			{
				pos.X = offset.X;
				for (int column = 0; column < width; column++)
				{
					// A null entry leaves a blank cell but still uses up its index.
					if (menuEntries[index] != null)
					{
						bool isSelected = IsActive && (index == selectedEntry);

						menuEntries[index].Draw(this, pos, isSelected, gameTime);
					}
					pos.X += size.X;
					index++;
				}
				pos.Y += size.Y;
			}

			// Draw the level select title.
			
			Vector2 titlePosition = new Vector2(426.0f, 80.0f);			
			// The origin is the text centre, so titlePosition is where the centre lands and the
			// 1.25 scale grows around it.
			Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
			Color titleColor = new Color(192, 192, 192, (int)TransitionAlpha);
			float titleScale = 1.25f;

			// The title rises by up to 100 px as the screen transitions.
			titlePosition.Y -= transitionOffset * 100;

			spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, 
				titleOrigin, titleScale, SpriteEffects.None, 0);

			// End Rendering
			spriteBatch.End();
			
		}

		#endregion
	}
}

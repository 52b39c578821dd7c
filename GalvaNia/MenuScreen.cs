/*
 * Runs a menu as a game screen, with an index selecting among image buttons if the menu has any,
 * else among text entries. HandleInput moves that index with wrap-around and routes select to the
 * chosen item's OnSelectEntry or cancel to ExitScreen. Update tells every item whether it is the
 * selected one. Draw lays the text entries out in a column and adds the title, both sliding with
 * the screen transition; buttons draw themselves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Base of the menus: a list of text entries, or of image buttons, one of them selected.
    /// Up and down move the selection, select raises the entry's Selected event, cancel leaves.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        protected List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected List<MenuButton> menuButtons = new List<MenuButton>();
        /// <summary>
        /// Indexes menuButtons when that list is non-empty, else menuEntries, matching Count and
        /// OnSelectEntry.
        /// </summary>
        protected int selectedEntry = 0;
        protected string menuTitle;

        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        protected IList<MenuButton> MenuButtons
        {
            get { return menuButtons; }
        }

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The buttons, where the menu has any, else the entries.
        /// </summary>
        int Count
        {
            // Returns 0 when both lists are empty.
            get { return menuButtons.Count > 0 ? menuButtons.Count : menuEntries.Count; }
        }

        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                // Wraps to the last item, so with three items, pressing up at 0 gives 2.
                if (selectedEntry < 0)
                    selectedEntry = Count - 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                // Wraps to the top, so with three items, pressing down at 2 gives 0.
                if (selectedEntry >= Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // Select is checked first, and the else means a cancel in the same frame is ignored.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Buttons take precedence, so entries in a menu that also has buttons never receive a
            // select.
            if (menuButtons.Count > 0)
                menuButtons[entryIndex].OnSelectEntry(playerIndex);
            else if (menuEntries.Count > 0)
                menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event close the menu.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Both lists use the same index, so if both are filled, the entry and the button at
            // that position both count as selected.
            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, IsActive && i == selectedEntry, gameTime);

            for (int i = 0; i < menuButtons.Count; i++)
                menuButtons[i].Update(this, IsActive && i == selectedEntry, gameTime);
        }

        /// <summary>
        /// Draws the entries one under another, sliding in with the transition. Buttons are
        /// placed and drawn by each menu itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // A button-only menu returns here, which also skips drawing the title.
            if (menuEntries.Count == 0)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Vector2 position = new Vector2(viewport.Width / 2, viewport.Height / 3);
            // Squaring eases the slide: a TransitionPosition of 0.5 gives 0.25, which is a
            // 64-pixel shift left while transitioning on and 128 right otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                menuEntry.Draw(this, position, IsActive && i == selectedEntry, gameTime);
                // Each entry reports its own height, so entries of different sizes stack without
                // overlapping.
                position.Y += menuEntry.GetHeight(this);
            }

            Vector2 titlePosition = new Vector2(viewport.Width / 2, viewport.Height / 6);
            // Half the measured size used as origin centres the title on titlePosition.
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, new Color(Color.White, TransitionAlpha), 0, titleOrigin, 1, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}

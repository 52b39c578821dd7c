/*
 * Holds one text menu item: its label, a position that is either fixed by the owner or taken from
 * the caller on each Draw, and a Selected event raised by OnSelectEntry. Update moves a 0-to-1
 * selection fade toward the item's selected state. Draw uses that fade to pulse the label's scale
 * while outlining it with the screen's transition alpha.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GalvaNia
{
    class MenuEntry
    {
        string text;
        Vector2 position;
        protected Color inactiveColor = Color.White;

        /// <summary>
        /// 0 when unselected and 1 when fully selected, it scales the pulse in Draw.
        /// </summary>
        float selectionFade;
        /// <summary>
        /// When true, Draw keeps Position; when false, Draw overwrites it with its position
        /// argument.
        /// </summary>
        bool userDefinedPosition;

        public event EventHandler<PlayerIndexEventArgs> Selected;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool UserDefinedPosition
        {
            get { return userDefinedPosition; }
            set { userDefinedPosition = value; }
        }

        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // The null check lets an entry with no subscribers be selected without throwing.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }
        public MenuEntry(string text)
        {
            this.text = text;
            position = Vector2.Zero;
            userDefinedPosition = false;
        }


        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The fade moves 4 units per second and is clamped to 0 through 1, so a full fade in
            // or out takes 0.25 s, about 0.067 per frame at 60 fps.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1f);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }
        public Color InActiveColor
        {
            get { return inactiveColor; }
            set { inactiveColor = value; }
        }

        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise in the inactive colour.
            Color color = isSelected ? Color.Yellow : inactiveColor;

            // Pulsate the size of the selected menu entry.
            double time = gameTime.TotalGameTime.TotalSeconds;
            // Sin(6t) + 1 swings between 0 and 2 with a period of about 1.05 s.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // The scale ranges from 1 to 1.1 when fully selected and stays 1 while the fade is 0.
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;

            if (!userDefinedPosition)
            {
                this.position = position;
            }

            Vector2 textSize = font.MeasureString(text);
            // The origin is half the text width and half the line height, so Position is the
            // label's centre and scaling grows the label about that centre.
            Vector2 origin = new Vector2(textSize.X / 2, font.LineSpacing / 2);

            DrawOutlinedText(spriteBatch, font, text, (int)this.position.X, (int)this.position.Y, origin, scale, color, new Color(Color.Black, screen.TransitionAlpha));
        }

        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Vector2 origin, float scale, Color textColor, Color outlineColor)
        {
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor, 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor, 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor, 0, origin, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor, 0, origin, scale, SpriteEffects.None, 0);

            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor, 0, origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // Returns one font line spacing, whatever the text or the pulsing scale.
            return screen.ScreenManager.Font.LineSpacing;
        }
    }
}

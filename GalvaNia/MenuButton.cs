using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// Helper class represents a single button in a MenuScreen. By default this
    /// just draws the on or off image of the button, but it can be customized to display menu
    /// buttons in different ways. This also provides an event that will be raised
    /// when the menu button is selected.
    /// </summary>
    class MenuButton
    {
        #region Fields
        
        Texture2D tex_entryOn;
        Texture2D tex_entryOff;
        /// <summary>
        /// Image chosen by Update. It stays null until the first Update, and Draw skips the button
        /// while it is null.
        /// </summary>
        Texture2D tex_button;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return _kPosition; }
            set { _kPosition = value; }
        }
        private Vector2 _kPosition;

        /// <summary>
        /// Flag whether or not the button has a set position. If it does then
        /// this will be it's position, otherwise it'll get a new position during Draw().
        /// </summary>
        public bool UserDefinedPosition
        {
            get { return userDefinedPosition; }
            set { userDefinedPosition = value; }
        }
        /// <summary>
        /// Public field behind UserDefinedPosition. Writing either one has the same effect.
        /// </summary>
        public bool userDefinedPosition;

        /// <summary>
        /// Gets the "on" image for the button.
        /// </summary>
        public Texture2D OnImage
        {
            get { return tex_entryOn; }
            set { tex_entryOn = value; }
        }

        /// <summary>
        /// Gets the "off" image for the button.
        /// </summary>
        public Texture2D OffImage
        {
            get { return tex_entryOff; }
            set { tex_entryOff = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // With no subscribers, selecting the button does nothing.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs a new menu button.
        /// </summary>
        public MenuButton()
        {
            // Without a user-defined position, Draw overwrites Position with the one the menu
            // passes in.
            Position = Vector2.Zero;
            this.userDefinedPosition = false;
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Update must run before Draw, or tex_button is still null and nothing appears.
            if (isSelected)
            {
                this.tex_button = tex_entryOn;
            }
            else
            {
                this.tex_button = tex_entryOff;
            }
        }

        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Vector2 position, bool isSelected, GameTime gameTime)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;

            // Is the position user defined?
            if (userDefinedPosition == false) this._kPosition = position;

            if (tex_button != null)
            {
                // Centre origin, so Position is the middle of the button. Integer division rounds
                // down: a 101 px wide image gets origin X 50.
                Vector2 v_Origin = new Vector2(tex_button.Width / 2, tex_button.Height / 2);

                // Each button opens and closes its own batch, so Draw must not be called inside a
                // SpriteBatch that has already begun.
                spriteBatch.Begin();
                spriteBatch.Draw(tex_button, this._kPosition, null, new Color(Color.White, screen.TransitionAlpha), 0.0f, v_Origin, 1.0f, SpriteEffects.None, 0.0f);
                spriteBatch.End();
            }
        }

        #endregion
    }
}

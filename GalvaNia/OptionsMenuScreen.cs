using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    partial class OptionsMenuScreen : MenuScreen
    {
        MenuEntry personaMenuEntry;
        MenuEntry languageMenuEntry;
        /// <summary>
        /// Static, so persona and language survive leaving and reopening this screen.
        /// </summary>
        static SplitterPersona currentPersona = SplitterPersona.Bob;

        enum SplitterPersona
        {
            Bob,
            Dave,
            Geoff
        }

        static string[] languages = { "English", "Francais", "Espanol", "Deutsch","Italiano" };
        static int currentLanguage = 0;

        Texture2D tex_bg;
        Texture2D tex_panel;
        ParallaxClouds clouds;
        

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("Options")
        {
            // The text starts empty and is filled by SetMenuEntryText, which needs both entries to
            // exist first.
            personaMenuEntry = new MenuEntry(string.Empty);
            languageMenuEntry = new MenuEntry(string.Empty);
            SetMenuEntryText();
            MenuEntry back = new MenuEntry("Back");
            personaMenuEntry.Selected += PersonaMenuEntrySelected;
            languageMenuEntry.Selected += LanguageMenuEntrySelected;
            back.Selected += OnCancel;
            MenuEntries.Add(personaMenuEntry);
            MenuEntries.Add(languageMenuEntry);
            MenuEntries.Add(back);
        }

        void SetMenuEntryText()
        {
            personaMenuEntry.Text = "Splitter: " + currentPersona;
            languageMenuEntry.Text = "Language: " + languages[currentLanguage];
        }


        /// <summary>
        /// Event handler for when the Persona menu entry is selected.
        /// </summary>
        void PersonaMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles Bob, Dave, Geoff, then back to Bob. Geoff is the last enum value, so adding a
            // persona means raising this bound.
            currentPersona = currentPersona + 1;

            if (currentPersona > SplitterPersona.Geoff)
                currentPersona = SplitterPersona.Bob;

            SetMenuEntryText();
        }

        void LanguageMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The modulo wrap means adding a language needs no other change.
            currentLanguage = (currentLanguage + 1) % languages.Length;
            SetMenuEntryText();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            clouds.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            
        }


        /// <summary>
        /// Draws the options screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // The sky colour and clouds are drawn first so the panel covers them.
            ScreenManager.GraphicsDevice.Clear(new Color(60, 143, 239));
            clouds.Draw(gameTime, TransitionAlpha);
            spriteBatch.Begin();
            // A 375-pixel-wide full-height panel. A 5-pixel black-tinted strip at x 375 follows as
            // its border.
            spriteBatch.Draw(tex_panel, new Rectangle(
                0,
                0,
                375, ScreenManager.GraphicsDevice.Viewport.Height),
                Color.White);

            spriteBatch.Draw(tex_panel, new Rectangle(
                375,
                0,
                5, ScreenManager.GraphicsDevice.Viewport.Height),
                Color.Black);



            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}

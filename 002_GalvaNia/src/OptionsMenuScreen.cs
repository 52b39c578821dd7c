using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GalvaNiaLibrary.Environment;
using GalvaNiaLibrary;

namespace GalvaNia
{
    /// <summary>
    /// Options menu cycling the splitter persona and language over a sky and cloud backdrop.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        enum SplitterPersona
        {
            Bob,
            Dave,
            Geoff
        }

        MenuEntry personaMenuEntry;
        MenuEntry languageMenuEntry;
        /// <summary>
        /// Static, so the chosen persona and language persist when the screen is closed and
        /// reopened during a session.
        /// </summary>
        static SplitterPersona currentPersona = SplitterPersona.Bob;

        static string[] languages = { "English", "Francais", "Espanol", "Deutsch", "Italiano" };
        static int currentLanguage = 0;

        Texture2D tex_bg;
        Texture2D tex_panel;

        ParallaxClouds clouds;

        public OptionsMenuScreen() : base("Options")
        {
            // Created with empty text and filled by SetMenuEntryText, so the labels always show
            // the current selection.
            personaMenuEntry = new MenuEntry(string.Empty);
            languageMenuEntry = new MenuEntry(string.Empty);

            SetMenuEntryText();

            MenuEntry back = new MenuEntry("Back");

            personaMenuEntry.Selected += PersonaMenuEntryMenuEntrySelected;
            languageMenuEntry.Selected += LanguageMenuEntrySelected;

            back.Selected += OnCancel;

            MenuEntries.Add(personaMenuEntry);
            MenuEntries.Add(languageMenuEntry);
            MenuEntries.Add(back);
        }

        public override void LoadContent()
        {
            tex_bg = AssetManager.GetTexture("background");
            tex_panel = AssetManager.GetTexture("Spring");

            // Built here rather than in the constructor because it needs the ScreenManager and
            // viewport height.
            clouds = new ParallaxClouds(ScreenManager, 50, ScreenManager.GraphicsDevice.Viewport.Height);

            base.LoadContent();
        }

        void SetMenuEntryText()
        {
            personaMenuEntry.Text = "Splitter: " + currentPersona;
            languageMenuEntry.Text = "Language: " + languages[currentLanguage];
        }

        void PersonaMenuEntryMenuEntrySelected(object sender,
            PlayerIndexEventArgs e)
        {
            currentPersona++;
            // Wraps after the last persona back to Bob, the first value.
            if (currentPersona > SplitterPersona.Geoff)
            {
                currentPersona = 0;
            }
            SetMenuEntryText();
        }

        void LanguageMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Wraps around the list; with five languages index 4 goes back to 0.
            currentLanguage = (currentLanguage + 1) % languages.Length;
            SetMenuEntryText();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            clouds.Update(gameTime);

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            ScreenManager.GraphicsDevice.Clear(new Color((byte)60, (byte)143, (byte)239, 255));

            clouds.Draw(gameTime, TransitionAlpha);
            
            spriteBatch.Begin();

            // Side panel 375 px wide with a 5 px black strip at its right edge as a divider.
            spriteBatch.Draw(tex_panel, new Rectangle(0, 0, 375, ScreenManager.GraphicsDevice.Viewport.Height), Color.White);
            spriteBatch.Draw(tex_panel, new Rectangle(375, 0, 5, ScreenManager.GraphicsDevice.Viewport.Height), Color.Black);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}

#region File Description
//-----------------------------------------------------------------------------
// Helper class for accessing the game fonts.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// Helper class containing all the game fonts, plus related utility methods.
    /// </summary>
    public static class Fonts
    {
        #region Fields

        // Fonts.
        private static SpriteFont menuFont;
        private static SpriteFont smallFont;
        private static SpriteFont mediumFont;
        private static SpriteFont bigFont;
        private static SpriteFont titleFont;
        private static SpriteFont descriptionFont;
        private static SpriteFont hudFont;
        private static SpriteFont resultFont;
        private static SpriteFont awardFont;
        private static SpriteFont speechFont;
        private static SpriteFont storeFont;

        #endregion

        #region Properties
        
        public static SpriteFont MenuFont { get { return menuFont; } }

        public static SpriteFont SmallFont { get { return smallFont; } }

        public static SpriteFont MediumFont { get { return mediumFont; } }

        public static SpriteFont BigFont { get { return bigFont; } }

        public static SpriteFont TitleFont { get { return titleFont; } }

        public static SpriteFont DescriptionFont { get { return descriptionFont; } }

        public static SpriteFont HudFont { get { return hudFont; } }

        public static SpriteFont ResultFont { get { return resultFont; } }

        public static SpriteFont AwardFont { get { return awardFont; } }

        public static SpriteFont SpeechFont { get { return speechFont; } }
        
        public static SpriteFont StoreFont { get { return storeFont; } }

        #endregion

        /// <summary>
        /// Loads the game fonts.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            // Only the null check uses contentManager; the fonts are fetched through AssetManager,
            // so a valid manager is required even though it is never read.
            if (null == contentManager)
                throw new ArgumentNullException("contentManager");
            

            // Load the fonts
            menuFont = AssetManager.GetFont("menuFont");
            // Only menuFont, hudFont and smallFont are assigned here; every other font property
            // stays null until something else sets it.
            hudFont = AssetManager.GetFont("hudFont");
            smallFont = AssetManager.GetFont("smallFont");
        }

        /// <summary>
        /// Unloads the game fonts.
        /// </summary>
        public static void UnloadContent()
        {
            // Unload the fonts
            menuFont = null;
            // smallFont is not cleared here, so it survives an unload while MenuFont and HudFont
            // return null.
            hudFont = null;
        }

        #region Public Methods

        /// <summary>
        /// Gets the size of the given string when drawn in the given font.
        /// </summary>
        public static Vector2 GetTextSize(string text, SpriteFont font)
        {
            // Throws if font is null, because no check is made before MeasureString.
            return font.MeasureString(text);
        }


        /// <summary>
        /// Breaks the given text into to the given number of new lines.
        /// Does not add line breaks into words.
        /// </summary>
        public static string BreakTextIntoLines(string text, int maximumCharactersPerLine, int maximumLines)
        {
            //A maximum of 1 line is no good, so be sure our parameters are legit.
            if (maximumLines <= 0)
                throw new ArgumentOutOfRangeException("maximumLines");

            // Zero or negative widths are rejected, since the space search below could never get
            // past the start of the text.
            if (maximumCharactersPerLine <= 0)
                throw new ArgumentOutOfRangeException("maximumCharactersPerLine");

            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // Text shorter than the limit comes back unchanged; text of exactly the limit length
            // still goes through the loop but leaves it at once.
            if (text.Length < maximumCharactersPerLine)
                return text;

            StringBuilder builder = new StringBuilder(text);

            int lines = 0;

            // Each pass turns one space into a newline, and the loop stops after maximumLines
            // breaks, so the result can hold maximumLines + 1 lines with the last one left
            // over-long.
            for (int charsAccountedFor = 0, indexOfLatestSpace = 0;
                    text.Length - charsAccountedFor > maximumCharactersPerLine && lines < maximumLines;
                        lines++)
            {
                int indexOfNextSpace = indexOfLatestSpace;

                // Walks forward through the spaces and keeps the last one that falls before
                // charsAccountedFor + maximumCharactersPerLine. For "aaa bbb ccc" with a limit of
                // 5, the first line breaks at index 3.
                while (indexOfNextSpace >= 0 && indexOfNextSpace < charsAccountedFor + maximumCharactersPerLine)
                {
                    indexOfLatestSpace = indexOfNextSpace;
                    indexOfNextSpace = text.IndexOf(' ', indexOfLatestSpace + 1);
                }

                // If no space lies inside the current window (one word is longer than the limit),
                // wrapping stops and the rest of the text is left as it is.
                if (indexOfLatestSpace < charsAccountedFor)
                    break;

                // The replacement is made in place on a single character, so every index into text
                // still matches the builder.
                builder.Replace(' ', '\n', indexOfLatestSpace, 1);
                // The next line starts just after the newline that was put in.
                charsAccountedFor = indexOfLatestSpace + 1;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Breaks the given text into to the given number of new lines.
        /// Does not add line breaks into words.
        /// </summary>
        public static string BreakTextIntoLines(string text, int maximumCharactersPerLine)
        {
            // We must be able to break the string into lines
            if (maximumCharactersPerLine <= 0)
                throw new ArgumentOutOfRangeException(
                    "maximumCharactersPerLine");

            // If the string is empty there is nothing to format
            if (String.IsNullOrEmpty(text))
                return String.Empty;

            // Strings with less than the maximum characters must be already formatted
            if (text.Length < maximumCharactersPerLine)
                return text;

            // Use the StringBuilder since it is a smarter string
            StringBuilder builder = new StringBuilder(text);

            // Count the number of lines the text has
            int lines = 0;

            // Create the variables we need to format the text
            int charsAccountedFor = 0;
            // This is kept across passes so each space search picks up where the last one ended
            // instead of rescanning from the start.
            int indexOfLatestSpace = 0;

            // First take care of breaking up the text into new lines
            while (text.Length - charsAccountedFor > maximumCharactersPerLine)
            {
                // Search the spaces in the string until we find the 
                // last one that doesn't go past the maximum until we
                // run out of spaces.
                int indexOfNextSpace = indexOfLatestSpace;
                // Same search as the bounded overload: it keeps the last space that falls before
                // the end of the current line window.
                while (indexOfNextSpace >= 0 && indexOfNextSpace < charsAccountedFor + maximumCharactersPerLine)
                {
                    indexOfLatestSpace = indexOfNextSpace;
                    indexOfNextSpace = text.IndexOf(' ', indexOfLatestSpace + 1);
                }

                // Stop when no space is left to break the line at
                if (indexOfLatestSpace < charsAccountedFor)
                    break;

                builder.Replace(' ', '\n', indexOfLatestSpace, 1);
                charsAccountedFor = indexOfLatestSpace + 1;

                // The line count is kept but never read; this overload has no line limit.
                ++lines;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Breaks a text into rows based on the width of the camera display width and creates a list containing the rows.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <param name="rowWidth"></param>
        /// <returns></returns>
        public static List<string> BreakTextIntoList(string text, SpriteFont font, int rowWidth)
        {
            // Ensure parameters have valid values
            if (null == font)
            {
                throw new ArgumentNullException("font");
            }
            if (rowWidth <= 0)
            {
                throw new ArgumentOutOfRangeException("rowWidth");
            }
            
            // Create the list to hold the rows
            List<string> lRows = new List<string>();

            // If the text is empty no need for formatting
            if (String.IsNullOrEmpty(text))
            {
                // An empty or null text gives a single empty row, so callers can always index row
                // 0.
                lRows.Add(string.Empty); // Always need at least 1 row
                return lRows;
            }

            // If the text fits on 1 line return it in its own list no matter what
            if (font.MeasureString(text).X <= rowWidth)
            {
                lRows.Add(text);
                return lRows;
            }

            // Need to break the text into words
            string[] words = text.Split(' ');

            // Create the temp string to hold the row before we add it
            string row;
            // i only moves forward inside the inner loop; the outer loop keeps starting new rows
            // until every word has been placed.
            for (int i = 0; i < words.Length; )
            {
                // Create an iterator to keep track of the amount of visits
                int iter = 0;

                // Reset the row
                row = string.Empty;

                // This procedure checks that the given word will fit on the row before adding the next word
                for (; i < words.Length; ++i)
                {
                    // Create a copy of the row to store the current row while adding test data
                    string testRow = row;

                    // If the row is currently empty just add the word
                    if (testRow.Length < 1)
                    {
                        // Splitting on single spaces means a double space gives an empty word,
                        // which adds nothing but still counts as a visit.
                        testRow += words[i];
                    }

                    // If the last character in the last word is a solid break (. ? ! )
                    // then create some extra space and add this word
                    else if (testRow[testRow.Length - 1] == '.' ||
                        testRow[testRow.Length - 1] == '?' ||
                        testRow[testRow.Length - 1] == '!')
                    {
                        // After a sentence end, two spaces are used, and that wider gap is part of
                        // the width measured against rowWidth.
                        testRow = testRow + "  " + words[i]; // Add an extra space to fake a newline
                    }

                    // Else add the next word as normal
                    else
                    {
                        testRow = testRow + " " + words[i]; // Regular formatting
                    }

                    // Check if we can add the added word if no not break
                    if (iter > 0 && font.MeasureString(testRow).X > rowWidth)
                    {
                        // The iter > 0 guard makes the first word always go onto the row, even
                        // when it is wider than rowWidth on its own, so the loop cannot stall on
                        // one long word.
                        break;
                    }

                    // Replacing the row with the tested row will keep track of the row if we breaked the loop
                    row = testRow;

                    // Increment the iterator
                    ++iter;
                }

                // Add the row to the list
                lRows.Add(row);
            }
            return lRows;
        }

        /// <summary>
        /// Converts a timespan value to a string
        /// </summary>
        /// <param name="ts">timespan value</param>
        /// <returns>string representation of timespan form (:mm:ss)</returns>
        public static string TSToString(TimeSpan ts) 
        {
            StringBuilder builder = new StringBuilder();

            // Seconds and minutes are zero-padded to two digits. Inserting at the front puts
            // minutes before seconds: 3m 7s gives ":03:07". Hours and days are left out, so 1h 2m
            // 5s gives ":02:05".
            if (ts.Seconds < 10)
                builder.Insert(0, ":0" + ts.Seconds.ToString());
            else
                builder.Insert(0, ":" + ts.Seconds.ToString());

            if (ts.Minutes < 10)
                builder.Insert(0, ":0" + ts.Minutes.ToString());
            else
                builder.Insert(0, ":" + ts.Minutes.ToString());

            return builder.ToString();
        }

        /// <summary>
        /// Draws the given text into the given spritebatch using the given font at the indicated position.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            // Check parameter list
            if (null == spriteBatch)
                throw new ArgumentNullException("spriteBatch");
            if (null == font)
                throw new ArgumentNullException("font");

            // Check the arguments. The text must be longer than 0 chars
            if (String.IsNullOrEmpty(text))
                return;

            // Measure the font and set the new x and y positions
            Vector2 size = font.MeasureString(text);
            // The size is cut to whole pixels before halving, and integer division then drops odd
            // half-pixels, which keeps the text on whole pixel positions.
            Vector2 centeredPosition = new Vector2(position.X - (int)size.X / 2,
                position.Y - (int)size.Y / 2);

            // The layer depth comes from the Y position over 720: Y = 360 gives 0.5. It only falls
            // within 0 to 1 for Y between 0 and 720.
            spriteBatch.DrawString(font, text, centeredPosition, color, 0f, Vector2.Zero, 1f, SpriteEffects.None, (1 - (position.Y / 720f)));
        }

        /// <summary>
        /// This overload applies the same centering but also takes origin and scale; the centering
        /// offset is measured at scale 1, so a scale other than 1 moves the text off center.
        /// </summary>
        public static void DrawCenteredText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Vector2 origin, Color color, float scale)
        {
            // Check parameter list
            if (null == spriteBatch)
                throw new ArgumentNullException("spriteBatch");
            if (null == font)
                throw new ArgumentNullException("font");

            // Check the arguments. The text must be longer than 0 chars
            if (String.IsNullOrEmpty(text))
                return;

            // Measure the font and set the new x and y positions
            Vector2 size = font.MeasureString(text);
            Vector2 centeredPosition = new Vector2(position.X - (int)size.X / 2, position.Y - (int)size.Y / 2);

            // The depth is worked out from Y the same way as in the overload above.
            spriteBatch.DrawString(font, text, centeredPosition, color, 0f, origin, scale, SpriteEffects.None, (1 - (position.Y / 720f)));
        }
        #endregion
    }
}

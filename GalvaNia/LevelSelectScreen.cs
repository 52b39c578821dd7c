/*
 * Shows a picker of 40 stages in four worlds of ten, each a screenshot with a menu entry, laid out
 * as a grid that slides so one stage is in view at a time. The constructor builds the entries and
 * unlock flags, LoadContent places them and loads the screenshots, HandleInput moves selectedEntry
 * and raises one slide flag, and Update steps gridPos and shotsPos each frame until the slide has
 * covered one cell. Draw fades between world backgrounds chosen from selectedEntry. selectedEntry
 * is a flat index w * 10 + i, which also indexes menuEntries, isLevelUnlocked and levelPreviews.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GalvaNia
{
    partial class LevelSelectScreen : MenuScreen
    {

        /// <summary>
        /// Both sizes fix the flat index w * numLevels + i used throughout, and the bounds 19, 29
        /// and 39 in Draw assume ten stages per world.
        /// </summary>
        const int numWorlds = 4;
        const int numLevels = 10;

        // Entries
        MenuEntry[,] levels = new MenuEntry[numLevels, numWorlds];

        /// <summary>
        /// Owned by this screen and emptied in UnloadContent; only the screenshots are loaded
        /// through it.
        /// </summary>
        ContentManager content;
        Texture2D tex_background;
        Texture2D tex_panel;

        /// <summary>
        /// Filled in the constructor; a locked stage can't be selected and its screenshot is drawn
        /// dim.
        /// </summary>
        bool[] isLevelUnlocked = new bool[numLevels * numWorlds];
        /// <summary>
        /// HandleInput starts a slide only when all four flags are false, so at most one is set at
        /// a time; Update clears them when the slide ends.
        /// </summary>
        bool transitionLeft;
        bool transitionRight;
        bool transitionDown;
        bool transitionUp;
        /// <summary>
        /// Pixels moved so far in the current horizontal slide (transitioned) or vertical slide
        /// (transitionedVer).
        /// </summary>
        int transitioned;
        int transitionedVer;
        /// <summary>
        /// Origin for the menu entries, while shotsPos is the origin for the screenshots; both move
        /// together, so each entry stays 230 pixels right of and 530 pixels below its screenshot.
        /// </summary>
        Vector2 gridPos;
        Vector2 shotsPos;
        Random random = new Random();

        Texture2D[] levelPreviews = new Texture2D[numLevels * numWorlds];

        Color bgColor = new Color(42, 168, 241);
        Texture2D tex_grassBG, tex_grassBG2, tex_lavaBG, tex_iceBG;
        /// <summary>
        /// Alpha of each world background; grass starts fully shown because selectedEntry starts in
        /// the first world.
        /// </summary>
        byte grassFade = 255, grassFade2 = 0, lavaFade = 0, iceFade = 0;

        public LevelSelectScreen() : base("Stage Selection")
        {
            Array.Copy(SYTAREL_Statics.googlySave.IsUnlocked, isLevelUnlocked, SYTAREL_Statics.googlySave.IsUnlocked.Length);
            
            IsPopup = false;

            TransitionOnTime = TimeSpan.FromSeconds(1.8);
            TransitionOffTime = TimeSpan.FromSeconds(.5);

            // Stays hidden until LoadContent has placed the entries and loaded the screenshots,
            // which then switches it to TransitionOn.
            ScreenState = ScreenState.Hidden;

            gridPos = new Vector2(655, 0);
            shotsPos = new Vector2(425, 70);

            transitionLeft = false;
            transitionRight = false;
            transitionDown = false;
            transitionUp = false;
            transitioned = 0;
            transitionedVer = 0;

            for (int w = 0; w < numWorlds; w++)
            {
                for (int i = 0; i < numLevels; i++)
                {
                    // The label counts world and stage from 1, so w = 1, i = 2 shows "2-3" and
                    // sits at flat index 12 in menuEntries.
                    levels[i, w] = new MenuEntry((w+1) + "-" + (i + 1));
                    levels[i, w].Selected += LevelEntrySelected;
                    levels[i, w].UserDefinedPosition = true;
                    menuEntries.Add(levels[i,w]);

                    levels[i, w].InActiveColor = Color.Red;
                    levels[i, w].InActiveColor = Color.Gray;

                    // In trial mode only the first world keeps its saved flags, and every stage of
                    // the other three worlds is locked.
                    if (Guide.IsTrialMode)
                    {
                        if (w > 0)
                            isLevelUnlocked[i+w*numLevels] = false;
                        else
                            isLevelUnlocked[i+w*numLevels] = SYTAREL_Statics.googlySave.IsUnlocked[i+w*numLevels];                   
                    }
                    else
                        isLevelUnlocked[i+w*numLevels] = SYTAREL_Statics.googlySave.IsUnlocked[i+w*numLevels];
                }
            }
        }

        void LevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The stage is identified by the flat index, not the label: selecting "2-3" passes 12
            // to Global.LevelId and "12" to GameplayScreen.
            Global.LevelId = selectedEntry;

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen(selectedEntry.ToString()));
        }

        public override void LoadContent()
        {
            // Created once and reused if LoadContent runs again.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            tex_background = AssetManager.GetTexture("gradientbg");
            tex_panel = AssetManager.GetTexture("Spring");

            // position the entries.
            for (int w = 0; w < numWorlds; w++)
            {
                for (int i = 0; i < numLevels; i++)
                {
                    // Stages step 580 like their screenshots, and each world's row sits
                    // (w + 1) * 600 below gridPos, so world 0 starts one row down.
                    levels[i, w].Position = new Vector2(gridPos.X + i * 580, gridPos.Y + (w + 1) * 600);
                }
            }

            // Asset Screenshots\i belongs to the stage at menuEntries[i], for i from 0 to 39.
            for (int i = 0; i < numLevels * numWorlds; i++)
            {
                levelPreviews[i] = content.Load<Texture2D>("Screenshots\\" + i);
            }

            ScreenState = ScreenState.TransitionOn;

            tex_grassBG = AssetManager.GetTexture("grassy-bg3");
            tex_grassBG2 = AssetManager.GetTexture("grassy-bg1");
            tex_lavaBG = AssetManager.GetTexture("lava-bg1");
            tex_iceBG = AssetManager.GetTexture("icy-bg1");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Entries are repositioned only while a slide is running, using the gridPos value from
            // before this frame's step.
            if (transitioned > 0 || transitionedVer > 0)
            {
                for (int i = 0; i < numWorlds; i++)
                {
                    for (int j = 0; j < numLevels; j++)
                    {
                        levels[j, i].Position = new Vector2(gridPos.X + j * 580, gridPos.Y + (i + 1) * 600);
                    }
                }
            }

            // Going left moves the grid right by 15 pixels a frame, bringing the previous stage
            // into the place the current one held; going right does the opposite.
            if (transitionLeft)
            {
                gridPos.X += 15;
                shotsPos.X += 15;
                transitioned += 15;
            }
            if (transitionRight)
            {
                gridPos.X -= 15;
                shotsPos.X -= 15;
                transitioned += 15;
            }

            // Going down raises the grid by 7 pixels a frame to bring the next world's row into
            // view; going up lowers it.
            if (transitionDown)
            {
                gridPos.Y -= 7;
                shotsPos.Y -= 7;
                transitionedVer += 7;
            }
            if (transitionUp)
            {
                gridPos.Y += 7;
                shotsPos.Y += 7;
                transitionedVer += 7;
            }

            // A horizontal slide ends after 39 frames, because 38 steps give 570 and the 39th
            // gives 585, so each slide moves the grid 585 pixels.
            if (transitioned >= 580)
            {
                transitioned = 0;
                transitionLeft = false;
                transitionRight = false;
            }
            // A vertical slide ends after 86 frames at 602 pixels, since 85 steps give only 595.
            if (transitionedVer >= 600)
            {
                transitionedVer = 0;
                transitionDown = false;
                transitionUp = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(InputState input)
        {
            // Back works even during a slide; this check uses SYTAREL_Statics.playerIndex, while
            // the other checks use playerOne.
            if (input.IsButtonPressed(Buttons.B, SYTAREL_Statics.playerIndex) || input.IsKeyPressed(Keys.Escape))
            {
                LoadingScreen.Load(ScreenManager, false, SYTAREL_Statics.playerOne, new MainMenuScreen());
            }

            // Each move is ignored while any slide is running, so one press moves one cell.
            if (input.IsMenuLeft(SYTAREL_Statics.playerOne) && !transitionLeft && !transitionRight && !transitionUp && !transitionDown)
            {
                // Column test: at index 10, the first stage of the second world, 10 % 10 == 0, so
                // left does nothing instead of wrapping to 9.
                if ((selectedEntry % (numLevels)) != 0)
                {
                    selectedEntry--;
                    transitionLeft = true;
                }
            }

            else if (input.IsMenuRight(SYTAREL_Statics.playerOne) && !transitionLeft && !transitionRight && !transitionUp && !transitionDown)
            {
                // At the last stage of a world, for example 19, (19 + 1) % 10 == 0, so right does
                // nothing.
                if (((selectedEntry + 1) % (numLevels)) != 0)
                {
                    selectedEntry++;
                    transitionRight = true;
                }
                if (selectedEntry >= numLevels * numWorlds)
                { 
                    selectedEntry = numLevels;
                    transitionRight = false;
                }
            }

            else if (input.IsMenuDown(SYTAREL_Statics.playerOne) && !transitionLeft && !transitionRight && !transitionUp && !transitionDown)
            {
                // Only the first three rows can move down, and adding ten keeps the stage number,
                // so "3-4" (index 23) goes to "4-4" (index 33).
                if (selectedEntry < ((numWorlds - 1) * numLevels))
                {
                    selectedEntry += numLevels;
                    transitionDown = true;
                }
                if (selectedEntry >= numLevels * numWorlds) 
                {  
                    selectedEntry = menuEntries.Count-1;
                    transitionDown = true;
                }
            }

            else if (input.IsMenuUp(SYTAREL_Statics.playerOne) && !transitionLeft && !transitionRight && !transitionUp && !transitionDown)
            {
                // Only the last three rows can move up, and subtracting ten keeps the stage
                // number.
                if (selectedEntry >= numLevels)
                {
                    selectedEntry -= numLevels;
                    transitionUp = true;
                }
                if (selectedEntry < 0)
                {
                    selectedEntry += numLevels;
                    transitionDown = false;
                }
            }

            else if (input.IsMenuSelect(SYTAREL_Statics.playerOne, out SYTAREL_Statics.playerOne))
            {
                // Select does nothing on a locked stage; the out argument above overwrites the
                // shared SYTAREL_Statics.playerOne field.
                if (isLevelUnlocked[selectedEntry])
                    OnSelectEntry(selectedEntry, SYTAREL_Statics.playerOne);
            }

            else if (input.IsMenuCancel(SYTAREL_Statics.playerOne, out SYTAREL_Statics.playerOne))
            {
                // Cancel also returns to the main menu, and its out argument likewise overwrites
                // SYTAREL_Statics.playerOne.
                LoadingScreen.Load(ScreenManager, false, SYTAREL_Statics.playerOne, new MainMenuScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // get the sprite batch from the ScreenManager
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            bgColor.A = TransitionAlpha;

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // draw the background and screenshots
            if (selectedEntry < numLevels)
            {
                // Each frame eases 3% toward the target. A rising value is rounded up and a falling
                // one truncated, so both reach their end (255 or 0).
                grassFade = (byte)MathF.Ceiling(MathHelper.Lerp(grassFade, 255, 0.03f));
                grassFade2 = (byte)MathHelper.Lerp(grassFade2, 0, 0.03f);
            }
            else
            {
                // Indices 10 to 19 are the second world, 20 to 29 the third and 30 to 39 the
                // fourth; each branch raises its own background and lowers the ones beside it in
                // order.
                if (selectedEntry <= 19)
                {
                    // Worked step: from 255, one falling step gives 255 - 7.65 = 247.35, stored as
                    // 247, and near the end 1 * 0.97 truncates to 0.
                    grassFade = (byte)MathHelper.Lerp(grassFade, 0, 0.03f);
                    grassFade2 = (byte)MathF.Ceiling(MathHelper.Lerp(grassFade2, 255, 0.03f));
                    lavaFade = (byte)MathHelper.Lerp(lavaFade, 0, 0.03f);
                } 
                else
                {
                    if (selectedEntry <= 29)
                    {
                        grassFade2 = (byte)MathHelper.Lerp(grassFade2, 0, 0.03f);
                        lavaFade = (byte)MathF.Ceiling(MathHelper.Lerp(lavaFade, 255, 0.03f));
                        iceFade = (byte)MathHelper.Lerp(iceFade, 0, 0.03f);
                    }
                    else
                    {
                        if (selectedEntry <= 39)
                        {
                            lavaFade = (byte)MathHelper.Lerp(lavaFade, 0, 0.03f);
                            iceFade = (byte)MathF.Ceiling(MathHelper.Lerp(iceFade, 255, 0.03f));
                        }
                    }
                }
            }

            // Backgrounds are drawn back to front (ice, lava, second grass, grass), so later ones
            // cover earlier ones wherever they are opaque.
            spriteBatch.Begin();
            spriteBatch.Draw(tex_iceBG, Vector2.Zero, new Color(Color.White, iceFade));
            spriteBatch.Draw(tex_lavaBG, Vector2.Zero, new Color(Color.White, lavaFade));
            spriteBatch.Draw(tex_grassBG2, Vector2.Zero, new Color(Color.White, grassFade2));
            spriteBatch.Draw(tex_grassBG, Vector2.Zero, new Color(Color.White, grassFade));

            for (int w = 0; w < numWorlds; w++)
            {
                for (int i = 0; i < numLevels; i++)
                {
                    Color color = new Color(Color.White, TransitionAlpha);

                    // Locked stages are held at alpha 55, except while the screen transitions off,
                    // when they fade out with TransitionAlpha like the others.
                    if (!isLevelUnlocked[i + w * numLevels] && ScreenState != ScreenState.TransitionOff)
                        color = new Color(Color.White, 55);

                    // Screenshots step 580 across and 600 down from shotsPos, the same steps as
                    // the entries, so a slide moves both together.
                    spriteBatch.Draw(levelPreviews[i + w*numLevels],
                                new Vector2(shotsPos.X + i*580, shotsPos.Y + w*600),
                                color);
                }
            }
            spriteBatch.End();

            // draw the menu entries
            base.Draw(gameTime);
        }
    }
}

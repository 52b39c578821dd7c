using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GalvaNiaLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// The screens the main menu's second row reaches: the controls and the tutorial, the
    /// options, and the level editor with its test play and its saving.
    /// </summary>
    [Collection("Game")]
    public class ScreensTests
    {
        readonly GameFixture game;

        public ScreensTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// The levels folder as the editor reaches it, three folders above the program's: under
        /// the tests project here, where no file is tracked. The tests remove the files they put
        /// there but leave the folder, which another run of the tests at the same time may be
        /// using.
        /// </summary>
        sealed class EditorLevels : IDisposable
        {
            public static readonly string Folder = Path.GetFullPath(AppContext.BaseDirectory + "../../../Content/Levels/");
            static readonly string Repository = Path.GetFullPath(AppContext.BaseDirectory + "../../../../../Content/Levels/");

            readonly List<int> ids = new List<int>();

            /// <summary>
            /// Copies the repository's files of these levels into the folder.
            /// </summary>
            public EditorLevels(params int[] copies)
            {
                Directory.CreateDirectory(Folder);
                foreach (int id in copies)
                    System.IO.File.Copy(Repository + id + ".xml", File(id), true);
                ids.AddRange(copies);
            }

            /// <summary>
            /// The file of a level, removed at the end like the copies.
            /// </summary>
            public string File(int id)
            {
                ids.Add(id);
                return Folder + id + ".xml";
            }

            public void Dispose()
            {
                foreach (int id in ids)
                    System.IO.File.Delete(Folder + id + ".xml");
            }
        }

        static object Field(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        void ToMainMenu()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen()));
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        /// <summary>
        /// Waits until a screen of this type is on top and fully on.
        /// </summary>
        T Until<T>() where T : GameScreen
        {
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is T screen && screen.GetType() == typeof(T) && screen.ScreenState == ScreenState.Active);
            return game.Top<T>();
        }

        /// <summary>
        /// Pushes the sticks and lets them go, as a flick.
        /// </summary>
        void Flick(Vector2 left, Vector2 right)
        {
            VirtualGamePad.SetSticks(left, right);
            game.Frames(3);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            game.Frames(3);
        }

        void Press(params Buttons[] buttons)
        {
            foreach (Buttons button in buttons)
                game.Press(button);
        }

        /// <summary>
        /// Opens the editor on the slot chooseSlot moves to. The trial menu's buttons run play, buy
        /// now, credits, the second row (controls, options, editor), exit; left from play wraps.
        /// </summary>
        EditorScreen OpenEditorOn(Action chooseSlot)
        {
            ToMainMenu();
            Press(Buttons.DPadLeft, Buttons.DPadLeft, Buttons.A);
            Until<EditorMenuScreen>();
            chooseSlot();
            game.Press(Buttons.A);
            return Until<EditorScreen>();
        }

        [Fact]
        public void ControlsShowTheControlsAndAStartsTheTutorialThatPlaysToItsGoal()
        {
            ToMainMenu();
            Press(Buttons.DPadRight, Buttons.DPadRight, Buttons.DPadRight, Buttons.A);
            Until<ControlsScreen>();
            game.Frames(10);

            game.Press(Buttons.A);
            GameplayScreen gameplay = Until<GameplayScreen>();
            Level level = (Level)Field(gameplay, "level");
            Assert.Equal(99, level.Data.Id);
            Assert.Equal("Tutorial", Field(gameplay, "levelTitle"));

            // Once the ball has risen into the level, put it on the floor short of the goal and
            // roll it right until it drops into the goal.
            game.FramesUntil(() => level.CurrentState == LevelState.InGame);
            Goal goal = level.GameObjects.OfType<Goal>().Single();
            game.Do(() => level.Player.Splitter1.SetPosition(goal.Position2D + new Vector2(-10, 4)));
            VirtualGamePad.SetSticks(Vector2.UnitX, Vector2.Zero);
            try
            {
                game.FramesUntil(() => level.Player.Splitter1.ReachedGoal);
            }
            finally
            {
                VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            }

            ToMainMenu();
        }

        /// <summary>
        /// The menu built in trial mode holds a buy button more than the full game's; once the
        /// game is bought it is built once more without it, and stays.
        /// </summary>
        [Fact]
        public void BuyingTheGameRebuildsTheMenuOnceWithoutTheBuyButton()
        {
            ToMainMenu();
            MainMenuScreen trial = game.Top<MainMenuScreen>();
            Assert.Equal(7, ((List<MenuButton>)Field(trial, "menuButtons")).Count);
            try
            {
                Guide.SimulateTrialMode = false;
                game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen menu && menu != trial && menu.ScreenState == ScreenState.Active);
                MainMenuScreen full = game.Top<MainMenuScreen>();
                game.Frames(30);
                Assert.Same(full, game.Top<MainMenuScreen>());
                Assert.Equal(6, ((List<MenuButton>)Field(full, "menuButtons")).Count);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            ToMainMenu();
        }

        [Fact]
        public void OptionsChangeThePersonaAndTheLanguageAsSelectedAndBackReturns()
        {
            ToMainMenu();
            Press(Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.A);
            OptionsMenuScreen options = Until<OptionsMenuScreen>();
            MenuEntry persona = (MenuEntry)Field(options, "personaMenuEntry");
            MenuEntry language = (MenuEntry)Field(options, "languageMenuEntry");
            string[] personas = { "Bob", "Dave", "Geoff" };
            string[] languages = { "English", "Francais", "Espanol", "Deutsch", "Italiano" };
            int p = Array.IndexOf(personas, persona.Text.Substring("Splitter: ".Length));
            int l = Array.IndexOf(languages, language.Text.Substring("Language: ".Length));

            game.Press(Buttons.A);
            Assert.Equal("Splitter: " + personas[(p + 1) % 3], persona.Text);
            Assert.Equal("Language: " + languages[l], language.Text);

            Press(Buttons.DPadDown, Buttons.A);
            Assert.Equal("Language: " + languages[(l + 1) % 5], language.Text);

            Press(Buttons.DPadDown, Buttons.A);
            game.FramesUntil(() => !game.Has<OptionsMenuScreen>());
            Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());
        }

        [Fact]
        public void TheEditorEditsALevelTestsItSavesItAndLeaves()
        {
            using (EditorLevels levels = new EditorLevels(99))
            {
                EditorScreen editor = OpenEditorOn(() =>
                {
                    EditorMenuScreen menu = game.Top<EditorMenuScreen>();
                    List<MenuEntry> slots = (List<MenuEntry>)Field(menu, "menuEntries");
                    Assert.Equal(Color.Green, slots[99].InActiveColor);
                    Assert.Equal(Color.White, slots[98].InActiveColor);

                    // Left wraps to the last column, up to the last row: slot 99.
                    Flick(-Vector2.UnitX, Vector2.Zero);
                    Flick(Vector2.UnitY, Vector2.Zero);
                });
                List<TileObject> scene = (List<TileObject>)Field(editor, "sceneObjects");
                Assert.Equal(99, EditorScreen.LevelID);
                Assert.Equal(EditorScreen.Data.Tiles.Select(t => t.StartPosition), scene.Select(t => t.Position3D));

                // The cursor moves a tile a press.
                Press(Buttons.DPadRight, Buttons.DPadRight, Buttons.DPadUp);
                Assert.Equal(new Vector2(7, 3.5f), Field(editor, "cursorPosition"));

                // The right stick steps through the catalogue: left from the first wraps to the
                // last, then back to the moving platform (21).
                for (int i = 0; i < 19; i++)
                    Flick(Vector2.Zero, -Vector2.UnitX);
                Assert.Equal(21, ((TileObject)Field(editor, "currentObject")).Id);
                game.Press(Buttons.RightShoulder);
                Assert.Equal("Grass1", ((TileObject)Field(editor, "currentObject")).TextureString);

                // A places it, X selects it, Y two tiles on sets where it moves to.
                game.Press(Buttons.A);
                TileObject platform = scene[^1];
                Assert.Equal((21, 32, new Vector2(7, 3.5f), "Grass1"), (platform.Id, platform.UID, platform.Position, platform.TextureString));
                Press(Buttons.X, Buttons.DPadRight, Buttons.DPadRight, Buttons.Y);
                Assert.Equal(new Vector2(14, 3.5f), platform.PositionB);

                // B removes the tile under the cursor: the wall's foot at the origin.
                Press(Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadLeft, Buttons.DPadDown, Buttons.B);
                Assert.Equal(31, scene.Count);
                Assert.Null(editor.GetTileAtPosition(Vector2.Zero));

                // Pause: resume, test, save, leave. Test plays the edited level.
                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                Assert.Equal(scene.Select(t => t.UID), EditorScreen.Data.Tiles.Select(t => t.UID));
                Press(Buttons.DPadDown, Buttons.A);
                EditorGameplayScreen test = Until<EditorGameplayScreen>();
                Assert.Same(EditorScreen.Data, ((Level)Field(test, "level")).Data);
                game.Frames(30);

                // Its pause resumes...
                game.Press(Buttons.Start);
                Until<PauseEditorGameMenuScreen>();
                game.Press(Buttons.A);
                Assert.Same(test, Until<EditorGameplayScreen>());

                // ...saves, in the format of the level files...
                game.Press(Buttons.Start);
                Until<PauseEditorGameMenuScreen>();
                Press(Buttons.DPadDown, Buttons.A);
                XElement asset = XDocument.Load(levels.File(99)).Root.Element("Asset");
                Assert.Equal("GalvaNia.LevelData", (string)asset.Attribute("Type"));
                Assert.Equal(new[] { "Id", "Name", "Font", "NoRequired", "TileSize", "Tiles", "BackgroundTiles", "ForegroundTiles", "Speech" }, asset.Elements().Select(e => e.Name.LocalName));
                XElement saved = asset.Element("Tiles").Elements("Item").Last();
                Assert.Equal(new[] { "32", "21", "", "7 3.5 0", "14 3.5 0", "Grass1" }, saved.Elements().Select(e => e.Value));

                // ...or returns to the editor, on the edited level.
                Press(Buttons.DPadDown, Buttons.A);
                editor = Until<EditorScreen>();
                Assert.Equal(EditorScreen.Data.Tiles.Select(t => t.UID), ((List<TileObject>)Field(editor, "sceneObjects")).Select(t => t.UID));

                // Quit leaves for the main menu.
                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Until<MainMenuScreen>();
            }
        }

        [Fact]
        public void TestingALevelWithASwitchPlaysItAndTheSwitchOpensItsGate()
        {
            using (new EditorLevels(3))
            {
                OpenEditorOn(() =>
                {
                    // Right three columns: slot 3, Tutorial 4 with its two switches.
                    for (int i = 0; i < 3; i++)
                        Flick(Vector2.UnitX, Vector2.Zero);
                });
                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                Press(Buttons.DPadDown, Buttons.A);
                Level level = (Level)Field(Until<EditorGameplayScreen>(), "level");
                game.FramesUntil(() => level.CurrentState == LevelState.InGame);

                Toggle toggle = level.GameObjects.OfType<Toggle>().First();
                ClosingGate gate = toggle.Target.OfType<ClosingGate>().First();
                game.Do(() => level.Player.Splitter1.SetPosition(toggle.Position2D + new Vector2(0, 5)));
                game.FramesUntil(() => gate.Position2D.Y > gate.StartPosition.Y + 3);

                ToMainMenu();
            }
        }

        [Fact]
        public void ResumingTheEditorWithAPlacesNoTile()
        {
            using (new EditorLevels())
            {
                EditorScreen editor = OpenEditorOn(() => { });
                List<TileObject> scene = (List<TileObject>)Field(editor, "sceneObjects");

                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                game.Press(Buttons.A);
                Until<EditorScreen>();
                Assert.Empty(scene);

                ToMainMenu();
            }
        }

        [Fact]
        public void AnEmptySlotStartsALevelNamedAfterItThatTestsUnderThatName()
        {
            using (EditorLevels levels = new EditorLevels())
            {
                // Up from the first row wraps to the last: slot 90.
                EditorScreen editor = OpenEditorOn(() => Flick(Vector2.UnitY, Vector2.Zero));
                Assert.Equal((90, "Level 90"), (EditorScreen.Data.Id, EditorScreen.Data.Name));

                // A floor under a splitter, and a boulder two tiles on, saved, then tested.
                game.Press(Buttons.A);
                Press(Buttons.DPadUp);
                Flick(Vector2.Zero, Vector2.UnitX);
                Flick(Vector2.Zero, Vector2.UnitX);
                game.Press(Buttons.A);
                Press(Buttons.DPadRight, Buttons.DPadRight);
                Flick(Vector2.Zero, Vector2.UnitX);
                game.Press(Buttons.A);
                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.DPadUp, Buttons.A);
                Assert.True(File.Exists(levels.File(90)));
                Assert.Equal(new[] { "Grass2", "bigtiger", "lavarock" }, EditorScreen.Data.Tiles.Select(t => t.TextureString));
                EditorGameplayScreen test = Until<EditorGameplayScreen>();
                Assert.Equal("Level 90", Field(test, "levelTitle"));
                Boulder boulder = ((Level)Field(test, "level")).GameObjects.OfType<Boulder>().Single();
                // It starts where it was placed, not at its end position, the origin.
                Assert.Equal(new Vector2(7, 3.5f), boulder.StartPosition);
                Assert.True(boulder.Position.X > 5);
                game.Frames(30);

                ToMainMenu();
            }
        }

        /// <summary>
        /// A level saved unchanged is built by the content builder, as the game's build builds the
        /// levels, back into the same level: tiles, targets, end positions and speech.
        /// </summary>
        [Fact]
        public void ASavedLevelBuildsBackIntoTheSameLevel()
        {
            using (EditorLevels levels = new EditorLevels(3))
            {
                OpenEditorOn(() =>
                {
                    // Right three columns: slot 3.
                    for (int i = 0; i < 3; i++)
                        Flick(Vector2.UnitX, Vector2.Zero);
                });
                game.Press(Buttons.Start);
                Until<PauseEditorMenuScreen>();
                Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                LevelData saved = EditorScreen.Data;

                string build = Path.Combine(Path.GetTempPath(), "galvania-level-" + Guid.NewGuid().ToString("N"));
                try
                {
                    ProcessStartInfo mgcb = new ProcessStartInfo("dotnet")
                    {
                        WorkingDirectory = Path.GetFullPath(AppContext.BaseDirectory + "../../../../../"),
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    };
                    foreach (string argument in new[] { "mgcb", "/quiet", "/platform:DesktopGL", "/outputDir:" + build + "/out", "/intermediateDir:" + build + "/obj",
                        "/reference:" + AppContext.BaseDirectory + "GalvaNiaLibrary.dll", "/importer:XmlImporter", "/processor:PassThroughProcessor", "/build:" + levels.File(3) + ";Levels/3.xml" })
                        mgcb.ArgumentList.Add(argument);
                    using (Process process = Process.Start(mgcb))
                    {
                        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        Assert.True(process.ExitCode == 0, output);
                    }

                    LevelData built = null;
                    game.Do(() =>
                    {
                        using (ContentManager content = new ContentManager(game.Game.Services, build + "/out"))
                            built = content.Load<LevelData>("Levels/3");
                    });
                    Assert.Equal((saved.Id, saved.Name, saved.Font, saved.NoRequired, saved.TileSize), (built.Id, built.Name, built.Font, built.NoRequired, built.TileSize));
                    Assert.Equal(saved.Tiles.Select(t => (t.UID, t.Type, string.Join(" ", t.Target), t.StartPosition, t.EndPosition, t.TextureString)),
                                 built.Tiles.Select(t => (t.UID, t.Type, string.Join(" ", t.Target), t.StartPosition, t.EndPosition, t.TextureString)));
                    Assert.Contains(saved.Tiles, t => t.Target.Count > 0);
                    Assert.Equal(saved.Speech.Select(s => (s.Text, s.Color, s.Font, s.Position, s.ClosePosition, s.OpenCondition, s.CloseCondition, s.TargetType, s.TargetID, s.WhenInArea)),
                                 built.Speech.Select(s => (s.Text, s.Color, s.Font, s.Position, s.ClosePosition, s.OpenCondition, s.CloseCondition, s.TargetType, s.TargetID, s.WhenInArea)));
                    Assert.Null(built.BackgroundTiles);
                }
                finally
                {
                    if (Directory.Exists(build))
                        Directory.Delete(build, true);
                }

                ToMainMenu();
            }
        }
    }
}

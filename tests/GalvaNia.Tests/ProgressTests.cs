using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// The level select, the completion of a level, the saved progress and the trial's bounds,
    /// played through the game's screens with the pad. Saves go to a folder of these tests' own.
    /// </summary>
    [Collection("Game")]
    public class ProgressTests : IDisposable
    {
        /// <summary>
        /// Counts the game's updates, which the level select's slides and the goal's delay are
        /// measured in.
        /// </summary>
        sealed class UpdateCounter : GameComponent
        {
            public int Updates;

            public UpdateCounter(Game game)
                : base(game)
            {
            }

            public override void Update(GameTime gameTime)
            {
                Updates++;
            }
        }

        readonly GameFixture game;
        readonly UpdateCounter counter;
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "GalvaNia.ProgressTests." + Guid.NewGuid().ToString("N"));
        readonly string savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ProgressTests(GameFixture game)
        {
            this.game = game;
            UpdateCounter found = null;
            game.Do(() =>
            {
                found = game.Game.Components.OfType<UpdateCounter>().SingleOrDefault();
                if (found == null)
                {
                    found = new UpdateCounter(game.Game);
                    game.Game.Components.Add(found);
                }
            });
            counter = found;

            // The storage stand-in keeps its folders under the user's data folder, XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", savedDataHome);
            Guide.SimulateTrialMode = true;
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }

        /// <summary>
        /// The save file, where DoSaveGame writes it: container "Googly", file "GooglySave".
        /// </summary>
        string SaveFile
        {
            get { return Path.Combine(dataHome, "GalvaNia", "Googly", "GooglySave"); }
        }

        /// <summary>
        /// Runs updates until the condition holds, failing after the given number of updates.
        /// </summary>
        void Until(Func<bool> condition, int updates = 600)
        {
            int end = 0;
            game.Do(() => end = counter.Updates + updates);
            while (true)
            {
                bool met = false, over = false;
                game.Do(() =>
                {
                    met = condition();
                    over = counter.Updates > end;
                });
                if (met)
                    return;
                Assert.False(over, "the game never reached the state awaited: " + string.Join(", ", (object[])game.Screens.GetScreens()));
            }
        }

        void Wait(int updates)
        {
            int end = 0;
            game.Do(() => end = counter.Updates + updates);
            Until(() => counter.Updates >= end, updates + 1);
        }

        /// <summary>
        /// Holds a pad button down for three updates, then lets it go for three.
        /// </summary>
        void Press(Buttons button)
        {
            game.Do(() => VirtualGamePad.Press(button));
            Wait(3);
            game.Do(() => VirtualGamePad.Release(button));
            Wait(3);
        }

        bool OnTop<T>() where T : GameScreen
        {
            return game.Screens.GetScreens()[^1] is T screen && screen.ScreenState == ScreenState.Active;
        }

        /// <summary>
        /// The statics as the program starts with them, then the main menu, which finds the
        /// storage device and loads the save.
        /// </summary>
        void StartTheGame()
        {
            game.Do(() =>
            {
                SYTAREL_Statics.device = null;
                SYTAREL_Statics.result = null;
                SYTAREL_Statics.deviceInitialised = false;
                SYTAREL_Statics.gameLoaded = false;
                SYTAREL_Statics.googlySave = new GooglySave();
            });
            ToMainMenu();
        }

        /// <summary>
        /// Opens the main menu the way the pause menu's "Return to Menu" does.
        /// </summary>
        void ToMainMenu()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen()));
            Until(OnTop<MainMenuScreen>);
        }

        /// <summary>
        /// Start on the main menu's first button, play, opens the level select.
        /// </summary>
        void ToLevelSelect()
        {
            Press(Buttons.Start);
            Until(OnTop<LevelSelectScreen>);
        }

        /// <summary>
        /// Moves the level select's cursor and waits out the slide that follows (39 updates
        /// across, 86 up or down).
        /// </summary>
        void Move(Buttons button)
        {
            Press(button);
            Wait(button == Buttons.DPadUp || button == Buttons.DPadDown ? 90 : 40);
        }

        /// <summary>
        /// A on the level select: the id of the level that comes up, or -1 when none starts.
        /// </summary>
        int LevelStartedByA()
        {
            Press(Buttons.A);
            if (!game.Has<LoadingScreen>())
                return -1;

            Until(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(screen => screen.ScreenState == ScreenState.Active));
            int id = -1;
            game.Do(() => id = CurrentLevel().Data.Id);
            return id;
        }

        Level CurrentLevel()
        {
            GameplayScreen screen = game.Screens.GetScreens().OfType<GameplayScreen>().Single();
            return (Level)typeof(GameplayScreen).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }

        /// <summary>
        /// Starts a level as the level select's entry does.
        /// </summary>
        void StartLevel(int levelId)
        {
            game.Do(() =>
            {
                Global.LevelId = levelId;
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(levelId.ToString()));
            });
            Until(OnTop<GameplayScreen>);
        }

        /// <summary>
        /// Once the ball has risen into the level, puts it at rest into the level's goal cup,
        /// whose floor then plays out the goal sequence.
        /// </summary>
        void RollIntoTheGoal()
        {
            Until(() => CurrentLevel().CurrentState == LevelState.InGame);
            game.Do(() =>
            {
                Level level = CurrentLevel();
                Goal goal = level.GameObjects.OfType<Goal>().First();
                level.Player.Splitter1.SetPosition(goal.Body.Position + new Vector2(0, -1));
                level.Player.Splitter1.Body.LinearVelocity = Vector2.Zero;
            });
        }

        /// <summary>
        /// Draws the screen alone into a target and tells whether anything but black lands in the
        /// band round (640, 540) where the finish screen writes its message.
        /// </summary>
        bool DrawsInMessageBand(GameScreen screen)
        {
            bool drawn = false;
            game.Do(() =>
            {
                GraphicsDevice device = game.Screens.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    screen.Draw(new GameTime());
                    device.SetRenderTarget(null);

                    Rectangle band = new Rectangle(100, 440, 1080, 200);
                    Color[] pixels = new Color[band.Width * band.Height];
                    target.GetData(0, band, pixels, 0, pixels.Length);
                    drawn = pixels.Any(pixel => pixel.R > 0 || pixel.G > 0 || pixel.B > 0);
                }
            });
            return drawn;
        }

        static int[] Unlocked()
        {
            return Enumerable.Range(0, 40).Where(i => SYTAREL_Statics.googlySave.IsUnlocked[i]).ToArray();
        }

        [Fact]
        public void LevelSelectMovesRefusesLockedLevelsStartsUnlockedOnesAndBReturnsToTheMenu()
        {
            StartTheGame();
            ToLevelSelect();

            // A new player: 1-2 and 2-2 are locked.
            Move(Buttons.DPadRight);
            Assert.Equal(-1, LevelStartedByA());
            Move(Buttons.DPadDown);
            Assert.Equal(-1, LevelStartedByA());

            Press(Buttons.B);
            Until(OnTop<MainMenuScreen>);
            Assert.Single(game.Screens.GetScreens().OfType<MainMenuScreen>());

            // Back in on 1-1: round by 1-2, 2-2 and 1-2 to 1-1 again.
            ToLevelSelect();
            Move(Buttons.DPadRight);
            Move(Buttons.DPadDown);
            Move(Buttons.DPadUp);
            Move(Buttons.DPadLeft);
            Assert.Equal(0, LevelStartedByA());

            ToMainMenu();
        }

        [Fact]
        public void CompletingALevelUnlocksTheNextAndTheNextStartReadsItBack()
        {
            StartTheGame();
            game.Do(() => Assert.Equal(new[] { 0 }, Unlocked()));

            ToLevelSelect();
            Assert.Equal(0, LevelStartedByA());
            // Level 0 opens with a help popup, which B closes.
            Until(OnTop<HelpPopup>);
            Press(Buttons.B);
            Until(OnTop<GameplayScreen>);
            RollIntoTheGoal();
            Until(OnTop<CompletionScreen>, 1200);
            game.Do(() =>
            {
                Assert.Equal(new[] { 0, 1 }, Unlocked());
                Assert.Equal(LevelRank.THREE, SYTAREL_Statics.googlySave.Ranking[0]);
            });
            Assert.True(File.Exists(SaveFile));

            StartTheGame();
            game.Do(() => Assert.Equal(new[] { 0, 1 }, Unlocked()));
            ToLevelSelect();
            Move(Buttons.DPadRight);
            Assert.Equal(1, LevelStartedByA());

            ToMainMenu();
        }

        [Fact]
        public void TrialReachesOnlyTheFirstWorldAndLevel9EndsOnTheFinishScreenWithItsBuyMessage()
        {
            StartTheGame();
            // Progress as the full game leaves it once level 9 is done.
            game.Do(() => SYTAREL_Statics.googlySave.UnlockLevel(10));
            ToLevelSelect();
            Move(Buttons.DPadDown);
            Assert.Equal(-1, LevelStartedByA());

            StartLevel(9);
            RollIntoTheGoal();
            Until(OnTop<FinishScreen>, 1200);
            Assert.True(DrawsInMessageBand(game.Top<FinishScreen>()));

            Press(Buttons.B);
            Until(OnTop<MainMenuScreen>);
        }

        [Fact]
        public void FullGameOpensEveryWorldByItsSavedFlagsAndLevel39EndsWithoutTheTrialMessage()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                StartTheGame();
                game.Do(() => SYTAREL_Statics.googlySave.UnlockLevel(10));
                ToLevelSelect();
                // 2-1 is open, 3-1 is not.
                Move(Buttons.DPadDown);
                Move(Buttons.DPadDown);
                Assert.Equal(-1, LevelStartedByA());
                Move(Buttons.DPadUp);
                Assert.Equal(10, LevelStartedByA());

                StartLevel(39);
                RollIntoTheGoal();
                Until(OnTop<FinishScreen>, 1200);
                Assert.False(DrawsInMessageBand(game.Top<FinishScreen>()));

                Press(Buttons.A);
                Until(OnTop<MainMenuScreen>);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void ADamagedSaveLeavesANewPlayersProgressThatSavesAgain()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SaveFile));
            File.WriteAllText(SaveFile, "<?xml version=\"1.0\"?><GooglySave><IsUnlocked><boolean>tr");
            StartTheGame();
            game.Do(() =>
            {
                Assert.Equal(new[] { 0 }, Unlocked());
                SYTAREL_Statics.googlySave.UnlockLevel(1);
                SYTAREL_Statics.DoSaveGame();
            });

            StartTheGame();
            game.Do(() => Assert.Equal(new[] { 0, 1 }, Unlocked()));
        }
    }
}

/*
 * Drives level play through the shared fixture: each test queues work onto the game's thread with
 * Do, presses or holds the virtual pad as a player would, then runs frames until a screen or level
 * state is reached. Gameplay and Level are looked up again on every read, so they follow whichever
 * gameplay screen is on the stack at that moment. Play enters a level directly, skipping the
 * menus. Tests that move the sticks centre them again afterwards, because the pad is static and
 * the one game is shared by every test in the collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// Playing a level: from the level select into the level, the controls, the goal, the pause
    /// menu and the end of an attempt.
    /// </summary>
    [Collection("Game")]
    public class GameplayTests
    {
        /// <summary>
        /// One game for the whole collection: screens and level state left by one test are what the
        /// next test starts from.
        /// </summary>
        readonly GameFixture game;

        public GameplayTests(GameFixture game)
        {
            this.game = game;
        }

        GameplayScreen Gameplay
        {
            get
            {
                GameplayScreen screen = null;
                // SingleOrDefault gives null when no gameplay screen is on the stack and throws if
                // there are two.
                game.Do(() => screen = game.Screens.GetScreens().OfType<GameplayScreen>().SingleOrDefault());
                return screen;
            }
        }

        internal Level Level
        {
            // Reads the screen's private field by reflection; with no gameplay screen, Gameplay is
            // null and GetValue throws.
            get { return (Level)typeof(GameplayScreen).GetField("level", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gameplay); }
        }

        /// <summary>
        /// Loads a level as the level select does, and waits until it plays (or shows its help).
        /// </summary>
        void Play(string id)
        {
            game.Do(() =>
            {
                Global.LevelId = int.Parse(id);
                // The id string is parsed for Global.LevelId, so "8" sets LevelId to 8 before the
                // screen for that level is made.
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(id));
            });
            game.FramesUntil(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(screen => screen.ScreenState == ScreenState.Active));
            // When a help popup is on top instead, the wait for InGame is skipped and the popup is
            // left for the test to close.
            if (game.Top<GameScreen>() is GameplayScreen)
                game.FramesUntil(() => Level.CurrentState == LevelState.InGame);
        }

        [Fact]
        public void LevelZeroFromTheLevelSelectShowsItsHelpThenPlaysWithTheCameraFollowing()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new LevelSelectScreen()));
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is LevelSelectScreen screen && screen.ScreenState == ScreenState.Active);

            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is HelpPopup);
            // The level is readable while its popup is shown, because its gameplay screen sits
            // under the popup on the stack.
            Assert.Equal(0, Level.Data.Id);

            game.Press(Buttons.B);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen && Level.CurrentState == LevelState.InGame);

            Splitter splitter = Level.Player.Splitter1;
            float startX = splitter.Position.X;
            float cameraStartX = Level.Camera.Position.X;
            // Sixty frames is about a second, since FramesUntil counts 600 frames as about ten
            // seconds.
            VirtualGamePad.SetSticks(new Vector2(1, 0), Vector2.Zero);
            game.Frames(60);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);

            // A margin of 2 units, so that jitter alone cannot pass the test.
            Assert.True(splitter.Position.X > startX + 2);
            Assert.True(Level.Camera.Position.X > cameraStartX + 2);
        }

        [Fact]
        public void TheSplitterJumpsOnlyFromTheGround()
        {
            Play("1");
            Splitter splitter = Level.Player.Splitter1;
            // First wait until the splitter is on the ground, so that only the move below can be
            // what stops the jump.
            game.FramesUntil(() => splitter.CanJump());

            game.Do(() =>
            {
                splitter.SetPosition(splitter.Position2D + new Vector2(0, 20));
                splitter.Body.LinearVelocity = Vector2.Zero;
            });
            game.Press(Buttons.LeftShoulder);
            // Raised 20 units with no velocity, the splitter is airborne, so the left-shoulder
            // jump must leave its vertical speed at or below zero.
            Assert.True(splitter.Body.LinearVelocity.Y <= 0);
            Assert.False(splitter.CanJump());
        }

        [Fact]
        public void TutorialEightShowsItsHelpAndTheSticksSplitAndAJoins()
        {
            Play("8");
            Assert.IsType<HelpPopup>(game.Top<GameScreen>());
            game.Press(Buttons.B);
            // The first B opens a second help popup; the second B returns to play.
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is HelpPopup popup && popup.ScreenState == ScreenState.Active);
            game.Press(Buttons.B);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen);
            game.Frames(30);

            // The first entry of the level's private textRenders list is the bubble telling the
            // player to split.
            SpeechRendering split = ((List<SpeechRendering>)typeof(Level).GetField("textRenders", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Level))[0];
            Assert.True(split.IsActive);
            // Pushing the sticks apart for three frames is enough to split the ball.
            VirtualGamePad.SetSticks(new Vector2(-1, 0), new Vector2(1, 0));
            game.Frames(3);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            Assert.True(Level.Player.IsSplit);

            // Its bubble for the joined ball stays off while the halves are apart.
            for (int i = 0; i < 2; i++)
                game.Do(() => Assert.False(split.IsActive));

            // The halves roll back together while A is held: touching, they join.
            VirtualGamePad.SetSticks(new Vector2(1, 0), new Vector2(-1, 0));
            VirtualGamePad.Press(Buttons.A);
            // Bounded at 600 frames, so the test fails if the halves never meet.
            game.FramesUntil(() => !Level.Player.IsSplit);
            VirtualGamePad.Release(Buttons.A);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
        }

        [Fact]
        public void ReachingTheGoalOpensTheCompletionScreenWhoseFirstButtonPlaysTheNextLevel()
        {
            Play("1");
            Goal goal = Level.GameObjects.OfType<Goal>().First();
            // Two units above the goal's centre is close enough to complete the level.
            game.Do(() => Level.Player.Splitter1.SetPosition(goal.Position2D + new Vector2(0, 2)));

            game.FramesUntil(() => game.Screens.GetScreens()[^1] is CompletionScreen screen && screen.ScreenState == ScreenState.Active);

            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen screen && screen.ScreenState == ScreenState.Active);
            Assert.Equal(2, Level.Data.Id);
        }

        [Fact]
        public void StartPausesAndThePauseMenuResumesOrReturnsToTheMenu()
        {
            Play("1");

            game.Press(Buttons.Start);
            Assert.IsType<PauseMenuScreen>(game.Top<GameScreen>());
            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen);

            game.Press(Buttons.Start);
            // Two moves down from the first entry select the third, which leaves for the main
            // menu.
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen);
        }

        [Fact]
        public void FallingOutOfTheLevelStartsTheAttemptAgain()
        {
            Play("1");
            Splitter splitter = Level.Player.Splitter1;
            Vector2 start = splitter.Position2D;

            // A drop of 400 units takes the splitter out of the level; the wait ends once it
            // respawns within 10 units of where it started.
            game.Do(() => splitter.SetPosition(start + new Vector2(0, -400)));
            game.FramesUntil(() => Vector2.Distance(splitter.Position2D, start) < 10);
        }
    }
}

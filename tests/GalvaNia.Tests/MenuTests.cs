/*
 * Drives the splash screen and the main menu with the virtual pad, checking which screen ends up
 * on top after each press. The tests count on the menu's button order and on where it starts, so
 * the number of right presses picks the entry. Unlike the hazard tests, ToMainMenu here leaves the
 * sticks untouched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// The splash screen and the main menu, driven with the pad as a player drives them.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;

        public MenuTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Opens the main menu the way the pause menu's "Return to Menu" does.
        /// </summary>
        void ToMainMenu()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen()));
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        [Fact]
        public void StartPlaysTheSongAndShowsTheSplashUntilAIsPressed()
        {
            game.Do(() =>
            {
                // Every screen is told to exit and playerOneSelected is cleared before the splash
                // is added with no controlling player. After 30 frames the song must be playing
                // and the splash must be on top.
                foreach (GameScreen screen in game.Screens.GetScreens())
                    screen.ExitScreen();
                SYTAREL_Statics.playerOneSelected = false;
                game.Screens.AddScreen(new SplashScreen(), null);
            });
            game.Frames(30);

            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.IsType<SplashScreen>(game.Top<GameScreen>());

            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen);
            Assert.False(game.Has<SplashScreen>());
        }

        [Fact]
        public void StartShowsTheLoadingScreenThenTheLevelSelect()
        {
            ToMainMenu();

            // Start is held through VirtualGamePad itself until the loading screen appears, then
            // released.
            VirtualGamePad.Press(Buttons.Start);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is LoadingScreen);
            VirtualGamePad.Release(Buttons.Start);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is LevelSelectScreen);
        }

        [Fact]
        public void RightMovesToCreditsAndBReturnsToTheMenu()
        {
            ToMainMenu();

            // Trial: play, buy now, credits, exit.
            game.Press(Buttons.DPadRight);
            // The second right lands on credits, and A opens it.
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is CreditsMenuScreen);

            game.Press(Buttons.B);
            game.FramesUntil(() => !game.Has<CreditsMenuScreen>());
            Assert.IsType<MainMenuScreen>(game.Top<GameScreen>());
        }

        [Fact]
        public void BuyNowWithoutALiveProfileShowsAMessageThatBCloses()
        {
            ToMainMenu();

            // One right lands on buy now. The message box must be on top right after the press,
            // with no wait.
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            Assert.IsType<MessageBoxScreen>(game.Top<GameScreen>());

            game.Press(Buttons.B);
            game.FramesUntil(() => !game.Has<MessageBoxScreen>());
        }
    }
}

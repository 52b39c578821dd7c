using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// One game for all tests, on a thread of its own that owns its window and GL context.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        public GameStateManagementGame Game { get; private set; }

        public GameFixture()
        {
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Do(() =>
            {
                Game = new GameStateManagementGame();
                VirtualGamePad.Attach(Game);
                Game.RunOneFrame();
            });
        }

        internal ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>
        /// Runs the action on the game's thread.
        /// </summary>
        public void Do(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Frames(int count)
        {
            Do(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); });
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after ten seconds of game time.
        /// </summary>
        public void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600; i++)
            {
                bool met = false;
                Do(() => { Game.RunOneFrame(); met = condition(); });
                if (met)
                    return;
            }
            Assert.Fail("the game never reached the state awaited");
        }

        /// <summary>
        /// Presses and releases a pad button, with frames between for the game to see both.
        /// </summary>
        public void Press(Buttons button)
        {
            VirtualGamePad.Press(button);
            Frames(2);
            VirtualGamePad.Release(button);
            Frames(2);
        }

        internal T Top<T>() where T : GameScreen
        {
            T screen = null;
            Do(() => screen = Screens.GetScreens().LastOrDefault() as T);
            return screen;
        }

        internal bool Has<T>() where T : GameScreen
        {
            bool has = false;
            Do(() => has = Screens.GetScreens().OfType<T>().Any());
            return has;
        }

        public void Dispose()
        {
            Do(() => Game.Dispose());
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

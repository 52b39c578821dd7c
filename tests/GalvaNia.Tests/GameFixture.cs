using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// One game for all tests, started as Program.Main starts it, running its own loop on a thread
    /// of its own. Tests hand it work that runs between its frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// Runs the queued work at the start of each frame, before the screens update.
        /// </summary>
        class Driver : GameComponent
        {
            public readonly ConcurrentQueue<Action> Work = new ConcurrentQueue<Action>();

            public Driver(Game game)
                : base(game)
            {
                UpdateOrder = int.MinValue + 1;
            }

            public override void Update(GameTime gameTime)
            {
                // Only the work queued before this frame: work queued while it runs waits for the
                // next frame, so each Do is a frame of its own.
                for (int count = Work.Count; count > 0 && Work.TryDequeue(out Action action); count--)
                    action();
            }
        }

        /// <summary>
        /// MonoGame takes the thread that made the first game for its UI thread, so every game
        /// of the test run is made and run on this one thread, one after another.
        /// </summary>
        static readonly BlockingCollection<Action> gameThreadWork = StartGameThread();

        static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            return work;
        }

        static Thread gameThread;

        readonly Driver driver;

        /// <summary>
        /// What ended the game's loop, if it was an exception.
        /// </summary>
        Exception crash;

        public GameStateManagementGame Game { get; private set; }

        /// <summary>
        /// Set once the game's loop has ended.
        /// </summary>
        public readonly ManualResetEventSlim Exited = new ManualResetEventSlim();

        /// <summary>
        /// The tests' own data folder, so a test run leaves the player's saved progress as it was.
        /// </summary>
        readonly string dataHome = Path.Combine(Path.GetTempPath(), "GalvaNia.Tests." + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            // The storage stand-in keeps its folders under the user's data folder, XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            using (ManualResetEventSlim started = new ManualResetEventSlim())
            {
                gameThreadWork.Add(() =>
                {
                    gameThread = Thread.CurrentThread;
                    Game = new GameStateManagementGame();
                    VirtualGamePad.Attach(Game);
                    Game.Components.Add(new Driver(Game));
                    started.Set();
                    try { Game.Run(); }
                    catch (Exception e) { crash = e; }
                    Exited.Set();
                });
                started.Wait();
            }
            driver = Game.Components.OfType<Driver>().Single();

            // On to the main menu, as a player starts: it loads the player's progress.
            Press(Buttons.A);
            FramesUntil(() => Screens.GetScreens()[^1] is MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        internal ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        /// <summary>
        /// Runs the action on the game's thread between two frames (at once when called there).
        /// </summary>
        public void Do(Action action)
        {
            if (Thread.CurrentThread == gameThread)
            {
                action();
                return;
            }

            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                driver.Work.Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                if (!done.Wait(TimeSpan.FromSeconds(30)))
                    Assert.Fail("the game stopped running frames: " + crash);
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Do(() => { });
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after about ten seconds.
        /// </summary>
        public void FramesUntil(Func<bool> condition)
        {
            for (int i = 0; i < 600; i++)
            {
                bool met = false;
                Do(() => met = condition());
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
            Frames(3);
            VirtualGamePad.Release(button);
            Frames(3);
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
            Game.Exit();
            Exited.Wait(TimeSpan.FromSeconds(10));
            Game.Dispose();
            if (Directory.Exists(dataHome))
                Directory.Delete(dataHome, true);
        }
    }

    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

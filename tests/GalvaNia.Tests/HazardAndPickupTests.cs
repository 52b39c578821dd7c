/*
 * Plays the game's hazards and pickups inside real levels through a shared game fixture. Each test
 * loads a level by id and moves the splitter, either by placing it directly or by steering the
 * virtual pad. It then waits frame by frame for the expected state and ends by opening the main
 * menu, so the next test in the "Game" collection starts from there. Work on game objects runs
 * inside game.Do, and private fields such as the level, the HUD and the particle systems are read
 * by reflection through Field. Gameplay, Level and Splitter are looked up again on every access,
 * so they always follow the level currently loaded.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// Boulders, lava, the cannon, the air lift, the goal, bombs, the basket, coins, checkpoints
    /// and the particles and snow, each played in a level of the game.
    /// </summary>
    [Collection("Game")]
    public class HazardAndPickupTests
    {
        readonly GameFixture game;

        public HazardAndPickupTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Searches the screen list inside game.Do. SingleOrDefault gives null when no gameplay
        /// screen is open and throws if there are two.
        /// </summary>
        GameplayScreen Gameplay
        {
            get
            {
                GameplayScreen screen = null;
                game.Do(() => screen = game.Screens.GetScreens().OfType<GameplayScreen>().SingleOrDefault());
                return screen;
            }
        }

        Level Level
        {
            // With no gameplay screen open, Field receives null and throws as soon as it calls
            // GetType.
            get { return (Level)Field(Gameplay, "level"); }
        }

        Splitter Splitter
        {
            // Always the player's first half, so tests that need the second half after a split
            // name Splitter2 directly.
            get { return Level.Player.Splitter1; }
        }

        /// <summary>
        /// Walks up from the runtime type through each base type until one declares the field,
        /// because GetField with these flags does not return private fields declared on a base
        /// class. If no type in the chain has the field, BaseType reaches null and the loop throws.
        /// </summary>
        static object Field(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Loads a level as the level select does, and waits until it plays.
        /// </summary>
        void Play(int id)
        {
            game.Do(() =>
            {
                // The id goes both into Global.LevelId and, as a string, into the new
                // GameplayScreen.
                Global.LevelId = id;
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(id.ToString()));
            });
            // Two waits are needed: the first until the gameplay screen is on top and active, the
            // second until its level reaches InGame. Level can only be read once a gameplay screen
            // exists.
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen screen && screen.ScreenState == ScreenState.Active);
            game.FramesUntil(() => Level.CurrentState == LevelState.InGame);
        }

        /// <summary>
        /// Opens the main menu the way the pause menu's "Return to Menu" does.
        /// </summary>
        void ToMainMenu()
        {
            // VirtualGamePad is driven through static calls, so a stick left held here would still
            // be held when the next test starts.
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen()));
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        void Place(Splitter splitter, float x, float y)
        {
            game.Do(() =>
            {
                // Position and velocity are set in one game.Do, so the splitter starts at rest at
                // (x, y) instead of keeping its earlier motion.
                splitter.SetPosition(new Vector2(x, y));
                splitter.Body.LinearVelocity = Vector2.Zero;
            });
        }

        bool AtStart(Splitter splitter)
        {
            Vector3 start = Level.Player.StartPosition;
            // Compares only X and Y with the start position, ignoring Z. Being within one unit is
            // taken as the sign that an attempt ended and the splitter came back.
            return Vector2.Distance(splitter.Body.Position, new Vector2(start.X, start.Y)) < 1;
        }

        /// <summary>
        /// Puts the splitter into the level's cannon and holds the left stick until the cannon has
        /// turned as far as the given rotation (positive leans it left), then lets go.
        /// </summary>
        Cannon TurnCannon(float rotation)
        {
            // The "c is Goal" filter keeps goals out of the search among the Cannon instances.
            // Single throws unless exactly one cannon remains. The splitter is dropped one unit
            // above it and given 30 frames to be caught.
            Cannon cannon = Level.GameObjects.OfType<Cannon>().Single(c => !(c is Goal));
            Place(Splitter, cannon.Position.X, cannon.Position.Y + 1);
            game.Frames(30);
            // The stick's x is minus the sign of the rotation: 0.1 pushes it to -1 (left), and
            // -0.08 pushes it to +1. Only magnitudes are compared, and the stick is released
            // inside the condition on the frame the turn is reached. Two more frames let the
            // release take effect.
            VirtualGamePad.SetSticks(new Vector2(-Math.Sign(rotation), 0), Vector2.Zero);
            game.FramesUntil(() =>
            {
                if (Math.Abs(Splitter.CannonRotation) < Math.Abs(rotation))
                    return false;
                VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
                return true;
            });
            game.Frames(2);
            return cannon;
        }

        [Fact]
        public void TheSplitterPushesTheBoulderWhichRollsOnIntoThePit()
        {
            // Tutorial 6: the boulder stands at 28, the pit begins past 38.
            Play(5);
            Boulder boulder = Level.GameObjects.OfType<Boulder>().Single();

            // The boulder starts at 28, so X past 31 means the splitter has pushed it. A positive
            // rotation shows it rolled rather than slid. Its X past 40 and Y below 4 show it went
            // on into the pit on its own.
            VirtualGamePad.SetSticks(new Vector2(1, 0), Vector2.Zero);
            game.FramesUntil(() => boulder.Position.X > 31);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            Assert.True(boulder.Rotation > 0);

            game.FramesUntil(() => boulder.Position.X > 40 && boulder.Position.Y < 4);

            ToMainMenu();
        }

        [Fact]
        public void TheLavaBoulderAndLavaSetTheSplitterBurningWhichEndsTheAttempt()
        {
            // World 2, level 1: a lava boulder at 52.5 over a lava pit, lava in the floor at 24.5.
            Play(20);
            LavaBoulder boulder = Level.GameObjects.OfType<LavaBoulder>().Single();
            // The fire and smoke systems are private fields of the splitter, read so the burn
            // effect can be checked.
            ParticleSystem fire = (ParticleSystem)Field(Splitter, "fireParticles");
            ParticleSystem smoke = (ParticleSystem)Field(Splitter, "smokeParticles");

            // Dropped nine units above the boulder so that it falls onto it. While burning,
            // control is off and the camera zooms on the player. Once burning ends, the splitter
            // must be back at its start, in control and with its fire gone.
            Place(Splitter, boulder.Position.X, boulder.Position.Y + 9);
            game.FramesUntil(() => Splitter.IsBurning);
            Assert.False(Splitter.CanControl);
            Assert.Equal(CameraType.PlayerZoom, Level.CameraType);
            game.FramesUntil(() => fire.HasParticles && smoke.HasParticles);

            game.FramesUntil(() => !Splitter.IsBurning);
            Assert.True(AtStart(Splitter));
            Assert.True(Splitter.CanControl);
            Assert.False(fire.HasParticles);

            Lava lava = Level.GameObjects.OfType<Lava>().First();
            // Dropped five units above the first lava object so that it falls in.
            Place(Splitter, lava.Position.X, lava.Position.Y + 5);
            game.FramesUntil(() => Splitter.IsBurning);

            ToMainMenu();
        }

        [Fact]
        public void TheCannonCatchesTheSplitterTurnsWithTheStickAndFiresAlongItsAim()
        {
            // World 1, level 8: the cannon sits in the floor at 15.75, with open sky up to the left.
            Play(17);
            Cannon cannon = TurnCannon(0.1f);
            Vector2 aim = cannon.cannonDirection;
            Assert.True(aim.X < 0);

            // Out of the cannon the roll's speed limit holds the sideways speed to 20.
            Vector2 velocity = Vector2.Zero;
            // Velocity is sampled every frame until the splitter is more than ten units above the
            // cannon, so the last sample before that is checked. For example, aim.X of -0.1
            // expects -15, while -0.2 gives -30, which is clamped to -20. The tolerance is 0.5.
            game.Do(() => VirtualGamePad.Press(Buttons.LeftTrigger));
            game.FramesUntil(() =>
            {
                velocity = Splitter.Body.LinearVelocity;
                return Splitter.Position.Y > cannon.Position.Y + 10;
            });
            VirtualGamePad.Release(Buttons.LeftTrigger);
            Assert.True(Math.Abs(velocity.X - MathHelper.Clamp(aim.X * 150, -20, 20)) < 0.5f, velocity + " " + aim);

            ToMainMenu();
        }

        [Fact]
        public void TheCannonLeanedRightCarriesTheSplitterOverTheWallOnToTheGoal()
        {
            // World 1, level 8: the wall stands at 35, the goal at 79.6.
            Play(17);
            // A negative rotation leans the cannon right. The wait ends when the splitter is low
            // again and its vertical speed is exactly zero, meaning it has landed. X beyond 38.75
            // puts it clear of the wall.
            TurnCannon(-0.08f);
            game.Press(Buttons.LeftTrigger);
            game.FramesUntil(() => Splitter.Position.Y < 5 && Splitter.Body.LinearVelocity.Y == 0);
            Assert.True(Splitter.Position.X > 38.75f);

            VirtualGamePad.SetSticks(new Vector2(1, 0), Vector2.Zero);
            game.FramesUntil(() => Splitter.ReachedGoal);

            ToMainMenu();
        }

        [Fact]
        public void TheAirLiftCarriesASmallHalfUp()
        {
            // World 2, level 7: the lift is two columns at 38.5 and 40.25, from 3.5 to 31.5 high.
            Play(26);
            // The sticks pushed apart, left stick left and right stick right, split the player.
            // The half is then set between the two columns at height 5 and must rise above 30,
            // near the lift's top.
            VirtualGamePad.SetSticks(new Vector2(-1, 0), new Vector2(1, 0));
            game.FramesUntil(() => Level.Player.IsSplit);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            Place(Splitter, 39.4f, 5);
            game.FramesUntil(() => Splitter.Position.Y > 30);

            ToMainMenu();
        }

        [Fact]
        public void TheGoalTakesSplitHalvesOnlyTogetherAndJoinsThem()
        {
            Play(26);
            Goal goal = Level.GameObjects.OfType<Goal>().Single();
            // Split is called directly, not through the sticks. The first half alone waits 30
            // frames at the goal without being taken. Only when the second half arrives does the
            // first half reach the goal, the player finish and the halves join.
            game.Do(() => Level.Player.Split());
            Assert.True(Level.Player.IsSplit);

            Place(Level.Player.Splitter1, goal.Position.X, goal.Position.Y + 1);
            game.Frames(30);
            Assert.False(Level.Player.Splitter1.ReachedGoal);

            Place(Level.Player.Splitter2, goal.Position.X, goal.Position.Y + 4);
            game.FramesUntil(() => Level.Player.Splitter1.ReachedGoal);
            Assert.True(Level.Player.HasFinished);
            Assert.False(Level.Player.IsSplit);
            Assert.Same(goal, Level.Player.Splitter1.LevelGoal);

            ToMainMenu();
        }

        [Fact]
        public void TheBombMakerMakesBombsWhichEndTheAttemptOnContact()
        {
            // World 2, level 6: the bomb maker in the pit at 31.5 throws its bombs up out of the pit,
            // over the floor's top at 1.75.
            Play(25);
            Bomb risen = null;
            // The assignment inside the condition keeps the first bomb seen between 26 and 37
            // across and above the floor's top. Sending the splitter onto it must return it to the
            // start, with the level's time back under one second.
            game.FramesUntil(() => (risen = Level.GameObjects.OfType<Bomb>().FirstOrDefault(b => b.Position.X > 26 && b.Position.X < 37 && b.Position.Y > 1.75f)) != null);

            game.Do(() => Splitter.SetPosition(risen.Position2D));
            game.FramesUntil(() => AtStart(Splitter));
            Assert.True(Level.CurrentTime < TimeSpan.FromSeconds(1));

            ToMainMenu();
        }

        [Fact]
        public void ABombVanishesAfterItsTimeAndThenEndsNoAttempt()
        {
            // A bomb set on tutorial 6's floor, at 20.
            Play(5);
            Bomb bomb = null;
            // The test relies on the bomb's own lifetime. Once it goes inactive, it must be gone
            // from GameObjects, and a splitter set where it was must still be away from the start
            // after ten frames.
            game.Do(() => bomb = new Bomb(Level, new Vector3(20, 3, 0), "SphereHighPoly", "bomb", false, true));
            game.FramesUntil(() => !bomb.IsActive);
            Assert.DoesNotContain(bomb, Level.GameObjects);

            Place(Splitter, bomb.Position.X, bomb.Position.Y + 1);
            game.Frames(10);
            Assert.False(AtStart(Splitter));

            ToMainMenu();
        }

        [Fact]
        public void TheBasketHoldsTheBombDroppedIntoIt()
        {
            // The level's own bomb drops from 3.5 above the basket.
            Play(25);
            Basket basket = Level.GameObjects.OfType<Basket>().Single();
            Bomb bomb = Level.GameObjects.OfType<Bomb>().First();

            // The bomb counts as held when it is within 1.1 of the basket across, within 0.2 of
            // half a unit below the basket's position, and moving slower than 1.
            game.FramesUntil(() => Math.Abs(bomb.Position.X - basket.Position.X) < 1.1f
                && Math.Abs(bomb.Position.Y - (basket.Position.Y - 0.5f)) < 0.2f
                && bomb.Body.LinearVelocity.Length() < 1);

            ToMainMenu();
        }

        [Fact]
        public void ACoinIsCollectedOnceAndCountedOnTheHud()
        {
            // World 1, level 8: a coin lies on the floor at 49.
            Play(17);
            // The coin's Y below 10 picks the one on the floor. The splitter starts five units to
            // its left and rolls through it, then on for 30 more frames. The count must stay at 1
            // and the HUD's pixels must change.
            Coin coin = Level.GameObjects.OfType<Coin>().Single(c => c.Position.Y < 10);
            Color[] before = DrawHud();

            Place(Splitter, coin.Position.X - 5, coin.Position.Y + 0.5f);
            VirtualGamePad.SetSticks(new Vector2(1, 0), Vector2.Zero);
            game.FramesUntil(() => Level.Player.CoinsCollected == 1);
            game.Frames(30);
            VirtualGamePad.SetSticks(Vector2.Zero, Vector2.Zero);
            Assert.True(Splitter.Position.X > coin.Position.X + 2);
            Assert.Equal(1, Level.Player.CoinsCollected);
            Assert.False(coin.IsActive);

            Assert.NotEqual(before, DrawHud());

            ToMainMenu();
        }

        /// <summary>
        /// The pixels of the level's HUD drawn alone into a target.
        /// </summary>
        Color[] DrawHud()
        {
            // The buffer matches the 100 by 60 target, so only that corner of what the HUD draws
            // is captured. The render target is set back to null before GetData reads the pixels.
            Color[] pixels = new Color[100 * 60];
            game.Do(() =>
            {
                GraphicsDevice device = game.Screens.GraphicsDevice;
                using (RenderTarget2D target = new RenderTarget2D(device, 100, 60))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    game.Screens.SpriteBatch.Begin();
                    ((Hud)Field(Level, "hud")).Draw(game.Screens.SpriteBatch);
                    game.Screens.SpriteBatch.End();
                    device.SetRenderTarget(null);
                    target.GetData(pixels);
                }
            });
            return pixels;
        }

        [Fact]
        public void ACheckpointReachedBecomesWhereTheSplitterStartsAgain()
        {
            // No tile type makes a checkpoint: one is set on tutorial 6's floor, at 14.
            Play(5);
            Checkpoint checkpoint = null;
            // Dropped from 10 above the checkpoint so that it falls onto it. The start position
            // must then equal the checkpoint's position exactly. After the splitter is moved away
            // and the level reset, it must come back within one unit of the checkpoint.
            game.Do(() => checkpoint = new Checkpoint(Level, new Vector3(14, 4.5f, 0), "Cube", "cannon", true, true));

            Place(Splitter, 14, 10);
            game.FramesUntil(() => checkpoint.HasReached);
            Assert.Equal(new Vector3(14, 4.5f, 0), Level.Player.StartPosition);

            Place(Splitter, 24, 4);
            game.Do(() => Level.Reset());
            game.Frames(10);
            Assert.True(Vector2.Distance(Splitter.Position2D, new Vector2(14, 4.5f)) < 1);

            ToMainMenu();
        }

        [Fact]
        public void APoppedSplitterBurstsIntoPopParticlesAndTheAttemptEnds()
        {
            Play(5);
            ParticleSystem pop = (ParticleSystem)Field(Splitter, "popParticles");
            Place(Splitter, 14, 4);
            game.Do(() =>
            {
                // Both flags are set directly to start the pop. The test waits for pop particles,
                // then for IsPopped to clear with the splitter back at the start.
                Splitter.CanControl = false;
                Splitter.IsPopped = true;
            });
            game.FramesUntil(() => pop.HasParticles);

            game.FramesUntil(() => !Splitter.IsPopped);
            Assert.True(AtStart(Splitter));

            ToMainMenu();
        }

        [Fact]
        public void SnowFallsInTheIcyWorld()
        {
            // World 3, level 1.
            Play(30);
            RainStorm2D storm = (RainStorm2D)Field(Gameplay, "storm");
            // Reads the storm's private particle list and follows its first flake. Indexing throws
            // if the list is empty. The flake must move within five frames.
            Particle2D flake = ((System.Collections.Generic.List<Particle2D>)Field(storm, "_particles"))[0];
            Vector2 from = flake.Position;
            game.Frames(5);
            Assert.NotEqual(from, flake.Position);

            ToMainMenu();
        }
    }
}

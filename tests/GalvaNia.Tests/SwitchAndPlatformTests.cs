/*
 * Plays levels of the running game through a shared fixture to check how switches, gates,
 * platforms, icicles, ice, scenery and speech bubbles behave. A test loads a level with Play,
 * finds its objects in Level.GameObjects, moves the splitter with Place, then steps frames with
 * game.FramesUntil or game.Frames until the expected state shows. A passing test then loads the
 * main menu with ToMainMenu, so the next test in the collection starts from a menu. Changes to
 * game objects, and some reads, run through game.Do. Private fields such as the level and its
 * speech renderers are reached by reflection through Field. The Gameplay, Level, Splitter and
 * Speech properties are looked up again on every read, so they follow whatever level is loaded at
 * that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FarseerGames.FarseerPhysics.Collisions;
using GalvaNia.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GalvaNia.Tests
{
    /// <summary>
    /// Switches and the gates they drive, the platforms that bounce, shrink, fall and move, icicles,
    /// ice, the scenery and the speech bubbles, each played in a level of the game.
    /// </summary>
    [Collection("Game")]
    public class SwitchAndPlatformTests
    {
        /// <summary>
        /// Shared with the other classes in the "Game" collection, so one running game carries over
        /// from test to test; this is why the tests here leave it on the main menu.
        /// </summary>
        readonly GameFixture game;

        public SwitchAndPlatformTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Finds the gameplay screen inside game.Do; SingleOrDefault gives null when none is loaded
        /// and throws if more than one is.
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
            // Reads the screen's private level field again on each access, so it follows a reload.
            get { return (Level)Field(Gameplay, "level"); }
        }

        Splitter Splitter
        {
            // The tests move this first splitter, except the colour-gate test, which also takes
            // Splitter2 after a split.
            get { return Level.Player.Splitter1; }
        }

        List<SpeechRendering> Speech
        {
            // The level keeps its bubbles in a private list; the speech tests take entries by
            // index, and one compares entry 2 with Level.Data.Speech[2].
            get { return (List<SpeechRendering>)Field(Level, "textRenders"); }
        }

        static object Field(object owner, string name)
        {
            // Starts at the runtime type and climbs base types until one declares a non-public
            // instance field of that name, since these flags do not find a private field of a base
            // class through the derived type.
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
                // Setting Global.LevelId before the load matches how the level select starts a
                // level; the screen is given the same id as a string.
                Global.LevelId = id;
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen(id.ToString()));
            });
            // Waits twice: first until the gameplay screen is on top and fully on, then until the
            // level reaches LevelState.InGame.
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen screen && screen.ScreenState == ScreenState.Active);
            game.FramesUntil(() => Level.CurrentState == LevelState.InGame);
        }

        /// <summary>
        /// Opens the main menu the way the pause menu's "Return to Menu" does.
        /// </summary>
        void ToMainMenu()
        {
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new BackgroundScreen(), new MainMenuScreen()));
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is MainMenuScreen menu && menu.ScreenState == ScreenState.Active);
        }

        void Place(Splitter splitter, float x, float y)
        {
            game.Do(() =>
            {
                splitter.SetPosition(new Vector2(x, y));
                // Zeroing the velocity after the move makes the splitter start from rest at the
                // new spot, so speed from before does not carry it past the target.
                splitter.Body.LinearVelocity = Vector2.Zero;
            });
        }

        static Vector2 End(GameObject gameObject)
        {
            // Keeps only X and Y of PositionB, the end a gate or platform moves to, so it can be
            // measured against Position2D.
            return new Vector2(gameObject.PositionB.X, gameObject.PositionB.Y);
        }

        [Fact]
        public void TheToggleSinksAndSlidesItsClosingGatesToTheirEndUntilTheLevelResets()
        {
            // Tutorial 4: a toggle at 28 lifts the two gates of the wall at 38.5.
            Play(3);
            Toggle toggle = Level.GameObjects.OfType<Toggle>().First();
            // Tutorial 4's first toggle drives two targets; the test follows the first of them
            // that is a ClosingGate.
            ClosingGate gate = toggle.Target.OfType<ClosingGate>().First();
            Assert.Equal(2, toggle.Target.Count);
            Assert.False(gate.IsActivated);

            // Dropped from 5 above, the splitter lands on the toggle and presses it.
            Place(Splitter, toggle.Position.X, toggle.Position.Y + 5);
            game.FramesUntil(() => toggle.Target.All(t => t.IsActivated));
            // 0.15 allows for the gate settling near, not exactly on, its end.
            game.FramesUntil(() => Vector2.Distance(gate.Position2D, End(gate)) < 0.15f);
            Assert.True(toggle.Position.Y < toggle.StartPosition.Y - 1.2f);
            // The drawn model sits 1.2 below the body: at body Y 0.5 the model is at -0.7, checked
            // to 3 decimals.
            Assert.Equal(toggle.Position.Y - 1.2f, toggle.InstanceRef.Transform.Translation.Y, 3);

            // The toggle latches: off it, the gates stay open.
            Place(Splitter, toggle.Position.X - 7, toggle.Position.Y + 5);
            // Twenty frames off the toggle give the gates time to close if they were going to.
            game.Frames(20);
            Assert.True(gate.IsActivated);

            // Reset and the checks run in one game.Do call, so they read the positions Reset set
            // before any further frame.
            game.Do(() =>
            {
                Level.Reset();
                Assert.False(gate.IsActivated);
                Assert.Equal(gate.StartPosition, gate.Position2D);
                Assert.Equal(toggle.StartPosition, toggle.Position2D);
            });

            ToMainMenu();
        }

        [Fact]
        public void TheHoldSwitchOpensItsGatesOnlyWhileHeldAndTheyThenSlideBack()
        {
            // Tutorial 6: the hold switch lies in the pit at 42, its gates stand at 63.
            Play(5);
            HoldSwitch hold = Level.GameObjects.OfType<HoldSwitch>().Single();
            ClosingGate gate = hold.Target.OfType<ClosingGate>().First();

            // The splitter is dropped into the pit onto the switch; the gate must rise more than 2
            // above its start.
            Place(Splitter, hold.Position.X, hold.Position.Y + 5);
            game.FramesUntil(() => gate.Position.Y > gate.StartPosition.Y + 2);
            Assert.True(gate.IsActivated);

            // Moved 7 along, the splitter is off the switch, which should switch the gate off.
            Place(Splitter, hold.Position.X + 7, hold.Position.Y + 5);
            game.FramesUntil(() => !gate.IsActivated);
            // The height at release is the reference: the gate must first sink a full unit below
            // it, then end within 0.15 of its start.
            float released = gate.Position.Y;
            game.FramesUntil(() => gate.Position.Y < released - 1);
            game.FramesUntil(() => gate.Position.Y - gate.StartPosition.Y < 0.15f);
            // With nothing on it, the switch ends less than 1 below its start.
            Assert.True(hold.Position.Y > hold.StartPosition.Y - 1);

            ToMainMenu();
        }

        [Fact]
        public void AToggleMultipleSwitchesOnItsTargetAtTheFirstTouch()
        {
            // No tile builds one: it is placed in Tutorial 4 in code, on the floor at 17.5.
            Play(3);
            ClosingGate gate = Level.GameObjects.OfType<ClosingGate>().First();
            ToggleMultiple toggle = null;
            game.Do(() =>
            {
                toggle = new ToggleMultiple(Level, "Cube", "switchrock", new Vector3(17.5f, 2, 0), true, true);
                // No activators, so the ray Toggle presses by is out of play: only the touch counts.
                toggle.InitActivators(new List<Geom>());
                // Target is the list the toggle switches, here only the level's first ClosingGate.
                toggle.Target.Add(gate);
                toggle.InstanceRef = new StaticInstance(toggle.Position, null);
            });

            // Four above the toggle's centre at height 2, the splitter falls onto it.
            Place(Splitter, 17.5f, 6);
            game.FramesUntil(() => gate.IsActivated);

            // Leaving it does not switch the target off again.
            Place(Splitter, 10.5f, 4);
            game.Frames(20);
            Assert.True(gate.IsActivated);

            ToMainMenu();
        }

        [Fact]
        public void APlainGateSlidesOnceToItsEndAndStaysThere()
        {
            // Only ClosingGate is built from tiles; a Gate is placed in Tutorial 4's sky in code.
            Play(3);
            Gate gate = null;
            // Starts at (14, 14) and ends at (14, 21); ten frames later it must not have moved, as
            // it is not yet activated.
            game.Do(() => gate = new Gate(Level, new Vector3(14, 14, 0), new Vector3(14, 21, 0), 1, 1, "Cube", "Wood", true, true));
            game.Frames(10);
            Assert.Equal(new Vector2(14, 14), gate.Position2D);

            game.Do(() => gate.IsActivated = true);
            // Above 20.8 is within 0.2 of its end height of 21.
            game.FramesUntil(() => gate.Position.Y > 20.8f);
            // Switching it off after it arrives leaves it at the end, unlike the hold switch's
            // gates.
            game.Do(() => gate.IsActivated = false);
            game.Frames(20);
            Assert.True(gate.Position.Y > 20.8f);
            // Its physics body has moved with it to the same spot.
            Assert.Equal(gate.Position2D, gate.Body.Position);

            ToMainMenu();
        }

        [Fact]
        public void BlueAndRedGatesLetThroughOnlyTheHalfOfTheirColour()
        {
            // World 3, level 9: a blue column at 38.5 and a red one at 94.5, both from 10.5 to 28.
            Play(38);
            // The highest piece of each colour's column is the one the halves are dropped onto.
            BlueGate blue = Level.GameObjects.OfType<BlueGate>().OrderByDescending(g => g.Position.Y).First();
            RedGate red = Level.GameObjects.OfType<RedGate>().OrderByDescending(g => g.Position.Y).First();
            // Split makes two halves; two frames later Splitter1 is checked to be the one drawn
            // blue.
            game.Do(() => Level.Player.Split());
            Splitter blueHalf = Level.Player.Splitter1;
            Splitter redHalf = Level.Player.Splitter2;
            game.Frames(2);
            Assert.Equal(Color.Blue, blueHalf.DrawColour);

            Place(blueHalf, blue.Position.X, blue.Position.Y + 4);
            Place(redHalf, red.Position.X, red.Position.Y + 4);
            // Each half passes through its own colour: both must end more than 4 below the top
            // piece.
            game.FramesUntil(() => blueHalf.Position.Y < blue.Position.Y - 4 && redHalf.Position.Y < red.Position.Y - 4);

            // Swapped, each half lands on the other colour's gate and after 60 frames must still
            // be more than 2 above it.
            Place(blueHalf, red.Position.X, red.Position.Y + 4);
            Place(redHalf, blue.Position.X, blue.Position.Y + 4);
            game.Frames(60);
            Assert.True(blueHalf.Position.Y > red.Position.Y + 2);
            Assert.True(redHalf.Position.Y > blue.Position.Y + 2);

            ToMainMenu();
        }

        [Fact]
        public void TheSpringThrowsTheSplitterHighUp()
        {
            // Tutorial 3: the spring in the floor at 87.5 leads up to the ledge at 21.
            Play(2);
            Spring spring = Level.GameObjects.OfType<Spring>().Single();

            // Dropped from 6 above the spring, the splitter must be thrown more than 25 above it.
            Place(Splitter, spring.Position.X, spring.Position.Y + 6);
            game.FramesUntil(() => Splitter.Position.Y > spring.Position.Y + 25);

            ToMainMenu();
        }

        [Fact]
        public void TheDisappearingPlatformShrinksAwayAfterATouchAndGrowsBack()
        {
            // Tutorial 3: four disappearing platforms over the gap from 52.5 to 63.
            Play(2);
            DisappearingPlatform platform = Level.GameObjects.OfType<DisappearingPlatform>().First();

            Place(Splitter, platform.Position.X, platform.Position.Y + 4.5f);
            // Scale drops below 0.9 once the shrink has begun after the touch.
            game.FramesUntil(() => platform.Scale < 0.9f);
            // The bodies it is rebuilt with keep its settings.
            Assert.True(platform.Body.IgnoreGravity);
            Assert.Equal(1.0f, platform.Geom.FrictionCoefficient);
            // Once collision response is off nothing stands on it; by then scale is under 0.06.
            game.FramesUntil(() => !platform.Geom.CollisionResponseEnabled);
            Assert.True(platform.Scale < 0.06f);
            // M11 is the drawn scale along X; it is 7.8 at full size, so under 0.5 means under a
            // fifteenth of that.
            Assert.True(platform.InstanceRef.Transform.M11 < 0.5f);

            // It grows back to exactly 1 and collides again, with its drawn scale and
            // IgnoreGravity as before.
            game.FramesUntil(() => platform.Scale == 1 && platform.Geom.CollisionResponseEnabled);
            Assert.Equal(7.8f, platform.InstanceRef.Transform.M11, 3);
            Assert.True(platform.Body.IgnoreGravity);

            ToMainMenu();
        }

        [Fact]
        public void TheFallingPlatformFallsAfterItsCountdownAndResetsToItsPlace()
        {
            // World 2, level 3: falling platforms from 24.5 to 35 over a lava pit.
            Play(22);
            // Skips any Icycle, so the first other falling platform of the level is used.
            FallingPlatform platform = Level.GameObjects.OfType<FallingPlatform>().First(p => !(p is Icycle));

            TimeSpan touched = TimeSpan.Zero;
            Place(Splitter, platform.Position.X, platform.Position.Y + 4.5f);
            // hasTriggered is the platform's private flag set by the touch; the level time is read
            // once it shows.
            game.FramesUntil(() => (bool)Field(platform, "hasTriggered"));
            game.Do(() => touched = Level.CurrentTime);
            // The countdown ends when the body stops being static, which must happen less than
            // half a second of level time after the touch.
            game.FramesUntil(() => !platform.Body.IsStatic);
            Assert.True(Level.CurrentTime - touched < TimeSpan.FromSeconds(0.5));

            game.FramesUntil(() => platform.Position.Y < platform.StartPosition.Y - 2);
            // Drawn 1.2 below its body, as the toggle is.
            Assert.Equal(platform.Position.Y - 1.2f, platform.InstanceRef.Transform.Translation.Y, 3);

            game.Do(() =>
            {
                Level.Reset();
                Assert.Equal(platform.StartPosition, platform.Position2D);
                Assert.True(platform.Body.IsStatic);
            });

            ToMainMenu();
        }

        [Fact]
        public void TheMovingPlatformTravelsBetweenItsTwoPositionsCarryingTheSplitter()
        {
            // Tutorial 3: a platform shuttles between 24.5 and 35 over a gap.
            Play(2);
            // Gates are filtered out so Single finds the one shuttling platform.
            MovingPlatform platform = Level.GameObjects.OfType<MovingPlatform>().Single(p => !(p is Gate));
            Vector2 start = platform.StartPosition;

            // Waiting until it has moved 0.5 from its start makes sure it is under way before the
            // splitter is put on it.
            game.FramesUntil(() => platform.Position.X > start.X + 0.5f);
            Place(Splitter, platform.Position.X, platform.Position.Y + 4);
            game.FramesUntil(() => Vector2.Distance(platform.Position2D, End(platform)) < 0.2f);
            // Carried along, the splitter stays within 1 of it across and 3.5 to 4.5 above it.
            Assert.InRange(Splitter.Position.X - platform.Position.X, -1, 1);
            Assert.InRange(Splitter.Position.Y - platform.Position.Y, 3.5f, 4.5f);

            game.FramesUntil(() => Vector2.Distance(platform.Position2D, start) < 0.2f);

            ToMainMenu();
        }

        [Fact]
        public void TheIcicleFallsWhenTheSplitterPassesBelowAndCrushesItOnACrushTile()
        {
            // World 3, level 3: icicles hang at 14 over the crush tiles of the floor.
            Play(32);
            Icycle icicle = Level.GameObjects.OfType<Icycle>().First();
            // Thirty frames with the splitter elsewhere must leave it hanging, its body static.
            game.Frames(30);
            Assert.True(icicle.Body.IsStatic);

            // Placed on the floor at height 4 right under it.
            Place(Splitter, icicle.Position.X, 4);
            game.FramesUntil(() => !icicle.Body.IsStatic);
            // The falling icicle pops the splitter, which then loses control.
            game.FramesUntil(() => Splitter.IsPopped);
            Assert.False(Splitter.CanControl);
            // Its model is drawn 9.2 below its body.
            Assert.Equal(icicle.Position.Y - 9.2f, icicle.InstanceRef.Transform.Translation.Y, 3);

            ToMainMenu();
        }

        [Fact]
        public void AnIcicleNoSwitchTargetsHangsUntilTheSplitterPassesBelow()
        {
            // The level's icicles are all a toggle's targets; this one, hung in code over the
            // floor at 14, is no one's.
            Play(32);
            Icycle icicle = null;
            game.Do(() =>
            {
                icicle = new Icycle(Level, new Vector3(14, 20, 0), "SphereHighPoly", "Ice1", true, true);
                icicle.InstanceRef = new StaticInstance(icicle.Position, null);
            });
            // After 120 frames with no toggle and the splitter elsewhere, it must still hang.
            game.Frames(120);
            Assert.True(icicle.Body.IsStatic);

            Place(Splitter, 14, 4);
            game.FramesUntil(() => !icicle.Body.IsStatic);

            ToMainMenu();
        }

        [Fact]
        public void TheSplitterKnowsWhenItIsOnIce()
        {
            // World 3, level 1: ice blocks in the floor from 14.
            Play(30);
            IceBlock ice = Level.GameObjects.OfType<IceBlock>().First();

            Place(Splitter, ice.Position.X, ice.Position.Y + 4);
            // Five frames let the splitter settle on the block before OnIce is asked, inside
            // game.Do.
            game.Frames(5);
            bool onIce = false;
            game.Do(() => onIce = Splitter.OnIce());
            Assert.True(onIce);

            Place(Splitter, 7, 4);
            game.Frames(5);
            game.Do(() => onIce = Splitter.OnIce());
            Assert.False(onIce);

            ToMainMenu();
        }

        [Fact]
        public void SceneryIsDrawnInstancedWhereItsTileSaysWithoutAnObject()
        {
            // World 1, level 1: bushes, trees and fill blocks behind the path.
            Play(10);
            // Maps each scenery tile type to the model its instance is drawn with.
            Dictionary<int, string> models = new Dictionary<int, string>
            {
                { 24, "cats" }, { 28, "bush1" }, { 29, "bush2" }, { 30, "bush3" }, { 31, "rock1" },
                { 32, "rock2" }, { 33, "rock3" }, { 34, "snowman1" }, { 35, "snowman2" },
                { 36, "tree1" }, { 37, "tree2" }, { 38, "tree3" }, { 39, "ridged_square" }
            };
            // Flattens the instance containers into one list of every instance drawn.
            List<StaticInstance> instances = Level.modelManager.StaticInstanceContainers.SelectMany(c => c).ToList();
            var scenery = Level.Data.Tiles.Where(t => models.ContainsKey(t.Type)).ToList();
            // More than four distinct scenery types, so the check covers a mix.
            Assert.True(scenery.Select(t => t.Type).Distinct().Count() > 4);

            foreach (var tile in scenery)
            {
                // Scenery is drawn 2 below its tile's start: a tile at (7, 5, 0) gives an instance
                // at (7, 3, 0).
                Vector3 drawn = tile.StartPosition - new Vector3(0, 2, 0);
                Assert.Contains(instances, i => i.ModelString == models[tile.Type] && i.Transform.Translation == drawn);
                // No game object is made at the tile's place.
                Assert.DoesNotContain(Level.GameObjects, g => g.Position == tile.StartPosition);
            }

            // A group drawn already takes one more instance.
            game.Do(() =>
            {
                StaticInstance drawn = instances[0];
                // A copy of an instance already drawn, with its model and texture, at the origin;
                // two frames then draw with it.
                Level.modelManager.AddNewInstance(new StaticInstance(Vector3.Zero, drawn.Texture) { ModelString = drawn.ModelString });
            });
            game.Frames(2);

            ToMainMenu();
        }

        [Fact]
        public void SpeechOpensAtTheStartClosesAndOpensWhenMovedPastAndOpensAtTheGoal()
        {
            // Tutorial 1: "Roll..." from the start to 24.5, "Press Up..." from 24.5 to 52.5, then
            // "Well done!" at the goal.
            game.Do(() =>
            {
                // Level 0 is loaded here rather than through Play because it opens a HelpPopup
                // over the gameplay, which B dismisses before the speech is checked.
                Global.LevelId = 0;
                LoadingScreen.Load(game.Screens, true, PlayerIndex.One, new GameplayScreen("0"));
            });
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is HelpPopup);
            game.Press(Buttons.B);
            game.FramesUntil(() => game.Screens.GetScreens()[^1] is GameplayScreen);
            SpeechRendering roll = Speech[0], jump = Speech[1], done = Speech[2];
            Assert.True(roll.IsActive);
            Assert.False(jump.IsActive);
            Assert.False(done.IsActive);

            Place(Splitter, 24.5f, 4);
            game.FramesUntil(() => !roll.IsActive && jump.IsActive);
            // The second bubble follows the splitter, within 0.5 across of it.
            Assert.InRange(jump.Position.X - Splitter.Position.X, -0.5f, 0.5f);

            Place(Splitter, 52.5f, 7.5f);
            game.FramesUntil(() => !jump.IsActive);
            // Five more frames check that the first bubble does not reopen.
            game.Frames(5);
            Assert.False(roll.IsActive);

            Goal goal = Level.GameObjects.OfType<Goal>().Single();
            Place(Splitter, goal.Position.X, goal.Position.Y + 2);
            game.FramesUntil(() => Level.Player.HasFinished);
            game.FramesUntil(() => done.IsActive);
            // Once the player has finished, the third bubble opens at the position the level data
            // gives it.
            Assert.Equal(Level.Data.Speech[2].Position, done.Position);

            ToMainMenu();
        }

        [Fact]
        public void SpeechTiedToATargetFollowsIt()
        {
            // Tutorial 6: the bubble stands 4 above the boulder, here dropped at 14.
            Play(5);
            Boulder boulder = Level.GameObjects.OfType<Boulder>().Single();
            SpeechRendering bubble = Speech[0];
            Assert.True(bubble.IsActive);

            game.Do(() => boulder.SetPosition(new Vector2(14, 15)));
            game.FramesUntil(() => boulder.Position.Y < 10);
            // The check runs in game.Do so bubble and boulder are read at the same moment: the
            // bubble stands 4 above the boulder.
            game.Do(() => Assert.Equal(boulder.Position2D + new Vector2(0, 4), bubble.Position));
            Assert.True(bubble.IsActive);

            ToMainMenu();
        }

        [Fact]
        public void SpeechInAnAreaShowsOnlyWhileTheSplitterIsInside()
        {
            // Tutorial 5: the bubble shows from 45.5 to 59.5 along the floor.
            Play(4);
            SpeechRendering bubble = Speech[0];
            game.Frames(5);
            // The first bubble stays hidden while the splitter is at the start, outside the area.
            Assert.False(bubble.IsActive);

            Place(Splitter, 52, 4);
            game.FramesUntil(() => bubble.IsActive);
            // Inside the area it shows and follows the splitter, within 0.5 across.
            Assert.InRange(bubble.Position.X - Splitter.Position.X, -0.5f, 0.5f);

            // At 35, short of the area's start at 45.5, it hides again.
            Place(Splitter, 35, 4);
            game.FramesUntil(() => !bubble.IsActive);

            ToMainMenu();
        }
    }
}

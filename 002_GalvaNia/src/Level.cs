using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using GalvaNiaLibrary;

namespace GalvaNia
{
    public class Level
    {
        private List<StaticInstance> instances;

        private Matrix[] instanceTransforms;

        private Texture2D[] instanceTextures;

        private InstancedModelManager modelManager;

        /// <summary>
        /// the viewfrustrum.
        /// </summary>
        public static BoundingFrustum ViewFrustrum;

        private SpriteFont _spr_font;
        /// <summary>
        /// counter for fps
        /// </summary>
        private int _total_frames = 0;
        /// <summary>
        /// counter for elapsed time
        /// </summary>
        private float _elapsed_time = 0.0f;
        /// <summary>
        /// fps counter
        /// </summary>
        private int _fps = 0;


        /// <summary>
        /// properties of the tile that is being loaded
        /// </summary>
        private TileProps tileprops = new TileProps();
        /// <summary>
        /// int array for each tile
        /// </summary>
        private int[,] tiles;
        /// <summary>
        /// Player object for player management
        /// </summary>
        public Player Player = new Player();
        /// <summary>
        ///  the List with all GameObjects
        /// </summary>
        private List<GameObject> gameObjects = new List<GameObject>();
        /// <summary>
        /// List for all Activators
        /// </summary>
        private List<Geom> activators = new List<Geom>();

        private ContentManager content;
        private ScreenManager screenManager;
        /// <summary>
        /// the current file name
        /// </summary>
        private string fileName = "0";
        /// <summary>
        /// the camera object
        /// </summary>
        private Camera camera;
        /// <summary>
        /// the cameratype object
        /// </summary>
        private CameraType cameraType;

        public PhysicsSimulator PhysicsSimulator { get; set; }
        /// <summary>
        /// Gets and sets the current GameObjects
        /// </summary>
        public List<GameObject> GameObjects
        {
            get { return gameObjects; }
            set { gameObjects = value; }
        }
        /// <summary>
        /// Gets the ContentManager
        /// </summary>
        public ContentManager Content
        {
            get { return content; }
        }
        /// <summary>
        /// Gets the current ScreenManager
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
        }
        /// <summary>
        /// Gets the current camera
        /// </summary>
        public Camera Camera
        {
            get { return camera; }
        }
        public CameraType CameraType
        {
            get { return cameraType; }
            set { cameraType = value; }
        }
        public LevelData Data
        {
            get { return data; }
        }
        public LevelState CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }
        public TimeSpan CurrentTime
        {
            get { return currentTime; }
        }

        /// <summary>
        /// Bounds for the level, the level is reset when the player leaves them
        /// </summary>
        private Rectangle bounds = new Rectangle();

        private TimeSpan currentTime = TimeSpan.FromSeconds(0.0f);


        LevelData data;

        /// <summary>
        /// The Huud object
        /// </summary>
        Hud hud;

        private List<SpeechRendering> textRenders = new List<SpeechRendering>();
        private List<MovingPlatformProperties> movingPlatforms = new List<MovingPlatformProperties>();

        LevelState currentState;


        bool moved = false;

        /// <summary>
        /// ctor. Here the game will be initialized
        /// </summary>
        public Level(ScreenManager screenManager, string fileName)
        {
            modelManager = new InstancedModelManager(screenManager.Game.GraphicsDevice);

            _spr_font = AssetManager.GetFont("menufont");

            this.content = screenManager.Game.Content;
            this.screenManager = screenManager;
            this.fileName = fileName;
            PhysicsSimulator = new PhysicsSimulator(new Vector2(0, -100));
            LoadLevel();
            SetUpCamera();
            CreateLevelBounds();

            // Init GameObjects for targeting
            foreach (GameObject targetObject in gameObjects)
            {

                // Switch on if there is a target for a game object
                if (targetObject.TargetID.Count != 0)
                {
                    foreach (GameObject target in gameObjects)
                    {
                        // The loop order means Target gets entries in gameObjects order, not in
                        // TargetID order. A TargetID listed twice links the same object twice.
                        foreach (int targetID in targetObject.TargetID)
                        {
                            if (targetID == target.UID)
                            {
                                target.IsActivated = false;
                                targetObject.Target.Add(target);

                            }
                        }
                    }


                }

            }
            // Collect all objects that can trigger a toggle
            foreach (GameObject targetObject in gameObjects)
            {
                if (targetObject is Boulder || targetObject is FallingPlatform)
                {
                    activators.Add(targetObject.Geom);
                }
                else if (targetObject is Splitter)
                {
                    Splitter splitter = targetObject as Splitter;
                    activators.Add(splitter.SmallGeom);
                    activators.Add(splitter.LargeGeom);
                }
            }

            // Toggle here also picks up any subclass of Toggle. HoldSwitch is a separate class,
            // and whether it matches depends on its base class.
            foreach (GameObject go in gameObjects)
            {
                Toggle toggle = go as Toggle;
                if (toggle != null)
                {
                    toggle.InitActivators(activators);
                }
            }


            // create a new Hud object
            this.hud = new Hud(this);
        }
        /// <summary>
        /// This overload builds the level from data that is already in memory. It skips speech
        /// bubbles, switch-to-target linking and activator setup, so switches built this way have
        /// no targets or activators.
        /// </summary>
        public Level( ScreenManager screenManager, LevelData data)
        {
            modelManager = new InstancedModelManager(screenManager.Game.GraphicsDevice);
            _spr_font = AssetManager.GetFont("menufont");
            this.content = screenManager.Game.Content;
            this.screenManager = screenManager;
            PhysicsSimulator = new PhysicsSimulator(new Vector2(0, -100));

            this.data = data;
            tiles = new int[data.TileSize.X, data.TileSize.Y];
            int index = 0;
            // Tiles are stored row by row: y runs over TileSize.X and x over TileSize.Y, so the
            // flat index is y * TileSize.Y + x. With a TileSize of (3, 4), the tile at y = 1, x =
            // 2 is Tiles[6]. data.Tiles must hold at least TileSize.X * TileSize.Y entries.
            for (int y = 0; y < data.TileSize.X; ++y)
            {
                for (int x = 0; x < data.TileSize.Y; ++x)
                {
                    tiles[y, x] = data.Tiles[index].Type;
                    // LoadTile and every Create method read the shared tileprops field, so it has
                    // to be set before LoadTile is called for the same index.
                    tileprops = data.Tiles[index];
                    LoadTile(tiles[y, x], x, y);
                    index++;
                }
            }
            SetUpCamera();
            CreateLevelBounds();
            // create a new Hud object
            this.hud = new Hud(this);

        }

        /// <summary>
        /// loads the whole level from the given file name
        /// </summary>
        private void LoadLevel()
        {
            data = content.Load<LevelData>("Levels/" + fileName);

            tiles = new int[data.TileSize.X, data.TileSize.Y];
            int index = 0;
            for (int y = 0; y < data.TileSize.X; ++y)
            {
                for (int x = 0; x < data.TileSize.Y; ++x)
                {
                    tiles[y, x] = data.Tiles[index].Type;
                    tileprops = data.Tiles[index];
                    LoadTile(tiles[y, x], x, y);
                    index++;
                }
            }
            if (data.Speech != null)
            {
                for (int i = 0; i < data.Speech.Length; i++)
                {
                    SpeechRenderingData speech = data.Speech[i];
                    // An empty TargetType marks a bubble with no target object, and -1 stands for
                    // that.
                    if (speech.TargetType == "")
                    {
                        speech.TargetID = -1;
                    }
                    // Fully transparent black is taken as an unset color and replaced by white, so
                    // text is never invisible by default.
                    if (speech.Color == new Color(0, 0, 0, 0))
                    {
                        speech.Color = Color.White;
                    }
                    textRenders.Add(new SpeechRendering(this,
                        speech.Text, speech.Color, speech.Font,
                        speech.Position, speech.ClosePosition,
                        speech.OpenCondition, speech.CloseCondition,
                        speech.TargetType, speech.TargetID, speech.WhenInArea));
                }
            }
        }
        /// <summary>
        /// The extremes start at 0, so the origin always lies inside the bounds. Every side then
        /// gets a 50-unit margin. For example, objects spanning x from 10 to 200 and y from -300 to
        /// 0 give a Rectangle of (-50, -350, 300, 400). With no objects the result is (-50, -50,
        /// 100, 100). The values are truncated to int.
        /// </summary>
        private void CreateLevelBounds()
        {
            float minX = 0;
            float maxX = 0;
            float minY = 0;
            float maxY = 0;
            foreach (GameObject go in gameObjects)
            {
                if (go.Position2D.X <= minX)
                {
                    minX = go.Position2D.X;
                }
                if (go.Position2D.X >= maxX)
                {
                    maxX = go.Position2D.X;
                }
                if (go.Position2D.Y <= minY)
                {
                    minY = go.Position2D.Y;
                }
                if (go.Position2D.Y >= maxY)
                {
                    maxY = go.Position2D.Y;
                }
            }
            minX -= 50;
            maxX += 50;
            minY -= 50;
            maxY += 50;
            bounds = new Rectangle((int)minX, (int)minY,
                (int)(maxX - minX), (int)(maxY - minY));
        }
        /// <summary>
        /// setup the camera, and the viewfrustum
        /// </summary>
        private void SetUpCamera()
        {
            camera = new Camera();
            camera.DesiredPositionOffset = new Vector3(0, 0, 100.0f);
            camera.LookAtOffset = new Vector3(0.0f, -10.0f, 0.0f);
            camera.NearPlaneDistance = 10.0f;
            camera.FarPlaneDistance = 100000.0f;
            // Integer viewport sizes are cast to float first. Otherwise 1280 / 720 would truncate
            // to 1 before the aspect ratio is set.
            camera.AspectRatio = (float)screenManager.GraphicsDevice.Viewport.Width / (float)screenManager.GraphicsDevice.Viewport.Height;

            // The chase target must be set before Reset so the camera snaps to the player instead
            // of easing in from the origin.
            UpdateCameraChaseTarget();
            camera.Reset();

            // The frustum is created once here. Update only replaces its Matrix each frame.
            ViewFrustrum = new BoundingFrustum(camera.View * camera.Projection);
        }

        /// <summary>
        /// This method loads each tile and sets up each gameobject
        /// </summary>
        /// <param name="tileType">which tiletype has been loaded by the file</param>
        /// <param name="x">x position in the array = position</param>
        /// <param name="y">y position in the array = position</param>
        private void LoadTile(int tileType, int x, int y)
        {
            switch (tileType)
            {
                case 1:
                    CreateTile(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;

                case 3:
                    Player.CreatePlayer(this, PlayerIndex.One, tileprops.StartPosition);
                    break;

                case 4:
                    CreateBoulder(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;

                case 5:
                    CreateToggle(tileprops.StartPosition);
                    break;
                case 6:
                    CreateSpring(tileprops.StartPosition);
                    break;

                case 7:
                    CreateDisappearingPlatform(tileprops.StartPosition);
                    break;

                case 8:
                    CreateFallingPlatform(tileprops.StartPosition);
                    break;
                case 9:
                    CreateLava(tileprops.StartPosition);
                    break;

                case 10:
                    CreateGoal(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                case 11:
                    CreateCannon(tileprops.StartPosition);
                    break;
                case 12:
                    CreateAirLift(tileprops.StartPosition);
                    break;
                case 13:
                    CreateBomb(tileprops.StartPosition);
                    break;
                case 14:
                    CreateBombMaker(tileprops.StartPosition);
                    break;
                case 15:
                    CreateBasket(tileprops.StartPosition);
                    break;
                case 16:
                    CreateWindmill(tileprops.StartPosition);
                    break;
                case 17:
                    CreateCoin(tileprops.StartPosition);
                    break;
                case 18:
                    CreateGate(tileprops.StartPosition);
                    break;
                case 19:
                    CreateHoldSwitch(tileprops.StartPosition);
                    break;
                case 20:
                    CreateIcycle(tileprops.StartPosition);
                    break;
                case 21:
                    CreateMovingPlatform(tileprops.StartPosition);
                    break;
                case 22:
                    CreateLavaBoulder(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                case 23:
                    CreateIceBlock(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                case 24:
                    CreateFillBlock();
                    break;
                // No block at all
                case 0:
                    break;
                case 2:
                    break;
                default:
                    break;
            }
        }
        private void CreateTile(Vector2 position)
        {
            Platform tile = new Platform(this, TileCollision.Impassable, new Vector3(position, 0), "Cube",
                    tileprops.TextureString, true, true);
            tile.Tile = TileCollision.Impassable;
            tile.UID = tileprops.UID;
            tile.TargetID = tileprops.Target;
            tile.Position = tileprops.StartPosition;
            tile.PositionB = tileprops.EndPosition;
            tile.InstanceRef = new StaticInstance(tile.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(tile.InstanceRef);

        }
        private void CreateIceBlock(Vector2 position)
        {
            IceBlock tile = new IceBlock(this, TileCollision.Impassable, new Vector3(position, 0), "Cube",
                    tileprops.TextureString, true, true);
            tile.Tile = TileCollision.Impassable;
            tile.UID = tileprops.UID;
            tile.TargetID = tileprops.Target;
            tile.Position = tileprops.StartPosition;
            tile.PositionB = tileprops.EndPosition;
            modelManager.AddNewInstance(new StaticInstance(tile.Position,AssetManager.GetTexture(tileprops.TextureString)));
        }
        private void CreateFillBlock()
        {
            modelManager.AddNewInstance(new StaticInstance(tileprops.StartPosition,AssetManager.GetTexture(tileprops.TextureString)));
        }
        private void CreateBoulder(Vector2 position)
        {
            Boulder boulder = new Boulder(this, "SphereHighPoly", new Vector3(position, 0),
                this.tileprops.TextureString);
            boulder.Tile = TileCollision.Boulder;
            boulder.UID = tileprops.UID;
            boulder.TargetID = tileprops.Target;
            boulder.Position = tileprops.StartPosition;
            boulder.Position = tileprops.EndPosition;
        }
        private void CreateGoal(Vector2 position)
        {
            Goal goal = new Goal(this, "Cube", this.tileprops.TextureString,
                new Vector3(position, 0), true, true);
            goal.Tile = TileCollision.Goal;
            goal.UID = tileprops.UID;
            goal.TargetID = tileprops.Target;
            goal.Position = tileprops.StartPosition;
            goal.PositionB = tileprops.EndPosition;
            modelManager.AddNewInstance(new StaticInstance(goal.Position, AssetManager.GetTexture(this.tileprops.TextureString)));
        }
        private void CreateGate(Vector3 position)
        {
            ClosingGate gate = new ClosingGate(this, tileprops.StartPosition, tileprops.EndPosition, 5, 5,
                "Cube", tileprops.TextureString, true, true);
            gate.Tile = TileCollision.Impassable;
            gate.UID = tileprops.UID;
            gate.TargetID = tileprops.Target;
            gate.Position = tileprops.StartPosition;
            gate.PositionB = tileprops.EndPosition;
            gate.Body.Position = gate.Position2D;
            gate.InstanceRef = new StaticInstance(gate.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(gate.InstanceRef);
        }
        private void CreateMovingPlatform(Vector3 position)
        {
            MovingPlatform mp = new MovingPlatform(this, tileprops.StartPosition, tileprops.EndPosition, 1, 5
                , "Cube", tileprops.TextureString, true, true);
            mp.Tile = TileCollision.Impassable;
            mp.UID = tileprops.UID;
            mp.TargetID = tileprops.Target;
            mp.Position = tileprops.StartPosition;
            mp.PositionB = tileprops.EndPosition;
            mp.Body.Position = mp.Position2D;
            mp.InstanceRef = new StaticInstance(mp.Position,AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(mp.InstanceRef);

        }
        private void CreateToggle(Vector3 position)
        {
            // Switches are lowered 1.5 units so they sit flush on the tile below.
            position.Y -= 1.5f;
            Toggle toggle = new Toggle(this, "Cube", tileprops.TextureString, position, true, true);
            toggle.Tile = TileCollision.Toggle;
            toggle.UID = tileprops.UID;
            toggle.TargetID = tileprops.Target;
            toggle.InstanceRef = new StaticInstance(toggle.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(toggle.InstanceRef);
        }
        private void CreateHoldSwitch(Vector3 position)
        {
            // This uses the same 1.5-unit drop as a toggle.
            position.Y -= 1.5f;
            HoldSwitch toggle = new HoldSwitch(this, "Cube", tileprops.TextureString, position, true, true);
            toggle.Tile = TileCollision.Toggle;
            toggle.UID = tileprops.UID;
            toggle.TargetID = tileprops.Target;
            toggle.InstanceRef = new StaticInstance(toggle.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(toggle.InstanceRef);
        }
        private void CreateSpring(Vector3 position)
        {
            Spring spring = new Spring(this, "Cube", tileprops.TextureString, position, true, true);
            spring.Tile = TileCollision.Spring;
            spring.UID = tileprops.UID;
            spring.TargetID = tileprops.Target;
            spring.InstanceRef = new StaticInstance(spring.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(spring.InstanceRef);
        }
        private void CreateDisappearingPlatform(Vector3 position)
        {
            DisappearingPlatform disappear = new DisappearingPlatform(this, position, "Cube",
                tileprops.TextureString, true, true);
            disappear.Tile = TileCollision.DisappearingPlatform;
            disappear.UID = tileprops.UID;
            disappear.TargetID = tileprops.Target;
            disappear.InstanceRef = new StaticInstance(disappear.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(disappear.InstanceRef);
        }
        private void CreateFallingPlatform(Vector3 position)
        {
            FallingPlatform falling = new FallingPlatform(this, position, "Cube",
                tileprops.TextureString, true, true);
            falling.Tile = TileCollision.FallingPlatform;
            falling.UID = this.tileprops.UID;
            falling.TargetID = this.tileprops.Target;
            falling.InstanceRef = new StaticInstance(falling.Position, AssetManager.GetTexture(this.tileprops.TextureString));
            modelManager.AddNewInstance(falling.InstanceRef);
        }
        private void CreateLava(Vector3 position)
        {
            Lava lava = new Lava(this, position, "Cube", tileprops.TextureString, true, true);
            lava.Tile = TileCollision.Lava;
            lava.InstanceRef = new StaticInstance(lava.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(lava.InstanceRef);
        }
        private void CreateCannon(Vector3 position)
        {
            Cannon cannon = new Cannon(this, position, "Cube", tileprops.TextureString, true, true);
            cannon.Tile = TileCollision.Cannon;
            cannon.InstanceRef = new StaticInstance(cannon.Position,AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(cannon.InstanceRef);
        }
        private void CreateAirLift(Vector3 position)
        {
            AirLift airLift = new AirLift(this, position, "Cube", tileprops.TextureString, true, true);
            airLift.Tile = TileCollision.AirLift;
            airLift.InstanceRef = new StaticInstance(airLift.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(airLift.InstanceRef);
        }
        public void CreateBomb(Vector3 position)
        {
            Bomb bomb = new Bomb(this, position, "SphereHighPoly",
                tileprops.TextureString, false, true);
        }
        private void CreateBombMaker(Vector3 position)
        {
            BombMaker bombMaker = new BombMaker(this, position, "Cube",
                tileprops.TextureString, true, true);
        }
        private void CreateBasket(Vector3 position)
        {
            Basket basket = new Basket(this, position, "Cube",
                tileprops.TextureString, false, true);
        }
        private void CreateWindmill(Vector3 position)
        {
        }
        private void CreateCoin(Vector3 position)
        {
            Coin coin = new Coin(this, position, "SphereLowPoly",
                tileprops.TextureString, true, true);
        }
        private void CreateIcycle(Vector3 position)
        {
            Icycle icycle = new Icycle(this, position, "SphereHighPoly", tileprops.TextureString,
                true, true);
            icycle.Tile = TileCollision.FallingPlatform;
            icycle.UID = tileprops.UID;
            icycle.TargetID = tileprops.Target;
            icycle.InstanceRef = new StaticInstance(icycle.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(icycle.InstanceRef);
        }
        private void CreateLavaBoulder(Vector2 position)
        {
            LavaBoulder boulder = new LavaBoulder(this, "SphereHighPoly", new Vector3(position, 0),
                this.tileprops.TextureString);
            boulder.Tile = TileCollision.Boulder;
            boulder.UID = tileprops.UID;
            boulder.TargetID = tileprops.Target;
            boulder.Position = tileprops.StartPosition;
            boulder.Position = tileprops.EndPosition;
        }
        /// <summary>
        /// returns the boundary volume for every GameObject
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            // This is a screen-space grid of 64 by 48 per cell. For example, cell (2, 3) is
            // Rectangle(128, 144, 64, 48).
            return new Rectangle(x * 64, y * 48, 64, 48);
        }
        /// <summary>
        /// returns the width of the level
        /// </summary>
        public int Width
        {
            // Width is the second dimension because tiles is indexed [y, x].
            get { return tiles.GetLength(1); }
        }

        /// <summary>
        /// returns the height of the Level
        /// </summary>
        public int Height
        {
            get { return tiles.GetLength(0); }
        }
        /// <summary>
        /// gets the live position of the level tiles
        /// </summary>
        public Vector3 GetTilePosition(int x, int y)
        {
            // Y is negated so that higher rows go downward in world space.
            return new Vector3(x * Global.TileSize.X, y * -Global.TileSize.Y, 0);
        }

        /// <summary>
        /// This method updates every game object on level
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The frustum uses the camera matrices from the previous frame, because the camera
            // updates at the end of this method.
            ViewFrustrum.Matrix = camera.View * camera.Projection;

            // Frames are counted in Draw and published once per second. For example, 58 Draw calls
            // within 1000 ms give _fps = 58. Leftover time beyond 1000 ms is dropped, not carried
            // over.
            _elapsed_time += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_elapsed_time >= 1000f)
            {
                _fps = _total_frames;
                _total_frames = 0;
                _elapsed_time = 0;
            }


            Player.Update(gameTime);
            for (int i = 0; i < gameObjects.Count; i++)
            {
                gameObjects[i].Update(gameTime);
            }
            for (int i = 0; i < textRenders.Count; i++)
            {
                textRenders[i].Update(gameTime);
            }
            // The simulator steps in seconds. Milliseconds is only the 0–999 component of the
            // TimeSpan, so a frame of 16 ms steps 0.016 s.
            PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            switch (currentState)
            {
                case LevelState.Intro:
                    if (!moved)
                    {
                        moved = true;
                    }
                    break;
                case LevelState.InGame:
                    // Level time advances only in the InGame state. Intro and Finish leave it
                    // frozen.
                    currentTime += gameTime.ElapsedGameTime;

                    // Leaving the bounds from CreateLevelBounds resets the whole level, including
                    // the timer.
                    if (Player.IsOutOfBounds(bounds))
                    {
                        Reset();
                    }
                    break;

            }
            UpdateCameraChaseTarget();
            camera.Update(gameTime);
        }

        /// <summary>
        /// updates the camera target and sets the camera type
        /// </summary>
        private void UpdateCameraChaseTarget()
        {
            // The defaults are set before the switch so that the zoom and still cases keep a
            // consistent direction and up vector.
            camera.ChaseDirection = new Vector3(Vector2.Zero, -1);
            camera.Up = new Vector3(0, 1, 0);

            switch (cameraType)
            {
                case CameraType.Player:
                    // if player is splitted focus on player front when player1 
                    // is front, else player2
                    if (Player.IsSplit)
                    {
                        float xDistance, yDistance;
                        xDistance = Math.Abs(Player.Splitter1.Position2D.X - Player.Splitter2.Position2D.X);
                        yDistance = Math.Abs(Player.Splitter1.Position2D.Y - Player.Splitter2.Position2D.Y);
                        // The larger of the two separations drives the zoom-out. For example,
                        // splitters 30 apart in x and 40 apart in y give an offset of 50 + 40 =
                        // 90.
                        if (yDistance > xDistance)
                        {
                            xDistance = yDistance;
                        }
                        Vector2 centerPos = Player.CenterBetweenSplitters;
                        camera.DesiredPositionOffset = new Vector3(0, 0, 50 + xDistance);
                        // The chase point is raised 10 units so more of the area above the
                        // characters is visible.
                        camera.ChasePosition = new Vector3(centerPos.X, centerPos.Y + 10.0f, 0.0f);
                    }
                    else
                    {
                        camera.DesiredPositionOffset = new Vector3(0, 0, 50);
                        camera.ChasePosition = new Vector3(Player.Splitter1.Position2D.X, Player.Splitter1.Position2D.Y + 10.0f, 0.0f);
                        camera.ChaseDirection = new Vector3(Vector2.Zero, -1);
                        camera.Up = new Vector3(0, 1, 0);
                    }
                    break;
                case CameraType.PlayerZoom:
                    camera.DesiredPositionOffset = new Vector3(0, 0, 100);
                    // The Z of -80 pulls the chase point toward the scene for a close-up of the
                    // first splitter.
                    camera.ChasePosition = new Vector3(Player.Splitter1.Position2D.X, Player.Splitter1.Position2D.Y, -80f);
                    break;
                case CameraType.Still:
                    camera.DesiredPositionOffset = new Vector3(0, 0, 100);
                    camera.ChasePosition = new Vector3(0, 0, -50);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// handles the input in every level state
        /// </summary>
        public void HandleInput(InputState input)
        {
            switch (currentState)
            {
                case LevelState.Intro:
                    // Start on the player's own pad leaves the intro. Other pads are ignored.
                    if (input.IsButtonPressed(Buttons.Start, Player.pI))
                    {
                        currentState = LevelState.InGame;
                    }
                    break;
                case LevelState.InGame:
                    Player.HandleInput(input);
                    break;
                case LevelState.Finish:
                    if (input.IsButtonPressed(Buttons.Start, Player.pI))
                    {
                        NextLevel();
                    }
                    break;
            }
        }
        /// <summary>
        /// draws the level with splitter eyes and with the GameObject list
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            _total_frames++;

            // SpriteBatch changes render state, so the depth buffer is turned back on every frame
            // before any 3D drawing. Culling is off so that faces are drawn from both sides.
            this.ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            this.ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.None;


            DrawSplitterEyes(Player.Splitter1, Player.Splitter1.LeftEyeWorld);
            DrawSplitterEyes(Player.Splitter1, Player.Splitter1.RightEyeWorld);

            // The second splitter's eyes are drawn only while it is active, that is, when the
            // player is split.
            if (Player.Splitter2.IsActive)
            {
                DrawSplitterEyes(Player.Splitter2, Player.Splitter2.LeftEyeWorld);
                DrawSplitterEyes(Player.Splitter2, Player.Splitter2.RightEyeWorld);
            }

            for (int i = 0; i < gameObjects.Count ; i++)
            {
                gameObjects[i].Draw();
            }



            // Static tiles are drawn in one batch through the instance manager, after the
            // per-object draws.
            modelManager.Draw(camera.View, camera.Projection);
            // The HUD and text are drawn after all 3D content so they appear on top.
            spriteBatch.Begin();

            switch (currentState)
            {
                case LevelState.InGame:
                    hud.Draw(spriteBatch);
                    foreach (SpeechRendering speech in textRenders)
                    {
                        if (speech.IsActive)
                        {
                            speech.DrawRoundedEdges(spriteBatch, camera);
                        }
                    }
                    break;
                case LevelState.Finish:
                    hud.DrawFinish(spriteBatch);
                    break;
            }
            spriteBatch.DrawString(_spr_font
               , String.Format("FPS={0}", _fps),
               new Vector2(10, 20),
               Color.White);
            spriteBatch.End();
        }

        protected void DrawSplitterEyes(Splitter splitter, Matrix World)
        {
            // Absolute bone transforms are needed so each mesh sits correctly relative to the
            // splitter's eye world matrix.
            Matrix[] transforms = new Matrix[splitter.EyeModel.Bones.Count];
            splitter.EyeModel.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in splitter.EyeModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.TextureEnabled = true;
                    effect.Texture = AssetManager.GetTexture("eye");
                    effect.World = transforms[mesh.ParentBone.Index] * World;
                    effect.View = Camera.View;
                    effect.Projection = Camera.Projection;
                }

                mesh.Draw();
            }
        }
        public void Finish()
        {
            cameraType = CameraType.PlayerZoom;
        }
        public void NextLevel()
        {
            // The next level's file name is just the incremented number. For example, LevelId 3
            // loads "Levels/4".
            Global.LevelId += 1;
            LoadingScreen.Load(screenManager, true, Player.pI, new GameplayScreen((Global.LevelId).ToString()));
        }
        public void Reset()
        {
            // The player is reset before the objects so that objects which check player state see
            // the start positions.
            Player.Reset();
            currentTime = TimeSpan.FromSeconds(0.0f);

            foreach (GameObject go in gameObjects)
            {
                go.Reset();
            }

        }

        /// <summary>
        /// This returns the first object with a matching UID, or null if there is none.
        /// </summary>
        public GameObject GetObject(int UID)
        {
            foreach (GameObject g in gameObjects)
            {
                if (g.UID == UID)
                {
                    return g;
                }
            }
            return null;
        }



    }

    /// <summary>
    /// This gate moves toward its end position while activated and back toward its start when
    /// deactivated. It carries any splitter standing on it.
    /// </summary>
    class ClosingGate : Gate
    {
        public ClosingGate(Level level, Vector3 startpos, Vector3 endpos, float waittime, float movetime,
            string model, string texture, bool isActive, bool isStatic)
            : base(level, startpos, endpos, waittime, movetime, model, texture, isActive, isStatic)
        {
            // Scaling to 0.95 and pushing the gate 20 units back in Z keep it slightly smaller
            // than a tile and behind the play plane.
            scale = 0.95f;
            position.Z -= 20;           
        }
        public override void Update(GameTime gameTime)
        {
            if (IsActivated)
            {
                // Positions within 0.1 on both X and Y count as arrived, so per-frame steps never
                // oscillate around the target.
                if ((position - m_endPosition).X < -0.1f || (position - m_endPosition).X > 0.1f
                    || (position - m_endPosition).Y < -0.1f || (position - m_endPosition).Y > 0.1f)
                {
                    // The step assumes 60 updates per second and uses only the Seconds component
                    // of the move time. For example, start (0, 0), end (0, 30) and a move time of
                    // 5 s give 0.1 units per frame, so the gate arrives in 300 frames.
                    m_velocity = (m_endPosition - m_startPosition) / (m_timeToMove.Seconds * 60);
                    position += m_velocity;
                }
                else
                {
                    // Once at the end, an activated gate heads back toward its start.
                    if ((position - m_startPosition).X < -0.1f || (position - m_startPosition).X > 0.1f
                    || (position - m_startPosition).Y < -0.1f || (position - m_startPosition).Y > 0.1f)
                    {
                        m_velocity = (m_startPosition - m_endPosition) / (m_timeToMove.Seconds * 60);
                        position += m_velocity;
                    }
                    else
                    {
                        m_velocity = Vector3.Zero;
                    }
                }
            }
            else
            {
                if ((position - m_startPosition).X < -0.1f || (position - m_startPosition).X > 0.1f
                    || (position - m_startPosition).Y < -0.1f || (position - m_startPosition).Y > 0.1f)
                {
                    m_velocity = (m_startPosition - m_endPosition) / (m_timeToMove.Seconds * 60);
                    position += m_velocity;
                }
                else
                {
                    m_velocity = Vector3.Zero;
                }
            }
            // The physics body follows the visual position and is not driven by the simulator.
            this.body.Position = Position2D;
            this.world = Matrix.Identity;
            this.world *= Matrix.CreateScale(scale);
            world.Translation = position;
            // The render matrix scales the unit cube by 7.2 and drops it 2 units to match the tile
            // size. The world matrix is then applied on top.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.2f) * Matrix.CreateTranslation(new Vector3(0, -2, 0)) * world);
            // The gate's own per-frame velocity is passed to each touching splitter so it moves
            // with the gate instead of sliding off.
            if (this.geom.Collide(level.Player.Splitter1.Geom))
            {
                level.Player.Splitter1.MoveOnMovingPlatform(new Vector2(m_velocity.X, m_velocity.Y));
            }
            if (this.geom.Collide(level.Player.Splitter2.Geom))
            {
                level.Player.Splitter2.MoveOnMovingPlatform(new Vector2(m_velocity.X, m_velocity.Y));
            }

        }
    }
}

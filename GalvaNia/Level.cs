/*
 * Builds one playable stage from a list of tile records and runs it each frame. The records come
 * either from the content pipeline or from a LevelData passed in. Each record is copied into the
 * shared tileprops field before LoadTile dispatches on its type code, so every Create method reads
 * the current record from that field rather than from its argument. After all tiles are placed,
 * the constructors set up the chase camera, compute the out-of-bounds rectangle, wire objects to
 * their targets by UID, and create the HUD. Per frame, Update steps the player, objects, speech
 * overlays, the Farseer simulator, the state machine and the camera, and Draw renders eyes,
 * objects, instanced models and sprite UI in that order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using GalvaNiaLibrary;


namespace GalvaNia
{
    public partial class Level
    {
        /// <summary>
        /// Created in both constructors with gravity (0, -100). Negative Y is downward here, which
        /// matches GetTilePosition placing later rows at more negative Y.
        /// </summary>
        public PhysicsSimulator PhysicsSimulator { get; set; }
        /// <summary>
        /// Exposes the same list the private field holds, so a caller that replaces it also changes
        /// what LinkObjects, CreateLevelBounds, Update, Draw, Reset and GetObject walk.
        /// </summary>
        public List<GameObject> GameObjects
        {
            get { return gameObjects; }
            set { gameObjects = value; }
        }

        /// <summary>
        /// Collects every StaticInstance the Create methods register. UpdateMatrices runs once
        /// after loading, and Draw renders the whole set with the camera's View and Projection.
        /// </summary>
        public InstancedModelManager modelManager;
        /// <summary>
        /// Static, so every Level shares one frustum. SetUpCamera creates it and Update overwrites
        /// its Matrix each frame.
        /// </summary>
        public static BoundingFrustum ViewFrustrum; //set in Level.cs

        /// <summary>
        /// Built by the field initializer, but it is only placed in the world when a type 3 record
        /// reaches LoadTile.
        /// </summary>
        public Player Player = new Player();
        public ContentManager Content { get { return content; } }
        public ScreenManager ScreenManager { get { return screenManager; } }
        public Camera Camera {  get { return camera; } }

        public CameraType CameraType { get { return cameraType; } set { cameraType = value; } }
        public LevelData Data { get { return data; } }
        public LevelState CurrentState { get { return currentState; } set { currentState = value; } }
        public TimeSpan CurrentTime {  get { return currentTime; } }
 
        private SpriteFont _spr_font;
        private List<GameObject> gameObjects = new List<GameObject>();
        /// <summary>
        /// Geoms that count as pressing switches: boulders, falling platforms and both bodies of
        /// each Splitter. LinkObjects fills it and passes the same list to every Toggle.
        /// </summary>
        private List<Geom> activators = new List<Geom>();
        /// <summary>
        /// Frame counter incremented in Draw; Update copies it into _fps once 1000 ms have
        /// accumulated and then zeroes both counters.
        /// </summary>
        private int _total_frames = 0;
        private float _elapsed_time = 0f;
        private int _fps = 0;
        
        /// <summary>
        /// Type code of each record, in the same order as data.Tiles. Width and Height read its
        /// length.
        /// </summary>
        private int[] tiles;
        /// <summary>
        /// Used by LoadLevel as the asset name under "Levels/". The LevelData constructor never
        /// assigns it.
        /// </summary>
        string fileName = "0";
        private ContentManager content;
        private ScreenManager screenManager;
        private Camera camera;
        private CameraType cameraType = CameraType.Player;
        private LevelData data;
        private Hud hud;
        /// <summary>
        /// Rectangle around all object positions with a 50 unit margin. During InGame, leaving it
        /// resets the level.
        /// </summary>
        private Rectangle bounds = new Rectangle();

        /// <summary>
        /// The level starts in Intro; HandleInput moves it to InGame on the A button, and Reset
        /// forces InGame.
        /// </summary>
        LevelState currentState = LevelState.Intro;
        /// <summary>
        /// The record currently being turned into an object. It is overwritten before each LoadTile
        /// call and keeps the last record after loading.
        /// </summary>
        TileProps tileprops = new TileProps();
        /// <summary>
        /// Accumulates only while the state is InGame, and Reset sets it back to zero.
        /// </summary>
        private TimeSpan currentTime = TimeSpan.FromSeconds(0);
        private List<SpeechRendering> textRenders = new List<SpeechRendering>();
        
        /// <summary>
        /// Geoms of crush tiles (type 27), added by CreateCrushTile in load order.
        /// </summary>
        public List<Geom> CrushBlocks = new List<Geom>();

        private List<MovingPlatformProperties> movingPlatforms = new List<MovingPlatformProperties>();
        private Tooltip splitTip;
        private Tooltip mergeTip;
        /// <summary>
        /// Milliseconds left to show the "too small to Merge" message. Draw subtracts each frame's
        /// milliseconds while it is positive. For example, 2000 at 16 ms per frame shows the
        /// message for about 125 frames.
        /// </summary>
        public float Notificationtime = 0.0f;
        public bool CantMerge = false;
        /// <summary>
        /// Only used to pick one of three icicle models in CreateIcycle.
        /// </summary>
        private Random rnd = new Random();
        

        /// <summary>
        /// Loads the stage from content. The order of calls matters: objects must exist before the
        /// camera reads the player, and before bounds and linking walk gameObjects.
        /// </summary>
        public Level(ScreenManager screenManager, string fileName)
        {
            // Instances added by the tile creators are registered here, so the manager has to
            // exist before LoadLevel runs.
            this.modelManager = new InstancedModelManager(screenManager.Game.GraphicsDevice);
            this._spr_font = AssetManager.GetFont("menufont");
            this.content = screenManager.Game.Content;
            this.screenManager = screenManager;
            this.fileName = fileName;

            //Farseer Physics Simulator
            PhysicsSimulator = new PhysicsSimulator(new Vector2(0, -100f));

            // Fills data, tiles, the objects and the speech overlays, then finalizes instance
            // matrices.
            LoadLevel();
            // The Player case of UpdateCameraChaseTarget reads the splitters' positions, so this
            // runs only after the spawn tile has been loaded.
            SetUpCamera();
            // Runs after loading because it takes the extent of every object's Position2D.
            this.CreateLevelBounds();

            // Links targets and hands activators to toggles. The HUD is created last and receives
            // the finished level.
            LinkObjects();
            hud = new Hud(this);

        }

        /// <summary>
        /// Builds a level from level data already in memory rather than loading it from content.
        /// Unlike the file constructor it does not create speech text.
        /// </summary>
        public Level(ScreenManager screenManager, LevelData data)
        {
            // Repeats the file constructor's setup, but takes the records from data instead of
            // calling LoadLevel.
            this.modelManager = new InstancedModelManager(screenManager.Game.GraphicsDevice);
            this._spr_font = AssetManager.GetFont("menufont");
            this.content = screenManager.Game.Content;
            this.screenManager = screenManager;
            this.PhysicsSimulator = new PhysicsSimulator(new Vector2(0, -100f));
            this.data = data;

            // The tile array mirrors data.Tiles one to one, so Width and Height reflect the record
            // count.
            tiles = new int[data.Tiles.Length];

            for (int i = 0; i < data.Tiles.Length; i++)
            {
                tiles[i] = data.Tiles[i].Type;
                // tileprops must be assigned before LoadTile, because every Create method reads
                // its fields rather than its argument.
                this.tileprops = data.Tiles[i];
                LoadTile(tiles[i]);

            }
 
            SetUpCamera();
            this.CreateLevelBounds();
            // Called here because LoadLevel, which normally finalizes the instance matrices, is
            // skipped on this path.
            modelManager.UpdateMatrices();
            // Same post-load steps as the file constructor, in the same order.
            LinkObjects();
            hud = new Hud(this);
        }

        /// <summary>
        /// Links each object to the objects its TargetIDs name, collects the objects that press
        /// switches and hands them to the toggles.
        /// </summary>
        private void LinkObjects()
        {
            //Create game object references here
            foreach (GameObject go in gameObjects)
            {
                // Objects with no target IDs are skipped. For the rest, every object is compared
                // with each listed ID, so the cost is roughly objects × objects × IDs.
                if (go.TargetID.Count != 0)
                {
                    foreach (GameObject target in gameObjects)
                    {
                        foreach (int t in go.TargetID)
                        {
                            // Every object whose UID matches is added. Two objects sharing a UID
                            // are both targeted, and an ID listed twice adds the same target
                            // twice.
                            if (t == target.UID)
                            {
                                // Anything named as a target begins deactivated, whatever its
                                // constructor set.
                                target.IsActivated = false;
                                go.Target.Add(target);
                            }
                        }
                    }
                }

            }
            //Collecting objects that activate things
            foreach (GameObject go in gameObjects)
            {
                // Boulders and falling platforms contribute their single Geom.
                if (go is Boulder)
                {
                    activators.Add(go.Geom);
                }
                else if (go is FallingPlatform)
                {
                    activators.Add(go.Geom);
                }
                else if (go is Splitter)
                {
                    // A Splitter contributes both its small and large geoms, so either form can
                    // press a switch.
                    Splitter split = go as Splitter;
                    activators.Add(split.SmallGeom);
                    activators.Add(split.LargeGeom);

                }
            }

            // Runs only after activators is complete, so each Toggle receives the full list.
            foreach (GameObject go in gameObjects)
            {
                Toggle t = go as Toggle;
                // Objects that are not Toggles come back null from the as-cast and are skipped.
                if (t != null) t.InitActivators(activators);
            }
        }

        private void LoadLevel()
        {
            // The asset path is "Levels/" plus fileName; for example, fileName "3" loads
            // "Levels/3".
            data = content.Load<LevelData>("Levels/" + this.fileName);
            tiles = new int[data.Tiles.Length];

            for (int i = 0; i < data.Tiles.Length; i++)
            {
                // Same per-record loop as the LevelData constructor: store the type, publish the
                // record through tileprops, then dispatch.
                tiles[i] = data.Tiles[i].Type;
                this.tileprops = data.Tiles[i];
                LoadTile(tiles[i]);

            }
            // Speech is optional; a level without it gets no text overlays.
            if (data.Speech != null)
            {
            for (int i = 0; i < data.Speech.Length; i++)
            {
                SpeechRenderingData speech = data.Speech[i];
                // An empty TargetType forces TargetID to -1 before the overlay is built.
                if (speech.TargetType == "") speech.TargetID = -1;
                Vector2 pos = speech.ClosePosition;
                // A color left at its default value is replaced with white, so the overlay text
                // does not come out invisible.
                if (speech.Color == new Color())
                {
                    speech.Color = Color.White;
                }
                // Each record becomes one SpeechRendering, in array order. Update and Draw walk
                // the overlays in that same order.
                textRenders.Add(new SpeechRendering( this, speech.Text, speech.Color, speech.Font, speech.Position,speech.ClosePosition,speech.OpenCondition, speech.CloseCondition, speech.TargetType, speech.TargetID, speech.WhenInArea));
            }}



            // Runs once after every tile has added its instance, so all matrices are finalized
            // together.
            modelManager.UpdateMatrices();
        }

        private void CreateLevelBounds()
        {
            // The extremes start at zero rather than at the first object, so the rectangle always
            // includes the world origin.
            float minX = 0;
            float maxX = 0;
            float minY = 0;
            float maxY = 0;

            // Only object positions count, not their sizes. Example: X values 10 to 200 and Y
            // values -300 to -20 give minX 0, maxX 200, minY -300, maxY 0.
            foreach (GameObject gameObject in gameObjects)
            {
                if (gameObject.Position2D.X <= minX) minX = gameObject.Position2D.X;
                if (gameObject.Position2D.X >= maxX) maxX = gameObject.Position2D.X;
                if (gameObject.Position2D.Y <= minY) minY = gameObject.Position2D.Y;
                if (gameObject.Position2D.Y >= maxY) maxY = gameObject.Position2D.Y;
            }
            // The 50 unit margin on each side means a player only counts as out of bounds well
            // past the outermost object. The example above becomes Rectangle(-50, -350, 300, 400).
            minX -= 50.0f;
            maxX += 50.0f;
            minY -= 50.0f;
            maxY += 50.0f;

            // The casts truncate toward zero, so fractional extents lose their fractional part.
            bounds = new Rectangle( (int)minX,
                                    (int)minY,
                                    (int)(maxX - minX),
                                    (int)(maxY-minY));


        }

        private void SetUpCamera()
        {
            camera = new Camera();
            // The camera sits 100 units back along Z and looks 10 units below its target.
            camera.DesiredPositionOffset = new Vector3(0, 0, 100);
            camera.LookAtOffset = new Vector3(0, -10, 0);
            // The near and far planes are 10 and 100000 units.
            camera.NearPlaneDistance = 10.0f;
            camera.FarPlaneDistance = 100000.0f;


            // Taken from the viewport at construction time, so a later resize is not reflected
            // here.
            camera.AspectRatio = (float)screenManager.GraphicsDevice.Viewport.Width /
                                 (float)screenManager.GraphicsDevice.Viewport.Height;

            // The chase values are set before camera.Reset and before the frustum is built from
            // View * Projection.
            UpdateCameraChaseTarget();
   
            camera.Reset();
            // Created only here; after this, Update just refreshes its Matrix.
            ViewFrustrum = new BoundingFrustum(camera.View * camera.Projection);
        }


        /// <summary>
        /// Instantiates a tile based on the instruction of the first number specified.
        /// </summary>
        private void LoadTile(int tileType)
        {
            // Codes not listed here, such as 2, fall through and create nothing. Their type is
            // still stored in tiles.
            switch (tileType)
            {
                case 0:
                    //Create Ridged tile
                    CreateRidgedTile(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                case 1:
                    //Create Tile
                    CreateTile(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                // Player one spawn.
                case 3:
                    // The spawn record places the existing Player rather than creating a new
                    // object.
                    this.Player.CreatePlayer(this, SYTAREL_Statics.playerOne, tileprops.StartPosition);
                    break;
                // Boulder creation.
                case 4:
                    CreateBoulder(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                // Toggle button creation.
                case 5:
                    CreateToggle(tileprops.StartPosition);
                    break;
                // Spring creation.
                case 6:
                    CreateSpring(tileprops.StartPosition);
                    break;
                // Disappearing platform creation.
                case 7:
                    CreateDisappearingPlatform(tileprops.StartPosition);
                    break;
                // Falling platform creation.
                case 8:
                    CreateFallingPlatform(tileprops.StartPosition);
                    break;
                // Lava creation.
                case 9:
                    CreateLava(tileprops.StartPosition);
                    break;
                // Level finish creation.
                case 10:
                    CreateGoal(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                //Cannon creation.
                case 11:
                    CreateCannon(tileprops.StartPosition);
                    break;
                // Air lift generation.
                case 12:
                    CreateAirLift(tileprops.StartPosition);
                    break;
                // Bomb generation.
                case 13:
                    CreateBomb(tileprops.StartPosition);
                    break;
                // Bomb initializer generation.
                case 14:
                    CreateBombMaker(tileprops.StartPosition);
                    break;
                // Basket creation.
                case 15:
                    CreateBasket(tileprops.StartPosition);
                    break;
                //Windmill generation
                case 16:
                    CreateWindmill(tileprops.StartPosition);
                    break;
                //Coin creation
                case 17:
                    CreateCoin(tileprops.StartPosition);
                    break;
                //Gate creation
                case 18:
                    CreateGate(tileprops.StartPosition);
                    break;
                //Hold Switch creation
                case 19:
                    CreateHoldSwitch(tileprops.StartPosition);
                    break;
                //Icycle Cration
                case 20:
                    CreateIcycle(tileprops.StartPosition);
                    break;
                //Moving Platform Creaton
                case 21:
                    CreateMovingPlatform(tileprops.StartPosition);
                    break;

                case 22:
                    CreateLavaBoulder(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                //Ice Block
                case 23:
                    CreateIceBlock(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));
                    break;
                //Ridged fill
                case 24:
                    // The fill, decoration and gate cases take no argument; those methods read
                    // position and texture straight from tileprops.
                    CreateFillBlock();
                    break;
                //Blue Gate
                case 25:
                    CreateBlueGate();
                    break;
                //Red Gate
                case 26:
                    CreateRedGate();
                    break;
                //Crush tile
                case 27:
                    CreateCrushTile(new Vector2(tileprops.StartPosition.X, tileprops.StartPosition.Y));                
                    break;
                //Bush One
                case 28:
                    CreateBushOne();
                    break;
                //Bush Two
                case 29:
                    CreateBushTwo();
                    break;
                //Bush Three
                case 30:
                    CreateBushThree();
                    break;
                //Rock One
                case 31:
                    CreateRockOne();
                    break;
                //Rock Two
                case 32:
                    CreateRockTwo();
                    break;
                //Rock Three
                case 33:
                    CreateRockThree();
                    break;
                //Snowman One
                case 34:
                    CreateSnowmanOne();
                    break;
                //Snowman Two
                case 35:
                    CreateSnowmanTwo();
                    break;
                //Tree One
                case 36:
                    CreateTreeOne();
                    break;
                //Tree Two
                case 37:
                    CreateTreeTwo();
                    break;
                //Tree Three
                case 38:
                    CreateTreeThree();
                    break;
                //Ridged Fill
                case 39:
                    CreateRidgedFill();
                    break;
            }

        }

        private void CreateTile(Vector2 position)
        {

            // The Platform is constructed at the XY of StartPosition with Z 0, and Position is
            // then overwritten with the full three-dimensional StartPosition.
            Platform newPlat = new Platform(this, new Vector3(position, 0), "Cube", tileprops.TextureString, true, true);
            //Defining where the tile is set in a file.

            // And if it can be collided with
            newPlat.Tile = TileCollision.Impassable;
            newPlat.UID = tileprops.UID;
            newPlat.TargetID = tileprops.Target;
            newPlat.Position = tileprops.StartPosition;
            newPlat.PositionB = tileprops.EndPosition;
            // What is drawn is the separate StaticInstance registered with modelManager, placed at
            // the same Position.
            newPlat.InstanceRef = new StaticInstance(newPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            newPlat.InstanceRef.ModelString = "cats";


            modelManager.AddNewInstance(newPlat.InstanceRef);
        }
        private void CreateRidgedTile(Vector2 position)
        {
            // Identical to CreateTile except for the model key given to the instance.
            Platform newPlat = new Platform(this, new Vector3(position, 0), "Cube", tileprops.TextureString, true, true);
            //Defining where the tile is set in a file.

            // And if it can be collided with
            newPlat.Tile = TileCollision.Impassable;
            newPlat.UID = tileprops.UID;
            newPlat.TargetID = tileprops.Target;
            newPlat.Position = tileprops.StartPosition;
            newPlat.PositionB = tileprops.EndPosition;
            newPlat.InstanceRef = new StaticInstance(newPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            newPlat.InstanceRef.ModelString = "ridged_square";


            modelManager.AddNewInstance(newPlat.InstanceRef);
        }

        /// <summary>
        /// Same as CreateTile, with one addition: the platform's Geom is recorded in CrushBlocks.
        /// </summary>
        private void CreateCrushTile(Vector2 position)
        {

            Platform newPlat = new Platform(this, new Vector3(position, 0), "Cube", tileprops.TextureString, true, true);
            //Defining where the tile is set in a file.

            // And if it can be collided with
            newPlat.Tile = TileCollision.Impassable;
            newPlat.UID = tileprops.UID;
            newPlat.TargetID = tileprops.Target;
            newPlat.Position = tileprops.StartPosition;
            newPlat.PositionB = tileprops.EndPosition;
            newPlat.InstanceRef = new StaticInstance(newPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            newPlat.InstanceRef.ModelString = "cats";


            modelManager.AddNewInstance(newPlat.InstanceRef);
            // Appended in load order, so the list order follows the record order in the level
            // data.
            CrushBlocks.Add(newPlat.Geom);
        }

        /// <summary>
        /// Unlike the tile creators, this sets no Tile collision type and passes the
        /// three-dimensional StartPosition directly. Its visual comes from its own StaticInstance.
        /// </summary>
        public void CreateBlueGate()
        {
            BlueGate newGate = new BlueGate(this, tileprops.StartPosition, "Cube", tileprops.TextureString, true, true);
            newGate.UID = tileprops.UID;
            newGate.TargetID = tileprops.Target;
            newGate.Position = tileprops.StartPosition;
            newGate.PositionB = tileprops.EndPosition;
            newGate.InstanceRef = new StaticInstance(newGate.Position, AssetManager.GetTexture(tileprops.TextureString));
            newGate.InstanceRef.ModelString = "cats";

            modelManager.AddNewInstance(newGate.InstanceRef);
        }

        /// <summary>
        /// Mirrors CreateBlueGate, with a RedGate instead.
        /// </summary>
        public void CreateRedGate()
        {
            RedGate newGate = new RedGate(this, tileprops.StartPosition, "Cube", tileprops.TextureString, true, true);
            newGate.UID = tileprops.UID;
            newGate.TargetID = tileprops.Target;
            newGate.Position = tileprops.StartPosition;
            newGate.PositionB = tileprops.EndPosition;
            newGate.InstanceRef = new StaticInstance(newGate.Position, AssetManager.GetTexture(tileprops.TextureString));
            newGate.InstanceRef.ModelString = "cats";

            modelManager.AddNewInstance(newGate.InstanceRef);
        }
        private void CreateIceBlock(Vector2 position)
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            // Only the drawn instance is lowered by 2; the IceBlock object keeps the unshifted
            // StartPosition.
            realPosition.Y -= 2;
            //The physics engine places the object into a completely different plac than drawing does, so I'm stuck with this for now.
            IceBlock newPlat = new IceBlock(this, new Vector3(position, 0), "Cube", tileprops.TextureString, true, true);
            // And if it can be collided with
            newPlat.Tile = TileCollision.Impassable;
            newPlat.UID = tileprops.UID;
            newPlat.TargetID = tileprops.Target;
            newPlat.Position = tileprops.StartPosition;
            newPlat.PositionB = tileprops.EndPosition;

            StaticInstance instance = new StaticInstance(newPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            instance.ModelString = "cats";
            // With XNA's row-vector order, the scale from GetScaleFromPosition is applied first
            // and the translation to the lowered position second.
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));

            modelManager.AddNewInstance(instance);
        }

        /// <summary>
        /// Visual only: no GameObject or physics body is created, just a scaled instance 2 units
        /// below StartPosition.
        /// </summary>
        private void CreateFillBlock()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture(tileprops.TextureString));
            instance.ModelString = "cats";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));

            modelManager.AddNewInstance(instance);
        }


        /// <summary>
        /// The bush, rock, snowman and tree creators follow the same pattern: a visual-only
        /// instance lowered by 2, with a fixed texture and model key, scaled by
        /// GetScaleFromPosition.
        /// </summary>
        private void CreateBushOne()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("bush"));

            instance.ModelString = "bush1";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));

            modelManager.AddNewInstance(instance);
        }

        private void CreateBushTwo()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("bush"));
            instance.ModelString = "bush2";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }

        private void CreateBushThree()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("bush"));
            instance.ModelString = "bush3";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }

        private void CreateRockOne()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("lavarock"));
            instance.ModelString = "rock1";
            // Rocks get an extra 0.5 scale on top of the position-derived scale, so they draw at
            // half the size of a fill block.
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateScale(.5f) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }
        private void CreateRockTwo()
        {
            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("lavarock"));
            instance.ModelString = "rock2";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateScale(.5f) * Matrix.CreateTranslation(realPosition));

            modelManager.AddNewInstance(instance);
        }

        private void CreateRockThree()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("lavarock"));
            instance.ModelString = "rock3";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateScale(.5f) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }

        private void CreateSnowmanOne()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("snowman-1"));
            instance.ModelString = "snowman1";
            // Before scaling, the model is turned -1.5 radians about Y, a little under a quarter
            // turn.
            instance.SetNewMatrix(Matrix.CreateRotationY(-1.5f) * GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }
        private void CreateSnowmanTwo()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("snowman-2"));
            instance.ModelString = "snowman2";
            instance.SetNewMatrix(Matrix.CreateRotationY(-1.5f) * GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }

        private void CreateTreeOne()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("tree-1"));
            instance.ModelString = "tree1";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }
        private void CreateTreeTwo()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("tree-2"));
            instance.ModelString = "tree2";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }
        private void CreateTreeThree()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture("tree-3"));
            instance.ModelString = "tree3";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }


        /// <summary>
        /// Visual-only fill that always uses the ridged_square model, with the record's own
        /// texture.
        /// </summary>
        private void CreateRidgedFill()
        {
            //Defining where the tile is set in a file.

            Vector3 realPosition = tileprops.StartPosition;
            realPosition.Y -= 2;
            StaticInstance instance = new StaticInstance(realPosition, AssetManager.GetTexture(tileprops.TextureString));
            //force it to be a ridged square
            instance.ModelString = "ridged_square";
            instance.SetNewMatrix(GetScaleFromPosition(tileprops.StartPosition) * Matrix.CreateTranslation(realPosition));
            modelManager.AddNewInstance(instance);
        }


        /// <summary>
        /// Adds no StaticInstance, so nothing for this boulder reaches modelManager.
        /// </summary>
        private void CreateBoulder(Vector2 position)
        {
            // Built at the XY of StartPosition; Position and PositionB are copied from the record
            // afterwards.
            Boulder newBlock = new Boulder(this, "SphereHighPoly", new Vector3(position, 0), tileprops.TextureString);

            // And if it can be collided with
            newBlock.Tile = TileCollision.Boulder;

            // Further defines the object with its properties.
            newBlock.UID = tileprops.UID;
            newBlock.TargetID = tileprops.Target;
            newBlock.Position = tileprops.StartPosition;
            newBlock.PositionB = tileprops.EndPosition;
        }

        /// <summary>
        /// Like the boulder, the goal registers no instance with modelManager here.
        /// </summary>
        private void CreateGoal(Vector2 position)
        {
            Goal newGoal = new Goal(this, "Cube", tileprops.TextureString, new Vector3(position, 0), true, true);

            // Defines it as a goal
            newGoal.Tile = TileCollision.Goal;

            // Further defines the object with its properties.
            newGoal.UID = tileprops.UID;
            newGoal.TargetID = tileprops.Target;
            newGoal.Position = tileprops.StartPosition;
            newGoal.PositionB = tileprops.EndPosition;
        }

        private void CreateGate(Vector3 position)
        {
            // The gate is given both ends of its travel plus two numeric arguments, 5 and 5,
            // before its fields are filled in.
            ClosingGate closeGate = new ClosingGate(this, tileprops.StartPosition, tileprops.EndPosition, 5, 5, "Cube", tileprops.TextureString, true, true);
            closeGate.Tile = TileCollision.Impassable;

            closeGate.UID = tileprops.UID;
            closeGate.TargetID = tileprops.Target;
            closeGate.Position = tileprops.StartPosition;
            closeGate.PositionB = tileprops.EndPosition;
            // Position is set after construction, so the physics body is moved to match its 2D
            // part.
            closeGate.Body.Position = closeGate.Position2D;
            closeGate.InstanceRef = new StaticInstance(closeGate.Position, AssetManager.GetTexture(tileprops.TextureString));
            closeGate.InstanceRef.ModelString = "cats";


            modelManager.AddNewInstance(closeGate.InstanceRef);


        }



        private void CreateMovingPlatform(Vector3 position)
        {
            // Same setup as CreateGate with a MovingPlatform, whose numeric arguments are 1 and 5.
            MovingPlatform mPlat = new MovingPlatform(this, tileprops.StartPosition, tileprops.EndPosition, 1, 5, "Cube", tileprops.TextureString, true, true);
            mPlat.Tile = TileCollision.Impassable;
            mPlat.UID = tileprops.UID;
            mPlat.TargetID = tileprops.Target;
            mPlat.Position = tileprops.StartPosition;
            mPlat.PositionB = tileprops.EndPosition;
            // This keeps the body at StartPosition; without it, the body stays wherever the
            // constructor put it.
            mPlat.Body.Position = mPlat.Position2D;
            mPlat.InstanceRef = new StaticInstance(mPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            mPlat.InstanceRef.ModelString = "cats";

            modelManager.AddNewInstance(mPlat.InstanceRef);
        }

        private void CreateToggle(Vector3 position)
        {
            position.Y -= 1.5f; //once again the stupid physics engine's coordinate system does not sync with the drawwing or file reading.
            // Unlike the platforms, Position is not copied from tileprops afterwards, so the
            // toggle keeps the lowered position it was built with.
            Toggle newToggle = new Toggle(this, "Cube", tileprops.TextureString, position, true, true);

            // Defines it as a piece that can interact.
            newToggle.Tile = TileCollision.Toggle;

            // Further defines the object with its properties.
            newToggle.UID = tileprops.UID;
            newToggle.TargetID = tileprops.Target;
            // The instance always uses the switchrock texture, whatever the record specifies.
            newToggle.InstanceRef = new StaticInstance(newToggle.Position, AssetManager.GetTexture("switchrock"));

            newToggle.InstanceRef.ModelString = "cats";
            modelManager.AddNewInstance(newToggle.InstanceRef);
        }

        private void CreateHoldSwitch(Vector3 position)
        {
            position.Y -= 1.5f; //once again the stupid physics engine's coordinate system does not sync with the drawwing or file reading.
            // Built exactly like a toggle and given the Toggle collision type, but drawn with the
            // bigtiger texture.
            HoldSwitch newHold = new HoldSwitch(this, "Cube",tileprops.TextureString, position, true, true);

            // Defines it as a piece that can interact.
            newHold.Tile = TileCollision.Toggle;

            // Further defines the object with its properties.
            newHold.UID = tileprops.UID;
            newHold.TargetID = tileprops.Target;
            newHold.InstanceRef = new StaticInstance(newHold.Position, AssetManager.GetTexture("bigtiger"));

            newHold.InstanceRef.ModelString = "cats";
            modelManager.AddNewInstance(newHold.InstanceRef);
        }

        private void CreateSpring(Vector3 position)
        {
            // Sets no ModelString on its instance, unlike most other creators here.
            Spring spring = new Spring(this, "newbush", tileprops.TextureString, position, true, true);

            // Defines it as something that particpates in a level properly.
            spring.Tile = TileCollision.Spring;

            spring.UID = tileprops.UID;
            spring.TargetID = tileprops.Target;
            spring.InstanceRef = new StaticInstance(spring.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(spring.InstanceRef);
        }

        private void CreateDisappearingPlatform(Vector3 position)
        {
            // Keeps the position it was built with; only UID and TargetID are copied from the
            // record.
            DisappearingPlatform disPlat = new DisappearingPlatform(this, position, "Cube", tileprops.TextureString, true, true);

            // Defines how it interacts in the level.
            disPlat.Tile = TileCollision.DisappearingPlatform;

            // Further defines the object with its properties.
            disPlat.UID = tileprops.UID;
            disPlat.TargetID = tileprops.Target;
            disPlat.InstanceRef = new StaticInstance(disPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(disPlat.InstanceRef);
        }
        
        private void CreateFallingPlatform(Vector3 position)
        {
            // Falling platforms are also gathered as activators by LinkObjects, so they can press
            // switches.
            FallingPlatform falPlat = new FallingPlatform(this, position, "Cube", tileprops.TextureString, true, true);

            // Defines how it interacts in the level.
            falPlat.Tile = TileCollision.FallingPlatform;

            // Further defines the object with its properties.
            falPlat.UID = tileprops.UID;
            falPlat.TargetID = tileprops.Target;
            falPlat.InstanceRef = new StaticInstance(falPlat.Position, AssetManager.GetTexture(tileprops.TextureString));
            falPlat.InstanceRef.ModelString = "cats";

            modelManager.AddNewInstance(falPlat.InstanceRef);
        }

        private void CreateLava(Vector3 position)
        {
            // Creation of lava.
            Lava lava = new Lava(this, position, "Cube", tileprops.TextureString, true, true);

            // Defines it as can interact with the world in a particular way.
            lava.Tile = TileCollision.Lava;
            lava.InstanceRef = new StaticInstance(lava.Position, AssetManager.GetTexture(tileprops.TextureString));
            lava.InstanceRef.ModelString = "cats";
            modelManager.AddNewInstance(lava.InstanceRef);
        }

        private void CreateCannon(Vector3 position)
        {
            // Cannon creation.
            Cannon cannon = new Cannon(this, position, "Cube", tileprops.TextureString, true, true);

            cannon.Tile = TileCollision.Cannon;
            cannon.InstanceRef = new StaticInstance(cannon.Position, AssetManager.GetTexture(tileprops.TextureString));
            modelManager.AddNewInstance(cannon.InstanceRef);
        }

        private void CreateAirLift(Vector3 position)
        {
            // Air lift creation.
            AirLift airlift = new AirLift(this, position, "Cube", tileprops.TextureString, true, true);

            airlift.Tile = TileCollision.AirLift;
            airlift.InstanceRef = new StaticInstance(airlift.Position, AssetManager.GetTexture("airlift"));
            airlift.InstanceRef.ModelString = "bush1";
            modelManager.AddNewInstance(airlift.InstanceRef);
        }

        /// <summary>
        /// Public, and the only setup is the constructor call; no reference is kept and no instance
        /// is registered here.
        /// </summary>
        public void CreateBomb(Vector3 position)
        {
            // Bomb Creation.
            Bomb bomb = new Bomb(this, position, "SphereHighPoly", tileprops.TextureString, false, true);
        }

        /// <summary>
        /// Only the constructor runs; the object registers nothing with modelManager here.
        /// </summary>
        private void CreateBombMaker(Vector3 position)
        {
            // Bomb maker (an inivisble block that spawns bombs).
            BombMaker bombMaker = new BombMaker(this, position, "Cube", tileprops.TextureString, true, true);
        }

        /// <summary>
        /// Built with false as its first flag, as the bomb is. No instance is registered here.
        /// </summary>
        private void CreateBasket(Vector3 position)
        {
            // Basket creation.
            Basket basket = new Basket(this, position, "Cube", tileprops.TextureString, false, true);
        }

        private void CreateWindmill(Vector3 position)
        {
        }

        /// <summary>
        /// Uses the low-poly sphere model. No reference is kept and no instance is registered here.
        /// </summary>
        private void CreateCoin(Vector3 position)
        {
            //Coin Creation.
            Coin coin = new Coin(this, position, "SphereLowPoly", tileprops.TextureString, true, true);
        }

        private void CreateIcycle(Vector3 position)
        {
            //This creates everything slightly off in the instanced version, so if I fix the physics engine, I might not have to do this. In the mean time, it's exactly the right distance.
            Vector3 realPosition = tileprops.StartPosition;
            // The drawn icicle is lowered by 8 while the Icycle object keeps the original
            // position.
            realPosition.Y -= 8;
            Icycle icicle = new Icycle(this, position, "SphereHighPoly", tileprops.TextureString, true, true);
            // Icicles share the FallingPlatform collision type, but LinkObjects does not collect
            // them as activators.
            icicle.Tile = TileCollision.FallingPlatform;
            icicle.UID = tileprops.UID;
            icicle.TargetID = tileprops.Target;
            icicle.InstanceRef = new StaticInstance(realPosition, AssetManager.GetTexture("ice1"));
            // Next(0, 3) returns 0, 1 or 2 because the upper bound is exclusive, so every result
            // matches a case.
            switch (rnd.Next(0, 3))
            {
                case 0: icicle.InstanceRef.ModelString = "icicle1";
                    break;
                case 1: icicle.InstanceRef.ModelString = "icicle2";
                    break;
                case 2: icicle.InstanceRef.ModelString = "icicle3";
                    break;
            }

            modelManager.AddNewInstance(icicle.InstanceRef);
        }
        private void CreateLavaBoulder(Vector2 position)
        {
            // Set up like CreateBoulder, with the same Boulder collision type. LinkObjects'
            // Boulder check only collects a LavaBoulder if it derives from Boulder.
            LavaBoulder newBlock = new LavaBoulder(this, "SphereHighPoly", new Vector3(position, 0),tileprops.TextureString);

            // And if it can be collided with
            newBlock.Tile = TileCollision.Boulder;

            // Further defines the object with its properties.
            newBlock.UID = tileprops.UID;
            newBlock.TargetID = tileprops.Target;
            newBlock.Position = tileprops.StartPosition;
            newBlock.PositionB = tileprops.EndPosition;
        }

        public Rectangle GetBounds(int x, int y)
        {
            // Cells are 64 by 48. For example, x 2 and y 3 gives Rectangle(128, 144, 64, 48).
            return new Rectangle(x * 64, y * 48, 64, 48);
        }

        public int Width
        {
            // tiles is a one-dimensional array, so its one length serves as the width.
            get { return tiles.GetLength(0); }
        }

        public int Height
        {
            get { return tiles.GetLength(0); }
        }

        public Vector3 GetTilePosition(int x, int y)
        {
            // Rows go down the screen as negative Y. For example, x 2 and y 3 gives (2 *
            // TileSize.X, -3 * TileSize.Y, 0).
            return new Vector3((x * Global.TileSize.X), y * -Global.TileSize.Y, 0);
        }

        public void Update(GameTime gameTime)
        {
            // Built from the camera values of the previous frame, because camera.Update only runs
            // at the end of this method.
            ViewFrustrum.Matrix = camera.View * camera.Projection;
            // Example: frames at 16 ms reach 1000 ms after 63 updates; _fps then receives the
            // frames Draw counted in that time, and both counters restart.
            _elapsed_time += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_elapsed_time >= 1000f)
            {
                _fps = _total_frames;
                _total_frames = 0;
                _elapsed_time = 0f;
            }

            // The player is stepped before the objects, so they see its new state within the same
            // frame.
            this.Player.Update(gameTime);

            // Once Splitter1 reaches the goal, the normal object updates stop.
            if (!this.Player.Splitter1.ReachedGoal)
            //Prevents updates if they have already reached the end
            {
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    gameObjects[i].Update(gameTime);
                }
            }
            else
            {
                // After the goal, only Splitter1 and the shrinking boulders keep updating; every
                // other object is frozen.
                this.Player.Splitter1.Update(gameTime);
                foreach (GameObject go in gameObjects)
                {
                    //Disappear boulders once they reach their goal
                    Boulder b = go as Boulder;
                    // Each frame takes 0.1 off a boulder's scale. Starting at 1.0, float rounding
                    // lands at or just under 0.2 after about eight frames, the scale snaps to 0,
                    // and the > .2f test then leaves the boulder alone.
                    if (b != null && b.Scale > .2f)
                    {
                        b.Scale -= .1f;
                        if (b.Scale <= .2f) b.Scale = 0f;
                        b.Update(gameTime);
                    }
                }
            }

            //updates the text renderings
            
            for (int i = 0; i < textRenders.Count; i++)
            {
                // Overlays update every frame, whatever the state.
                textRenders[i].Update(gameTime);
            }

            //Physics simulator update
            PhysicsSimulator.Update(gameTime.ElapsedGameTime.Milliseconds * 0.001f);

            // Only InGame does extra work here; Intro and Finish leave timing and bounds alone.
            switch (currentState)
            {
                case LevelState.Intro:
                    break;

                case LevelState.InGame:
                    // The level clock advances only in InGame, so time spent in Intro or Finish is
                    // not counted.
                    currentTime += gameTime.ElapsedGameTime;
                    // Constantly check to see if the player is out of bounds.
                    if (this.Player.IsOutOfBounds(bounds))
                    {
                        // Reset puts every object and the player back to their start and keeps the
                        // state at InGame.
                        this.Reset();
                    }
                    break;

                case LevelState.Finish:
                    break;
            }

            // Runs after physics, so the camera follows this frame's positions.
            UpdateCameraChaseTarget();
            camera.Update(gameTime);
        }
        void UpdateCameraChaseTarget()
        {
            // Direction and up are reset on every call, so cases that set nothing else still point
            // down the negative Z axis with Y up.
            camera.ChaseDirection = new Vector3(0, 0, -1); //default these values
            camera.Up = new Vector3(0, 1, 0); //Up is WAY important
            switch (cameraType)
            {
                case CameraType.Still:
                    camera.DesiredPositionOffset = new Vector3(0, 0, 100);
                    camera.ChasePosition = new Vector3(0, 0, -50);
                    break;
                case CameraType.Player:
                    // While split, the camera frames both halves and pulls back as they move
                    // apart.
                    if (this.Player.IsSplit)
                    {
                        // The larger of the two axis separations decides the distance. Example:
                        // splitters at (0,0) and (30,10) give 30 and 10, so 30 is kept and the
                        // offset becomes 50 + 30 = 80.
                        float distY = Math.Abs(this.Player.Splitter1.Position2D.X - this.Player.Splitter2.Position2D.X);
                        float distX = Math.Abs(this.Player.Splitter1.Position2D.Y - this.Player.Splitter2.Position2D.Y);
                        if (distX > distY) distY = distX;
                        Vector2 center = this.Player.CenterBetweenSplitters;
                        camera.DesiredPositionOffset = new Vector3(0, 0, 50 + distY);
                        // Aims at the midpoint between the halves, raised by 10.
                        camera.ChasePosition = new Vector3(center.X, center.Y + 10, 0);
                    }
                    else
                    {
                        camera.DesiredPositionOffset = new Vector3(0, 0, 50);
                        // When joined, the camera follows Splitter1 from a fixed 50 units back,
                        // raised by 10.
                        camera.ChasePosition = new Vector3(this.Player.Splitter1.Position2D.X, this.Player.Splitter1.Position2D.Y + 10, 0);
                        camera.ChaseDirection = new Vector3(0, 0, -1);
                        camera.Up = new Vector3(0, 1, 0);
                    }
                    break;
                case CameraType.PlayerZoom:
                    camera.DesiredPositionOffset = new Vector3(0, 0, 100);
                    // Targets Splitter1 at Z -80 with a 100 unit offset. Finish selects this mode.
                    camera.ChasePosition = new Vector3(this.Player.Splitter1.Position2D.X, this.Player.Splitter1.Position2D.Y, -80);
                    break;
                // SplitterLeft and LastPosition leave the previous offset and chase position in
                // place.
                case CameraType.SplitterLeft:
                    break;
                case CameraType.SplitterRight:
                    camera.DesiredPositionOffset = new Vector3(0, 0, 100);
                    // Same framing as PlayerZoom, but on Splitter2.
                    camera.ChasePosition = new Vector3(this.Player.Splitter2.Position2D.X, this.Player.Splitter2.Position2D.Y, -80);
                    break;
                case CameraType.LastPosition:
                    break;
            }
        }
        public void HandleInput(InputState input)
        {
            switch (currentState)
            {
                case LevelState.Intro:
                    // Only the player's own controller can start the level, and only from Intro.
                    if (input.IsButtonPressed(Buttons.A, this.Player.ControllerIndex)) currentState = LevelState.InGame;
                    break;
                case LevelState.InGame:
                    // Player controls are read only in InGame; Finish ignores all input.
                    this.Player.HandleInput(input);
                    break;
                case LevelState.Finish:
                    break;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Counted here, so _fps reflects drawn frames rather than updates.
            _total_frames++;

            // Depth testing is on and culling off for the 3D passes that follow; SpriteBatch.Begin
            // later changes render state for the 2D pass.
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.None;

            //Render splitter eyes
            DrawSplitterEyes(this.Player.Splitter1, this.Player.Splitter1.LeftEyeWorld);
            DrawSplitterEyes(this.Player.Splitter1, this.Player.Splitter1.RightEyeWorld);
            // The second splitter's eyes are drawn only while it is active.
            if (this.Player.Splitter2.IsActive)
            {
                DrawSplitterEyes(this.Player.Splitter2, this.Player.Splitter2.LeftEyeWorld);
                DrawSplitterEyes(this.Player.Splitter2, this.Player.Splitter2.RightEyeWorld);
            }

            //Render all the game objects
            for (int i = 0; i < gameObjects.Count; i++)
            {
                // Objects draw themselves first, then modelManager draws every registered
                // StaticInstance in one call.
                gameObjects[i].Draw();
            }

            modelManager.Draw(camera.View, camera.Projection);
            //Sprite Renderable UI
            spriteBatch.Begin();
            // The HUD and the active speech bubbles appear only in InGame.
            switch (currentState)
            {
                case LevelState.InGame:
                    hud.Draw(spriteBatch);
                    foreach (var speech in textRenders)
                    {
                        if (speech.IsActive)
                        {
                            // Each bubble takes the camera, which it presumably uses to place
                            // itself in world space.
                            speech.DrawRoundedEdges(spriteBatch,camera);
                        }
                    }
                    break;
                case LevelState.Finish:
                    break;
            }
            
            // The countdown runs inside Draw, so the message stays up only while frames are drawn.
            if (Notificationtime > 0)
            {
                Notificationtime -= gameTime.ElapsedGameTime.Milliseconds;
                // Drawn at the fixed screen point (320, 410) with an orange fill and black
                // outline.
                DrawOutlinedText(spriteBatch, _spr_font, "The Space here is too small to Merge!", 320, 410, Color.Orange, Color.Black);
            }


            spriteBatch.End();

        }
        /// <summary>
        /// The four outline copies go down first, so the centered fill drawn last covers their
        /// middles.
        /// </summary>
        private void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, int xPos, int yPos, Color textColor, Color outlineColor)
        {
            //The outlined text is just a few overlapping layers of different texts of the defined color

            //black outline
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos + 1, yPos - 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos + 1), outlineColor);
            spriteBatch.DrawString(font, text, new Vector2(xPos - 1, yPos - 1), outlineColor);

            //Actual Text
            spriteBatch.DrawString(font, text, new Vector2(xPos, yPos), textColor);
        }

        /// <summary>
        /// Draws the splitter's eye model at the World matrix passed in, with the eye texture and
        /// the current camera.
        /// </summary>
        protected void DrawSplitterEyes(Splitter splitter, Matrix World)
        {
            // Bone transforms are recomputed on every call, so changes to the model's bones show
            // up right away.
            Matrix[] bones = new Matrix[splitter.EyeModel.Bones.Count];
            splitter.EyeModel.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in splitter.EyeModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.TextureEnabled = true;
                    effect.Texture = AssetManager.GetTexture("eye");
                    // Each mesh is placed by its parent bone's absolute transform, then by the
                    // eye's world matrix.
                    effect.World = bones[mesh.ParentBone.Index] * World;
                    effect.View = this.Camera.View;
                    effect.Projection = this.Camera.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Only the camera changes here; the state and the player are left as they are.
        /// </summary>
        public void Finish()
        {
            cameraType = CameraType.PlayerZoom;
        }

        public void NextLevel()
        {
            // The global id is incremented before the screen is built. For example, id 3 becomes 4
            // and the new screen receives "4".
            Global.LevelId++;
            LoadingScreen.Load(
                this.ScreenManager,
                true,
                (PlayerIndex)this.Player.ControllerIndex,
                new GameplayScreen(Global.LevelId.ToString()));
        }

        public void Reset()
        {
            // The player resets first, then the level state, camera mode and clock, then every
            // object. A Reset during Intro skips straight to InGame.
            this.Player.Reset();
            currentState = LevelState.InGame;
            cameraType = CameraType.Player;
            currentTime = TimeSpan.FromSeconds(0);
            foreach (GameObject go in gameObjects)
            {
                go.Reset();
            }
        }

        /// <summary>
        /// Linear scan that returns the first object with the UID, or null if none has it.
        /// </summary>
        public GameObject GetObject(int UID)
        {
            foreach (GameObject go in gameObjects)
            {
                if (go.UID == UID) return go;
            }
            return null;
        }


        /// <summary>
        /// Chooses the instance scale from the record's position by checking each coordinate's
        /// remainder against 7. Example: (3, 14, 0) has Z % 7 == 0, fails the first test because Y
        /// % 7 is 0, and passes the second because X is whole and Y % 7 is 0, giving 7.804.
        /// </summary>
        public Matrix GetScaleFromPosition(Vector3 v)
        { //This is SO UNFORTUNATE that I have to do this, but.. -sigh- legacy code. Okay, here's the thing, tiles are in no way aligned. Autotilers are difficult to make and I happen to like ridges, but the fact is, each block is a slightly different scale to make sure that the block lines up.
            //I hate computers.

            if (v.Z % 7 == 0)
            {
                // Both X and Y off multiples of 7, with Z on one, gives 7.8.
                if (v.X % 7 != 0 && v.Y % 7 != 0)
                {
                    return Matrix.CreateScale(7.8f);
                }
                else if (v.X % 1 == 0 && v.Y % 7 == 0)
                {
                    return Matrix.CreateScale(7.804f);
                }
                return Matrix.CreateScale(7.79f);
            }

            // Reached only when Z is off a multiple of 7. Example: (3, 7, 2) gives 7.812.
            if (v.X % 7 != 0 && v.Y % 7 == 0)
            {
                return Matrix.CreateScale(7.812f);
            }
            else if (v.X % 7 == 0 && v.Y % 7 != 0)
            {
                return Matrix.CreateScale(7.816f);
            }


            // Covers the remaining cases with Z off a multiple of 7: X and Y both on multiples of
            // 7, or both off.
            return Matrix.CreateScale(7.78f);
        }
    }
}

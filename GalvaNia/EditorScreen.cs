/*
 * A gamepad-driven level editor that lets a player place, remove and link tiles on a grid and then
 * write the level out as content-pipeline XML. LoadContent builds one template TileObject per
 * loaded EditorObject and rebuilds any saved scene. Each frame, HandleInput moves a grid cursor
 * that the current template follows, and Update keeps the camera chasing that cursor. The static
 * LevelID, Data and OK are shared with other screens and outlive this instance. SetTiles copies
 * the scene into Data, and must run before the static SaveToXML so that the file holds the current
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Xml.Serialization;
using GalvaNiaLibrary;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml;
using System.Reflection;

namespace GalvaNia
{
    class EditorScreen : GameScreen
    {
        /// <summary>
        /// Holds the background texture.
        /// </summary>
        private Texture2D background;

        #region these are all the lame and temp variables i have used for my texture loading system
        /// <summary>
        /// Asset names of the preview textures, cycled with the shoulder buttons; m_textureNumber
        /// indexes it and m_maxTextureNum is its last valid index.
        /// </summary>
        List<string> m_textureStrings;
        int m_textureNumber;
        int m_maxTextureNum;
        /// <summary>
        /// The texture last picked with the shoulder buttons; it is drawn as a 128-pixel preview
        /// and is also given to the current template.
        /// </summary>
        Texture2D m_tempTexture;
        #endregion

        /// <summary>
        /// Tile definitions from the content pipeline; each one becomes an entry of templateObjects
        /// at the same index.
        /// </summary>
        private List<EditorObject> editorObjects = new List<EditorObject>();
        /// <summary>
        /// The objects the right stick cycles through; placing a tile clones one of these rather
        /// than adding it to the scene.
        /// </summary>
        private List<TileObject> templateObjects = new List<TileObject>();

        public static bool OK;
        public static int LevelID;
        public static LevelData Data;

        private Vector2 cursorPosition;
        private Point currentTilePosition;
        private Point tilePosition;

        private Texture2D cursorTexture;
        /// <summary>
        /// A reference into templateObjects, not a copy, so position, texture and depth set here
        /// stay on that template after switching away.
        /// </summary>
        private TileObject currentObject;

        /// <summary>
        /// 0 is the back layer (Z -3.5), 1 the middle (Z 0) and 2 the front (Z 3.5); one
        /// right-stick click moves to the next layer in the order middle, front, back.
        /// </summary>
        private int currentLayer = 1;

        /// <summary>
        /// The placed tiles, in placement order; lookups by position return the earliest placed
        /// tile in a cell.
        /// </summary>
        private List<TileObject> sceneObjects = new List<TileObject>();
        private List<TileObject> backgroundObjects = new List<TileObject>();
        private List<TileObject> foregroundObjects = new List<TileObject>();

        /// <summary>
        /// Index into templateObjects, wrapped to its bounds by SetCurrentObject.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// The next UID to hand out. It starts at 1, so UIDs made here are never 0. Load moves it
        /// past the highest loaded UID.
        /// </summary>
        private int UIDnum = 1;

        /// <summary>
        /// The tile picked with X, which Y then links from; an X press on an empty cell sets it to
        /// null.
        /// </summary>
        private TileObject CurrentTile = new TileObject();

        private Camera camera;
        public Camera Camera
        {
            get { return camera; }
        }

        /// <summary>
        /// Camera distance behind the cursor; the triggers keep it within 75 to 300.
        /// </summary>
        private float zoom = 100;

        private GamePadState gamePadState;
        /// <summary>
        /// Pad state from the previous HandleInput, so A, B, X, Y and the right-stick click act
        /// once per press rather than every frame.
        /// </summary>
        private GamePadState gamePadOld;

        #region Keyboard Input Stuff
        /// <summary>
        /// Pending on-screen keyboard request, held across frames until it completes.
        /// </summary>
        private IAsyncResult keyboardResult;
        private bool useKeyboardResult;
        #endregion

        #region Constructors
        public EditorScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Sets the shared static LevelID; the parameterless constructor leaves whatever level id
        /// an earlier screen set.
        /// </summary>
        public EditorScreen(int levelID)
        {
            LevelID = levelID;

            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        #endregion

        #region Misc Methods
        public override void LoadContent()
        {
            cursorPosition = Vector2.Zero;

            // templateObjects[0] is used below, so this list must hold at least one entry.
            editorObjects = ScreenManager.Game.Content.Load<List<EditorObject>>("Levels/EditorObjects");

            #region dumb texture loading system
            m_textureStrings = new List<string>();
            m_textureStrings.Add("Airlift");
            m_textureStrings.Add("Grass1");
            m_textureStrings.Add("Grass2");
            m_textureStrings.Add("Wood");
            m_textureStrings.Add("basket");
            m_textureStrings.Add("bigtiger");
            m_textureStrings.Add("bomb");
            m_textureStrings.Add("cannon");
            m_textureStrings.Add("fallingplatform");
            m_textureStrings.Add("lavarock");
            m_textureStrings.Add("lavarockdark");
            m_textureStrings.Add("lavaFrame1");
            m_textureStrings.Add("lavaFrame2");
            m_textureStrings.Add("lavaFrame3");
            m_textureStrings.Add("Ice1");
            m_textureStrings.Add("Ice2");
            m_textureStrings.Add("Snow1");
            m_textureStrings.Add("Snow2");
            m_textureStrings.Add("blueFilter");
            m_textureStrings.Add("redFilter");
            m_textureNumber = 0;
            m_maxTextureNum = m_textureStrings.Count - 1;
            // The preview starts on index 0, and the first right-shoulder press shows index 1.
            m_tempTexture = ScreenManager.Game.Content.Load<Texture2D>("textures/" + m_textureStrings[m_textureNumber]);

            #endregion

            for (int i = 0; i < editorObjects.Count; i++)
            {
                // Every template starts at cursorPosition, which is zero here.
                TileObject tile = new TileObject(editorObjects[i], cursorPosition);
                templateObjects.Add(tile);
            }

            currentObject = templateObjects[0];

            SetUpCamera();

            // Keeps the time spent loading from being counted as one long frame on the first
            // update.
            ScreenManager.Game.ResetElapsedTime();

            background = AssetManager.GetTexture("gradientbg");

            // A null Data starts an empty level, named after its slot so that testing it shows
            // its own title. Otherwise Load rebuilds the scene from Data, which may have been
            // left by an earlier editor instance.
            if (Data == null)
                Data = new LevelData { Id = LevelID, Name = "Level " + LevelID };
            else
                Load();
        }

        private void SetUpCamera()
        {
            camera = new Camera();

            camera.DesiredPositionOffset = new Vector3(0, 0, zoom);
            camera.LookAtOffset = new Vector3(0.0f, -10.0f, 0f);
            camera.NearPlaneDistance = 10.0f;
            camera.FarPlaneDistance = 100000.0f;
            camera.AspectRatio = (float)ScreenManager.GraphicsDevice.Viewport.Width / (float)ScreenManager.GraphicsDevice.Viewport.Height;

            UpdateCameraChaseTarget();

            camera.Reset();
        }

        private void Load()
        {
            // The file check looks in the levels folder SaveToXML writes to, and takes no
            // extension. If it fails, the existing static Data is used as it is.
            if (File.Exists(AppContext.BaseDirectory + "../../../Content/Levels/" + LevelID))
                Data = ScreenManager.Game.Content.Load<LevelData>("Levels/" + LevelID);

            // Each saved tile is rebuilt from the template whose Id matches its Type, then given
            // the saved texture, UID, targets and positions.
            for (int i = 0; i < Data.Tiles.Length; i++)
            {
                TileObject tile = new TileObject();
                tile.Clone(GetTile(Data.Tiles[i].Type));
                tile.Texture = AssetManager.GetTexture(Data.Tiles[i].TextureString);
                tile.TextureString = Data.Tiles[i].TextureString;
                tile.UID = Data.Tiles[i].UID;
                // The 2D Position takes only X and Y, while Position3D keeps the saved Z, which
                // holds the depth layer.
                tile.Position = new Vector2(Data.Tiles[i].StartPosition.X, Data.Tiles[i].StartPosition.Y);
                tile.PositionB = new Vector2(Data.Tiles[i].EndPosition.X, Data.Tiles[i].EndPosition.Y);
                tile.Position3D = Data.Tiles[i].StartPosition;
                tile.Target = Data.Tiles[i].Target;
                tile.SetupMatrix();
                sceneObjects.Add(tile);
                // Keeps new UIDs clear of loaded ones: loaded UIDs 1, 5 and 3 leave UIDnum at 6.
                if (tile.UID >= UIDnum)
                    UIDnum = tile.UID + 1;
            }

            OK = true;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // The chase target is refreshed from the cursor and zoom before camera.Update, so
                // the camera moves toward this frame's cursor.
                UpdateCameraChaseTarget();

                camera.Update(gameTime);

                currentObject.Update(gameTime);

                // Scene tiles are only updated while the screen is active, so they stop while the
                // pause menu covers it.
                for (int i = 0; i < sceneObjects.Count; i++)
                {
                    sceneObjects[i].Update(gameTime);
                }
            }
            else
                // While paused the pad goes on being read, so the press that leaves the pause
                // menu is not taken for a new press here.
                gamePadOld = GamePad.GetState(ControllingPlayer.Value);
        }

        private void UpdateCameraChaseTarget()
        {
            // Zoom is applied again on every call, so trigger changes take effect on the next
            // update.
            camera.DesiredPositionOffset = new Vector3(0, 0, zoom);
            // The camera chases a point at the cursor's X and Y and looks along negative Z, with
            // +Y as up, so a larger tile Y is higher on screen.
            camera.ChasePosition = new Vector3(cursorPosition.X, cursorPosition.Y, -50f);
            camera.ChaseDirection = new Vector3(Vector2.Zero, -1.0f);
            camera.Up = new Vector3(0.0f, 1.0f, 0.0f);
        }

        #endregion

        #region User Input
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            int playerIndex = (int)ControllingPlayer.Value;

            gamePadState = input.CurrentGamePadStates[playerIndex];

            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];


            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                // Copies the scene into Data before the pause menu opens, so Data matches what is
                // on screen while that menu is up.
                SetTiles();
                ScreenManager.AddScreen(new PauseEditorMenuScreen(this), ControllingPlayer);
            }
            else
            {
                // A stick axis in -1 to 1 is rounded, so a tilt past half moves the cursor one
                // tile on every call, while a smaller tilt does not move it.
                tilePosition.X += (int)Math.Round(input.GetLeftThumbStick(playerIndex).X);
                tilePosition.Y += (int)Math.Round(input.GetLeftThumbStick(playerIndex).Y);

                // The D-pad gives single-tile steps per press, for placement finer than the held
                // stick.
                if (input.IsButtonPressed(Buttons.DPadLeft, playerIndex))
                    tilePosition.X -= 1;
                if (input.IsButtonPressed(Buttons.DPadRight, playerIndex))
                    tilePosition.X += 1;
                if (input.IsButtonPressed(Buttons.DPadDown, playerIndex))
                    tilePosition.Y -= 1;
                if (input.IsButtonPressed(Buttons.DPadUp, playerIndex))
                    tilePosition.Y += 1;

                // The grid cell becomes world units, and the current template follows it, so it is
                // drawn where A will place it.
                cursorPosition = GetTilePosition(tilePosition);
                currentObject.Position = cursorPosition;

                if (input.IsButtonPressed(Buttons.RightShoulder, playerIndex))
                    ChangeTexture(1);
                if (input.IsButtonPressed(Buttons.LeftShoulder, playerIndex))
                    ChangeTexture(-1);

                // Right-stick left and right step through the templates and wrap at either end.
                if (input.IsRightStickLeft(playerIndex))
                {
                    currentIndex--;
                    SetCurrentObject();
                }
                if (input.IsRightStickRight(playerIndex))
                {
                    currentIndex++;
                    SetCurrentObject();
                }


                // Set the current depth layer
                if (input.IsButtonDown(Buttons.RightStick, playerIndex) && !gamePadOld.IsButtonDown(Buttons.RightStick))
                {
                    Vector3 newPos = currentObject.Position3D;
                    if (currentLayer == 0)
                    {
                        newPos.Z = 0f;
                        currentLayer = 1;
                        Console.WriteLine("Now Editing MIDDLE LAYER.");
                    }
                    else if (currentLayer == 1)
                    {
                        newPos.Z = 3.5f;
                        currentLayer = 2;
                        Console.WriteLine("Now Editing FRONT LAYER.");
                    }
                    else if (currentLayer == 2)
                    {
                        newPos.Z = -3.5f;
                        currentLayer = 0;
                        Console.WriteLine("Now Editing BACK LAYER.");
                    }
                    currentObject.Position3D = newPos;
                }



                // Edge tests against gamePadOld: a held button acts only on the frame it goes
                // down.
                if (gamePadState.IsButtonDown(Buttons.A) && !gamePadOld.IsButtonDown(Buttons.A))
                    AddCurrentObjectToScene();
                if (gamePadState.IsButtonDown(Buttons.B) && !gamePadOld.IsButtonDown(Buttons.B))
                    RemoveObjectFromScene();
                if (gamePadState.IsButtonDown(Buttons.X) && !gamePadOld.IsButtonDown(Buttons.X))
                    SelectObject();
                if (gamePadState.IsButtonDown(Buttons.Y) && !gamePadOld.IsButtonDown(Buttons.Y))
                    SelectTarget();


                // Left trigger moves the camera away and right trigger moves it closer, by 1 per
                // frame. The cast truncates, so the extra cursor step here only happens at a full
                // tilt of 1.0; at 0.7 it adds 0.
                if (input.IsLeftTriggerDown(playerIndex))
                {
                    zoom += 1;
                    zoom = MathHelper.Clamp(zoom, 75f, 300f);
                    tilePosition.X += (int)input.GetLeftThumbStick(playerIndex).X;
                    tilePosition.Y += (int)input.GetLeftThumbStick(playerIndex).Y;
                }
                if (input.IsRightTriggerDown(playerIndex))
                {
                    zoom -= 1;
                    zoom = MathHelper.Clamp(zoom, 75f, 300f);
                    tilePosition.X += (int)input.GetLeftThumbStick(playerIndex).X;
                    tilePosition.Y += (int)input.GetLeftThumbStick(playerIndex).Y;
                }


            }

            // Stored on every call, including the pause branch, so the next call compares against
            // this frame.
            gamePadOld = gamePadState;
        }

        /// <summary>
        /// Poll this every frame: the first call opens the keyboard and returns null, and later
        /// calls return null until it completes. The typed text is returned once, and null is
        /// returned instead if B was held on a poll before completion.
        /// </summary>
        public string GetKeyboardInput(InputState input, string title, string description, string defaultText)
        {
            if (input.IsButtonDown(Buttons.B, (int)ControllingPlayer.Value))
                useKeyboardResult = false;

            // Only one request is open at a time; while the guide is up for any reason, no new
            // request starts.
            if (keyboardResult == null && !Guide.IsVisible)
            {
                keyboardResult = Guide.BeginShowKeyboardInput(
                                        ControllingPlayer.Value,
                                        title,
                                        description,
                                        defaultText, null, null);
                useKeyboardResult = true;
                return null;
            }
            else if (keyboardResult != null && keyboardResult.IsCompleted)
            {
                // The request is cleared before the result is checked, so the next call can start
                // a new keyboard.
                string result = Guide.EndShowKeyboardInput(keyboardResult);
                keyboardResult = null;

                if (useKeyboardResult)
                {
                    return result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Drawing Method

        public override void Draw(GameTime gameTime)
        {
            // Only the colour target is cleared; the 3D pass below turns depth testing on.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0.0f, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            spriteBatch.End();

            // Turn on depth bufferring so model renders properly
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            // Both faces of every triangle are drawn, so tiles show whichever way they face the
            // camera.
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.None;

            // The cursor's template is drawn before the scene tiles, with the same camera.
            currentObject.Draw(camera);

            for (int i = 0; i < sceneObjects.Count; i++)
                sceneObjects[i].Draw(camera);

            spriteBatch.Begin();

            Hud.DrawShadowedString(spriteBatch, Fonts.HudFont, "Position: " + cursorPosition, new Vector2(10, 10), Color.White);
            // The template's Id is shown as its TypeEnum name, centred below the middle of the
            // screen.
            Hud.DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, ((TypeEnum)(currentObject.Id)).ToString(), new Vector2(640, 500), Color.White);
            spriteBatch.Draw(m_tempTexture, new Rectangle(0, 0, 128, 128), Color.White);
            spriteBatch.End();

            if (TransitionPosition > 0)
            {
                // During a transition the whole frame is darkened by 255 minus TransitionAlpha, so
                // it is black at the start of the fade-in and fully shown at its end.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }
        #endregion

        #region Level Editor Methods

        private void ChangeTexture(int step)
        {
            // Steps are only ever ±1, so checking for -1 and for one past the end covers both
            // wraps: from 0, a step of -1 gives 19 here, the last of the 20 names.
            m_textureNumber = m_textureNumber + step;
            if (m_textureNumber == -1)
                m_textureNumber = m_maxTextureNum;
            if (m_textureNumber > m_maxTextureNum)
                m_textureNumber = 0;
            m_tempTexture = ScreenManager.Game.Content.Load<Texture2D>("textures/" + m_textureStrings[m_textureNumber]);
            // The current template keeps both the texture and its name; the name is what SetTiles
            // saves.
            currentObject.Texture = m_tempTexture;
            currentObject.TextureString = m_textureStrings[m_textureNumber];
        }

        private void SetCurrentObject()
        {
            // Wraps in both directions: from index 0 a left press goes to the last template, and
            // one past the end goes back to 0.
            if (currentIndex < 0)
                currentIndex = templateObjects.Count - 1;
            else if (currentIndex >= templateObjects.Count)
                currentIndex = 0;


            currentObject = templateObjects[currentIndex];
        }

        // ADDS and REMOVES to scene
        private void AddCurrentObjectToScene()
        {
            // Placing a tile clones the current template, so the template stays under the cursor
            // for further placements.
            TileObject newTile = new TileObject();
            newTile.Clone(currentObject);
            // A fresh list gives each placed tile its own targets, apart from whatever list Clone
            // left it with.
            newTile.Target = new List<int>();
            sceneObjects.Add(newTile);
            // The UID is set after Add, which is fine since the list holds a reference to the same
            // object.
            newTile.UID = UIDnum;
            Console.WriteLine("UID: " + UIDnum + " a tile of TYPE: " + ((TypeEnum)(newTile.Id)) + " was placed at POSITION: " + newTile.Position);
            UIDnum++;
        }

        private void RemoveObjectFromScene()
        {
            // Only the earliest placed tile in the cell is removed; if several were stacked there,
            // further B presses remove the rest.
            TileObject tile = GetTileAtPosition(cursorPosition);

            if (tile != null)
                sceneObjects.Remove(tile);
        }

        public void RemoveAllObjectsFromScene()
        {
            sceneObjects.Clear();
        }

        // SELECTING and TARGETTING

        private void SelectObject()
        {
            // Cells match by exact Vector2 equality, which holds because both sides come from
            // GetTilePosition with whole grid numbers.
            CurrentTile = GetTileAtPosition(cursorPosition);
                if (CurrentTile != null)
                {
                    Console.Write("\n OBJECT: " + CurrentTile.UID + " AT POSITION " + CurrentTile.Position + " SELECTED");
                    Console.WriteLine("\nThis OBJECT is of TYPE: " + ((TypeEnum)(CurrentTile.Id)));
                    if (CurrentTile.Target.Count != 0)
                    {
                        foreach (int targetUID in CurrentTile.Target)
                        {
                            Console.Write("\n TARGET ID: " + targetUID);
                        }
                    }
                }
        }

        private void SelectTarget()
        {
            if (CurrentTile != null)
            {
                // Types MOVING and GATE use the cursor as a second position (PositionB). Every
                // other type adds the UID under the cursor as a target. That UID is 0 if the cell
                // is empty, and repeat presses add it again.
                if (CurrentTile.Id != (int)TypeEnum.MOVING && CurrentTile.Id != (int)TypeEnum.GATE)
                {
                    // GetUIDAtPosition is called again for the log line and gives the same UID.
                    CurrentTile.Target.Add(GetUIDAtPosition(cursorPosition));
                    Console.Write("\n OBJECT: " + CurrentTile.UID + " SET TARGET TO " + GetUIDAtPosition(cursorPosition));
                }
                else
                {
                    CurrentTile.PositionB = cursorPosition;
                    Console.Write("\n SET SECOND POSITION TO " + CurrentTile.PositionB);
                }
            }
        }

        private void ClearAllFromScene()
        {
            // Empties the scene and puts cursorPosition at the origin; tilePosition is left as it
            // is.
            sceneObjects.Clear();
            cursorPosition = Vector2.Zero;
        }

        // UTILITY METHODS

        public Vector2 GetTilePosition(Point currPos)
        {
            // Maps a grid cell to world units: cell (2, -1) gives (2 × TileSize.X, -TileSize.Y).
            return new Vector2(currPos.X * Global.TileSize.X, currPos.Y * Global.TileSize.Y);
        }

        public TileObject GetTileAtPosition(Vector2 position)
        {
            // Scans in placement order and returns the first tile exactly at the position, or null
            // if the cell is empty.
            foreach (TileObject tile in sceneObjects)
            {
                if (tile.Position == position)
                {
                    return tile;
                }
            }
            return null;
        }

        public int GetTileIdAtPosition(Vector2 position)
        {
            foreach (TileObject tile in sceneObjects)
            {
                if (tile.Position == position)
                {
                    return tile.Id;
                }
            }
            // 0 stands for an empty cell.
            return 0;
        }

        public int GetUIDAtPosition(Vector2 position)
        {
            foreach (TileObject tile in sceneObjects)
            {
                if (tile.Position == position)
                {
                    return tile.UID;
                }
            }
            // 0 stands for an empty cell; new tiles get UIDs from 1 up, so it does not clash with
            // them.
            return 0;
        }

        /// <summary>
        /// Sets Data.Id to LevelID before building the file name &lt;LevelID&gt;.xml, in the
        /// repository's Content/Levels, three folders above the program's bin/&lt;config&gt;/&lt;tfm&gt;/,
        /// where the build compiles the levels from.
        /// </summary>
        public static void SaveToXML()
        {
            // With LevelID 3 the file is Content/Levels/3.xml under that folder, and an existing
            // file is overwritten.
            string path = AppContext.BaseDirectory + "../../../Content/Levels/";
            string ext = ".xml";
            int id = LevelID;
            Data.Id = id;
            string filename = path + id + ext;

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(filename, settings))
            {
                // The pipeline's XML form: one XnaContent root that holds a single Asset element,
                // which holds the whole LevelData.
                writer.WriteStartElement("XnaContent");
                WriteContent(writer, "Asset", Data);
                writer.WriteEndElement();
            }
            Console.WriteLine("\nSaved the level! Don't forget to rebuild and include the xml!!!");
        }

        /// <summary>
        /// Writes a value as the content pipeline's XmlImporter reads it: the Asset names its type;
        /// an object gives its public properties, then its public fields, in order; an array gives
        /// an Item for each element; a number list, vector, point or colour is one string; a null
        /// is Null="true".
        /// </summary>
        static void WriteContent(XmlWriter writer, string name, object value)
        {
            writer.WriteStartElement(name);
            // Only the root Asset gets a Type attribute; nested elements get their type from the
            // property or field they fill.
            if (name == "Asset")
                writer.WriteAttributeString("Type", value.GetType().FullName);
            if (value == null)
                writer.WriteAttributeString("Null", "true");
            else if (value is Array)
                foreach (object item in (Array)value)
                    WriteContent(writer, "Item", item);
            else if (value is LevelData || value is TileProps || value is SpeechRenderingData)
            {
                foreach (PropertyInfo property in value.GetType().GetProperties())
                    WriteContent(writer, property.Name, property.GetValue(value, null));
                foreach (FieldInfo field in value.GetType().GetFields())
                    WriteContent(writer, field.Name, field.GetValue(value));
            }
            else if (value is Vector3 v3)
                writer.WriteString(XmlConvert.ToString(v3.X) + " " + XmlConvert.ToString(v3.Y) + " " + XmlConvert.ToString(v3.Z));
            else if (value is Vector2 v2)
                writer.WriteString(XmlConvert.ToString(v2.X) + " " + XmlConvert.ToString(v2.Y));
            else if (value is Point point)
                writer.WriteString(point.X + " " + point.Y);
            else if (value is Color color)
                writer.WriteString(color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2"));
            else if (value is List<int> list)
                writer.WriteString(string.Join(" ", list));
            else if (value is bool flag)
                writer.WriteString(XmlConvert.ToString(flag));
            else
                writer.WriteString(value.ToString());
            writer.WriteEndElement();
        }

        public void SetTiles()
        {
            #region find width and height by finding first and last of tiles setting number of tiles in the array
            // The bounds start at 0, so the origin always falls inside them.
            float minX = 0;
            float maxY = 0;
            float maxX = 0;
            float minY = 0;

            foreach (TileObject tile in sceneObjects)
            {
                if (tile.Position.X < minX)
                    minX = tile.Position.X;
                if (tile.Position.X > maxX)
                    maxX = tile.Position.X;
                if (tile.Position.Y < minY)
                    minY = tile.Position.Y;
                if (tile.Position.Y > maxY)
                    maxY = tile.Position.Y;
                // Setting OK true here only; nothing in this code sets OK back to false.
                if (tile.Id == (int)TypeEnum.SPLITTER)
                    OK = true;
            }

            // Counts grid cells across the bounds, both ends included: tiles two tile widths apart
            // give x = 3.
            int x = (int)((maxX - minX) / Global.TileSize.X) + 1;
            int y = (int)((maxY - minY) / Global.TileSize.Y) + 1;
            // Data.Tiles is rebuilt on every call to match the scene's size, so removed tiles drop
            // out of Data.
            Data.Tiles = new TileProps[sceneObjects.Count];

            for (int i = 0; i < Data.Tiles.Length; i++ )
            {
                Data.Tiles[i] = new TileProps();
            }
            #endregion

            #region set each index of ARRAY to an object from the scene
            for (int i = 0; i < sceneObjects.Count; i++)
            {
                TileObject tile = sceneObjects[i];
                Data.Tiles[i].Type = tile.Id;
                Data.Tiles[i].UID = tile.UID;
                // The tile's Target list is assigned, not copied, so Data and the tile share one
                // list.
                Data.Tiles[i].Target = tile.Target;
                Data.Tiles[i].StartPosition = tile.Position3D;
                // The end point takes PositionB but the start Z, so a moving tile stays on its own
                // layer.
                Data.Tiles[i].EndPosition = new Vector3(tile.PositionB, tile.Position3D.Z);
                // The texture name, not the texture, is saved; Load gets the texture back through
                // AssetManager with this name.
                Data.Tiles[i].TextureString = tile.TextureString;
            }
            #endregion
        }

        private TileObject GetTile(int id)
        {
            // Returns the first template whose Id matches the saved type, or null if none does.
            foreach (TileObject tile in templateObjects)
            {
                if (tile.Id == id)
                    return tile;
            }
            return null;
        }
        #endregion

    }
}

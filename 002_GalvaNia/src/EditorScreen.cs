using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GalvaNiaLibrary;

namespace GalvaNia
{
    /// <summary>
    /// Editor screen: a cursor snaps to a grid of Global.TileSize cells, one template tile follows
    /// it, and placed tiles live in sceneObjects until SetTiles packs them into Data.
    /// </summary>
    class EditorScreen : GameScreen
    {
        Texture2D background;

        private List<EditorObject> editorObjects = new List<EditorObject>();
        
        
        private List<TileObject> templateObjects = new List<TileObject>();
        private List<TileObject> sceneObjects = new List<TileObject>();
        /// <summary>
        /// Next UID to hand out. It starts at 1 so that 0 can mean "no tile", as GetUIDAtPosition
        /// returns 0 for an empty cell. Load raises it past every loaded UID.
        /// </summary>
        private int UIDnum = 1;
        /// <summary>
        /// Tile picked with X. SelectTarget edits this tile, so it stays null after X is pressed on
        /// an empty cell.
        /// </summary>
        private TileObject CurrentTile = new TileObject();
        
        List<string> m_textureStrings;
        int m_textureNumber;
        int m_maxTextureNum;

        Texture2D m_tempTexture;
        /// <summary>
        /// Set by Load and by SetTiles when a tile with Id 3 is present. It is static and never
        /// cleared here, so it carries over between editor instances.
        /// </summary>
        public static bool OK = false;
        public static int LevelID;

        /// <summary>
        /// Static so that SaveToXML and later editor instances see the same level. A non-null value
        /// makes LoadContent rebuild the scene from it.
        /// </summary>
        public static LevelData Data;
        
        #region Camera

        /// <summary>
        /// Camera distance along Z. The triggers keep it clamped to 75..300.
        /// </summary>
        private float zoom = 100f;
        private Vector2 cursorPosition;
        /// <summary>
        /// Grid coordinates in whole cells. GetTilePosition turns them into world units.
        /// </summary>
        Point currentTilePosition = Point.Zero;
        Point tilePosition = Point.Zero;
        Texture2D cursorTexture;
        private TileObject currentObject;
        private int currentIndex = 0;
        Camera camera;
        public Camera Camera
        {
            get { return camera; }
        }

        GamePadState gamePadState;
        /// <summary>
        /// Pad state from the end of the previous HandleInput, used to fire A/B/X/Y once per press
        /// rather than every frame.
        /// </summary>
        GamePadState gamePadOld;

        #endregion

        #region Initialization
        public EditorScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public EditorScreen(int levelID)
        {
            LevelID = levelID;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            cursorPosition = Vector2.Zero;

            // GET EDITOR OBJECTS
            editorObjects = ScreenManager.Game.Content.Load<List<EditorObject>>("Levels/EditorObjects");

            // Initialise our list of string
            m_textureStrings = new List<string>();

            // Add all the textures to our list       
            m_textureStrings.Add("Airlift");
            m_textureStrings.Add("Grass1");
            m_textureStrings.Add("Grass2");
            m_textureStrings.Add("Wood");
            m_textureStrings.Add("basket");
            m_textureStrings.Add("bigtiger");
            m_textureStrings.Add("bomb");
            m_textureStrings.Add("cannon");
            m_textureStrings.Add("coin");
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
            

            m_textureNumber = 0; // Track the currently selected Texture

            // Last valid index, used by ChangeTexture to wrap around. The list must not be empty.
            m_maxTextureNum = m_textureStrings.Count - 1; // Set max number of textures

            // The preview starts on the last texture while m_textureNumber is 0, so the first
            // shoulder press does not step from the shown texture.
            m_tempTexture = ScreenManager.Game.Content.Load<Texture2D>("textures/" + m_textureStrings[m_maxTextureNum]);


            // CREATE TILE GROUPS
            for (int i = 0; i < editorObjects.Count; i++)
            {
                TileObject temp = new TileObject(editorObjects[i], cursorPosition);
                templateObjects.Add(temp);
            }

            // Needs at least one editor object, or this throws.
            currentObject = templateObjects[0];
                                            
            SetUpCamera();

            // Keeps the time spent loading from counting as one long frame.
            ScreenManager.Game.ResetElapsedTime();

            background = AssetManager.GetTexture("background");

            // With no level data yet an empty level is started; otherwise the existing data is
            // turned back into scene tiles.
            if (Data == null)
                Data = new LevelData();
            else
                Load();
        }

        private void SetUpCamera()
        {
            camera = new Camera();
            camera.DesiredPositionOffset = new Vector3(0.0f, 0.0f, zoom);
            camera.LookAtOffset = new Vector3(0.0f, -10.0f, 0.0f);
            camera.NearPlaneDistance = 10.0f;
            camera.FarPlaneDistance = 100000.0f;
            camera.AspectRatio = (float)ScreenManager.GraphicsDevice.Viewport.Width /
                (float)ScreenManager.GraphicsDevice.Viewport.Height;

            UpdateCameraChaseTarget();
            camera.Reset();
        }

        private void Load()
        {
            // LOAD LEVEL DATA
            if (File.Exists("../../../Content/Levels/" + LevelID))
            {
                Data = ScreenManager.Game.Content.Load<LevelData>("Levels/" + LevelID);
            }
            Vector2 position = Vector2.Zero;
            int tilesIndex = 0;
            // Data.TileSize holds (height, width) as written by SetTiles, so Tiles is walked in
            // the same row-major order it was packed in. position is not used for placement; each
            // tile keeps its saved StartPosition.
            for (int x = 0; x < Data.TileSize.X; x++)
            {
                position.X = 0;
                for (int y = 0; y < Data.TileSize.Y; y++)
                {
                    // Type 0 marks an empty cell that SetTiles filled from a missing tile.
                    if (Data.Tiles[tilesIndex].Type != 0)
                    {
                        var newTile = new TileObject();

                        // GetTile returns null when no template has this type.
                        newTile.Clone(GetTile(Data.Tiles[tilesIndex].Type));
                        newTile.Texture = AssetManager.GetTexture(Data.Tiles[tilesIndex].TextureString);
                        newTile.TextureString = Data.Tiles[tilesIndex].TextureString;
                        newTile.UID = Data.Tiles[tilesIndex].UID;
                        newTile.Position = new Vector2(Data.Tiles[tilesIndex].StartPosition.X, Data.Tiles[tilesIndex].StartPosition.Y);
                        newTile.PositionB = new Vector2(Data.Tiles[tilesIndex].EndPosition.X, Data.Tiles[tilesIndex].EndPosition.Y);
                        newTile.Target = Data.Tiles[tilesIndex].Target;
                        newTile.SetupMatrix();

                        sceneObjects.Add(newTile);

                        // Keeps new UIDs above every loaded one, e.g. loaded UIDs 4 and 9 make the
                        // next one 10.
                        if (newTile.UID >= UIDnum)
                        {
                            UIDnum = newTile.UID + 1;
                        }
                    }
                    tilesIndex++;
                    position.X += Global.TileSize.X;
                }
                position.Y -= Global.TileSize.Y;
            }
            OK = true;
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                UpdateCameraChaseTarget();
                camera.Update(gameTime);

                currentObject.Update(gameTime);

                for (int i = 0; i < sceneObjects.Count; i++)
                {
                    sceneObjects[i].Update(gameTime);
                }
            }
        }

        private void UpdateCameraChaseTarget()
        {
            camera.DesiredPositionOffset = new Vector3(0.0f, 0.0f, zoom);
            camera.ChasePosition = new Vector3(cursorPosition.X, cursorPosition.Y, -50f);
            camera.ChaseDirection = new Vector3(Vector2.Zero, -1.0f);
            camera.Up = new Vector3(0.0f, 1.0f, 0.0f);
        }
        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Copy current and old gamePadState values for use.
            int playerIndex = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            gamePadState = input.CurrentGamePadStates[playerIndex];

            //Checks if the game pad is connected or not
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

            // The level is packed before pausing, so the pause menu works on current data,
            // including after a controller disconnect.
            if ((input.IsPauseGame(ControllingPlayer)) || (gamePadDisconnected))
            {
                SetTiles();
                ScreenManager.AddScreen(new PauseEditorMenuScreen(this), ControllingPlayer);
            }
            else
            {
                // Thumbstick values are rounded, so the cursor moves one cell per frame only when
                // the stick is pushed past half way.
                tilePosition.X += (int)Math.Round(input.GetLeftThumbStick(playerIndex).X);
                tilePosition.Y += (int)Math.Round(input.GetLeftThumbStick(playerIndex).Y);

                if (input.IsButtonPressed(Buttons.DPadLeft, playerIndex))
                    tilePosition.X--;
                if (input.IsButtonPressed(Buttons.DPadRight, playerIndex))
                    tilePosition.X++;
                if (input.IsButtonPressed(Buttons.DPadDown, playerIndex))
                    tilePosition.Y--;
                if (input.IsButtonPressed(Buttons.DPadUp, playerIndex))
                    tilePosition.Y++;

                cursorPosition = GetTilePosition(tilePosition);
                // The template tile is drawn at the cursor, and its Position is what gets cloned
                // when a tile is placed.
                currentObject.Position = cursorPosition;

                if (input.IsButtonPressed(Buttons.RightShoulder, playerIndex))
                    ChangeTexture(1);

                if (input.IsButtonPressed(Buttons.LeftShoulder, playerIndex))
                    ChangeTexture(-1);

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

                // Edge-triggered: the action fires only on the frame the button goes down.
                if (gamePadState.IsButtonDown(Buttons.A) && gamePadOld.IsButtonUp(Buttons.A))
                    AddCurrentObjectToScene();

                if (gamePadState.IsButtonDown(Buttons.B) && gamePadOld.IsButtonUp(Buttons.B))
                    RemoveObjectFromScene();

                if (gamePadState.IsButtonDown(Buttons.X) && gamePadOld.IsButtonUp(Buttons.X))
                    SelectObject();

                if (gamePadState.IsButtonDown(Buttons.Y) && gamePadOld.IsButtonUp(Buttons.Y))
                    SelectTarget();

                if (input.IsLeftTriggerDown(playerIndex))
                {
                    zoom += 1;
                    zoom = MathHelper.Clamp(zoom, 75, 300);

                    // Truncation adds a step only at full deflection (±1.0). This comes on top of
                    // the rounded move above.
                    tilePosition.X += (int)input.GetLeftThumbStick(playerIndex).X;
                    tilePosition.Y += (int)input.GetLeftThumbStick(playerIndex).Y;
                }

                if (input.IsRightTriggerDown(playerIndex))
                {
                    zoom -= 1;
                    zoom = MathHelper.Clamp(zoom, 75, 300);

                    tilePosition.X += (int)input.GetLeftThumbStick(playerIndex).X;
                    tilePosition.Y += (int)input.GetLeftThumbStick(playerIndex).Y;
                }
            }

            // Stored after all checks so the next frame compares against this one.
            gamePadOld = input.CurrentGamePadStates[playerIndex];
        }

        #region Use keyboard for text
        IAsyncResult keyboardResult;
        bool useKeyboardResult = false;

        /// <summary>
        /// Call once per frame. Returns text only on the frame the guide keyboard finishes, and
        /// null otherwise. Holding B while a request runs throws away its result.
        /// </summary>
        public string GetKeyboardInput(InputState input, string title, string description, string defaultText)
        {
            // Deal with uncompleted keyboard request.
            if (input.IsButtonDown(Buttons.B, (int)ControllingPlayer.Value))
            {
                useKeyboardResult = false;
            }

            // If we don't already have a keyboard request, but can start a new one, do so.
            if ((keyboardResult == null) && (!Guide.IsVisible))
            {
                // A request is started only when none is pending and the guide is not already
                // showing.
                keyboardResult = Guide.BeginShowKeyboardInput(ControllingPlayer.Value, title, description,
                                                              defaultText, null, null);
                useKeyboardResult = true;
            }
            else if ((keyboardResult != null) && (keyboardResult.IsCompleted))
            {
                string result = Guide.EndShowKeyboardInput(keyboardResult);
                keyboardResult = null;

                if (useKeyboardResult)
                    return result;
            }

            return null;
        }

        #endregion

        #endregion

        #region Draw

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            spriteBatch.End();
            
            // SpriteBatch changes render state, so depth testing is turned back on and culling
            // turned off before the 3D tiles are drawn.
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.None;

            currentObject.Draw(camera);

            for (int i = 0; i < sceneObjects.Count; i++)
            {
                sceneObjects[i].Draw(camera);
            }

            spriteBatch.Begin();
            Hud.DrawShadowedString(spriteBatch, Fonts.HudFont, "Position: " + cursorPosition.ToString(), new Vector2(10, 10), Color.White);
            // Id is read as a TypeEnum value to show its name.
            Hud.DrawShadowedCenteredString(spriteBatch, Fonts.HudFont, ((TypeEnum)currentObject.Id).ToString(), new Vector2(640, 500), Color.White);
            spriteBatch.Draw(m_tempTexture, new Rectangle(0, 0, 128, 128), Color.White);
            spriteBatch.End();
            
            // Fades the whole frame while the screen is moving in or out.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
        #endregion

        #region Game Functions
        /// <summary>        
        /// Adds or subtracts from the m_textureNumber to
        /// select a new texture from a list of textureNames
        /// </summary>                        
        /// <param name="num">1 or -1, Add or Subtract from the m_textureNumber</param>                
        private void ChangeTexture(int num)
        {

            m_textureNumber += num; // ADD or SUBTRACT 1 from our index.

            // Wraps from the first texture to the last. num must be ±1 for these two checks to
            // cover every case.
            if (m_textureNumber == -1) // If the index is == -1 set it to the maximum index
            {
                m_textureNumber = m_maxTextureNum;
            }
            if (m_textureNumber > m_maxTextureNum) // if it is max Newindex, set it to 0 (first index)
            {
                m_textureNumber = 0;
            }

            m_tempTexture = ScreenManager.Game.Content.Load<Texture2D>("textures/" + m_textureStrings[m_textureNumber]);

            currentObject.Texture = m_tempTexture;
            currentObject.TextureString = m_textureStrings[m_textureNumber];
        }

        private void SetCurrentObject()
        {
            // Wraps both ways, so stepping left from 0 lands on the last template.
            if (currentIndex < 0)
                currentIndex = templateObjects.Count - 1;
            else if (currentIndex >= templateObjects.Count)
                currentIndex = 0;
            currentObject = templateObjects[currentIndex];
        }

        private void AddCurrentObjectToScene()
        {
            // At most one tile per cell: whatever is under the cursor is removed first.
            RemoveObjectFromScene();
            var newObject = new TileObject();
            newObject.Clone(currentObject);
            // The clone gets its own empty target list so it does not share a list with the
            // template.
            newObject.Target = new List<int>();
            sceneObjects.Add(newObject);
            // UID is set after Add. The list holds the same object, so the stored tile sees it.
            newObject.UID = UIDnum;
            Console.WriteLine("UID: " + UIDnum + " a tile of TYPE: " + ((TypeEnum)newObject.Id).ToString() + " was placed at POSITION: " + newObject.Position);
            UIDnum++;
        }

        private void RemoveObjectFromScene()
        {
            TileObject tile = GetTileAtPosition(cursorPosition);
            if (tile != null)
            {
                sceneObjects.Remove(tile);
            }
        }

        public void RemoveAllObjectsFromScene()
        {
            sceneObjects.Clear();
        }

        private void SelectObject()
        {            
            CurrentTile = GetTileAtPosition(cursorPosition);
            if (CurrentTile != null)
            {
                Console.Write("\n OBJECT: " + CurrentTile.UID + " AT POSITION " + CurrentTile.Position + " SELECTED");
                Console.WriteLine("\nThis OBJECT is of TYPE: " + ((TypeEnum)CurrentTile.Id).ToString());
                if (CurrentTile.Target.Count != 0)
                {
                    foreach (int ID in CurrentTile.Target)
                        Console.Write("\n TARGET ID: " + ID);
                }
            }
        }

        private void SelectTarget()
        {
                if (CurrentTile == null)
                    return;

                // Tiles with Id 21 or 18 take an end position. All others record the UID under the
                // cursor as a target, which is 0 on an empty cell. Duplicates are not checked.
                if (CurrentTile.Id != 21 && CurrentTile.Id != 18)
                {
                    CurrentTile.Target.Add(GetUIDAtPosition(cursorPosition));
                    Console.Write("\n OBJECT: " + CurrentTile.UID + " SET TARGET TO " + GetUIDAtPosition(cursorPosition) );
                }
                else
                {
                    CurrentTile.PositionB = cursorPosition;
                    Console.Write("\n SET SECOND POSITION TO " + CurrentTile.PositionB );
                }
        }

        private void ClearAllFromScene()
        {
            sceneObjects.Clear();
            cursorPosition = new Vector2(0, 0);
        }

        public Vector2 GetTilePosition(Point currPos)
        {
            Vector2 newPos = new Vector2();
            newPos.X = currPos.X * Global.TileSize.X;
            newPos.Y = currPos.Y * Global.TileSize.Y;
            return newPos;
        }

        public TileObject GetTileAtPosition(Vector2 position)
        {
            // Exact float match. It works because every position comes from whole-cell multiples
            // of Global.TileSize.
            foreach (TileObject tile in sceneObjects)
                if (tile.Position == position)
                    return tile;

            return null;
        }

        public int GetTileIdAtPosition(Vector2 position)
        {
            foreach (TileObject tile in sceneObjects)
                if (tile.Position == position)
                    return tile.Id;

            return 0;
        }

        public int GetUIDAtPosition(Vector2 position)
        {
            foreach (TileObject tile in sceneObjects)
                if (tile.Position == position)
                    return tile.UID;

            return 0;
        }
        #endregion

        #region Window functions

        public static void SaveToXML()
        {
            // The file is written under the project's Content/Levels folder, which has to be
            // rebuilt before Load can read it.
            var url = "../../../Content/Levels/" + LevelID + ".xml";

            Data.Id = LevelID;

            var xmlWriteSettings = new XmlWriterSettings();

            xmlWriteSettings.Indent = true;

            using (var xmlWrite = XmlWriter.Create(url, xmlWriteSettings))
            {
            }

            Console.WriteLine("\nSaved the level! Don't forget to rebuild and include the xml!!!");
        }

        public void SetTiles()
        {
            // Bounds start at 0, so the packed area always includes the origin. For example, tiles
            // only at x = 2..4 cells still give width 5.
            float higestY = 0;
            float highestX = 0, lowestX = 0;
            float lowestY = 0;

            // find starting position and level size
            foreach (TileObject tile in sceneObjects)
            {
                if (tile.Position.X < lowestX)
                {
                    lowestX = tile.Position.X;
                }
                if (tile.Position.X > highestX)
                {
                    highestX = tile.Position.X;
                }
                if (tile.Position.Y < lowestY)
                {
                    lowestY = tile.Position.Y;
                }
                if (tile.Position.Y > higestY)
                {
                    higestY = tile.Position.Y;
                }
                if (tile.Id == 3)
                {
                    OK = true;
                }
            }

            // get the total number of tiles when the level is rebuilt
            int width = (int)((highestX - lowestX) / Global.TileSize.X) + 1;

            int height = (int)((higestY - lowestY) / Global.TileSize.Y) + 1;

            int total = width * height;

            // Each rebuild replaces the array, so removed tiles drop out.
            Data.Tiles = new GalvaNiaLibrary.TileProps[total];

            // make sure level can hold all tiles
            for (int i = 0; i < Data.Tiles.Length; i++)
            {
                Data.Tiles[i] = new GalvaNiaLibrary.TileProps();
            }

            // put tiles in array seperated by lines
            int placement = 0;
            int j;

            // Rows run from the top (highest Y) down and columns left to right, the same order
            // Load reads.
            var GetPosition = new Vector2(lowestX, higestY);

            for (int i = 0; i < height; i++)
            {
                GetPosition.X = lowestX;
                for (j = 0; j < width; j++)
                {
                    var tempTile = new TileObject();
                    // Empty cells clone a null tile; the code relies on Clone turning that into an
                    // Id 0 tile, which Load skips.
                    tempTile.Clone(GetTileAtPosition(GetPosition));

                    Data.Tiles[placement].Type = tempTile.Id;

                    Data.Tiles[placement].UID = tempTile.UID;

                    // The target list is shared by reference with the clone, not copied.
                    Data.Tiles[placement].Target = tempTile.Target;

                    Data.Tiles[placement].StartPosition = new Vector3(tempTile.Position, 0);

                    Data.Tiles[placement].EndPosition = new Vector3(tempTile.PositionB, 0);

                    Data.Tiles[placement].TextureString = tempTile.TextureString;

                    GetPosition.X += Global.TileSize.X;
                    placement++;
                }
                GetPosition.Y -= Global.TileSize.Y;
            }

            // Stored as (height, width), not (X, Y). Load depends on this order.
            Data.TileSize = new Point(height, width);
        }

        // set up level to use appropriate tile
        private TileObject GetTile(int id)
        {
            // The first template with a matching Id wins. Returns null when none matches.
            foreach (TileObject tile in templateObjects)
                if (tile.Id == id)
                    return tile;

            return null;
        }

        #endregion
    }
}

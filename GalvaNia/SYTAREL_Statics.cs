using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;

namespace GalvaNia
{
    /// <summary>
    /// Static state shared by every screen: which pad is player one, the storage device lookup, and
    /// the save data loaded from it.
    /// </summary>
    class SYTAREL_Statics
    {
        //Cross platform
        public static PlayerIndex playerOne = PlayerIndex.One;
        public static bool playerOneSelected = false;
        public static bool cantbuy = false; //built for the demo

        public static int playerIndex = 0;
        public static bool gameLoaded = false;

        public static GooglySave googlySave = new GooglySave();

        #region Device Methods

        //Gets a storage device for saving and loading
        public static StorageDevice device;
        public static IAsyncResult result;
        public static bool deviceInitialised = false;
        #endregion

        /// <summary>
        /// This is the player pressing A or start; every connected pad is checked
        /// </summary>
        public static void GetPlayerOne()
        {
            // All four pads are checked with no early exit, so if several press A or Start on the
            // same frame the highest-numbered one becomes player one.
            for (PlayerIndex p = PlayerIndex.One; p <= PlayerIndex.Four; p++)
            {
                GamePadState padState = GamePad.GetState(p);


                if (padState.IsButtonDown(Buttons.A) || GamePad.GetState(p).IsButtonDown(Buttons.Start))
                {
                    playerOne = p; //accepts the player who pressed
                    playerOneSelected = true; //if this is true then btn presses during the menu are n/a for non selected users
                    //set player index
                    switch (p)
                    {
                        case PlayerIndex.One:
                            playerIndex = 0;
                            break;
                        case PlayerIndex.Two:
                            playerIndex = 1;
                            break;
                        case PlayerIndex.Three:
                            playerIndex = 2;
                            break;
                        case PlayerIndex.Four:
                            playerIndex = 3;
                            break;
                        default:
                            playerIndex = 0; //default
                            break;

                    }
                }

            }
        }
        /// <summary>
        /// Returns true only once a device is held. Until then it starts the selector at most once,
        /// because deviceInitialised is never reset here, and returns false, so callers keep
        /// polling and then call InitLoad.
        /// </summary>
        public static bool InitDevice()
        {
            if (device != null)
                return true;



            // The selector is only requested while the Guide is closed, so a call made while it is
            // open just returns false and can try again later.
            if (!Guide.IsVisible && !deviceInitialised)
            {
                // Start an async lookup of the storage device
                try
                {
                    //deviceInitialised is set because it seems the game keeps calling InitDevice() when it shouldn't
                    result = Guide.BeginShowStorageDeviceSelector(playerOne, null, null);
                    // Set only after the call returns, so a throw leaves the lookup free to be
                    // retried on a later call.
                    deviceInitialised = true;
                }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Meant to be polled. It does nothing until the selector has completed, then takes the
        /// device and loads once. If no lookup was started, result is null, the exception is
        /// swallowed and gameLoaded stays false.
        /// </summary>
        public static void InitLoad()
        {
            if (!gameLoaded)
            {
                try
                {
                    // If our storage device re-lookup was successful
                    if (result.IsCompleted)
                    {
                        // Runs before DoLoadGame, so when no save file exists googlySave keeps
                        // whatever Initialise set up.
                        googlySave.Initialise();
                        // Get a hold of the storage device

                        device = Guide.EndShowStorageDeviceSelector(result);

                        DoLoadGame();
                        // Set even when no file was found, because DoLoadGame returns quietly in
                        // that case.
                        gameLoaded = true;
                    }

                }
                catch { }
            }
        }

        /// <summary>
        /// This loads the game data
        /// </summary>
        public static void DoLoadGame()
        {
            try
            {
                if (device != null && device.IsConnected && result.IsCompleted)
                {
                    // The container name "Googly" and the file name here must match the ones in
                    // DoSaveGame, or saves and loads miss each other.
                    string fileName = "GooglySave";

                    //Open the actual storage item (named Googly)
                    using StorageContainer container = device.OpenContainer("Googly");

                    // Get the path of the save game that we are working on
                    string filePath = Path.Combine(container.Path, fileName);

                    // Check to see whether the save exists
                    if (!File.Exists(filePath))
                    {
                        // If not, we don't need to continue
                        return;
                    }

                    // Open the file
                    // using closes it also when a damaged file makes Deserialize throw; left open,
                    // its lock would make the next DoSaveGame fail.
                    using FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read);

                    // Read the data from the file
                    XmlSerializer serializer = new XmlSerializer(typeof(GooglySave));

                    // This replaces the whole googlySave object, so anything holding the old
                    // instance will not see the loaded values.
                    googlySave = (GooglySave)serializer.Deserialize(fileStream);

                    // Close the file
                    fileStream.Close();

                    // Dispose the container, to commit changes
                    container.Dispose();
                }


            }
            catch (Exception e)
            {
                //hmm nothing to load so draw nothing
            }
        }


        /// <summary>
        /// This saves the game data
        /// </summary>
        public static void DoSaveGame()
        {
            try
            {
                // Without a connected device nothing is written, and every exception is swallowed,
                // so callers cannot tell whether the save happened.
                if (device != null && device.IsConnected && result.IsCompleted)
                {
                    string fileName = "GooglySave";

                    //Open the actual storage item (named Googly)
                    using StorageContainer container = device.OpenContainer("Googly");

                    // Get the path of the save game that we are working on
                    string filePath = Path.Combine(container.Path, fileName);


                    // Open the file; using closes it also when writing throws.
                    using FileStream fileStream = File.Open(filePath, FileMode.Create);

                    // Write the data to the file
                    XmlSerializer serializer = new XmlSerializer(typeof(GooglySave));

                    // FileMode.Create truncates any existing file, so a shorter document leaves no
                    // old bytes at the end.
                    serializer.Serialize(fileStream, googlySave);

                    // Close the file
                    fileStream.Close();

                    // Dispose the container, to commit changes
                    container.Dispose();
                }


            }
            catch (Exception e)
            {
                //nothing could be saved
            }
        }

    }
}

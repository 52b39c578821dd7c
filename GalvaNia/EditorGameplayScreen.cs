using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace GalvaNia
{
    /// <summary>
    /// Plays the level held by EditorScreen.Data instead of loading a level file. The base screen
    /// then sets up its title, clouds and help around that level.
    /// </summary>
    internal class EditorGameplayScreen : GameplayScreen
    {
        public override void LoadContent()
        {
            // Blocks the calling thread for one second before the level is built.
            System.Threading.Thread.Sleep(1000);

            ScreenManager.Game.ResetElapsedTime();

            // Create the Level class to manage the gameplay aspects
            level = new Level(ScreenManager, EditorScreen.Data);
            base.LoadContent();

            // Load the background
            background = AssetManager.GetTexture("background");
        }

        // This handles the user input from the keyboard as well as all controllers we are connected to
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // determine if any controllers are disconnected that we were once using
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            // Allow the user to pause the game by pressing the pause button on the controller or the "Esc" key on the keyboard
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                // Pausing opens the editor pause menu instead of the regular pause screen.
                ScreenManager.AddScreen(new PauseEditorGameMenuScreen(), ControllingPlayer);
            }
            else // otherwise pass off to the level to handle get the player's input
            {
                level.HandleInput(input);
            }
        }
    }
}

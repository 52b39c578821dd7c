#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public partial class InputState
    {
        #region Fields

        /// <summary>
        /// Every per-player array holds one slot per PlayerIndex, indexed 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        public readonly bool[] GamePadWasConnected;

        #endregion
        #region Initialization

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }


        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // Previous states must be copied before reading new ones, or every pressed check would
            // compare a state with itself.
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Keep track of whether a gamepad has ever been
                // connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// Checks whether a button was newly pressed.
        /// If controllingPlayer is null, each player index is checked in turn.
        /// The player whose input was read is written into the playerIndex
        /// out parameter.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Any non-null value reads only SYTAREL_Statics.playerOne, not the requested player, and
            // writes that index to playerIndex.
            if (controllingPlayer.HasValue)
            {
                // Read input from the active player.
                playerIndex = SYTAREL_Statics.playerOne;
                int i = (int)playerIndex;
                return CurrentGamePadStates[i].IsButtonDown(button) &&
                    LastGamePadStates[i].IsButtonUp(button);
            }
            else
            {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a valid
        /// input action is detected, it is written into the playerIndex out parameter,
        /// which is how calling code can determine which player triggered it.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Menu queries ignore controllingPlayer and always read SYTAREL_Statics.playerOne.
            return IsNewButtonPress(Buttons.A, SYTAREL_Statics.playerOne, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, SYTAREL_Statics.playerOne, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a valid
        /// input action is detected, it is written into the playerIndex out parameter,
        /// which is how calling code can determine which player triggered it.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.B, SYTAREL_Statics.playerOne, out playerIndex);
        }


        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.DPadUp, SYTAREL_Statics.playerOne, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, SYTAREL_Statics.playerOne, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu next" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            // Right and left check held state rather than new presses, so they report true on
            // every frame the button is down.
            return IsButtonDown(Buttons.DPadRight, SYTAREL_Statics.playerIndex) || IsButtonDown(Buttons.LeftThumbstickRight, SYTAREL_Statics.playerIndex);
        }

        /// <summary>
        /// Checks for a "menu previous" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            return IsButtonDown(Buttons.DPadLeft, SYTAREL_Statics.playerIndex) || IsButtonDown(Buttons.LeftThumbstickLeft, SYTAREL_Statics.playerIndex);
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.DPadDown, SYTAREL_Statics.playerOne, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, SYTAREL_Statics.playerOne, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.Start, SYTAREL_Statics.playerOne, out playerIndex);
        }

        /// <summary>
        /// Edge check: true only on the first frame the button is down; callers must pass an index
        /// from 0 to 3.
        /// </summary>
        public bool IsButtonPressed(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonDown(button)
                && LastGamePadStates[i].IsButtonUp(button);
        }

        /// <summary>
        /// Keyboard queries read the keyboard of player index i, the first one when i is left out.
        /// </summary>
        public bool IsKeyPressed(Keys key, int i = 0)
        {
            return CurrentKeyboardStates[i].IsKeyDown(key)
                && LastKeyboardStates[i].IsKeyUp(key);
        }

        public bool IsKeyDown(Keys key, int i = 0)
        {
            return CurrentKeyboardStates[i].IsKeyDown(key);
        }

        public bool IsButtonDown(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonDown(button);
        }

        public bool IsButtonUp(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonUp(button);
        }

        public float GetLeftTrigger(int i)
        {
            return CurrentGamePadStates[i].Triggers.Left;
        }

        public float GetRightTrigger(int i)
        {
            return CurrentGamePadStates[i].Triggers.Right;
        }

        public Vector2 GetLeftThumbStick(int i)
        {
            return CurrentGamePadStates[i].ThumbSticks.Left;
        }

        public Vector2 GetRightThumbStick(int i)
        {
            return CurrentGamePadStates[i].ThumbSticks.Right;
        }

        /// <summary>
        /// Any trigger value above zero counts as down, with no dead zone.
        /// </summary>
        public bool IsLeftTriggerDown(int i)
        {
            return CurrentGamePadStates[i].Triggers.Left > 0;
        }

        public bool IsRightTriggerDown(int i)
        {
            return CurrentGamePadStates[i].Triggers.Right > 0;
        }

        /// <summary>
        /// True only when the trigger leaves exactly zero; a trigger that never settles back to
        /// zero will not register again.
        /// </summary>
        public bool IsLeftTriggerPressed(int i)
        {
            if (CurrentGamePadStates[i].Triggers.Left > 0)
                return LastGamePadStates[i].Triggers.Left == 0;

            return false;
        }

        public bool IsRightTriggerPressed(int i)
        {
            if (CurrentGamePadStates[i].Triggers.Right > 0)
                return LastGamePadStates[i].Triggers.Right == 0;

            return false;
        }

        /// <summary>
        /// Stick checks fire only on leaving exact zero on that axis, so they rely on the pad's
        /// dead zone returning 0 at rest.
        /// </summary>
        public bool IsLeftStickLeft(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.X < 0)
                return LastGamePadStates[i].ThumbSticks.Left.X == 0;

            return false;
        }

        public bool IsLeftStickRight(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.X > 0)
                return LastGamePadStates[i].ThumbSticks.Left.X == 0;

            return false;
        }

        /// <summary>
        /// In XNA positive Y is stick up; the right stick checks follow the same rule.
        /// </summary>
        public bool IsLeftStickUp(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.Y > 0)
                return LastGamePadStates[i].ThumbSticks.Left.Y == 0;

            return false;
        }

        public bool IsLeftStickDown(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.Y < 0)
                return LastGamePadStates[i].ThumbSticks.Left.Y == 0;

            return false;
        }

        public bool IsRightStickLeft(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.X < 0)
                return LastGamePadStates[i].ThumbSticks.Right.X == 0;

            return false;
        }

        public bool IsRightStickRight(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.X > 0)
                return LastGamePadStates[i].ThumbSticks.Right.X == 0;

            return false;
        }

        public bool IsRightStickUp(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.Y > 0)
                return LastGamePadStates[i].ThumbSticks.Right.Y == 0;

            return false;
        }

        public bool IsRightStickDown(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.Y < 0)
                return LastGamePadStates[i].ThumbSticks.Right.Y == 0;

            return false;
        }

        #endregion
    }
}

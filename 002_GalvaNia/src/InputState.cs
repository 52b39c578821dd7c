using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Holds current and previous keyboard and gamepad states for four players, so a new press
    /// means down this frame and up last frame.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Arrays are indexed by PlayerIndex cast to int, so valid indexes are 0 to 3.
        /// </summary>
        public const int MaxInputs = 4;
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;
        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;
        public readonly bool[] GamePadWasConnected;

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
            for (int i = 0; i < MaxInputs; i++)
            {
                // Previous state must be saved before reading the new one, otherwise every press
                // test compares a state with itself.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Sticky flag: set once a pad is seen connected, never cleared here.
                if (CurrentGamePadStates[i].IsConnected)
                {
                    GamePadWasConnected[i] = true;
                }
            }
        }

        /// <summary>
        /// Checks whether a key was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            // With no player given, players one to four are tried in order and playerIndex reports
            // the first that pressed; if none did, it is left as Four.
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }
            else
            {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// Same player rules as IsNewKeyPress, but for gamepad buttons.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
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
        /// Space, Enter, A or Start. Escape appears in both cancel and pause, so one press can
        /// satisfy both.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter specifies which player to read
        /// input for. If this is null, it will accept input from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Integer-index variants do no range check; i outside 0 to 3 throws.
        /// </summary>
        public bool IsButtonPressed(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button);
        }

        public bool IsButtonDown(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonDown(button);
        }

        public bool IsButtonUp(Buttons button, int i)
        {
            return CurrentGamePadStates[i].IsButtonUp(button);
        }

        /// <summary>
        /// Trigger values run from 0 to 1; any value above 0 counts as down.
        /// </summary>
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

        public bool IsLeftTriggerDown(int i)
        {
            return CurrentGamePadStates[i].Triggers.Left > 0;
        }

        public bool IsRightTriggerDown(int i)
        {
            return CurrentGamePadStates[i].Triggers.Right > 0;
        }

        /// <summary>
        /// A press counts only when the trigger was exactly 0 last frame, so a trigger held partway
        /// never reports a new press.
        /// </summary>
        public bool IsLeftTriggerPressed(int i)
        {
            if (CurrentGamePadStates[i].Triggers.Left > 0)
            {
                return LastGamePadStates[i].Triggers.Left == 0;
            }
            return false;
        }

        public bool IsRightTriggerPressed(int i)
        {
            if (CurrentGamePadStates[i].Triggers.Right > 0)
            {
                return LastGamePadStates[i].Triggers.Right == 0;
            }
            return false;
        }

        /// <summary>
        /// Stick edge tests need last frame's axis at exactly 0; moving from one nonzero value to
        /// another is not a new push.
        /// </summary>
        public bool IsLeftStickLeft(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.X < 0)
            {
                return LastGamePadStates[i].ThumbSticks.Left.X == 0;
            }
            return false;
        }

        public bool IsLeftStickRight(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.X > 0)
            {
                return LastGamePadStates[i].ThumbSticks.Left.X == 0;
            }
            return false;
        }

        /// <summary>
        /// Up is tested as negative Y and down as positive Y, the reverse of the stick's raw sign.
        /// </summary>
        public bool IsLeftStickUp(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.Y < 0)
            {
                return LastGamePadStates[i].ThumbSticks.Left.Y == 0;
            }
            return false;
        }

        public bool IsLeftStickDown(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Left.Y > 0)
            {
                return LastGamePadStates[i].ThumbSticks.Left.Y == 0;
            }
            return false;
        }

        public bool IsRightStickLeft(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.X < 0)
            {
                return LastGamePadStates[i].ThumbSticks.Right.X == 0;
            }
            return false;
        }

        public bool IsRightStickRight(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.X > 0)
            {
                return LastGamePadStates[i].ThumbSticks.Right.X == 0;
            }
            return false;
        }

        public bool IsRightStickUp(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.Y < 0)
            {
                return LastGamePadStates[i].ThumbSticks.Right.Y == 0;
            }
            return false;
        }

        public bool IsRightStickDown(int i)
        {
            if (CurrentGamePadStates[i].ThumbSticks.Right.Y > 0)
            {
                return LastGamePadStates[i].ThumbSticks.Right.Y == 0;
            }
            return false;
        }
    }
}

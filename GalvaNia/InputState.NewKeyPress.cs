using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Holds current and previous keyboard and gamepad states for four players, so a new press
    /// means down this frame and up last frame.
    /// </summary>
    public partial class InputState
    {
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
    }
}

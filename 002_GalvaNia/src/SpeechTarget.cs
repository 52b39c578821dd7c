using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// Where a speech bubble is placed: a fixed spot, or following a character.
    /// </summary>
    public enum SpeechTarget
    {
        Stationary,
        Follow, //To player
        FollowBig, //To big splitter
        FollowLeft, //To left splitter
        FollowRight //To right splitter
    }
}

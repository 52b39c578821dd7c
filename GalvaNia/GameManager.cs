/*
 * Shared enumerations for camera modes, where speech text is placed and when it is shown, and the
 * technique used to draw instanced models. The explicit values fix each member's underlying
 * number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GalvaNia;
namespace GalvaNia
{
    public enum CameraType
    {
        Player = 0,
        PlayerZoom = 1,
        Still = 2,
        SplitterLeft = 3,
        SplitterRight = 4,
        LastPosition = 5,
        All = 6
    }

    public enum SpeechTarget
    {
        Stationary = 0,
        Follow = 1,
        FollowBig = 2,
        FollowLeft = 3,
        FollowRight = 4
    }

    public enum SpeechRenderingCondition
    {
        None = 0,
        AtStart = 1,
        MovedPast = 2,
        AtGoal = 3
    }

    /// <summary>
    /// Members without explicit values are numbered 0, 1 and 2 in order.
    /// </summary>
    public enum InstancingTechnique { VFetchInstancing, NoInstancing, NoInstancingOrStateBatching };
}

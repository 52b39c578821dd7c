using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GalvaNia
{
    /// <summary>
    /// When a speech bubble is shown during a level.
    /// </summary>
    public enum SpeechRenderingCondition
    {
        None,
        AtStart,
        MovedPast,
        AtGoal
    }
}

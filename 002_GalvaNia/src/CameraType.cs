using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// What the camera frames or follows.
    /// </summary>
    public enum CameraType
    {
        Player,
        PlayerZoom,
        Still,
        SplitterLeft,
        SplitterRight,

        LastPosition,
        All
    }

}

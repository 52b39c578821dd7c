using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// AABB tile kinds share numbers 4 to 17 with TypeEnum and must stay equal for casts between
    /// them.
    /// </summary>
    public enum TileCollision
    {
        #region All things that are AABB
        /// <summary>
        /// A passable tile is one which does not hinder player motion at all.
        /// </summary>
        Passable = 0,

        /// <summary>
        /// An impassable tile is one which does not allow the player to move through
        /// it at all. It is completely solid.
        /// </summary>
        Impassable = 1,

        /// <summary>
        /// A platform tile is one which behaves like a passable tile except when the
        /// player is above it. A player can jump up through a platform as well as move
        /// past it to the left and right, but can not fall down through the top of it.
        /// </summary>
        Platform = 2,

        Player = 3,

        Boulder = 4,

        Toggle = 5,

        Spring = 6,

        DisappearingPlatform = 7,

        FallingPlatform = 8,

        Lava = 9,

        Goal = 10,

        Cannon = 11,

        AirLift = 12,

        Bomb = 13,

        BombMaker = 14,

        Basket = 15,

        Windmill = 16,

        Coin = 17,

        /// <summary>
        /// Checkpoint skips 18 and 19, which TypeEnum uses for gate and hold switch.
        /// </summary>
        Checkpoint = 20,

        #endregion

        /// <summary>
        /// Kept well apart from the AABB range, as moving platforms are handled outside it.
        /// </summary>
        MovingPlatform = 50
    }
}

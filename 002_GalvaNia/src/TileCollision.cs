using Microsoft.Xna.Framework;

namespace GalvaNia
{
	/// <summary>
	/// Controls the collision detection and response behavior of a tile.
	/// </summary>
	public enum TileCollision
	{
		/// <summary>
		/// A passable tile is one which does not hinder player motion at all.
		/// </summary>
        Passable    = 0,       
        
		/// <summary>
		/// An impassable tile is one which does not allow the player to move through
		/// it at all. It is completely solid.
		/// </summary>
        Impassable   = 1,

		/// <summary>
		/// A platform tile is one which behaves like a passable tile except when the
		/// player is above it. A player can jump up through a platform as well as move
		/// past it to the left and right, but can not fall down through the top of it.
		/// </summary>
        Platform    = 2,

        /// <summary>
        /// Start location
        /// </summary>
        Player     =  3,

        /// <summary>
        /// A tile that "won't budge"
        /// </summary>
        Boulder    = 4,

        /// <summary>
        /// Switch a temporary platform go away
        /// </summary>
        Toggle     = 5,

        /// <summary>
        /// Big spring platform
        /// </summary>
        Spring     = 6,

        /// <summary>
        /// Disappearing platform
        /// </summary>
        DisappearingPlatform = 7,

        /// <summary>
        /// Falling platform
        /// </summary>
        FallingPlatform = 8,

        /// <summary>
        /// Lava tile
        /// </summary>
        Lava        = 9,

        /// <summary>
        /// End of level checkpoint
        /// </summary>
        Goal        = 10,

        /// <summary>
        /// Shoots a big golf ball splitter thrower
        /// </summary>
        Cannon      = 11,

        /// <summary>
        /// Arbitrarily goes up or down
        /// </summary>
        AirLift     = 12,

        /// <summary>
        /// Nasty dude
        /// </summary>
        Bomb        = 13,

        /// <summary>
        /// Bomb emitter
        /// </summary>
        BombMaker   = 14,

        /// <summary>
        /// Get in the fan and it will take you up
        /// </summary>
        Basket      = 15,

        /// <summary>
        /// Goes around - some do things too
        /// </summary>
        Windmill    = 16,

        /// <summary>
        /// Get it, get it, get it
        /// </summary>
        Coin        = 17,

        /// <summary>
        /// Checkpoint
        /// </summary>
        Checkpoint  = 20,

        /// <summary>
        /// Moving platform
        /// </summary>
        MovingPlatform = 50

    }

}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// This class is responsible for keeping track of the splitters for this player.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// The live level. CreatePlayer replaces it, and Split, Rejoin and HandleInput read it.
        /// </summary>
        private Level level;										// A reference to the current game level

        private Splitter splitter1;									// The first splitter of the pair
        private Splitter splitter2;									// The second splitter of the pair

        public Splitter Splitter1
        {
            get { return splitter1; }
        }

        public Splitter Splitter2
        {
            get { return splitter2; }
        }

        private bool isSplit;										// Whether or not this player is equipped with two splitters
        public bool IsSplit
        {
            get { return isSplit; }
            set { isSplit = value; }
        }

        private Vector3 startPosition = Vector3.Zero;				// The global starting point of the player
        public Vector3 StartPosition
        {
            get { return startPosition; }
            set
            {																		// Set the player's starting point.
                // Copies each component into the existing field. A checkpoint sets this value, and
                // Reset then respawns both splitters here.
                startPosition.X = value.X;
                startPosition.Y = value.Y;
                startPosition.Z = value.Z;
            }
        }
        private PlayerIndex playerIndex = SYTAREL_Statics.playerOne;					// Which player is this (used for input)?

        public int ControllerIndex
        {
            get { return (int)playerIndex; }										// A shortcut to get the player index as an integer
        }

        public Vector2 DistanceBetweenSplitters
        {
            get
            {		// Gets distance between two splitters (used for HUD);
                // Gives the distance on each axis separately, always positive. For example,
                // splitters at (2,5) and (6,1) give (4,4).
                return new Vector2(Math.Abs(Splitter1.Position2D.X - Splitter2.Position2D.X), Math.Abs(Splitter1.Position2D.Y - Splitter2.Position2D.Y));
            }
        }

        public Vector2 CenterBetweenSplitters
        {
            get
            {		// Gets the center point between the two splitters (used for HUD);
                // The midpoint of the two splitters. For example, (2,5) and (6,1) give (4,3).
                return new Vector2((Splitter1.Position2D.X + Splitter2.Position2D.X) / 2, (Splitter1.Position2D.Y + Splitter2.Position2D.Y) / 2);
            }
        }

        /// <summary>
        /// Zero, so the cooldown below ends on the first update after a split or a rejoin.
        /// </summary>
        private TimeSpan SplitTime = TimeSpan.Zero;						// How recently the player split
        private TimeSpan timeTillSplit = TimeSpan.Zero;					// Time from 0-SplitTime, used such that players can't split too often
        private bool canSplit = true;												// Can the player split?

        public int CoinsCollected							// How many coins has the player collected?
        {
            get;
            set;
        }

        public bool HasFinished								// A shortut to see if the player has finished (if she's reached the goal)
        {
            get
            {
                // Both halves must reach the goal. While the player is joined, splitter2 still has
                // to be flagged as having reached it.
                return splitter1.ReachedGoal && splitter2.ReachedGoal;
            }
        }


        #region Constructors
        /// <summary>
        /// Default constructor for the player class.
        /// </summary>
        public Player()
        {
        }

        /// <summary>
        /// Constructor for the player class.
        /// </summary>
        /// <param name="level">A reference to the live level.</param>
        public Player(Level level)
        {
            this.level = level;
        }


        #endregion


        #region Updates/ handle inputs
        /// <summary>
        /// This method loads up the player's splitters. Call this after players are switched.
        /// </summary>
        public void CreatePlayer(Level level, PlayerIndex playerIndex, Vector3 position)
        {
            this.level = level;
            this.playerIndex = playerIndex;
            this.startPosition = position;

            CreateSplitters();
        }

        /// <summary>
        /// Both splitters start at the same point. Splitter2 stays inactive until the first split.
        /// </summary>
        public void CreateSplitters()
        {
            splitter1 = new Splitter(level, "SphereHighPoly", startPosition, false, true, 0);
            splitter2 = new Splitter(level, "SphereHighPoly", startPosition, false, false, 1);

            splitter1.Tile = TileCollision.Player;
            splitter2.Tile = TileCollision.Player;
            splitter1.DrawColour = Color.OrangeRed;
            splitter2.DrawColour = Color.Red;
        }

        /// <summary>
        /// Updates the player.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!canSplit)								// If the player can't split, count down the timer
            {
                timeTillSplit += gameTime.ElapsedGameTime;

                // Compares only the whole-seconds component, not the total. With SplitTime at
                // zero, this is true on the next update.
                if (timeTillSplit.Seconds >= SplitTime.Seconds)
                {
                    timeTillSplit = TimeSpan.Zero;
                    canSplit = true;
                }
            }

            // While split, splitter2 is forced active and collidable on every frame, whatever set
            // it otherwise.
            if (isSplit)
            {
                splitter1.DrawColour = Color.Blue;
                splitter2.DrawColour = Color.Red;
                splitter2.IsActive = true;
                splitter2.Geom.CollisionResponseEnabled = true;
                Splitter2.Geom.CollisionEnabled = true;
            }

            // A joined splitter2 hangs motionless with no gravity, so it cannot drift away from
            // splitter1 before the next split.
            if (!splitter2.IsActive)
            {
                splitter1.DrawColour = Color.Purple;
                splitter2.Body.IgnoreGravity = true;
                splitter2.Geom.CollisionResponseEnabled = false;
                splitter2.Body.LinearVelocity = Vector2.Zero;
            }
            else
            {
                splitter2.Body.IgnoreGravity = false;
                splitter2.Geom.CollisionResponseEnabled = true;
            }
        }

        /// <summary>
        /// Checks if either splitter is off screen. (No longer used)
        /// </summary>
        /// <param name="bounds">The bounds to check to make sure the player is in.</param>
        /// <returns>Yes if out of bounds.</returns>
        public bool IsOutOfBounds(Rectangle bounds)
        {
            if (!splitter1.IsWithinBounds(bounds) || !splitter2.IsWithinBounds(bounds))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <param name="input">The input state to check for button/key down events.</param>
        public void HandleInput(InputState input)
        {
            if (isSplit)										// If we've split, handle the inputs for each splitter seperately
            {
                splitter1.HandleInputLeft(input);
                splitter2.HandleInputRight(input);

                // Rejoin is checked only while split, so the same button cannot immediately undo a
                // split in the same branch. The keyboard always reads index 0.
                if (input.IsButtonDown(Buttons.A, ControllerIndex) || input.IsKeyPressed(Keys.Enter, 0))
                {												// You got the rejoin command.
                    Rejoin();
                }
            }
            else												// If we're not split, commands go to the 1st splitter
            {
                splitter1.HandleInput(input);

                // Forced splitting is available only from level id 8 onward.
                if (level.Data.Id > 7)
                {			// At this level, you can force split/ rejoin.
                    // Triggers when the left stick is pushed left and the right stick is pushed
                    // right at the same time. A and Right are the keyboard equivalent.
                    if ((input.GetLeftThumbStick(ControllerIndex).X < -.5f && input.GetRightThumbStick(ControllerIndex).X > .5f) || (input.IsKeyDown(Keys.A, 0) && input.IsKeyDown(Keys.Right, 0)))
                    {
                        Split();
                    }
                }
            }
        }


        #endregion


        #region Helper functions
        /// <summary>
        /// Split this player.
        /// </summary>
        public void Split()
        {
            if (Splitter1.ReachedGoal)					// Don't allow splits when the player has reached the goal
            {
                return;
            }

            // Both splitters must be controllable, not only splitter1.
            if (!Splitter1.CanControl || !Splitter2.CanControl)
            {											// Don't split if player can't move (causes problems)
                return;
            }

            if (canSplit)								// Provided the player can split (based on the timer to prevent insanely quick splits)
            {
                if (!isSplit)							// Provided the player isn't split already
                {
                    Sound.Play("pop");

                    isSplit = true;
                    splitter1.IsSmall = true;
                    splitter2.IsSmall = true;
                    // Starts the cooldown in Update, so a rejoin is refused until the cooldown has
                    // passed.
                    canSplit = false;

                    // Moves splitter1 one radius left, then places splitter2 one radius right of
                    // that new spot. Splitter2 therefore lands on the old centre. For example,
                    // X=10 with radius 1 gives 9 and 10.
                    splitter1.Position = new Vector3(splitter1.Position.X - splitter1.Radius, splitter1.Position.Y, splitter1.Position.Z);
                    splitter2.Position = new Vector3(splitter1.Position.X + splitter1.Radius, splitter1.Position.Y, splitter1.Position.Z);
                    splitter2.World = Splitter1.World;

                    // Runs after the positions are set, so each half splits at its final spot.
                    splitter2.Split(splitter2.Position2D);
                    splitter1.Split(splitter1.Position2D);

                    splitter2.IsActive = true;
                }
            }
        }


        /// <summary>
        /// Rejoin both splitters.
        /// </summary>
        /// <remarks>
        /// If can't rejoin, checks for covering up spikes/ gaps in floor/ walls sticking into splitters. If
        /// there are any, puts up a "Can't Merge" notification (works in unison with particlemanager for this).
        /// </remarks>
        public void Rejoin()
        {
            // Rejoin obeys the same cooldown as Split.
            if (canSplit)
            {
                if (isSplit)
                {
                    // If splitter1 is colliding with splitter2.
                    if (splitter1.IsColliding(splitter2.Geom))
                    {
                        // Checks for spikes/ stuff sticking into the splitters preventing rejoining
                        if ((!splitter1.IsEncroachedFromLeftRight() && !splitter1.IsEncroachedFromUpDown())
                         && (!splitter2.IsEncroachedFromUpDown() && !splitter2.IsEncroachedFromLeftRight())
                         || (splitter1.ReachedGoal))
                        {
                            Sound.Play("pop");

                            isSplit = false;
                            // A rejoin also starts the cooldown, which blocks an instant re-split.
                            canSplit = false;

                            splitter1.ResetSize();
                            splitter1.IsSmall = false;
                            splitter2.IsSmall = false;
                            // Makes splitter2 inactive, so Update freezes it from now on.
                            splitter2.IsActive = false;
                        }
                        else	// Display can't merge message
                        {
                            level.CantMerge = true;//Start the floating message
                            // Keeps the message on screen for this long so it cannot be skipped at
                            // once.
                            level.Notificationtime = 3000;//This time is to prevent skipping through
                        }
                    }
                }
            }
        }



        #endregion


        #region Resets
        /// <summary>
        /// Resets the player.
        /// </summary>
        public void Reset()
        {
            this.timeTillSplit = TimeSpan.Zero;
            this.isSplit = false;
            this.canSplit = true;

            // Uses startPosition, which a reached checkpoint may have moved.
            this.Splitter1.StartPosition = new Vector2(this.startPosition.X, this.startPosition.Y);
            this.Splitter1.SetPosition(Splitter1.StartPosition);

            this.Splitter1.ResetSize();									// Set splitter size to default
            // Must follow splitter1's move, because it copies splitter1's new position.
            this.Splitter2.SetPosition(Splitter1.Position2D);			// Move splitter2 to same position as splitter1

            this.Splitter2.IsActive = false;							// Make splitter2's geom inactive

            this.Splitter1.ReachedGoal = false;
            this.Splitter2.ReachedGoal = false;

            this.Splitter1.CanControl = true;
            this.Splitter2.CanControl = true;
        }
        #endregion
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace GalvaNia
{
	public class Player
	{
		//private members
		#region Private
		private Level level;
		private Splitter splitter1;
		private Splitter splitter2;

		private bool isSplit;
		private Vector3 startPosition = Vector3.Zero;

		private PlayerIndex playerIndex;

		/// <summary>
		/// This is the cooldown between splits and rejoins. Both Split and Rejoin clear canSplit,
		/// and Update sets it again once SplitTime has passed.
		/// </summary>
		TimeSpan SplitTime = TimeSpan.FromSeconds( 2 );
		TimeSpan timeTillSplit = TimeSpan.FromSeconds( 0 );
		bool canSplit = true;
		#endregion //Private

		#region Public
		public Splitter Splitter1 { get { return splitter1; } }
		public Splitter Splitter2 { get { return splitter2; } }
		public bool IsSplit { get { return isSplit; } set { isSplit = value; } }
		public Vector3 StartPosition { get { return startPosition; } set { startPosition.X = value.X; startPosition.Y = value.Y; startPosition.Z = value.Z; } }
		public int pI{ get {return (int)playerIndex;} }

		public Vector2 DistanceBetweenSplitters
		{
			get 
			{ 
				return new Vector2( Math.Abs( Splitter1.Position2D.X - Splitter2.Position2D.X ),
									Math.Abs( Splitter1.Position2D.Y - Splitter2.Position2D.Y )  ); 
			}
		}
		public Vector2 CenterBetweenSplitters
		{
			get
			{
				return new Vector2( ( Splitter1.Position2D.X + Splitter2.Position2D.X ) / 2,
											( Splitter1.Position2D.Y + Splitter2.Position2D.Y ) / 2 );
			}
		}

		public int CoinsCollected { get; set; }
		/// <summary>
		/// The level can end only when both halves have reached the goal.
		/// </summary>
		public bool HasFinished { get { return splitter1.ReachedGoal && splitter2.ReachedGoal; } }
		#endregion //Public

		public Player()
		{
		}

		public Player( Level level )
		{
			this.level = level;
		}

		public void CreatePlayer( Level level, PlayerIndex playerIndex, Vector3 position )
		{
			this.level = level;
			this.playerIndex = playerIndex;
			startPosition = position;
			CreateSplitters();
		}

		public void CreateSplitters()
		{
			splitter1 = new Splitter( level, "SphereHighPoly", startPosition, false, true, 0 );
			// Both halves start at the same point, and splitter2 only matters once it is active.
			splitter2 = new Splitter( level, "SphereHighPoly", startPosition, false, false, 1 );

			splitter1.Tile = TileCollision.Player;
			splitter2.Tile = TileCollision.Player;

			splitter1.DrawColour = Color.OrangeRed;
			splitter2.DrawColour = Color.Red;
		}

		public void Update( GameTime gameTime )
		{
			//update split timer
			if( !canSplit )
			{ 
				timeTillSplit = timeTillSplit + gameTime.ElapsedGameTime;

				if( timeTillSplit.Seconds >= SplitTime.Seconds )
				{
					timeTillSplit = TimeSpan.FromSeconds( 0 );
					canSplit = true;
				}
			}

			//Update Splitters
			if( isSplit )
			{
				splitter1.DrawColour = Color.Blue;
				splitter2.DrawColour = Color.Red;
				// Collision on splitter2 is switched back on every frame while the ball is split.
				splitter2.IsActive = true;
				splitter2.Geom.CollisionResponseEnabled = true;
				splitter2.Geom.CollisionEnabled = true;
			}

			//When a splitter is not active, lose control over it the player
			if( !splitter2.IsActive )
			{
				// While splitter2 is inactive it floats with no gravity, no collision response and
				// zero velocity, so it does not wander away by itself.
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

		public bool IsOutOfBounds( Rectangle bounds )
		{
			if ( !splitter1.IsWithinBounds( bounds ) || !splitter2.IsWithinBounds( bounds ) )
			{
				return true;
			}

			return false;
		}

		public void HandleInput( InputState input )
		{
			// Back resets the level at any time, whether the ball is split or whole.
			if( input.IsButtonPressed( Buttons.Back, GameScreen.ControllerIndex ) )
			{
				level.Reset();
			}

			if( isSplit )
			{
				splitter1.HandleInputLeft( input );
				splitter2.HandleInputRight( input );
				// A rejoin is attempted on every input frame while split, and Rejoin checks its
				// own conditions.
				Rejoin();
			}
			else
			{
				// Finishing requires the ball to be whole, the level to be in game, both halves at
				// the goal and both triggers held.
				if( HasFinished && level.CurrentState == LevelState.InGame )
				{
					if( input.IsLeftTriggerDown( pI ) && input.IsRightTriggerDown( pI ) )
					{
						splitter1.Finish();
						level.CameraType = CameraType.LastPosition;
						level.CurrentState = LevelState.Finish;
					}
				}
				else
				{
					splitter1.HandleInput( input );
					
					//Split Code :)
					if( input.GetLeftThumbStick( pI ).X < -0.5f && input.GetRightThumbStick( pI ).X > 0.5f )
					{
						Split();
					}
				}
			}
		}

		public void Split()
		{
			//Can we split ?
			if( canSplit && !isSplit )
			{
				isSplit = true;
				splitter1.IsSmall = true;
				splitter2.IsSmall = true;
				canSplit = false;
				// splitter2 is moved onto splitter1 first, so both halves split from the same
				// point.
				splitter2.Position = splitter1.Position;
				splitter2.Split( splitter1.Position2D );
				splitter1.Split( splitter1.Position2D );
				splitter2.IsActive = true;
			}
		}

		public void Rejoin()
		{
			//Can we re join ?
			if( canSplit && isSplit && splitter1.IsColliding( splitter2.Geom ) && 
					!splitter1.IsEncroachedFromLeftRight() && !splitter1.IsEncroachedFromUpDown() &&
					!splitter2.IsEncroachedFromUpDown() && !splitter2.IsEncroachedFromLeftRight() )
			{
				isSplit = false;
				canSplit = false;
				splitter1.ResetSize();
				splitter1.IsSmall = false;
				splitter2.IsSmall = false;
				splitter2.IsActive = false;
			}
		}

		public void Reset()
		{
			timeTillSplit = TimeSpan.FromSeconds( 0 );
			isSplit = false;
			canSplit = true;
			// startPosition is the respawn point, and reaching a checkpoint overwrites it.
			splitter1.StartPosition = new Vector2( startPosition.X, startPosition.Y );
			splitter1.SetPosition( splitter1.StartPosition );
			splitter1.ResetSize();
			// splitter2 is placed after splitter1 has moved, so it lands at the new respawn point.
			splitter2.Body.Position = Splitter1.Position2D;
			splitter2.IsActive = false;
			splitter1.ReachedGoal = false;
			splitter2.ReachedGoal = false;
		}
	}
}

using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
	public class MovingPlatformProperties
	{
		public int		Id;
		public Vector2	Position;

		public MovingPlatformProperties( int id, Vector2 position )
		{
			Id = id;
			Position.X = position.X;
			Position.Y = position.Y;
		}
	}

	class MovingPlatform : GameObject
	{
		#region Private Members
		/// <summary>
		/// Starting IDLE with an old state of MOVE_FROM_END means the first move, after the wait,
		/// goes from start toward end.
		/// </summary>
		protected PlatformState m_platformState = PlatformState.IDLE;
		protected PlatformState m_oldState = PlatformState.MOVE_FROM_END;

		// Position
		protected Vector3	m_startPosition;
		protected Vector3	m_endPosition;
		protected Vector3	m_velocity;

		// Timing
		protected TimeSpan	m_timeToMove;
		protected TimeSpan	m_timeToWait;
		protected TimeSpan	m_timer;
		#endregion Private members

		#region Public Members
		public enum PlatformState
		{ 
			MOVE_FROM_START,
			MOVE_FROM_END,
			IDLE
		}

		public Vector2 Velocity { get { return new Vector2( m_velocity.X, m_velocity.Y ); } set { m_velocity.X = value.X; m_velocity.Y = value.Y; } }
		#endregion Public Members

		public MovingPlatform( Level level, Vector3 startPosition, Vector3 endPosition, float waitTime, float moveTime, string modelName, string textureName, bool isActive, bool isStatic )
			: base( level, modelName, textureName, startPosition, isActive, isStatic )
		{
			m_startPosition = startPosition;
			m_endPosition = endPosition;
			m_timeToMove = TimeSpan.FromSeconds( moveTime );
			m_timeToWait = TimeSpan.FromSeconds( waitTime );
			m_timer = TimeSpan.Zero;
			texture = AssetManager.GetTexture( textureName );
			model = AssetManager.GetModel( modelName );

			width = 4;
			height = 4;
			mass = 1;

			CreateRectangleBody( width, height, mass );

			body.IgnoreGravity = true;
			geom.RestitutionCoefficient = 0;
			geom.FrictionCoefficient = 0f;
			geom.CollisionEnabled = true;
			geom.CollisionGroup = 2;

			world = Matrix.Identity;
			world.Translation = position;

			m_activated = true;

			// Platform states
			m_platformState = PlatformState.IDLE;
			m_oldState = PlatformState.MOVE_FROM_END;
		}

		///<summary>
		/// Updates the platform. If activated it will update a timer and move the platform if setup correctly.
		/// \param gameTime The current elapsed game time.
		///</summary>
		public override void Update( GameTime gameTime )
		{
			// If activated, move the platform
			if( m_activated )
			{
				m_timer = m_timer + gameTime.ElapsedGameTime;

				// Handle the movement based on the platform state
				switch( m_platformState )
				{
					case PlatformState.IDLE:
						// The timer measures the wait first, then the travel, and is reset at each
						// change of state.
						if( m_timer >= m_timeToWait )
						{
							if( m_oldState == PlatformState.MOVE_FROM_END )
							{
								m_platformState = PlatformState.MOVE_FROM_START;

								//move back as fast as its gone forwards
								m_velocity = ( m_endPosition - m_startPosition ) / (float)( m_timeToMove.TotalSeconds * 60 );
							}
							else
							{
								m_platformState = PlatformState.MOVE_FROM_END;

								// move back as fast as its gone forwards
								m_velocity = ( m_startPosition - m_endPosition ) / (float)( m_timeToMove.TotalSeconds * 60 );
							}
							m_timer = TimeSpan.Zero;
						}
					
					break;

					case PlatformState.MOVE_FROM_START:
					
						// Movement stops after moveTime has passed, not when the end point is
						// reached.
						if( m_timer >= m_timeToMove )
						{
							m_timer = TimeSpan.Zero;
							// The finished direction is remembered so that IDLE picks the opposite
							// one next.
							m_oldState = m_platformState;
							// Velocity is zero while idle, so riders are not carried.
							m_velocity = Vector3.Zero;
							m_platformState = PlatformState.IDLE;
						}
						else
						{
							position += m_velocity;
						}

					break;

					case PlatformState.MOVE_FROM_END:
						if( m_timer >= m_timeToMove )
						{
							m_timer = TimeSpan.Zero;
							m_oldState = m_platformState;
							m_velocity = Vector3.Zero;
							m_platformState = PlatformState.IDLE;
						}
						else
						{
	        				position += m_velocity;
						}
					break;
				}
			}

			// The physics body follows the scripted position on every update, rather than being
			// moved by the simulation.
			body.Position = new Vector2( position.X, position.Y );
			world = Matrix.Identity;
			world *= Matrix.CreateScale( scale );
			world.Translation = position;
			InstanceRef.SetNewMatrix( Matrix.CreateScale( 7.2f ) * Matrix.CreateTranslation( new Vector3( 0, -2, 0 ) ) * world );

			//Move Splitters?
			List<Vector2> contacts = new List<Vector2>();
			// The segment runs 4 units, the platform height, from the centre along +Y. It finds
			// splitter1 there even when the geoms do not overlap.
			FarseerGames.FarseerPhysics.Collisions.RayHelper.LineSegmentGeomIntersect( Position2D, new Vector2( Position2D.X, Position2D.Y + 4 ),
				level.Player.Splitter1.Geom, true, ref contacts );
			if( contacts.Count != 0 )
			{
				level.Player.Splitter1.MoveOnMovingPlatform( new Vector2( m_velocity.X, m_velocity.Y ) );
				return;
			}
			else
			{
				if( geom.Collide( level.Player.Splitter1.Geom ) )
				{
					level.Player.Splitter1.MoveOnMovingPlatform( new Vector2( m_velocity.X, m_velocity.Y ) );
				}
			}

			if( geom.Collide( level.Player.Splitter2.Geom ) )
			{
				level.Player.Splitter2.MoveOnMovingPlatform( new Vector2( m_velocity.X, m_velocity.Y ) );
			}
		}

		public override void Reset()
		{
			// This restores the constructed state, so the platform waits and then heads toward the
			// end again.
			m_timer = TimeSpan.Zero;
			m_platformState = PlatformState.IDLE;
			m_oldState = PlatformState.MOVE_FROM_END;
			base.Reset();
		}
	}
}

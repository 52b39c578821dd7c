using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
	class Gate : MovingPlatform
	{

		public Gate( Level level, Vector3 startPosition, Vector3 endPosition, float waitTime, float moveTime, string modelName, string textureName, bool isActive, bool isStatic )
			: base( level, startPosition, endPosition, waitTime, moveTime, modelName, textureName, isActive, isStatic )
		{
			// The gate stays still until IsActivated is set.
			IsActivated = false;
			// The gate starts already moving from start to end and has no return case, so it moves
			// once.
			m_platformState = PlatformState.MOVE_FROM_START;
			position = startPosition;

			world = Matrix.Identity;
			world.Translation = position;
		}

		public override void Update( GameTime gameTime )
		{
			// If activated, move the platform
			if( IsActivated )
			{
				m_timer = m_timer + gameTime.ElapsedGameTime;

				// Handle the movement based on the platform state
				switch( m_platformState )
				{
					// Do nothing
					case PlatformState.IDLE:
						// IDLE is final for a gate, and the timer is held at zero.
						m_timer = TimeSpan.Zero;
					break;

					case PlatformState.MOVE_FROM_START:
						
						if( m_timer >= m_timeToMove )
						{
							m_platformState = PlatformState.IDLE;
						}
						else
						{
							// This is the same per-update step as MovingPlatform, assuming 60
							// updates a second.
							m_velocity = ( m_endPosition - m_startPosition ) / (float)( m_timeToMove.TotalSeconds * 60 );
							position += m_velocity;
						}

					break;
				}
			}
			else
			{
				// Velocity is zero while inactive, so splitters touching the gate are not pushed.
				m_velocity = Vector3.Zero;
			}

			body.Position = Position2D;
			world = Matrix.Identity;
			world *= Matrix.CreateScale( scale );
			world.Translation = position;

			//Move Splitters?
			if( geom.Collide( level.Player.Splitter1.Geom ) )
			{
				level.Player.Splitter1.MoveOnMovingPlatform( new Vector2( m_velocity.X, m_velocity.Y ) );
			}

			if( geom.Collide( level.Player.Splitter2.Geom ) )
			{
				level.Player.Splitter2.MoveOnMovingPlatform( new Vector2( m_velocity.X, m_velocity.Y ) );
			}
		}

		public override void Reset()
		{
			// After a reset, the gate must be activated again before it moves.
			IsActivated = false;
			m_timer = TimeSpan.Zero;
			m_platformState = PlatformState.MOVE_FROM_START;
			base.Reset();
		}
	}
}

/*
 * A gate is a moving platform that travels once from its start to its end position after
 * IsActivated is set, then stays there. Update advances it through a two-state machine, syncs the
 * physics body and world matrix to the position, and carries any touching splitter by the same
 * step. Reset clears activation and the timer before calling the base reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class Gate : MovingPlatform
    {
        public Gate(Level level, Vector3 startPosition, Vector3 endPosition, float waitTime, float moveTime, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, startPosition, endPosition, waitTime, moveTime, modelName, textureName, isActive, isStatic)
        {
            IsActivated = false;
            // Begins in MOVE_FROM_START rather than IDLE, so the first activated update starts
            // moving at once with no wait.
            m_platformState = PlatformState.MOVE_FROM_START;
            this.position = startPosition;
            world = Matrix.Identity;
            world.Translation = position;
        }

        public override void Update(GameTime gameTime)
        {
            if (IsActivated)
            {
                m_timer += gameTime.ElapsedGameTime;

                switch (m_platformState)
                {
                    // Update never leaves IDLE, so once the gate reaches its end it stays put,
                    // with the timer held at zero.
                    case PlatformState.IDLE:
                        m_timer = TimeSpan.Zero;
                        break;
                    case PlatformState.MOVE_FROM_START:
                        if (m_timer >= m_timeToMove)
                        {
                            m_platformState = PlatformState.IDLE;
                            m_velocity = Vector3.Zero;
                        }
                        else
                        {
                            // This is the same per-update step as the base class, which assumes 60
                            // updates per second; for example, start (0,0), end (0,8) and 2
                            // seconds give 8/120, about 0.067 per update.
                            m_velocity = (m_endPosition - m_startPosition) / ((float)m_timeToMove.TotalSeconds * 60);
                            this.position += m_velocity;
                        }

                        break;
                }
            }
            else
                m_velocity = Vector3.Zero;

            // This runs whether or not the gate is activated, so the body and the drawn model
            // track the position every frame.
            body.Position = this.Position2D;
            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;
            // Carries touching splitters by this frame's velocity, not by a measured difference;
            // zero once the gate is idle.
            if (geom.Collide(level.Player.Splitter1.Geom))
            {
                level.Player.Splitter1.MoveOnMovingPlatform(new Vector2(m_velocity.X, m_velocity.Y));
            }
            if (geom.Collide(level.Player.Splitter2.Geom))
            {
                level.Player.Splitter2.MoveOnMovingPlatform(new Vector2(m_velocity.X, m_velocity.Y));
            }
        }

        public override void Reset()
        {
            IsActivated = false;
            m_timer = TimeSpan.Zero;
            m_platformState = PlatformState.MOVE_FROM_START;

            base.Reset();
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// Stores level data that is saved to xml files.
    /// </summary>
    public class MovingPlatformProperties
    {
        public int Id;
        public Vector2 Position;

        public MovingPlatformProperties(int id, Vector2 position)
        {
            Id = id;
            Position.X = position.X;
            Position.Y = position.Y;
        }
    }

    /// <summary>
    /// Manages moving platforms.
    /// </summary>
    class MovingPlatform : GameObject
    {
        /// <summary>
        /// The two endpoints of the trip. The platform moves between them by adding a fixed step on
        /// each update.
        /// </summary>
        protected Vector3 m_startPosition;
        protected Vector3 m_endPosition;
        protected Vector3 m_velocity;
        protected TimeSpan m_timeToMove;
        protected TimeSpan m_timeToWait;
        protected TimeSpan m_timer;	// The timer to keep track of when to move.

        private Vector2 positionBeforeStep = Vector2.Zero;
        private Vector2 positionAfterStep = Vector2.Zero;

        //PlatformState is a enum for knowing our current state of the platform.
        public enum PlatformState
        {
            MOVE_FROM_START,
            MOVE_FROM_END,
            IDLE
        }

        //The Platform state of the moving platform.
        protected PlatformState m_platformState = PlatformState.IDLE;

        /// <summary>
        /// Starts as MOVE_FROM_END, so the first trip after the wait goes from start toward end.
        /// </summary>
        protected PlatformState m_oldState = PlatformState.MOVE_FROM_END;

        /// <summary>
        /// Velocity accessor method.
        /// </summary>
        public Vector2 Velocity
        {
            get { return new Vector2(m_velocity.X, m_velocity.Y); }
            set
            {
                m_velocity.X = value.X;
                m_velocity.Y = value.Y;
            }
        }

        /// <summary>
        /// Constructor for the moving platform class.
        /// </summary>
        public MovingPlatform(Level level, Vector3 startPosition, Vector3 endPosition, float waitTime, float moveTime, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, modelName, textureName, startPosition, isActive, isStatic)
        {
            m_startPosition = startPosition;
            m_endPosition = endPosition;
            m_timeToMove = TimeSpan.FromSeconds(moveTime);
            m_timeToWait = TimeSpan.FromSeconds(waitTime);
            m_timer = TimeSpan.Zero;

            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);

            width = 4;
            height = 4;
            mass = 1;

            // A 4 by 4 body that ignores gravity. It is moved by setting its position directly,
            // never by forces.
            this.CreateRectangleBody(width, height, mass);
            body.IgnoreGravity = true;

            this.geom.RestitutionCoefficient = 0;
            this.geom.FrictionCoefficient = 0;

            this.geom.CollisionEnabled = true;
            world = Matrix.Identity;
            world.Translation = position;

            // Set activated, start platform moving.
            m_activated = true;
            m_platformState = PlatformState.IDLE;
            m_oldState = PlatformState.MOVE_FROM_END;
        }

        /// <summary>
        /// Updates the moving platform.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The position before this frame's step. The difference is used to carry any splitter
            // standing on the platform.
            positionBeforeStep = Position2D;

            // The platform freezes, timer included, while either splitter is burning.
            if (m_activated && !level.Player.Splitter1.IsBurning && !level.Player.Splitter2.IsBurning)
            {
                // Update timer
                m_timer += gameTime.ElapsedGameTime;

                //A switch statement, based on the current state of the platform, it will do something different at each state.
                switch (m_platformState)
                {
                    // Waits m_timeToWait, then starts toward whichever end it did not just leave.
                    case PlatformState.IDLE:
                        //Will stay put at either point for x amount of seconds before returning to the other end.
                        if (m_timer >= m_timeToWait)
                        {
                            //If it is at the end, it will move back to the start, otherwise, move to the end!
                            if (m_oldState == PlatformState.MOVE_FROM_END)
                            {
                                m_platformState = PlatformState.MOVE_FROM_START;
                                // Step per update, assuming 60 updates per second. For example,
                                // start (0,0), end (12,0) and 2 seconds give 0.1 per update.
                                m_velocity = (m_endPosition - m_startPosition) / ((float)m_timeToMove.TotalSeconds * 60);
                            }
                            else
                            {
                                m_platformState = PlatformState.MOVE_FROM_END;
                                m_velocity = (m_startPosition - m_endPosition) / ((float)m_timeToMove.TotalSeconds * 60);
                            }

                            m_timer = TimeSpan.Zero;
                        }
                        break;

                    case PlatformState.MOVE_FROM_START:
                        //Once the timer has reached the time to move, effectivly, once it has reach the end of its short journey, it will change state and reset the timer for a wait
                        //Then, at the second status we wait until it has reached its destination and move to that end of the movement.
                        if (m_timer >= m_timeToMove)
                        {
                            m_timer = TimeSpan.Zero;
                            // Records which trip just ended, so IDLE picks the opposite direction
                            // next.
                            m_oldState = m_platformState;
                            m_velocity = Vector3.Zero;
                            m_platformState = PlatformState.IDLE;
                        }
                        else
                            this.position += m_velocity;

                        break;
                    case PlatformState.MOVE_FROM_END:
                        if (m_timer >= m_timeToMove)
                        {
                            m_timer = TimeSpan.Zero;
                            m_oldState = m_platformState;
                            m_velocity = Vector3.Zero;
                            m_platformState = PlatformState.IDLE;
                        }
                        else
                            this.position += m_velocity;

                        break;
                }
            }
            // Runs even while frozen, so the body and the drawn model always match position.
            body.Position = new Vector2(position.X, position.Y);
            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;

            // Scales the instanced model by 7.2 and shifts it down 2 before placing it at the
            // platform.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.2f) * Matrix.CreateTranslation(new Vector3(0, -2, 0)) * world);

            positionAfterStep = Position2D;

            // How far the platform moved this frame. It is zero while frozen or idle.
            Vector2 diff = positionAfterStep - positionBeforeStep;

            {
                System.Collections.Generic.List<Vector2> contactListSplit = new System.Collections.Generic.List<Vector2>();

                //First we will find all of the intersection points
                RayHelper.LineSegmentGeomIntersect(new Vector2(Position2D.X - 2, Position2D.Y + 3), new Vector2(Position2D.X + 2, Position2D.Y + 3), level.Player.Splitter1.Geom, true, ref contactListSplit);

                if (contactListSplit.Count != 0)
                {
                    // Shifts the splitter by the same amount the platform moved, so it travels
                    // with the platform.
                    level.Player.Splitter1.MoveOnMovingPlatform(diff);
                }
            }

            {
                System.Collections.Generic.List<Vector2> contactListSplit = new System.Collections.Generic.List<Vector2>();

                //First we will find all of the intersection points
                RayHelper.LineSegmentGeomIntersect(new Vector2(Position2D.X - 2, Position2D.Y + 3), new Vector2(Position2D.X + 2, Position2D.Y + 3), level.Player.Splitter2.Geom, true, ref contactListSplit);

                if (contactListSplit.Count != 0)
                {
                    level.Player.Splitter2.MoveOnMovingPlatform(diff);
                }
            }
        }

        /// <summary>
        /// Resets the moving platform.
        /// </summary>
        public override void Reset()
        {
            // Returns to the first wait, heading toward the end.
            m_timer = TimeSpan.Zero;
            m_platformState = PlatformState.IDLE;
            m_oldState = PlatformState.MOVE_FROM_END;

            base.Reset();
        }
    }
}

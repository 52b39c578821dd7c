// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics), which no package serves. Written
// from the game's own calls only: the rigid body.
using Microsoft.Xna.Framework;

namespace FarseerGames.FarseerPhysics.Dynamics
{
    /// <summary>
    /// A rigid body: mass, position, rotation and velocity. Its geoms give it a shape.
    /// </summary>
    public class Body
    {
        /// <summary>
        /// A field, as the game sets its X and Y one at a time.
        /// </summary>
        public Vector2 LinearVelocity;

        internal Vector2 position;
        internal float rotation;
        internal float angularVelocity;
        internal float mass;
        internal float momentOfInertia;
        internal Vector2 force;
        internal float torque;
        internal bool inSimulation;
        private bool isStatic;

        internal Body(float mass, float momentOfInertia)
        {
            this.mass = mass;
            this.momentOfInertia = momentOfInertia;
            Enabled = true;
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// A static body never moves: the step leaves it where it is and contacts treat its mass
        /// as endless. Making a body static stops it.
        /// </summary>
        public bool IsStatic
        {
            get { return isStatic; }
            set
            {
                isStatic = value;
                if (isStatic)
                {
                    LinearVelocity = Vector2.Zero;
                    angularVelocity = 0;
                }
            }
        }

        public bool IgnoreGravity { get; set; }

        /// <summary>
        /// A disabled body is not moved and its geoms take no part in collisions.
        /// </summary>
        public bool Enabled { get; set; }

        internal bool Moves
        {
            get { return inSimulation && Enabled && !isStatic; }
        }

        internal float InverseMass
        {
            get { return Moves ? 1 / mass : 0; }
        }

        internal float InverseInertia
        {
            get { return Moves ? 1 / momentOfInertia : 0; }
        }

        /// <summary>
        /// Changes the velocity at once by impulse / mass.
        /// </summary>
        public void ApplyImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse / mass;
        }

        public void ApplyImpulse(ref Vector2 impulse)
        {
            ApplyImpulse(impulse);
        }

        /// <summary>
        /// Drops the force and torque not yet applied. A step gathers its forces (gravity) and
        /// clears them when done, as Farseer does.
        /// </summary>
        public void ClearForce()
        {
            force = Vector2.Zero;
        }

        public void ClearTorque()
        {
            torque = 0;
        }
    }
}

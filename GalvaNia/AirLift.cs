/*
 * Builds a 4 by 4 lift zone: a gravity-free rectangle whose geom has collision response off, so
 * bodies pass through it while each reported contact pushes them up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class AirLift : GameObject
    {
        public AirLift(Level level, Vector3 position, string modelName, string textureName, 
            bool isStatic, bool isActive)
            : base(level, modelName, textureName, 
            position, isActive, isStatic)
        {
            this.width = 4.0f;
            this.height = 4.0f;
            this.mass = 0.1f;
            this.CreateRectangleBody(width, height, mass);

            this.geom.CollisionResponseEnabled = false;
            this.geom.OnCollision += OnCollision;
            this.body.IgnoreGravity = true;

            world = Matrix.Identity;
            world.Translation = position;
        }


        /// <summary>
        /// Each collision callback adds an upward impulse of 0.20 to geom2's body, so a body inside
        /// keeps being pushed for as long as contacts are reported.
        /// </summary>
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            geom2.Body.ApplyImpulse(new Vector2(0.0f, 0.20f));
            return true;
        }

    }
}

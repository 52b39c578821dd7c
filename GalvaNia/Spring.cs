/*
 * Defines a heavy 4 by 4 level object that launches bodies landing on its top with an upward
 * impulse, using a physics body and a collision handler that are both set up once in the
 * constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class Spring : GameObject
    {
        public Spring(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            scale = 1f;
            width = 4f;
            height = 4f;
            mass = 50f;
            CreateRectangleBody(width, height, mass);
            geom.OnCollision += OnCollision;
            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;
        }

        /// <summary>
        /// With height 4, a body counts as on top only when its centre Y exceeds the spring's Y
        /// plus 2.
        /// </summary>
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Bounces only bodies whose centre lies above the spring's top edge.
            if (geom2.Body.Position.Y > body.Position.Y + height / 2)
            {
                // A split player gets an impulse of 10 instead of 100.
                float impulseY = ( level.Player.IsSplit ? 10 : 100 );
                // The impulse has no X part, so it only pushes straight up.
                geom2.Body.ApplyImpulse(new Vector2(0, impulseY));
            }
            // Returns true in every case, so Farseer still resolves the contact whether or not a
            // bounce was given.
            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}

using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// A trigger zone. It has no collision response, so objects pass through it, and each contact
    /// nudges the other body upward.
    /// </summary>
    class AirLift : GameObject
    {
        public AirLift(Level level, Vector3 position, string modelName, string textureName, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            width = 4f;
            height = 4f;
            mass = 0.1f;
            CreateRectangleBody(width, height, mass);
            geom.CollisionResponseEnabled = false;
            geom.OnCollision += new CollisionEventHandler(OnCollision);
            geom.CollisionGroup = 2;
            body.IgnoreGravity = true;
            world = Matrix.Identity;
            world.Translation = position;
          
        }

        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Applied once per contact per step, so a body gets lifted for as long as it stays
            // inside.
            geom2.Body.ApplyImpulse(new Vector2(0, 0.2f));
            return true;
        }
    }
}

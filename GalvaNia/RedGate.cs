/*
 * A platform in collision category 11 that collides with every category except its own, so other
 * category-11 objects pass through it, and touching it gives no bounce.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class RedGate : Platform
    {
        public RedGate(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
            geom.CollisionCategories = CollisionCategory.Cat11;
            geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat11;
            geom.RestitutionCoefficient = 0.0f;
        }
    }
}

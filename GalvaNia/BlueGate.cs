/*
 * A platform in collision category 10 that collides with every category except its own, so other
 * category-10 objects pass through it, and touching it gives no bounce.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class BlueGate : Platform
    {
        public BlueGate(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
            geom.CollisionCategories = CollisionCategory.Cat10;
            geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat10;
            geom.RestitutionCoefficient = 0.0f;
        }
    }
}

/*
 * IceBlock is a Platform built with the same arguments, except that its geom's friction is lowered
 * so bodies slide across it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
namespace GalvaNia
{
    public class IceBlock : Platform
    {


        public IceBlock(Level level, Vector3 position, string modelName,
                            string textureName, bool isActive, bool isStatic)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
            // Runs after the base constructor has made geom, so this friction value replaces the
            // one set there.
            geom.FrictionCoefficient = .001f;
        }
    }
}

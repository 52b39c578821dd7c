/*
 * Adds no behaviour of its own: a Platform kind whose constructor forwards every argument
 * unchanged.
 */
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    class CrushBlock : Platform
    {
        public CrushBlock(Level level, Vector3 position, string modelName, string textureName, 
            bool isActive, bool isStatic)
            : base(level, position, modelName, textureName, isActive , isStatic)
        {
        }
    }
}

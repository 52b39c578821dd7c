using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Custom vertex format structure for describing particles.
    /// </summary>
    struct ParticleVertex
    {
        /// <summary>
        /// The field order must match the byte offsets below. Each Vector3 takes 12 bytes.
        /// </summary>
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;


        // Describe the layout of this vertex structure.
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
                    new VertexElement(0, VertexElementFormat.Vector3,
                                          VertexElementUsage.Position, 0),

                    new VertexElement(12, VertexElementFormat.Vector3,
                                          VertexElementUsage.Normal, 0),

                    new VertexElement(24, VertexElementFormat.Color,
                                          VertexElementUsage.Color, 0),

                    new VertexElement(28, VertexElementFormat.Single,
                                          VertexElementUsage.TextureCoordinate, 0),
        };


        // Describe the size of this vertex structure.
        public const int SizeInBytes = 8 * sizeof(float);
    }
}

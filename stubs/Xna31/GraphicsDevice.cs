// Stands in for XNA 3.1's GraphicsDevice.RenderState, GraphicsDevice.VertexDeclaration and
// GraphicsDevice.Vertices[n].SetSource, which MonoGame (the XNA 4.0 shape) replaced with state
// objects and SetVertexBuffer.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class Xna31GraphicsDeviceExtensions
    {
        extension(GraphicsDevice device)
        {
            public RenderState RenderState
            {
                get { return new RenderState(device); }
            }

            /// <summary>
            /// MonoGame takes the declaration from the vertex buffer that Vertices[0].SetSource binds.
            /// </summary>
            public VertexDeclaration VertexDeclaration
            {
                set { }
            }

            public VertexStreamCollection Vertices
            {
                get { return new VertexStreamCollection(device); }
            }
        }
    }

    /// <summary>
    /// The render states the game sets, each handed on to the matching MonoGame state object.
    /// </summary>
    public class RenderState
    {
        GraphicsDevice device;

        internal RenderState(GraphicsDevice device)
        {
            this.device = device;
        }

        public bool DepthBufferEnable
        {
            set { device.DepthStencilState = value ? DepthStencilState.Default : DepthStencilState.None; }
        }

        public CullMode CullMode
        {
            set
            {
                if (value == CullMode.None)
                    device.RasterizerState = RasterizerState.CullNone;
                else if (value == CullMode.CullClockwiseFace)
                    device.RasterizerState = RasterizerState.CullClockwise;
                else
                    device.RasterizerState = RasterizerState.CullCounterClockwise;
            }
        }
    }

    public class VertexStreamCollection
    {
        GraphicsDevice device;

        internal VertexStreamCollection(GraphicsDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// The game binds stream 0 only, which is MonoGame's SetVertexBuffer.
        /// </summary>
        public VertexStream this[int index]
        {
            get { return new VertexStream(device); }
        }
    }

    public class VertexStream
    {
        GraphicsDevice device;

        internal VertexStream(GraphicsDevice device)
        {
            this.device = device;
        }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            device.SetVertexBuffer(vertexBuffer, offsetInBytes / vertexStride);
        }
    }
}

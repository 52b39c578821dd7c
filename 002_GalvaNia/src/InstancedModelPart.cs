using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GalvaNia {
    /// <summary>
    /// This class represents a single ModelMesh and ModelMeshPart that have been converted to be rendered with our
    /// instancing technique.  This code does not assume any knowledge about the structure of the data being rendered.
    /// Instead, it simply requires that we supply an array of transforms which it will use to draw the model.
    /// These transforms might represent a hierarchy, individual instances, or anything else.
    /// </summary>
    internal class InstancedModelPart {
        // These constants define how many transforms can be uploaded to an effect at one time.
        private const int MaxShaderMatrices = 60;
        /// <summary>
        /// Sizes are in bytes, so SizeOfMatrix is 4 * 16 = 64 bytes.
        /// </summary>
        private const int SizeOfVector4 = 16;
        private const int SizeOfMatrix = 4 * SizeOfVector4;

        #region Member Variables
        /// <summary>
        /// The number of indices in a single instance of the model.
        /// </summary>
        [ContentSerializer]
        private int indexCount;

        /// <summary>
        /// The number of vertices in a single instance of the model.
        /// </summary>
        [ContentSerializer]
        private int vertexCount;

        /// <summary>
        /// The pitch of a vertex in bytes.  This code assumes all of the elements in a VertexStream are tightly packed.
        /// </summary>
        [ContentSerializer]
        private int vertexStride;

        /// <summary>
        /// VertexDeclaration (from the ModelMeshPart) captured by the content processor.
        /// </summary>
        [ContentSerializer]
        private VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Vertex buffer from the ModelMeshPart.
        /// </summary>
        [ContentSerializer]
        private VertexBuffer vertexBuffer;

        /// <summary>
        /// IndexBuffer which has been (at least partially) replicated in memory so that the index
        /// data refers to the correct blocks of vertex data.  See ReplicateIndexData for details.
        /// </summary>
        [ContentSerializer]
        private IndexBuffer indexBuffer;

        /// <summary>
        /// Effect (shared resource) which contains shaders to draw the part.
        /// </summary>
        [ContentSerializer(SharedResource = true)]
        private Effect effect;

        /// <summary>
        /// Used by VFETCH instancing technique to know whether a new technique has been set on the effect.
        /// </summary>
        private bool techniqueChanged = false;

        /// <summary> a graphics device for constructing new objects.</summary>
        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// The maximum number of copies of the model which can be drawn at one time using instancing techniques.
        /// This number will be limited by either the number of vertices or the number of indices which can be
        /// referred to by a 16-bit index value.  In addition to this hard upper limit, the MaxShaderMatrices
        /// constant is used as an additional upper bound.
        /// </summary>
        private int maxInstances;

        /// <summary>
        /// Temporary storage for Matrix data being uploaded to the effect.  We want to keep the number of
        /// instances as high as possible so we don't have to break up our rendering, but we also want to
        /// avoid allocating new arrays every draw call.
        /// </summary>
        private Matrix[] tempMatrices = new Matrix[MaxShaderMatrices];
        #endregion // Member Variables

        /// <summary>
        /// The private constructor is used for deserialization
        /// </summary>
        private InstancedModelPart() {
        }

        /// <summary>
        /// This method computes the maximum number of instances which we can draw at once
        /// and replicates the index data to allow us to draw that many instances.
        /// </summary>
        /// <param name="device">A graphics device for constructing new objects.</param>
        internal void Initialize(GraphicsDevice device) {
            // Initialize must run before any Draw, since Draw relies on maxInstances and on the
            // replicated index buffer built here.
            graphicsDevice = device;
            // Due to the nature of the 'DrawIndexedPrimitives' method, we can only address vertices in a vertex buffer with a 16-bit index.
            int maxInstancesByVertexCount = 65535 / vertexCount;

            // However, we do not need to be bound by the 16-bit index count limitation on the index buffer.  We can replicate the
            // index buffer to match the replication we're doing to the vertex buffer.
            maxInstances = Math.Min(maxInstancesByVertexCount, MaxShaderMatrices);
            // ReplicateIndexData sizes its buffer from maxInstances, so maxInstances must be set
            // first. With vertexCount 500, 65535 / 500 gives 131, and the cap lowers it to 60. A
            // vertexCount of zero throws DivideByZeroException.
            ReplicateIndexData();
        }

        /// <summary>
        /// Used by VFETCH instancing techniques.
        /// </summary>
        /// <param name="instancingTechnique">The new technique being used.</param>
        internal void SetInstancingTechnique(InstancingTechnique instancingTechnique) {
            techniqueChanged = true;
        }

        /// <summary>
        /// This method replaces the geometry indices in our index buffer with replicated indices offset for maximum drawing performance.
        /// </summary>
        private void ReplicateIndexData()
        {
            // Only indexCount entries are read, which is the index data of a single instance.
            ushort[] originalIndices = new ushort[indexCount];
            indexBuffer.GetData<ushort>(originalIndices);

            // We create a new buffer or properly replicated indices.  Each instance has to refer to a different block of vertex data, which the
            // shader will index into with boneweights.
            indexBuffer.Dispose();
            ushort[] indices = new ushort[indexCount * maxInstances];
            int source = 0;
            for (int i = 0; i < maxInstances; i++) {
                // Block i refers to the i-th run of vertexCount vertices. With vertexCount 24,
                // instance 2 adds 48 to every index.
                int offset = i * vertexCount;
                for (int j = 0; j < indexCount; j++) {
                    // The largest value is maxInstances * vertexCount - 1. That is at most 65534,
                    // because maxInstances is at most 65535 / vertexCount, so the cast to ushort
                    // cannot wrap.
                    indices[source] = (ushort)(originalIndices[j] + offset);
                    ++source;
                }
            }
            // The size is given in bytes, at two bytes per 16-bit index.
            indexBuffer = new IndexBuffer(graphicsDevice, indices.Length * sizeof(ushort), BufferUsage.None, IndexElementSize.SixteenBits);
            indexBuffer.SetData<ushort>(indices);
        }

        /// <summary>
        /// Draws the mesh part using the chosen instancing technique.
        /// </summary>
        /// <param name="instancingTexture">
        /// Texture to use when rendering the instances.  This parameter is only used
        /// for software instancing techniques.  The hardware techniques rely on the
        /// effect referenced in this class to have a properly configured texture already.
        /// </param>
        /// <param name="instancingTechnique">Technique to use when rendering the instances.</param>
        /// <param name="instanceTransforms">Array of transforms which define the instances.</param>
        /// <param name="view">Camera's view transform.</param>
        /// <param name="projection">Camera's projection transform.</param>
        public void Draw(Texture2D instancingTexture, InstancingTechnique instancingTechnique, Matrix[] instanceTransforms, Matrix view, Matrix projection) {
            // This path sets render states and begins the effect once per instance, so it returns
            // before the shared setup below.
            if (instancingTechnique == InstancingTechnique.NoInstancingOrStateBatching) {
                DrawNoInstancingOrStateBatching(instanceTransforms, view, projection);
                return;
            }
            // States and the technique must be set before effect.Begin, or the passes below come
            // from the previous technique.
            SetRenderStates(instancingTechnique, view, projection);

            // Draw the mesh parts.
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                pass.Begin();
                switch (instancingTechnique) {
                    case InstancingTechnique.VFetchInstancing:
                        DrawShaderInstancing(instancingTexture, instanceTransforms);
                        break;
                    case InstancingTechnique.NoInstancing:
                        DrawNoInstancing(instanceTransforms);
                        break;
                }
                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Sets standard props for all of the techniques.
        /// </summary>
        /// <param name="instancingTechnique">The instancing technique to use when rendering.</param>
        /// <param name="view">View matrix.</param>
        /// <param name="projection">Projection matrix.</param>
        private void SetRenderStates(
            InstancingTechnique instancingTechnique,
            Matrix view,
            Matrix projection) {
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            graphicsDevice.Indices = indexBuffer;
            // The technique is changed only after SetInstancingTechnique. The enum member's name
            // must match a technique name in the effect.
            if (techniqueChanged) {
                string techniqueName = instancingTechnique.ToString();
                effect.CurrentTechnique = effect.Techniques[techniqueName];
                techniqueChanged = false;
            }
            effect.Parameters["View"].SetValue(view);
            effect.Parameters["Projection"].SetValue(projection);
            effect.Parameters["VertexCount"].SetValue(vertexCount);
        }

        /// <summary>
        /// Renders the instances using one of the supported shader instancing techniques.  Although
        /// it would be nice to be able to draw all of the instances at once, the hardware 
        /// instancing techniques all have some kind of per-draw limit.  We use the instanceTransforms
        /// array to determine how many instances are required, and cap our instance count per draw
        /// call accordingly.  The vertexCount and indexCount members variables are used to fully
        /// draw the cap enough instances per draw.
        /// </summary>
        /// <param name="instanceTransforms">Array of transforms which determine the instances.</param>
        private void DrawShaderInstancing(
            Texture2D instanceTexture,
            Matrix[] instanceTransforms) {
            // The loop works in batches of at most maxInstances. With 150 transforms and a limit
            // of 60 it draws 60, 60 and 30. An empty array draws nothing.
            for (int drawOffset = 0; drawOffset < instanceTransforms.Length;) {
                int instanceCount = instanceTransforms.Length - drawOffset;

                if (instanceCount > maxInstances)
                {
                    instanceCount = maxInstances;
                }

                // instanceCount never exceeds maxInstances, and maxInstances is at most
                // MaxShaderMatrices, so the copy always fits in tempMatrices.
                Array.Copy(instanceTransforms, drawOffset, tempMatrices, 0, instanceCount);

                effect.Parameters["Texture"].SetValue(instanceTexture);
                effect.Parameters["InstanceTransforms"].SetValue(tempMatrices);
                // The parameters change while a pass is active, so they must be committed before
                // the draw can see them.
                effect.CommitChanges();

                // A triangle list has indexCount / 3 triangles per instance. For example, 36
                // indices times 60 instances gives 720 triangles.
                graphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, instanceCount * vertexCount, 0, (instanceCount * indexCount) / 3);
                drawOffset = drawOffset + maxInstances;
            }
        }

        /// <summary>
        /// Renders the model without performing any instancing or state batching.
        /// This function sets all the values in the parameter registers which other
        /// instancing techniques use to perform their animation.  This must be kept
        /// in sync with the instancing shaders for this part.
        /// </summary>
        /// <param name="instanceTransforms">Instances to draw.</param>
        private void DrawNoInstancing(Matrix[] instanceTransforms) {
            EffectParameter noInstancingTransform = effect.Parameters["NoInstancingTransform"];
            for (int i = 0; i < instanceTransforms.Length; i++)
            {
                noInstancingTransform.SetValue(instanceTransforms[i]);
                effect.CommitChanges();
                // Only the first vertex block and the first indexCount indices are drawn, so every
                // instance reuses the geometry of instance 0.
                graphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
            }
        }

        /// <summary>
        /// This technique is used if instancing cannot be used because the hardware does not support it for a
        /// particular vertex element format, and state batching cannot be used because state is being modified
        /// between instances.  See DrawNoInstancing for an explanation of the parameters.
        /// </summary>
        /// <param name="instanceTransforms">Array of transforms determining the instances.</param>
        /// <param name="view">Camera's view transform.</param>
        /// <param name="projection">Camera's projection transform.</param>
        private void DrawNoInstancingOrStateBatching(
            Matrix[] instanceTransforms,
            Matrix view,
            Matrix projection) {
            EffectParameter noInstancingTransform = effect.Parameters["NoInstancingTransform"];
            for (int i = 0; i < instanceTransforms.Length; i++) {
                // The transform is set before effect.Begin, so no CommitChanges is needed on this
                // path.
                noInstancingTransform.SetValue(instanceTransforms[i]);
                // States are set again for every instance. That makes this the most expensive
                // path, but it keeps working when state changes between instances.
                SetRenderStates(InstancingTechnique.NoInstancing, view, projection);
                effect.Begin();
                foreach (EffectPass pass in effect.CurrentTechnique.Passes) {
                    pass.Begin();
                    graphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                    pass.End();
                }
                effect.End();
            }
        }
    }
}

#region Using Statements
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// InstancedModelPart manages the replicated instance geometry.
    /// </summary>
    internal class InstancedModelPart
    {
        #region Data Structure Members

        /// <summary> Maximum number of instances that can be drawn in a batch. </summary>
        const int MaxShaderMatrices = 60;

        const int SizeOfVector4 = 16; // 4 * 4 bytes
        const int SizeOfMatrix = 64; // 4 Vector4's in an XNA matrix

        // ContentSerializerAttributes determine what properties are set during the Content Pipeline's
        // assetbuilding process.
        [ContentSerializer]
        int indexCount;

        [ContentSerializer]
        int vertexCount;

        [ContentSerializer]
        int vertexStride;

        [ContentSerializer]
        VertexDeclaration vertexDeclaration;

        [ContentSerializer]
        VertexBuffer vertexBuffer;

        [ContentSerializer]
        IndexBuffer indexBuffer;

        // SharedResource = true indicates that the effect should be loaded in such a way that it can be
        // shared with many models. Default is false.
        [ContentSerializer(SharedResource = true)]
        Effect effect;
        #endregion

        #region Fields
        // for tracking what the pass technique should be
        bool techniqueChanged;

        // the graphics device this part is associated with; set when Initialize(device) is called during load
        GraphicsDevice graphicsDevice;

        // maximum number of instances that can fit in one call to DrawInstancedPrimitives using Shader Instancing (65535 / vertexCount)
        int maxInstances;

        // temporary buffer for storing transforms when using shader instancing; this gets passed to the shader packed in multiple constant registers
        Matrix[] tempMatrices = new Matrix[MaxShaderMatrices];
        #endregion

        /// <summary>
        /// Private constructor forces the content pipeline to use the InstancedModelReader
        /// </summary>
        private InstancedModelPart() { }

        /// <summary>
        /// This function makes it possible to load an InstancedModelPart
        /// from the InstancedModelReader.
        /// </summary>
        /// <param name="device">Device to create the index buffers with.
        /// This must be called before any draw calls are made.
        /// </param>
        internal void Initialize(GraphicsDevice device)
        {
            // Sets the device, then the instance cap, then rebuilds the index buffer; the rebuild
            // needs both. For example, 24 vertices gives 65535 / 24 = 2730, which is capped at 60.
            // A vertexCount of 0 throws DivideByZeroException.
            graphicsDevice = device;

            // we can put a maximum of 65535 indices in one vertex/index buffer combo
            // so we divide that number by the number of vertices in the buffer to
            // get the maximum number of instances
            //
            // note that instances arent uniquely identified per se like in instancing via vertex streams
            // multiple instances are instead passed as shader constants and indexed using the vertex count
            
            // the maximum number of instances we can draw based on vertex and index count
            int maxVertexInstances = ushort.MaxValue / vertexCount;
            // cap max instances per shader instancing batch at the max we can store in registers this frame
            maxInstances = Math.Min(maxVertexInstances, MaxShaderMatrices);

            // replicate the index data so it can be used in multiple draw calls
            ReplicateIndexData();            
        }

        /// <summary>
        /// Marks the technique to be updated on the next draw call.
        /// </summary>
        /// <param name="instancingTechnique">Technique to use for drawing.</param>
        internal void SetInstancingTechnique(InstancingTechnique instancingTechnique)
        {
            // tell the draw method to update the technique next time it is called
            techniqueChanged = true;
        }

        /// <summary>
        /// Replicates the index data so multiple instances can be drawn in a single call.
        /// </summary>
        void ReplicateIndexData()
        {
            // get the original, single instance index data from the existing IndexBuffer
            ushort[] srcIndexData = new ushort[indexCount];
            // The original indices must be read before the buffer is disposed below.
            indexBuffer.GetData<ushort>(srcIndexData);

            // dispose of the old buffer since it isn't usable, we're re-creating it below with more indices
            indexBuffer.Dispose();

            // For example, 36 indices times 60 instances gives 2160 indices.
            int numIndices = indexCount * maxInstances;

            // replicate the indices for each instance to be drawn
            // this is the list of new indices that will be used when we draw the instances
            ushort[] dstIndexData = new ushort[numIndices];
            int currentIndex = 0;
            for (int i = 0; i < maxInstances; i++)
            {
                // Copy i is offset by i * vertexCount. With 24 vertices and 60 copies, the largest
                // index is 1439. The 0xffff cap on maxInstances keeps every value within ushort.
                int currentVertex = i * vertexCount;
                for (int j = 0; j < indexCount; j++)
                {
                    dstIndexData[currentIndex] = (ushort)(srcIndexData[j] + currentVertex);
                    currentIndex++;
                }
            }

            // create the new IndexBuffer based on the indices in our dynamically built array
            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, dstIndexData.Length, BufferUsage.None);
            indexBuffer.SetData<ushort>(dstIndexData);
        }

        /// <summary>
        /// Draws all the instances of this model part.
        /// </summary>
        /// <param name="instancingTexture">Texture to use for shader instancing.</param>
        /// <param name="instanceTransforms">Array of per-instance transforms.</param>
        public void Draw(Texture2D instancingTexture, InstancingTechnique instancingTechnique, Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            // no state batching or instancing means we're rendering one instance at a time
            // and the only state we share is the texture
            // thus, we need to skip our pass techniques altogether and handle this
            // with our own special case called 'DrawNoInstancingOrStateBatching'
            if (instancingTechnique == InstancingTechnique.NoInstancingOrStateBatching)
            {
                // The early return matters because this helper begins and ends the effect once per
                // instance itself.
                DrawNoInstancingOrStateBatching(instanceTransforms, view, projection);
                return;
            }

            // set render states global to instancing techniques in general
            SetRenderStates(instancingTechnique, view, projection);

            // draw geometry
            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();

                // Techniques without a case here still run their passes but draw nothing.
                switch (instancingTechnique)
                {
                    case InstancingTechnique.VFetchInstancing:
                        DrawShaderInstancing(instancingTexture, instanceTransforms);
                        break;

                    case InstancingTechnique.NoInstancing:
                        effect.Parameters["Texture"].SetValue(instancingTexture);
                        DrawNoInstancing(instanceTransforms);
                        break;
                }

                pass.End();
            }
            effect.End();
        }

        /// <summary>
        /// Sets the render states global to all instancing techniques.
        /// </summary>
        void SetRenderStates(InstancingTechnique instancingTechnique, Matrix view, Matrix projection)
        {
            graphicsDevice.VertexDeclaration = vertexDeclaration;
            graphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            // The vertex source and index buffer are set on every call, because another draw may
            // have changed device state since the last one.
            graphicsDevice.Indices = indexBuffer;

            // change the shader to the current technique if necessary
            if (techniqueChanged)
            {
                // The technique is looked up by the enum's name, so the effect needs a technique
                // with that exact name. The name comes from the value passed to this call, not
                // from the one given to SetInstancingTechnique.
                string technique = instancingTechnique.ToString();
                effect.CurrentTechnique = effect.Techniques[technique];
                // Until SetInstancingTechnique is first called, the effect's default technique
                // stays in use.
                techniqueChanged = false; // reset the flag
            }

            // more than one instance in any mesh - sets for the first time before entering the passes 
            // and techniques are mutually exclusive so no need to check before setting the instancing
            // related state
            effect.Parameters["View"].SetValue(view);
            effect.Parameters["Projection"].SetValue(projection);
            effect.Parameters["VertexCount"].SetValue(vertexCount);
            
        }

        /// <summary>
        /// Draws the instances using shader instancing.
        /// </summary>
        /// <param name="instanceTexture">Texture to use for drawing.</param>
        /// <param name="instanceTransforms">Array of per-instance transforms.</param>
        void DrawShaderInstancing(Texture2D instanceTexture,Matrix[] instanceTransforms)
        {

            // we can only draw the maxInstances we can fit in one vertex and index buffer combo
            // so in the case that we have more instances than this we draw multiple sets of the
            // buffers. (we replicate the index data for maxInstances so we can do this).
            int start = 0;
                        
            // Instances are drawn in batches of at most maxInstances. With 150 instances and a cap
            // of 60, the batches are 60, 60 and 30. An empty array draws nothing.
            while (start < instanceTransforms.Length)
            {
                // work out how many instances to draw in this batch (to the max we can draw)
                int instancesInBatch = instanceTransforms.Length - start;
                if (instancesInBatch > maxInstances)
                {
                    instancesInBatch = maxInstances;
                }
                // copy array instanceTransform from the instanceTransforms array into the tempMatrices array
                Array.Copy(instanceTransforms, start, tempMatrices, 0, instancesInBatch);

                // set the shader constants and commit the changes
                // draw instancesInBatch amount
                effect.Parameters["Texture"].SetValue(instanceTexture);
                // All 60 matrices are uploaded each time. Entries past instancesInBatch may be
                // left over from an earlier batch, but only the first instancesInBatch index
                // copies are drawn.
                effect.Parameters["InstanceTransforms"].SetValue(tempMatrices);
                // CommitChanges is required because the parameters change while a pass is already
                // active.
                effect.CommitChanges();
                // The triangle count is instancesInBatch * indexCount / 3. For example, 30
                // instances of 36 indices gives 360 triangles.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, instancesInBatch * vertexCount, 
                                                     0, instancesInBatch * indexCount / 3);

                // move on to the next batch
                start += maxInstances;
            }
        }

        /// <summary>
        /// Draws the instances using the NI technique (one instance at a time).
        /// </summary>
        /// <param name="instanceTransforms">Array of per-instance transforms.</param>
        void DrawNoInstancing(Matrix[] instanceTransforms)
        {
            EffectParameter transform = effect.Parameters["NoInstancingTransform"];

            for (int i = 0; i < instanceTransforms.Length; i++)
            {
                // draw one at a time, one single instance per draw call
                // just change the shader constant each time
                transform.SetValue(instanceTransforms[i]);
                effect.CommitChanges();
                // Only the first copy of the replicated indices is drawn, since it references the
                // base vertices.
                graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
            }
        }

        /// <summary>
        /// Draws the instances using NI + NSB.
        /// </summary>
        /// <param name="instanceTransforms">Array of per-instance transforms.</param>
        void DrawNoInstancingOrStateBatching(Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            EffectParameter transform = effect.Parameters["NoInstancingTransform"];

            for (int i = 0; i < instanceTransforms.Length; i++)
            {
                // set the shader constant and commit the change
                // we're breaking state batching by setting the render states each time this occurs
                // this special case forces us to use the 'Standard' (NoInstancing) technique every time
                transform.SetValue(instanceTransforms[i]);
                // Render states are reapplied per instance, and the NoInstancing technique is
                // selected only if a technique change is pending.
                SetRenderStates(InstancingTechnique.NoInstancing, view, projection);
                
                // drawing code
                effect.Begin();
                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, indexCount / 3);
                    pass.End();
                }
                effect.End();
            }
        }
    }
}

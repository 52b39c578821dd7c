using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// A model whose parts draw many copies of themselves, one per transform, in few draw calls.
    /// The scenery is drawn through it by InstancedModelManager.
    /// </summary>
    public class InstancedModel
    {
        internal List<InstancedModelPart> modelParts = new List<InstancedModelPart>();

        InstancingTechnique instancingTechnique = InstancingTechnique.NoInstancing;

        /// <summary>
        /// Must be called before the first draw.
        /// </summary>
        public void Initialize(GraphicsDevice device)
        {
            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Initialize(device);
                modelPart.SetInstancingTechnique(instancingTechnique);
            }
        }

        public void DrawInstances(Texture2D texture, Matrix[] instanceTransforms, Matrix view, Matrix projection)
        {
            foreach (InstancedModelPart modelPart in modelParts)
            {
                modelPart.Draw(texture, instancingTechnique, instanceTransforms, view, projection);
            }
        }
    }

    /// <summary>
    /// Reads an InstancedModel from its .xnb: the count of parts, then each part.
    /// </summary>
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            InstancedModel model = new InstancedModel();

            int partCount = input.ReadInt32();

            for (int i = 0; i < partCount; i++)
            {
                model.modelParts.Add(input.ReadObject<InstancedModelPart>());
            }

            return model;
        }
    }
}

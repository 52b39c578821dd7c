using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Draws static models in batches, one batch per distinct texture, sharing a single instanced
    /// model.
    /// </summary>
    class InstancedModelManager
    {
        /// <summary>
        /// Indexes in these three lists line up: entry i of each belongs to the same texture.
        /// </summary>
        private List<List<StaticInstance>> _StaticInstanceContainers; //One list of static instances per texture, built once at start and never cleared
        private List<Texture2D> _instanceTextures;
        private List<Matrix[]> _Transforms;

        private InstancedModel _instancedModel;
        private GraphicsDevice _graphicsDevice;

        public InstancedModelManager(GraphicsDevice g)
        {
            _StaticInstanceContainers = new List<List<StaticInstance>>();
            _instanceTextures = new List<Texture2D>();
            _Transforms = new List<Matrix[]>();
            _graphicsDevice = g;
            _instancedModel = AssetManager.GetInstModel("Cats");
           
            _instancedModel.Initialize(_graphicsDevice);
        }

        public void AddNewInstance(StaticInstance si)
        {//Store a new transform under the matching texture
            // Ends as the count of textures when no match is found, which is the slot the new
            // lists are appended at.
            int index = 0;
            bool unique = false;
            for (int i = 0; i < _instanceTextures.Count; i++)
            {
                if (_instanceTextures[i] == si.Texture) {
                    _StaticInstanceContainers[i].Add(si);
                    // Each texture gets a fixed array of 500 transforms until Draw trims it, so a
                    // 501st instance before the first Draw throws.
                    _Transforms[i][_StaticInstanceContainers[i].Count - 1] = si.Transform;
                    unique = true;
                    break;
                }

                index = i + 1;
            }

            if (!unique){
                _instanceTextures.Add(si.Texture);
                _StaticInstanceContainers.Add(new List<StaticInstance>());
                // The array is sized ahead so instances can be written by position before Draw
                // resizes it.
                _Transforms.Add(new Matrix[500]);
                _Transforms[index][0] = si.Transform;
                _StaticInstanceContainers[index].Add(si);
            }
        }

        public void Draw(Matrix view, Matrix proj)
        {
            for (int i = 0; i < _StaticInstanceContainers.Count; i++)
            {
                Matrix[] arrayToUse = _Transforms[i];
                // Trims the transform array to the instance count so only filled slots are drawn,
                // e.g. 500 slots holding 3 instances become 3.
                if (_Transforms[i].Length != _StaticInstanceContainers[i].Count)//If the size of the arrays don't match
                {
                    // Array.Resize allocates a new array, so each instance is handed the new array
                    // and its index again below.
                    Array.Resize<Matrix>(ref arrayToUse, _StaticInstanceContainers[i].Count);//Copy the array
                    _Transforms[i] = arrayToUse;//And reassign in the list
                    for (int j = 0; j < arrayToUse.Length; j++)
                    {
                        _StaticInstanceContainers[i][j].AssignArray(_Transforms[i], j);
                    }
                }

                _instancedModel.DrawInstances(_instanceTextures[i], arrayToUse, view, proj);
            }
        }
    }
}

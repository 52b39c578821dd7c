using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GalvaNia
{
    /// <summary>
    /// Groups static scenery by matching texture and model string so each group is drawn in one
    /// instanced call.
    /// </summary>
    public class InstancedModelManager
    {
        List<List<StaticInstance>> _StaticInstanceContainers;
        List<Texture2D> _instanceTextures; 
        List<Matrix[]> _Transforms;
        List<InstancedModel> _instancedModels;
        List<string> _modelStrings;
        InstancedModel _instancedModel;
  
        public List<List<StaticInstance>> StaticInstanceContainers
        {
            get { return _StaticInstanceContainers; }
        }

        GraphicsDevice _graphicsDevice;

        public InstancedModelManager(GraphicsDevice g)
        {
            _StaticInstanceContainers = new List<List<StaticInstance>>();
            _instanceTextures = new List<Texture2D>();
            _Transforms = new List<Matrix[]>();
            _instancedModels = new List<InstancedModel>();
            _modelStrings = new List<string>();
            _graphicsDevice = g;
            _instancedModel = AssetManager.GetInstModel("cats");
            _instancedModel.Initialize(_graphicsDevice);
        }

        /// <summary>
        /// Refreshes each group's matrices from its instances; call after instances move and before
        /// Draw.
        /// </summary>
        public void UpdateMatrices()
        {
            for (int i = 0; i < _StaticInstanceContainers.Count; i++)
            {
                for (int j = 0; j < _StaticInstanceContainers[i].Count; j++)
                {
                    // Index j matches the instance's position in its container, so the two lists
                    // must stay in the same order.
                    _Transforms[i][j] = _StaticInstanceContainers[i][j].Transform;
                }
            }
        }

        public void AddNewInstance(StaticInstance si)
        {
            
               // Ends as the count of existing groups when no match is found, which is the index
               // the new group will get.
               int temp = 0;
               bool b = false;
               for (int i = 0; i < _instanceTextures.Count; i++)
               {
                   if (_instanceTextures[i] == si.Texture && _modelStrings[i] == si.ModelString)
                   {
                       _StaticInstanceContainers[i].Add(si);
                       // Each array starts with 750 slots and Draw shrinks it to the current
                       // count, so it grows when an instance no longer fits.
                       if (_StaticInstanceContainers[i].Count > _Transforms[i].Length)
                       {
                           Matrix[] ma = _Transforms[i];
                           Array.Resize<Matrix>(ref ma, _StaticInstanceContainers[i].Count);
                           _Transforms[i] = ma;
                       }
                       _Transforms[i][_StaticInstanceContainers[i].Count - 1] = si.Transform;
                       b = true;
                       break;
                   }
                   else
                   {
                       temp = i+1;
                       b = false;
                   }
               }

               if (!b)
               {
               _instanceTextures.Add(si.Texture);
               _modelStrings.Add(si.ModelString);
               _instancedModels.Add(new InstancedModel());
               // The placeholder is replaced straight away by the asset for this model string.
               _instancedModels[_instancedModels.Count - 1] = AssetManager.GetInstModel(si.ModelString);
               _instancedModels[_instancedModels.Count - 1].Initialize(_graphicsDevice);
               _StaticInstanceContainers.Add(new List<StaticInstance>());
               const int increaseSize = 750;
               _Transforms.Add(new Matrix[increaseSize]);
               _Transforms[temp][0] = si.Transform;
               _StaticInstanceContainers[temp].Add(si);
               } 
        }

        public void Draw(Matrix view, Matrix proj)
        {
            for (int i = 0; i < _StaticInstanceContainers.Count; i++)
            {             
                Matrix[] ma = _Transforms[i];
                // Trims the array to the live instance count so only real instances are drawn.
                Array.Resize<Matrix>(ref ma, _StaticInstanceContainers[i].Count);
                _Transforms[i] = ma;
                for (int j = 0; j < ma.Length; j++)
                {
                    // Gives each instance the shared array and its slot index.
                    _StaticInstanceContainers[i][j].AssignArray(_Transforms[i], j);
                }
                _instancedModels[i].DrawInstances(_instanceTextures[i], _Transforms[i], view, proj);                               
            }
        }
    }
}

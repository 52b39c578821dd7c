/*
 * Batches static instances into groups that share a texture and a model string, so each group is
 * drawn with one instanced call. Five lists run in parallel by group index: texture, model string,
 * instanced model, instance list and transform array. AddNewInstance finds or creates the group
 * and writes the instance's matrix. UpdateMatrices copies current transforms into the arrays. Draw
 * trims each array to its instance count before drawing.
 */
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
    public class InstancedModelManager
    {
        /// <summary>
        /// Index i refers to the same group in every one of these lists, so they must always grow
        /// together.
        /// </summary>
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

        public InstancedModelManager(GraphicsDevice graphicsDevice)
        {
            _StaticInstanceContainers = new List<List<StaticInstance>>();
            _instanceTextures = new List<Texture2D>();
            _Transforms = new List<Matrix[]>();
            _instancedModels = new List<InstancedModel>();
            _modelStrings = new List<string>();
            _graphicsDevice = graphicsDevice;
            _instancedModel = AssetManager.GetInstModel("cats");
            _instancedModel.Initialize(_graphicsDevice);
        }

        public void UpdateMatrices()
        {
            // Relies on each transform array being at least as long as its instance list, which
            // AddNewInstance keeps by growing it.
            for (int i = 0; i < _StaticInstanceContainers.Count; i++)
            {
                for (int j = 0; j < _StaticInstanceContainers[i].Count; j++)
                {
                    _Transforms[i][j] = _StaticInstanceContainers[i][j].Transform;
                }
            }
        }

        public void AddNewInstance(StaticInstance instance)
        {
            
               // If nothing matches, this ends as the number of existing groups, the index the new
               // group will get; with 3 unmatched groups it is 3.
               int newGroupIndex = 0;
               bool found = false;
               for (int i = 0; i < _instanceTextures.Count; i++)
               {
                   // A group matches only when both the texture and the model string are equal.
                   if (_instanceTextures[i] == instance.Texture && _modelStrings[i] == instance.ModelString)
                   {
                       _StaticInstanceContainers[i].Add(instance);
                       // Each array starts with 750 slots and Draw shrinks it to the current
                       // count, so it grows when an instance no longer fits.
                       if (_StaticInstanceContainers[i].Count > _Transforms[i].Length)
                       {
                           Matrix[] transforms = _Transforms[i];
                           Array.Resize<Matrix>(ref transforms, _StaticInstanceContainers[i].Count);
                           _Transforms[i] = transforms;
                       }
                       // The new matrix goes into the slot matching the instance's position in its
                       // list.
                       _Transforms[i][_StaticInstanceContainers[i].Count - 1] = instance.Transform;
                       found = true;
                       break;
                   }
                   else
                   {
                       newGroupIndex = i+1;
                       found = false;
                   }
               }

               if (!found)
               {
               _instanceTextures.Add(instance.Texture);
               _modelStrings.Add(instance.ModelString);
               // Each new group loads its own instanced model and initializes it with the device
               // before Draw uses it.
               _instancedModels.Add(AssetManager.GetInstModel(instance.ModelString));
               _instancedModels[_instancedModels.Count - 1].Initialize(_graphicsDevice);
               _StaticInstanceContainers.Add(new List<StaticInstance>());
               const int initialCapacity = 750;
               _Transforms.Add(new Matrix[initialCapacity]);
               // A new group starts with its first instance in slot 0 of a fresh 750-slot array.
               _Transforms[newGroupIndex][0] = instance.Transform;
               _StaticInstanceContainers[newGroupIndex].Add(instance);
               } 
        }

        public void Draw(Matrix view, Matrix proj)
        {
            for (int i = 0; i < _StaticInstanceContainers.Count; i++)
            {             
                Matrix[] transforms = _Transforms[i];
                // Array.Resize sets the length to exactly the instance count, so DrawInstances
                // gets only the group's live transforms and no unused default matrices.
                Array.Resize<Matrix>(ref transforms, _StaticInstanceContainers[i].Count);
                _Transforms[i] = transforms;
                for (int j = 0; j < transforms.Length; j++)
                {
                    // Resize can allocate a new array, so every instance is handed the current
                    // array and its index on each draw.
                    _StaticInstanceContainers[i][j].AssignArray(_Transforms[i], j);
                }
                _instancedModels[i].DrawInstances(_instanceTextures[i], _Transforms[i], view, proj);                               
            }
        }
    }
}

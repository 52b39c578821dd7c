/*
 * Declares the part of Level's state that deals with static instances: a list of StaticInstance
 * objects, an array of matrices, an array of textures and a flag, with no logic of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using GalvaNiaLibrary;

namespace GalvaNia
{
    public partial class Level
    {
        private List<StaticInstance> instances;

        private Matrix[] instanceTransforms;

        private Texture2D[] instanceTextures;

        /// <summary>
        /// Starts false for each new Level object.
        /// </summary>
        bool moved = false;
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Components;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// A boulder that resets the level when either splitter touches it.
    /// </summary>
    class LavaBoulder : Boulder
    {
        public LavaBoulder(Level level, String modelName, Vector3 position, string bouldertexture)
            : base(level, modelName, position, bouldertexture)
        {
            Scale = 4;
            mass = 20;
            CollisionCategory = CollisionCategory.All;
            CollidesWith = CollisionCategory.All;
            texture = AssetManager.GetTexture(bouldertexture);
            // Creates a second circle body on top of the one the base constructor already made.
            CreateCircleBody(7, mass, 50);
            geom.RestitutionCoefficient = .5f;
            geom.FrictionCoefficient = 0.5f;
            geom.CollisionCategories = CollisionCategory;
            geom.CollidesWith = CollidesWith;
        }

        public override void Update(GameTime gameTime)
        {
            // Checked before the base update, so the reset happens before the boulder moves this
            // frame; unlike Bomb, Splitter2 resets even when inactive.
            if (IsColliding(level.Player.Splitter1.Geom) || IsColliding(level.Player.Splitter2.Geom))
            {
                level.Reset();
            }
            base.Update(gameTime);
        }
    }
}

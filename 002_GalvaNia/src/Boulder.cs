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
    /// Rolling circle body that collides with every category.
    /// </summary>
    class Boulder : GameObject
    {
        public Boulder(Level level, String modelName, Vector3 position, string bouldertexture)
            : base(level, modelName, position, true, false)
        {
            Scale = 4;
            mass = 20;
            CollisionCategory = CollisionCategory.All;
            CollidesWith = CollisionCategory.All;
            texture = AssetManager.GetTexture(bouldertexture);
            // The circle body is radius 7 physics units while the model is drawn at Scale 4; the
            // two are set independently.
            CreateCircleBody(7, mass, 50);
            geom.RestitutionCoefficient = .5f;
            geom.FrictionCoefficient = 0.5f;
            geom.CollisionCategories = CollisionCategory;
            geom.CollidesWith = CollidesWith;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Visual spin only: rotation follows horizontal speed, body.LinearVelocity.X / 200
            // radians per update.
            rotation += body.LinearVelocity.X / 200.0f;
        }
    }
}

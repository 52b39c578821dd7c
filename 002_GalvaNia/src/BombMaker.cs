using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;


namespace GalvaNia
{
    /// <summary>
    /// Spawns a bomb just above itself about once per second.
    /// </summary>
    class BombMaker : GameObject
    {
        #region Fields
        TimeSpan timeRemaining;
        TimeSpan TimeUntilSpawn = TimeSpan.FromSeconds(1);
        readonly Random rnd = new Random();
        #endregion

        public BombMaker(Level level, Vector3 position, string modelName, string textureName,
            bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            width = 4f;
            height = 4f;
            mass = 0.1f;
            CreateRectangleBody(width, width, 1);
            geom.RestitutionCoefficient = 0.1f;
            geom.FrictionCoefficient = 0.1f;
            geom.CollisionGroup = 5;
            // A second 4x2 rectangle offset 2 below the centre and attached to the same body,
            // giving the spawner a wider base.
            Geom g = GeomFactory.Instance.CreateRectangleGeom(body, 4f, 2f, new Vector2(0, -2), 0f);
            level.PhysicsSimulator.Add(g);
            timeRemaining = TimeUntilSpawn;
            UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            timeRemaining -= gameTime.ElapsedGameTime;
            // Fires only once the timer goes below zero, and then resets it to a full second.
            if (timeRemaining < TimeSpan.FromSeconds(0))
            {
                SpawnBomb();
                timeRemaining = TimeUntilSpawn;
            }
        }



        private void SpawnBomb()
        {
            Vector3 bombStart = position;
            bombStart.Y += 2;
           Bomb bomb = new Bomb(level, bombStart,  "SphereHighPoly", "Bomb", false, true);
           // Gives a random sideways push between -2 and 2 and an upward push between 4 and 5, so
           // the bombs scatter.
           bomb.Body.ApplyImpulse(new Vector2(rnd.Next(-2000, 2000) / 1000.0f, 4+(float)rnd.NextDouble()));
        }
    }
}

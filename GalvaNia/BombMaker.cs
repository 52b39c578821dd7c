/*
 * Spawns bombs on a timer: a 4 by 4 body with an extra 4 by 2 geom below it counts down game time
 * and, once the countdown passes zero, creates a Bomb two units above itself with a random
 * impulse.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories; 
using FarseerGames.FarseerPhysics.Collisions;


namespace GalvaNia
{
    class BombMaker : GameObject
    {
        TimeSpan TimeUntilSpawn = TimeSpan.FromSeconds(1);
        TimeSpan timeRemaining;

        Random rnd = new Random();

        public BombMaker(Level level, Vector3 position, string modelName, string textureName, 
            bool isStatic, bool isActive)
            : base(level, modelName, textureName , 
                position, isActive, isStatic)
        {
            this.width = 4.0f;
            this.height = 4.0f;
            this.mass = 0.1f;
            this.CreateRectangleBody(width, width, 1.0f);
            this.geom.RestitutionCoefficient = 0.1f;
            this.geom.FrictionCoefficient = 0.1f;

            // The extra geom shares the maker's body, but it has to be added to the simulator by
            // hand because this factory overload is not given the simulator.
            Geom overspawner = GeomFactory.Instance.CreateRectangleGeom(this.body,
                            4.0f, 2.0f, new Vector2(0.0f, -2.0f), 0);
            level.PhysicsSimulator.Add(overspawner);

            timeRemaining = TimeUntilSpawn;
            this.UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            timeRemaining -= gameTime.ElapsedGameTime;
            if (timeRemaining < TimeSpan.Zero)
            {
                SpawnBomb();
                // Resetting to the full second drops any overshoot, so spawns come slightly more
                // than a second apart.
                timeRemaining = TimeUntilSpawn;
            }
        }

        void SpawnBomb()
        {
            Vector3 bPos = this.position;
            bPos.Y += 2.0f;
            Bomb bomb = new Bomb(this.level, bPos,
                "SphereHighPoly", "Bomb",
                false, true);

            // Horizontal impulse is a whole number from -2000 to 1999 divided by 1000, so -2.0 to
            // 1.999; vertical impulse is 4 plus a value in [0, 1), so it always points up with a
            // size between 4 and 5.
            bomb.Body.ApplyImpulse(new Vector2(rnd.Next(-2000, 2000) / 1000.0f, 4 + (float)rnd.NextDouble()));
            
        }
    }

}

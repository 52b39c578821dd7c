/*
 * A timed hazard that counts down five seconds of game time from creation. On every update it
 * resets the whole level if it touches Splitter1, or Splitter2 while that one is active. Once the
 * countdown drops below zero, it takes itself out of physics and out of the level's object list.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

#endregion
namespace GalvaNia
{
    class Bomb : FurryObject
    {
        private TimeSpan timeRemaining;
        private TimeSpan TimeToExplodeAt = TimeSpan.FromSeconds(5);
        public Bomb(Level level, Vector3 position, string modelName, string textureName, bool isStatic, bool isActive)
            : base(level, modelName, textureName, 1.0f, 0.1f, position, isStatic, isActive )
        {
            Scale = 0.5f;
            geom.RestitutionCoefficient = 1f;
            geom.FrictionCoefficient = 1f;
            timeRemaining = TimeToExplodeAt;
            nrOfLayers = 30;
            UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            timeRemaining -= gameTime.ElapsedGameTime;
            // Splitter1 counts whether it is active or not, while Splitter2 counts only while
            // IsActive.
            if (IsColliding(level.Player.Splitter1.Geom) || (IsColliding(level.Player.Splitter2.Geom) && level.Player. Splitter2.IsActive ))
            {
                level.Reset();
            }
            // The countdown is tested strictly below zero and after the collision test, so a touch
            // in the final frame still resets the level first.
            if (timeRemaining < TimeSpan.Zero)
            {
                Explode();
            }
        }

        protected void Explode()
        {
            Remove();
            // Out of the level too, so a spent bomb no longer ends an attempt where it lay.
            level.GameObjects.Remove(this);
        }
    }
}

using System;

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Utilities;

using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Resets the level when touched by a player, and removes itself when its timer runs out.
    /// </summary>
    class Bomb : FurryObject
    {
        private TimeSpan timeRemaining;
        /// <summary>
        /// Five seconds from construction; the timer is set only in the constructor.
        /// </summary>
        private TimeSpan TimeToExplodeAt = TimeSpan.FromSeconds(5);

        public Bomb(Level level, Vector3 position, String modelName, string textureName, bool isStatic, bool isActive)
            : base(level, modelName, textureName, 1.0f, .1f, position, isStatic, isActive)
        {
            Scale = .5f;
            geom.RestitutionCoefficient = 1;
            geom.FrictionCoefficient = 1;
            // Geoms sharing group 5 do not collide with each other.
            geom.CollisionGroup = 5;
            timeRemaining = TimeToExplodeAt;
            nrOfLayers = 30;
            UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            timeRemaining -= gameTime.ElapsedGameTime;

            // && binds tighter than ||, so any Splitter1 contact resets, while Splitter2 contact
            // resets only if Splitter2 is active.
            if (IsColliding(level.Player.Splitter1.Geom) || IsColliding(level.Player.Splitter2.Geom)
                && level.Player.Splitter2.IsActive)
            {
                level.Reset();
            }

            if (timeRemaining < TimeSpan.FromSeconds(0))
                Explode();
        }
        protected void Explode() 
        {
            Remove();
        }
    }
}

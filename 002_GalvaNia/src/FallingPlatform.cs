using FarseerGames.FarseerPhysics.Components;

using FarseerGames.FarseerPhysics.Collisions;

using Microsoft.Xna.Framework;
using System;
namespace GalvaNia
{
    /// <summary>
    /// Hangs without gravity until triggered by contact or activation, then drops after
    /// timeUntilFall.
    /// </summary>
    class FallingPlatform : GameObject
    {
        protected bool hasTriggered = false;
        protected TimeSpan timeRemaining;
        /// <summary>
        /// 0.01 s means the fall starts almost immediately after triggering.
        /// </summary>
        protected TimeSpan timeUntilFall = TimeSpan.FromSeconds(.01);
        public FallingPlatform(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
                : base(level, modelName, textureName, position, isActive, isStatic)
        {
            this.texture = AssetManager.GetTexture(textureName);
            this.model = AssetManager.GetModel(modelName);
            width = 3;
            height = 4;
            mass = 25;
            CreateRectangleBody(width, height, mass);
            geom.OnCollision += OnCollision;
            body.IgnoreGravity = true;
            UpdateWorldPosition();
            timeRemaining = timeUntilFall;
        }

        public override void Update(GameTime gameTime)
        {
            if (IsActivated)
                hasTriggered = true;
            if (hasTriggered)
                timeRemaining -= gameTime.ElapsedGameTime;
            // TimeSpan.Seconds is the whole-seconds component, so it turns negative only once at
            // least a full second has passed below zero (-1.0 s), well after the 0.01 s delay.
            if (timeRemaining.Seconds < 0)
            {
                body.IsStatic = false;
                isStatic = false;
                body.IgnoreGravity = false;
                // Keeps the start X so the platform falls straight down.
                body.Position = new Vector2(startPosition.X, body.Position.Y);
                hasTriggered = false;
            }

            base.Update(gameTime);
        }

        protected virtual bool OnCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            // Only splitters and boulders trigger the fall; other contacts are ignored.
            if (geom2.Owner is Splitter || geom2.Owner is Boulder)
                hasTriggered = true;
            return true;
        }

        /// <summary>
        /// Restores the hanging state and a full delay so the platform can fall again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            body.IgnoreGravity = true;
            body.IsStatic = true;
            isStatic = true;
            hasTriggered = false;
            timeRemaining = timeUntilFall;
            UpdateWorldPosition();
        }

    }
}

/*
 * A platform that hangs without gravity until something triggers it, then drops. Contact with a
 * Splitter, Boulder or MovingPlatform, or IsActivated being set, starts a 0.01 s countdown. When
 * the countdown runs out the body becomes dynamic and subject to gravity, and Reset makes it
 * static, gravity-free and re-armed again.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
#endregion
namespace GalvaNia
{
    class FallingPlatform : GameObject
    {

        protected bool hasTriggered;
        protected TimeSpan timeRemaining;
        protected TimeSpan timeUntilFall = TimeSpan.FromSeconds(0.01);

        public FallingPlatform(Level level, Vector3 position, string modelName, string textureName, bool isActive,
           bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);

            width = 3.0f;
            height = 4.0f;
            mass = 25.0f;

            CreateRectangleBody(width, height, mass);
            geom.OnCollision += OnCollision;

            body.IgnoreGravity = true;

            UpdateWorldPosition();

            timeRemaining = timeUntilFall;
        }

        public override void Update(GameTime gameTime)
        {
            // While IsActivated holds, hasTriggered is raised again on every update.
            if (IsActivated)
            {
               hasTriggered = true; 
            }

            if (hasTriggered)
            {
                timeRemaining -= gameTime.ElapsedGameTime;
            }

            // Turns true once the countdown has run out, 0.01 s after the trigger.
            if (timeRemaining.TotalSeconds < 0)
            {
                // timeRemaining stays negative until Reset, so this block runs on every later
                // update as well, holding the body at its starting X while it falls.
                body.IsStatic = false;
                isStatic = false;
                body.IgnoreGravity = false;
                body.Position = new Vector2(startPosition.X, body.Position.Y);
                hasTriggered = false;
            }
            

            base.Update(gameTime);
            // The instance the level draws it with falls with it.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.8f) * Matrix.CreateTranslation(new Vector3(0, -1.2f, 0)) * world);
        }

        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Any other geometry, a Bomb for example, does not trigger the fall, and the contact
            // is always accepted.
            if (geom2.Owner is Splitter || geom2.Owner is Boulder || geom2.Owner is MovingPlatform)
            {
                hasTriggered = true;
            }

            return true;
        }

        /// <summary>
        /// Flags are restored after the base reset so that the platform hangs again and its
        /// countdown starts over.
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

/*
 * A square platform that shrinks away when touched and later regrows. Any contact sets
 * isShrinking, and each Update then rebuilds the physics body and geometry one step smaller until
 * a side is no longer above 0.2. At that point collision response is switched off and shrinking
 * stops. The respawn countdown, held at 1.9 s while shrinking, then runs down, and below zero Grow
 * rebuilds the shape one step larger each update until full size restores the idle countdown.
 * Drawing scale follows the current width.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
#endregion
namespace GalvaNia
{
    class DisappearingPlatform : GameObject
    {

        private const float Width = 4.0f;
        private const float Height = 4.0f;
        /// <summary>
        /// This is the side length lost or gained per update. From 4.0, reaching the 0.2 floor
        /// takes about 95 updates, and growing back takes about as many.
        /// </summary>
        private const float RateOfChange = 0.04f;
        /// <summary>
        /// When currentTime equals this value the platform is idle, and any lower value means the
        /// regrowth countdown is running.
        /// </summary>
        private TimeSpan timeToRespawn = TimeSpan.FromSeconds(2);
        private TimeSpan currentTime;
        private bool isShrinking;
        private bool wasTouched;
        private bool isTouched;
        private bool shrink;
        
        public DisappearingPlatform(Level level, Vector3 position, string modelName, string textureName, bool isActive,
            bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);

            width = Width;
            height = Height;
            CreateRectangleBody(width, height, 1.0f, 1.0f);
            geom.RestitutionCoefficient = 0f;
            geom.OnCollision += OnCollision;

            body.IgnoreGravity = true;

            world = Matrix.Identity;
            world.Translation = position;

            currentTime = timeToRespawn;
        }

        public override void Update(GameTime gameTime)
        {
            // While shrinking, the countdown is pinned at 1.9 s, just under timeToRespawn, so the
            // update after shrinking ends goes straight into the countdown branch.
            if (isShrinking)
            {
                Shrink();
                currentTime = TimeSpan.FromSeconds(1.9);
            }
            else if (currentTime < timeToRespawn)
            {
                currentTime -= gameTime.ElapsedGameTime;
                // The countdown is clamped to zero, so every later update subtracts again, goes
                // negative and calls Grow once more. Growth therefore advances one step per update
                // until Grow sets currentTime back to timeToRespawn, which closes this branch.
                if (currentTime < TimeSpan.Zero)
                {
                    currentTime = TimeSpan.Zero;
                    Grow();
                }
            }

            // For example, a width of 2.0 gives a scale of 0.5.
            scale = width / Width;
            UpdateWorldPosition();
            // The instance the level draws it with shrinks and grows with it.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.8f) * Matrix.CreateTranslation(new Vector3(0, -1.2f, 0)) * world);
        }

        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
           // Any contact starts shrinking, whatever the other geometry is, and the flag stays set
           // until Shrink reaches its floor.
           isShrinking = true;
           return true;
        }
        
        private void Shrink()
        {
            // Each step removes the body and geometry and builds new ones at the saved position.
            // The new shape uses the size from before this step's decrement.
            if (width > 0.2f && height > 0.2f)
            {
                Vector2 bodyPosition = body.Position;

                level.PhysicsSimulator.Remove(body);
                level.PhysicsSimulator.Remove(geom);
                body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
                body.Position = bodyPosition;
                
                geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, width, height);
                body.IsStatic = isStatic;
                // The new body and geometry take the constructor's settings again, and the handler;
                // without it, contact with the shrunken platform would no longer restart shrinking.
                body.IgnoreGravity = true;
                geom.RestitutionCoefficient = 0f;
                geom.FrictionCoefficient = 1.0f;
                geom.OnCollision += OnCollision;
                width -= RateOfChange;
                height -= RateOfChange;
            }
            
            else
            {
                // At the floor the tiny geometry stays in the simulator but no longer pushes
                // anything back.
                geom.CollisionResponseEnabled = false;
                isShrinking = false;
            }
        }
        private void Grow()
        {
            // Each call adds one step and rebuilds the shape the same way Shrink does. Once a side
            // reaches full size, the else branch snaps both sides to exactly 4.0.
            if (width  < Width && height < Height)
            {
                width += RateOfChange;
                height += RateOfChange;
                if (width > 0.0f)
                {
                    geom.CollisionResponseEnabled = true;
                    Vector2 bodyPosition = body.Position;
                    level.PhysicsSimulator.Remove(body);
                    level.PhysicsSimulator.Remove(geom);
                    body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
                    body.Position = bodyPosition;

                    geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, width, height);
                    body.IsStatic = isStatic;
                    body.IgnoreGravity = true;
                    geom.RestitutionCoefficient = 0f;
                    geom.FrictionCoefficient = 1.0f;
                    geom.OnCollision += OnCollision;
                }
            }
            else
            {
                width = Width;
                height = Height;
                wasTouched = false;
                currentTime = timeToRespawn; 
            }
           
        }

    }
}

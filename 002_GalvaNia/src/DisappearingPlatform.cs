using System;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Components;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    /// <summary>
    /// Any contact makes it shrink away, then it grows back after a respawn delay.
    /// </summary>
    class DisappearingPlatform : GameObject
    {
        private const float Width = 4;
        private const float Height = 4;

        /// <summary>
        /// Size change per update; from 4 down to 0.2 takes about 95 updates.
        /// </summary>
        private const float RateOfChange = 0.04f;

        private TimeSpan timeToRespawn = TimeSpan.FromSeconds(2);
        private TimeSpan currentTime;

        private bool isShrinking;
        private bool wasTouched;
        private bool isTouched;

        private bool shrink;

        public DisappearingPlatform(Level level, Vector3 position, String modelName, string textureName,
                                       bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            this.texture = AssetManager.GetTexture(textureName);
            this.model = AssetManager.GetModel(modelName);
            width = 4;
            height = 4;
            CreateRectangleBody(width, height, 1.0f, 1.0f);
            // Geoms sharing a collision group do not collide with each other.
            geom.CollisionGroup = 2;
            geom.RestitutionCoefficient = 0;
            geom.OnCollision += OnCollision;
            body.IgnoreGravity = true;
            world = Matrix.Identity;
            world.Translation = position;
            currentTime = timeToRespawn;
        }

        public override void Update(GameTime gameTime)
        {
            // The timer stays pinned at 1.9 s while shrinking; once shrinking stops it counts down
            // from there and then regrowth starts.
            if (isShrinking)
            {
                Shrink();
                // Must be below timeToRespawn, or the countdown branch never runs.
                currentTime = TimeSpan.FromSeconds(1.9);
            }
            else if (currentTime < timeToRespawn)
            {
                currentTime -= gameTime.ElapsedGameTime;
                if (currentTime < TimeSpan.FromSeconds(0))
                {
                    currentTime = TimeSpan.FromSeconds(0);
                    Grow();
                }
            }
            // Model scale follows the physics size: width 4 gives scale 1.
            scale = width / 4;
            UpdateWorldPosition();
        }

        protected virtual bool OnCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            isShrinking = true;
            return true;
        }

        /// <summary>
        /// Farseer geoms cannot be resized, so each step removes the body and geom and rebuilds
        /// them at the new size, keeping position and rehooking the collision handler.
        /// </summary>
        private void Shrink()
        {
            if (width > 0.2f && height > 0.2f)
            {
                //remember the old body info
                Vector2 nPosition = body.Position;
                //remove the old body and geometry
                level.PhysicsSimulator.Remove(body);
                level.PhysicsSimulator.Remove(geom);

                //create a new body and geom with the new info
                body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
                body.Position = nPosition;
                geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, width, height);
                body.IsStatic = isStatic;
                geom.OnCollision += OnCollision;
                width -= RateOfChange;
                height -= RateOfChange;
            }
            else
            {
                // At minimum size the geom stops responding, so the player passes through it.
                geom.CollisionResponseEnabled = false;
                isShrinking = false;
            }
        }

        /// <summary>
        /// Rebuilds one step larger per update until 4 by 4, then resets the timer to full so the
        /// countdown branch stops.
        /// </summary>
        private void Grow()
        {
            if (width < 4 && height < 4)
            {
                width += RateOfChange;
                height += RateOfChange;
                if (width > 0)
                {
                    geom.CollisionResponseEnabled = true;
                    //remember the old body info
                    Vector2 nPosition = body.Position;
                    //remove the old body and geometry
                    level.PhysicsSimulator.Remove(body);
                    level.PhysicsSimulator.Remove(geom);

                    //create a new body and geom with the new info
                    body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
                    body.Position = nPosition;
                    geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, width, height);
                    body.IsStatic = isStatic;
                    geom.OnCollision += OnCollision;
                }
            }
            else
            {
                width = 4;
                height = 4;
                wasTouched = false;
                currentTime = timeToRespawn;
            }
        }
    }
}

using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Static, gravity-free body with three rectangle geoms; a splitter touching the middle geom is
    /// marked as inside the cannon and steers its rotation.
    /// </summary>
    class Cannon : GameObject
    {
        public const float Force = 200;
        protected Geom[] geoms;
        protected Vector3 m_v3Dir;

        protected Vector2 m_fireDirection;
        public Vector2 cannonDirection
        {
            get { return m_fireDirection; }
            set { m_fireDirection = value; }
        }

        public Cannon(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            this.texture = AssetManager.GetTexture(textureName);
            this.model = AssetManager.GetModel(modelName);
            this.m_fireDirection = new Vector2(0, 1);
            this.m_v3Dir = new Vector3();
            Load();
            UpdateWorldPosition();
        }

        private void Load()
        {
            width = 4;
            height = 4;
            mass = 1000;
            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
            body.Position = startPosition;
            body.IgnoreGravity = true;
            body.IsStatic = true;

            // Geoms are offset from the body centre: with width 4 the side pieces sit at x = -3
            // and x = +3, and the middle piece sits at y = -2.
            geoms = new Geom[3];
            geoms[0] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(-width * .75f, 0), 0);
            geoms[1] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 4, 1, new Vector2(0, -height * .5f ), 0);
            geoms[2] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(width * 3 / 4, 0), 0);
            foreach(Geom geom in geoms)
            {
                // Zero restitution and friction so a splitter settles into the cannon instead of
                // bouncing or sticking to its walls.
                geom.RestitutionCoefficient = 0;
                 geom.FrictionCoefficient = 0;
            }

            UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Only the middle geom counts as entering; touching the side pieces does not capture
            // the splitter.
            if (IsColliding(geoms[1], level.Player.Splitter1.Geom))
            {
                level.Player.Splitter1.IsInCannon = true;
                level.Player.Splitter1.CannonDir = m_fireDirection;
                rotation = level.Player.Splitter1.CannonRotation;
                body.Rotation = rotation;
            }
            // Rotation is always recomputed from the body, so the model follows the body whether
            // or not a splitter is inside.
            rotation = -body.Rotation;
            // Rotates Up about Z by the body angle; at angle 0 the fire direction stays (0, 1),
            // and X is negated to match the sign of the rendered rotation.
            m_v3Dir = Vector3.Transform(Vector3.Up, Matrix.CreateRotationZ(-body.Rotation));
            m_fireDirection.X = -m_v3Dir.X;
            m_fireDirection.Y = m_v3Dir.Y;
            UpdateWorldPosition();
        }

        protected virtual bool OnCollision(FarseerGames.FarseerPhysics.Collisions.Geom geom1, FarseerGames.FarseerPhysics.Collisions.Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList)
        {
            return true;
        }

        /// <summary>
        /// Resets aim to straight up; body and render rotation are both cleared so they agree on
        /// the next update.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            rotation = 0;
            body.Rotation = 0;
        }
    }
}

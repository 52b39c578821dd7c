/*
 * Builds a static, gravity-free physics body from three rectangles: two side walls and a floor
 * strip between them, leaving the shape open at +Y. When the player's first splitter touches the
 * floor strip, the cannon holds it and turns to match the splitter's CannonRotation. Each Update
 * copies that angle onto the body, then derives both the drawn rotation and the unit fire
 * direction from the body's angle, so the aim always follows the body. Goal inherits the same
 * three-piece body, and Reset returns the angle to zero.
 */
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;

namespace GalvaNia
{
    public class Cannon : GameObject
    {
		#region Fields
        public const float Force = 200;

        /// <summary>
        /// Index 0 is the left wall, 1 the floor strip that detects the splitter, and 2 the right
        /// wall; Goal also tests index 1.
        /// </summary>
        protected Geom[] geoms;
        protected Vector3 m_v3Dir;
        /// <summary>
        /// Unit aim vector, starting as (0, 1) and recomputed from the body angle on every Update.
        /// </summary>
        protected Vector2 m_fireDirection;
        #endregion

        #region Properties
        public Vector2 cannonDirection
        {
            get { return m_fireDirection; }
            set { m_fireDirection = value; }
        }
        #endregion

        #region Constructor
        public Cannon(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);
            m_fireDirection = new Vector2(0,1);
            m_v3Dir = new Vector3();
            Load();
            UpdateWorldPosition();
        }
        #endregion

        #region Methods

        #region Body Creation
        private void Load()
        {
            width = 4;
            height = 4;

            mass = 1000f;
            // Mass 1000 on a 4 by 4 body, made static and gravity-free below so that collisions
            // never move it.
            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
            body.Position = startPosition;
            body.IgnoreGravity = true;
            body.IsStatic = true;

            // Local offsets: the walls are centred at x = -3 and x = 3 and are 2 wide, so they
            // span -4..-2 and 2..4; the 4-wide floor at y = -2 fills the gap between them.
            geoms = new Geom[3];

            geoms[0] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(-3, 0), 0);
            geoms[0].RestitutionCoefficient = 0;
            geoms[0].FrictionCoefficient = 0;

            geoms[1] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 4, 1, new Vector2(0, -2), 0);
            geoms[1].RestitutionCoefficient = 0;
            geoms[1].FrictionCoefficient = 0;
            // Only the floor strip has a collision handler, so only contact with it changes the
            // splitter's response.
            geoms[1].OnCollision += OnCollision;

            geoms[2] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, 2, 4, new Vector2(3, 0), 0);
            geoms[2].RestitutionCoefficient = 0;
            geoms[2].FrictionCoefficient = 0;
            UpdateWorldPosition();
        }
        #endregion
        #region Update

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Capture happens only through the floor strip. The splitter receives m_fireDirection
            // as it was left by the previous frame, because the recompute below runs after this
            // block.
            if (IsColliding(geoms[1], level.Player.Splitter1.Geom))
            {
                level.Player.Splitter1.IsInCannon = true;
                level.Player.Splitter1.CannonDir = m_fireDirection;
                rotation = level.Player.Splitter1.CannonRotation;
                body.Rotation = rotation;
            }

            // The drawn rotation is the negated body angle a. The fire direction is Up rotated by
            // -a, which gives (sin a, cos a), with X then negated: a = 0 gives (0, 1) and a = pi/2
            // gives (-1, 0).
            rotation = -body.Rotation;
            m_v3Dir = Vector3.Transform(Vector3.Up, Matrix.CreateRotationZ(-body.Rotation));
            m_fireDirection.X = -m_v3Dir.X;
            m_fireDirection.Y = m_v3Dir.Y;
            UpdateWorldPosition();
        }
        #endregion
        #region Collision Stuff
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Changes the collision response of the player splitter, so they can enter the cannon. Check Update function on how cannon interacts with the player.
            if (geom2 == level.Player.Splitter1.Geom)
            {
                geom2.RestitutionCoefficient = 0;
            }
            // Returning true lets Farseer keep its normal contact response for this pair.
            return true;
        }
        #endregion

        #region Reset

        public override void Reset()
        {
            base.Reset();
            // Zeroes both the drawn angle and the body angle, so the next Update derives the fire
            // direction (0, 1).
            rotation = 0f;
            body.Rotation = 0f;
        }
        #endregion
        #endregion
    }
}

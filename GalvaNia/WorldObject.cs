/*
 * Holds the state shared by level objects (level, scale, mass, position, velocity, radius,
 * rotation, texture and facing) and exposes it through properties. Position has no setter and is
 * changed only through the SetPosition overloads. Velocity has no setter, so only subclasses
 * change it, through the field. Update and Draw do nothing here and are meant for subclasses to
 * override. The constructor that takes a texture name loads the texture at construction time, so
 * its level argument must not be null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Particle3DSample;
namespace GalvaNia
{
    /// <summary>
    /// Base for every level object: it holds a position, velocity, size and an optional texture.
    /// </summary>
    public abstract class WorldObject
    {
        #region Declarations
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        protected Level level;

        protected float scale = 1f;
        protected float mass = 1f;

        /// <summary>
        /// Vector3 is a struct, so the Position and Velocity getters return copies, and changing a
        /// copy does not move the object.
        /// </summary>
        protected Vector3 position = Vector3.Zero;
        protected Vector3 velocity = Vector3.Zero;

        protected float radius;
        protected float rotation;


        #endregion

        #region Properties
        public Texture2D Texture { get; set; }

        public bool IsActive { get; set; }

        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        public float Radius
        {
            get
            {
                return radius;
            }
            set
            {
                radius = value;
            }
        }

        public float Mass
        {
            get
            {
                return mass;
            }
            set
            {
                mass = value;
            }
        }

        /// <summary>
        /// Position is read-only here; it is changed through the SetPosition methods.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return position;
            }
        }
        /// <summary>
        /// Overwrites all three components, with the same effect as assigning the whole vector.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            this.position.X = position.X;
            this.position.Y = position.Y;
            this.position.Z = position.Z;
        }
        /// <summary>
        /// Leaves Z unchanged.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            position.X = x;
            position.Y = y;
        }
        public void SetPosition(float x, float y, float z)
        {
            position.X = x;
            position.Y = y;
            position.Z = z;
        }
        public void SetPositionX(float x)
        {
            position.X = x;
        }
        public void SetPositionY(float y)
        {
            position.Y = y;
        }
        public void SetPositionZ(float z)
        {
            position.Z = z;
        }        
        /// <summary>
        /// Drops Z and builds a new vector on each read: for example, position (3, 5, -2) gives (3,
        /// 5).
        /// </summary>
        public Vector2 Position2D
        {
            get
            {
                return new Vector2(position.X, position.Y);
            }
        }

        public Vector3 Velocity
        {
            get
            {
                return velocity;
            }
        }
        /// <summary>
        /// Also drops Z, and returns a fresh copy each time it is read.
        /// </summary>
        public Vector2 Velocity2D
        {
            get
            {
                return new Vector2(velocity.X, velocity.Y);
            }
        }

        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        /// <summary>
        /// Protected, so only subclasses read or set the facing.
        /// </summary>
        protected SpriteEffects Direction { get; set; }
        #endregion


        #region Constructors
        public WorldObject()
        {
        }

        public WorldObject(Level level)
        {
            this.level = level;
        }

        /// <summary>
        /// Loads the named texture from the Textures folder of the level's content manager.
        /// </summary>
        public WorldObject(Level level, string textureName)
        {
            this.level = level;
            // The path is the Textures folder plus the name: for example, "stone" loads the asset
            // Textures\stone.
            Texture = level.Content.Load<Texture2D>(@"Textures\" + textureName);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Empty here, so a subclass that calls base.Update gets no extra work from this class.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw()
        {
        }

        #endregion
    }


}

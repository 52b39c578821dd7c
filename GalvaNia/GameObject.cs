using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace GalvaNia
{
    /// <summary>
    /// A level object with a model and a physics body. It joins its level's object list when it is
    /// made; the level updates, draws and resets it. Objects placed by the level file carry the
    /// ids that link switches to what they drive.
    /// </summary>
    public abstract class GameObject : WorldObject
    {
        protected Body body;
        protected Geom geom;
        protected Model model;
        protected Texture2D texture;
        protected Matrix world = Matrix.Identity;
        protected Vector2 startPosition;
        protected float width;
        protected float height;
        protected bool isStatic;
        protected bool m_activated;

        /// <summary>
        /// The objects this one drives, found from TargetID once the level is loaded.
        /// </summary>
        protected List<GameObject> m_target = new List<GameObject>();

        public Body Body
        {
            get { return body; }
        }

        public Geom Geom
        {
            get { return geom; }
        }

        public bool IsStatic
        {
            get { return isStatic; }
            set { isStatic = value; }
        }

        /// <summary>
        /// False until something sets it: a switch when pressed, an icicle when a splitter passes
        /// below (a moving platform starts true; the level sets a switch's targets false).
        /// </summary>
        public bool IsActivated
        {
            get { return m_activated; }
            set { m_activated = value; }
        }

        public new Vector3 Position
        {
            get { return position; }
            set { SetPosition(value); }
        }

        /// <summary>
        /// Where the object goes back to on Reset.
        /// </summary>
        public Vector2 StartPosition
        {
            get { return startPosition; }
            set { startPosition = value; }
        }

        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        public List<GameObject> Target
        {
            get { return m_target; }
        }

        public List<int> TargetID { get; set; }

        public int UID { get; set; }

        public TileCollision Tile { get; set; }

        public Vector3 PositionB { get; set; }

        /// <summary>
        /// The instance that draws this object through the level's InstancedModelManager; an
        /// object that has one is not drawn by Draw.
        /// </summary>
        public StaticInstance InstanceRef { get; set; }

        /// <summary>
        /// Turn about the vertical axis, on top of the rotation in the plane.
        /// </summary>
        public float YRot { get; set; }

        public GameObject(Level level, string modelName, Vector3 position, bool isActive, bool isStatic)
            : base(level)
        {
            model = AssetManager.GetModel(modelName);
            this.position = position;
            startPosition = Position2D;
            IsActive = isActive;
            this.isStatic = isStatic;
            TargetID = new List<int>();

            level.GameObjects.Add(this);
        }

        public GameObject(Level level, string modelName, string textureName, Vector3 position, bool isActive, bool isStatic)
            : this(level, modelName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
        }

        protected void CreateRectangleBody(float width, float height, float mass)
        {
            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
            geom = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body, width, height);
            SetUpBody();
        }

        protected void CreateRectangleBody(float width, float height, float mass, float friction)
        {
            CreateRectangleBody(width, height, mass);
            geom.FrictionCoefficient = friction;
        }

        protected void CreateCircleBody(float radius, float mass, int numberOfEdges)
        {
            body = BodyFactory.Instance.CreateCircleBody(level.PhysicsSimulator, radius, mass);
            geom = GeomFactory.Instance.CreateCircleGeom(level.PhysicsSimulator, body, radius, numberOfEdges);
            SetUpBody();
        }

        void SetUpBody()
        {
            body.Position = Position2D;
            body.IsStatic = isStatic;
            geom.Owner = this;
        }

        /// <summary>
        /// Moves the object and its body.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            SetPosition(position.X, position.Y);

            if (body != null)
                body.Position = position;
        }

        public new void SetPosition(Vector3 position)
        {
            base.SetPosition(position);

            if (body != null)
                body.Position = Position2D;
        }

        public void ApplyImpulse(Vector2 impulse)
        {
            body.ApplyImpulse(impulse);
        }

        /// <summary>
        /// Builds the world matrix from the scale, the turns and the position.
        /// </summary>
        public void UpdateWorldPosition()
        {
            world = Matrix.CreateScale(scale) *
                    Matrix.CreateRotationY(YRot) *
                    Matrix.CreateRotationZ(rotation) *
                    Matrix.CreateTranslation(position);
        }

        public bool IsColliding(Geom other)
        {
            return IsColliding(geom, other);
        }

        protected bool IsColliding(Geom geom1, Geom geom2)
        {
            return geom1.Collide(geom2);
        }

        public bool IsWithinBounds(Rectangle bounds)
        {
            return bounds.Contains((int)position.X, (int)position.Y);
        }

        /// <summary>
        /// Takes the object out of the physics and out of sight.
        /// </summary>
        public void Remove()
        {
            level.PhysicsSimulator.Remove(geom);
            level.PhysicsSimulator.Remove(body);
            IsActive = false;
        }

        /// <summary>
        /// Puts the object back where the level placed it.
        /// </summary>
        public virtual void Reset()
        {
            SetPosition(startPosition);
            UpdateWorldPosition();
        }

        /// <summary>
        /// Follows the body.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (body != null)
            {
                position.X = body.Position.X;
                position.Y = body.Position.Y;
            }

            UpdateWorldPosition();
        }

        public override void Draw()
        {
            if (!IsActive || model == null || InstanceRef != null)
                return;

            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.TextureEnabled = texture != null;
                    effect.Texture = texture;
                    effect.World = bones[mesh.ParentBone.Index] * world;
                    effect.View = level.Camera.View;
                    effect.Projection = level.Camera.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws the model's triangles with an effect whose pass the caller has begun, setting
        /// the effect's World for each mesh.
        /// </summary>
        protected void DrawModelGeometry(Matrix[] bones, Effect effect, GraphicsDeviceManager graphics)
        {
            GraphicsDevice device = graphics.GraphicsDevice;

            foreach (ModelMesh mesh in model.Meshes)
            {
                effect.Parameters["World"].SetValue(bones[mesh.ParentBone.Index] * world);
                effect.CurrentTechnique.Passes[0].Apply();

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
                }
            }
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace GalvaNia
{
    /// <summary>
    /// Static hazard tile; touching it with either splitter restarts the level.
    /// </summary>
    class Lava : GameObject
    {
        public Lava(Level level, Vector3 position, string modelName,
            string textureName, bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture(textureName);
            model = AssetManager.GetModel(modelName);

            width = 4.0f;
            height = 4.0f;
            
            CreateRectangleBody(width, height, 1f, 1f);

            // Collision group 4 is assigned so the lava shares a group with other geoms given the
            // same number.
            geom.CollisionGroup = 4;
            geom.RestitutionCoefficient = 0;
            geom.OnCollision += OnCollision;

            // Lava stays where it was placed instead of falling.
            body.IgnoreGravity = true;

            world = Matrix.Identity;

            world.Translation = position;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Checked every frame after the base update; the whole level resets, not just the
            // splitter that touched.
            if (IsColliding(level.Player.Splitter1.Geom) || IsColliding(level.Player.Splitter2.Geom))
            {
                level.Reset();
            }
        }

        /// <summary>
        /// Returning true lets the physics engine keep the contact.
        /// </summary>
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            return true;
        }
    }
}

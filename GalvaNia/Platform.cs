/*
 * Defines the level's basic block: a 4.2 by 4.0 physics rectangle drawn at 0.96 scale, placed in
 * collision category 1, colliding only with that category, and with no bounce.
 */
using Microsoft.Xna.Framework;


namespace GalvaNia
{
    public class Platform : GameObject
    {
       



        #region Constants
        /// <summary>
        /// Size packs these two constants as a vector; they are separate from the physics width and
        /// height set in the constructor.
        /// </summary>
        public const int Width = 64;
        public const int Height = 48;
        #endregion

        /// <summary>
        /// Platform's size.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(Width, Height);

        public TileCollision Collision;
        public Platform(Level level, Vector3 position, string modelName, string textureName, 
            bool isActive, bool isStatic)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            this.texture = AssetManager.GetTexture(textureName);
            this.model = AssetManager.GetModel(modelName);

            this.width =  4.2f;
            this.height = 4.0f;
            this.Scale = 0.96f;
            this.CreateRectangleBody(width, height, 1.0f);
            // Geoms outside category 1 pass through platforms.
            this.geom.CollisionCategories = FarseerGames.FarseerPhysics.CollisionCategory.Cat1;
            this.geom.CollidesWith = FarseerGames.FarseerPhysics.CollisionCategory.Cat1;

            this.geom.RestitutionCoefficient = 0.0f;

            world = Matrix.Identity;
            world.Translation = position;
        }
    }
}

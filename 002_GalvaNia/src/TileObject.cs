#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
#endregion

namespace GalvaNia
{
    /// <summary>
    /// A placed level piece: a textured 3D model drawn at a 2D position, with ids used to link it
    /// to other tiles.
    /// </summary>
    class TileObject
    {
#region GameObject

        private Model model;

        private Texture2D texture;

        private string textureString;

        private Matrix world;

        private Vector2 position;

        private Vector2 m_PositionB;

        private int id;

        private int uid;

        private List<int> targetid;

#endregion

#region Accessor Methods of TileObject

        /// <summary>
        /// Accessor method for the texture.
        /// </summary>
        public Texture2D Texture
        {
            get { return this.texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Accessor method for the position vector.
        /// Containts the x and y of the object.
        /// </summary>
        public Vector2 Position
        {
            get { return this.position; }
            set 
            { 
                // Position is a struct field, so copying the components keeps the setter writing
                // into the backing field.
                position.X = value.X;
                position.Y = value.Y;
            }
        }

        /// <summary>
        /// Accessor method for the secondary posotion vector.
        /// Contains the x and y of the object.
        /// </summary>
        public Vector2 PositionB
        {
            get { return this.m_PositionB; }
            set { m_PositionB = value; }
        }

        /// <summary>
        /// Accessor for the tile's id.
        /// </summary>
        public int Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Accessor for the tile's texture name.
        /// </summary>
        public string TextureString
        {
            get { return this.textureString; }
            set { this.textureString = value; }
        }

        /// <summary>
        /// Accessor for the UID.
        /// </summary>
        public int UID
        {
            get { return this.uid; }
            set { this.uid = value; }
        }

        /// <summary>
        /// Accessor for the target's id.
        /// </summary>
        public List<int> Target
        {
            get { return this.targetid; }
            set { this.targetid = value; }
        }
#endregion

        /// <summary>
        /// The default scale of 1 is used by the parameterless constructor; that constructor also
        /// leaves model null, so Draw would throw until Clone supplies one.
        /// </summary>
        private float scale = 1f;


        #region Constructors

        /// <summary>
        /// Initializes an instance of the tile object.
        /// </summary>
        public TileObject()
        {
            targetid = new List<int>();
        }

        /// <summary>
        /// Initialize Game Object
        /// </summary>
        /// <param name="editorObject">Editor object giving the id, model, texture and scale.</param>
        /// <param name="position">Initial position of the game object.</param>
        public TileObject(EditorObject editorObject, Vector2 position)
        {
            id = editorObject.Id;
            model = AssetManager.GetModel(editorObject.ModelName);
            texture = AssetManager.GetTexture(editorObject.TextureName);
            scale = editorObject.Scale;
            this.position = position;

            targetid = new List<int>();

            // The world matrix must be built here, because Draw reads it and the default is all
            // zeros.
            SetupMatrix();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// The matrix uses only scale and translation (no rotation); the 2D position becomes X and
        /// Y with Z at 0.
        /// </summary>
        public void SetupMatrix()
        {
            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = new Vector3(position, 0f);
        }

        /// <summary>
        /// Update the game object.
        /// </summary>
        /// <param name="gameTime">GameTime information.</param>
        public void Update(GameTime gameTime)
        {
            this.SetupMatrix();
        }

        /// <summary>
        /// This copies field by field into the existing object; a null source leaves everything
        /// unchanged.
        /// </summary>
        public void Clone(TileObject copy)
        {
            if (copy == null)
            {
                return;
            }

            model = copy.model;
            textureString = copy.textureString;
            texture = copy.texture;
            world = copy.world;
            position.X = copy.position.X;
            position.Y = copy.position.Y;
            PositionB = copy.PositionB;
            scale = copy.scale;
            id = copy.id;
            UID = copy.UID;
            // The target list is shared by reference, not copied, so changing either tile's Target
            // changes both.
            targetid = copy.targetid;
        }

        public void Draw(Camera camera)
        {
            // The bone transforms are recomputed every draw so that each mesh is placed relative
            // to its parent bone before the world matrix is applied.
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The cast to BasicEffect assumes every mesh effect is one; any other effect type
                // throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                    effect.World = bones[mesh.ParentBone.Index] * world;
                    effect.TextureEnabled = true;
                    effect.Texture = texture;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }
                mesh.Draw();
            }
        }
        #endregion
    }
}

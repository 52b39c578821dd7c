using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace GalvaNia
{
    /// <summary>
    /// basic variables required for 3D model drawing
    /// </summary>
    class TileObject
    {
        #region Fields
        /// <summary>
        /// Holds one placed map tile. It keeps a 2D and a 3D position in step and draws its model
        /// with a single texture.
        /// </summary>
        private Model model;
        private Texture2D texture;
        private string textureString;

        private Matrix world;

        private Vector3 position3D;

        private Vector2 position;

        private Vector2 m_PositionB; // for loading chain position

        private int id;

        private int uid;

        private float scale = 1; // value for editor selection scaling

        private List<int> targetid; // target id of other twin objects
       #endregion         
        
 

        #region Properties
        /// <summary>
        /// for returning texture
        /// </summary>
        public Texture2D Texture { get { return texture; } set { texture = value; } }

        /// <summary>
        /// for getting and changing position; for returning position pf platform
        /// </summary>
        public Vector3 Position3D 
        { 
            get { return position3D; } 
            // Only X and Y are copied into the 2D position. Z lives only in position3D.
            set { position3D = value; position.X = value.X; position.Y = value.Y; } 
        }

        public Vector2 Position 
        {
            get { return position; }

            // This setter updates X and Y in both positions and leaves position3D.Z unchanged.
            set { position.X = value.X; position.Y = value.Y;
                  position3D.X = value.X; position3D.Y = value.Y;
            }
        }

        public Vector2 PositionB
        {
            get { return m_PositionB; }
            set { m_PositionB = value; }
        }

        /// <summary>
        /// for returning platform ID
        /// </summary>
        public int Id { get { return id; } set { id = value; } }


        /// <summary>
        /// returns the texture name of the Object
        /// </summary>
        public string TextureString { get { return textureString; } set { textureString = value; } }

        /// <summary>
        /// returns the UniqueID of the Object
        /// </summary>
        public int UID { get { return uid; } set { uid = value; } }

        /// <summary>
        /// returns the targetid of the other phase platform
        /// </summary>
        public List<int> Target { get { return targetid; } set { targetid = value; } }
        #endregion



        

        #region Constructor
        /// <summary>
        /// This leaves model null, so Draw fails until Clone or another path sets it.
        /// </summary>
        public TileObject()
        {
            targetid = new List<int>();
        }
        /// <summary>
        /// constructor for loading map from xml or building map
        /// </summary>
        /// <param name="editorObject"> grab model name and texture name from AssetManager</param>
        /// <param name="position">for editor object placement when used as a selected object</param>
        public TileObject(EditorObject editorObject, Vector2 position)
        {
            id = editorObject.Id;
            model = AssetManager.GetModel(editorObject.ModelName);
            texture = AssetManager.GetTexture(editorObject.TextureName);
            textureString = editorObject.TextureName;
            scale = editorObject.Scale;
            // The setter places both the 2D and the 3D position, so the world matrix starts there.
            Position = position;
            targetid = new List<int>();
            SetupMatrix();
        }
        #endregion

        #region Misc Methods
        /// <summary>
        /// sets the world matrix for dawing object
        /// </summary>
        public void SetupMatrix()
        {
            world = Matrix.Identity;
            // The world matrix is a uniform scale with no rotation. Translation is written
            // directly after the scale, so the scale does not affect the position.
            world *= Matrix.CreateScale(scale);
            world.Translation = position3D;
        }
        /// <summary>
        /// for selected object updating
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // The matrix is rebuilt every update so that editor moves and scale changes show on
            // screen.
            SetupMatrix();
        }

        /// <summary>
        /// A null source leaves this object unchanged. The Target list is shared by reference, so a
        /// later change to one object's list shows in the other.
        /// </summary>
        public void Clone(TileObject source)
        {
            if (source != null)
            {
                model = source.model;
                textureString = source.textureString;
                texture = source.texture;
                world = source.world;
                position3D = source.position3D;
                position.X = source.position.X;
                position.Y = source.position.Y;
                this.PositionB = source.PositionB;
                scale = source.scale;
                id = source.id;
                this.UID = source.UID;
                targetid = source.targetid;
            }

        }

        public void Draw(Camera camera)
        {
            // Bone transforms are copied on every draw, so a change to the model's bones is picked
            // up at once.
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts each effect to BasicEffect, so a model built with any other
                // effect type throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;

                    effect.World = bones[mesh.ParentBone.Index] * world;
                    effect.TextureEnabled = true;
                    // The tile's own texture replaces whatever texture the model was built with.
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

#region Using Statements

using System.Collections.Generic;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion Using Statements

namespace GalvaNia
{
    /// <summary>
    /// Static cache with one dictionary per asset type, keyed by asset name. Each asset is loaded
    /// once, and later calls return the same instance.
    /// </summary>
    class AssetManager
    {
        #region Fields

        /// <summary>
        /// Must be set through Initialise before any Get call, or the first load of an asset fails
        /// on a null content manager.
        /// </summary>
        static ContentManager content = null;

        static Dictionary<string, Texture2D> TextureMap = new Dictionary<string, Texture2D>();
        static Dictionary<string, Effect> ShaderMap = new Dictionary<string, Effect>();
        static Dictionary<string, SpriteFont> FontMap = new Dictionary<string, SpriteFont>();
        static Dictionary<string, Model> ModelMap = new Dictionary<string, Model>();
        static Dictionary<string, InstancedModel> InstModelMap = new Dictionary<string, InstancedModel>();

        #endregion Fields


        #region Initialization

        /// <summary>
        /// Sets the content manager used to load assets.
        /// </summary>
        public void Initialise(ContentManager contentManager)
        {
            // This is an instance method that writes a static field, so calling it on any instance
            // sets the manager shared by all getters.
            content = contentManager;
        }
        #endregion


        #region Methods

        public static Texture2D GetTexture(string path)
        {
            // A null name returns null here. The other getters pass null straight to
            // Dictionary.ContainsKey, which throws.
            if (path == null) { return null; }

            // if already loaded, return the pointer to the texture
            if (TextureMap.ContainsKey(path))
            {
                return TextureMap[path];
            }

            Texture2D texture = null;
            // Names resolve under the Textures folder, so "Wood" loads "Textures\Wood". If Load
            // throws, nothing is cached and the next call tries again.
            texture = (Texture2D)content.Load<Texture2D>("Textures\\" + path);
            // add to dictionary for faster access later
            TextureMap[path] = texture;
            return texture;
        }

        public static Effect GetEffect(string path)
        {
            // if already loaded, return the pointer to the effect
            if (ShaderMap.ContainsKey(path))
            {
                return ShaderMap[path];
            }

            Effect shader = null;
            // Effect names resolve under the Effects folder.
            shader = (Effect)content.Load<Effect>("Effects\\" + path);
            // add to dictionary for faster access later
            ShaderMap[path] = shader;
            return shader;
        }

        public static SpriteFont GetFont(string path)
        {
            // if already loaded, return the pointer to the font
            if (FontMap.ContainsKey(path))
            {
                return FontMap[path];
            }

            SpriteFont font = null;
            font = (SpriteFont)content.Load<SpriteFont>("Fonts\\" + path);
            // add to dictionary for faster access later
            FontMap[path] = font;
            return font;
        }

        public static Model GetModel(string path)
        {
            // if already loaded, return the pointer to the model
            if (ModelMap.ContainsKey(path))
            {
                return ModelMap[path];
            }

            Model model = null;
            // Models and instanced models both load from Meshes, but they are cached in separate
            // dictionaries by type.
            model = (Model)content.Load<Model>("Meshes\\" + path);
            // add to dictionary for faster access later
            ModelMap[path] = model;
            return model;
        }

        public static InstancedModel GetInstModel(string path)
        {
            // if already loaded, return the pointer to the model
            if (InstModelMap.ContainsKey(path))
            {
                return InstModelMap[path];
            }

            InstancedModel instModel = null;
            instModel = (InstancedModel)content.Load<InstancedModel>("Meshes\\" + path);
            // add to dictionary for faster access later
            InstModelMap[path] = instModel;
            return instModel;
        }
        #endregion
    }
}

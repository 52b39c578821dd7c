/*
 * Loads game content through one shared ContentManager and caches each loaded texture, effect,
 * font, model and instanced model in a static dictionary for its type, keyed by the name the
 * caller passed. Each Get method checks its dictionary first and calls Load only on a miss, adding
 * that type's content subfolder to the name. Initialise has to run before any Get call, because
 * the manager is null until then.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using IO = System.IO;

namespace GalvaNia
{
    class AssetManager
    {
        /// <summary>
        /// Set only by Initialise; that instance call writes this static field, so one call serves
        /// all the static Get methods.
        /// </summary>
        static ContentManager content = null;

        static Dictionary<string, Texture2D> TextureMap = new Dictionary<string, Texture2D>();

        static Dictionary<string, Effect> ShaderMap = new Dictionary<string, Effect>();

        static Dictionary<string, SpriteFont> FontMap = new Dictionary<string, SpriteFont>();

        static Dictionary<string, Model> ModelMap = new Dictionary<string, Model>();
        /// <summary>
        /// Kept apart from ModelMap although both load from Meshes, so one name can be cached once
        /// as a Model and once as an InstancedModel.
        /// </summary>
        static Dictionary<string, InstancedModel> InstModelMap = new Dictionary<string, InstancedModel>();


        public void Initialise(ContentManager contentManager)
        {
            content = contentManager;
        }


        public static Texture2D GetTexture(string path)
        {
            // A null name returns null and touches neither the cache nor the content manager.
            if (path == null)
                return null;

            if (TextureMap.ContainsKey(path))
                return TextureMap[path];

            // The key is the bare name, such as "resume-OFF", while the load uses
            // "Textures\\resume-OFF". A second request for "resume-OFF" returns the stored
            // instance.
            Texture2D tex = content.Load<Texture2D>("Textures\\" + path);

            TextureMap[path] = tex;

            return tex;
        }


        public static Effect GetEffect(string path)
        {
            if (ShaderMap.ContainsKey(path))
                return ShaderMap[path];

            Effect eff = content.Load<Effect>("Effects\\" + path);

            ShaderMap[path] = eff;

            return eff;
        }


        public static SpriteFont GetFont(string path)
        {
            if (FontMap.ContainsKey(path))
                return FontMap[path];

            SpriteFont font = content.Load<SpriteFont>("Fonts\\" + path);

            FontMap[path] = font;

            return font;
        }


        public static Model GetModel(string path)
        {
            if (ModelMap.ContainsKey(path))
                return ModelMap[path];

            Model model = content.Load<Model>("Meshes\\" + path);

            ModelMap[path] = model;

            return model;
        }

        public static InstancedModel GetInstModel(string path)
        {
            if (InstModelMap.ContainsKey(path))
                return InstModelMap[path];

            InstancedModel model = content.Load<InstancedModel>("Meshes\\" + path);

            InstModelMap[path] = model;

            return model;
        }
    }
}

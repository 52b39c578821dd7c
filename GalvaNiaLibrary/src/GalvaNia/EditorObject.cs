/*
 * Plain data holder that pairs an id and name with a model name, a texture name and a scale, with
 * no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GalvaNia
{
    public class EditorObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ModelName { get; set; }
        public string TextureName { get; set; }
        public float Scale { get; set; }
    }
}

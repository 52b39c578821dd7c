/*
 * Holds one speech entry for a level: its text, where it appears, which conditions open and close
 * it, and optionally a font, color and target. Only Text, Position and OpenCondition are required
 * in content; every other member may be omitted and keeps its default.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNiaLibrary
{
    public class SpeechRenderingData
    {
        public string Text { get; set; }

        /// <summary>
        /// When omitted, Color keeps the default value of its struct.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Color Color { get; set; }

        [ContentSerializer(Optional = true)]
        public string Font { get; set; }
        public Vector2 Position { get; set; }

        /// <summary>
        /// Position is required, but ClosePosition may be left out, in which case it holds the
        /// default vector.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public Vector2 ClosePosition { get; set; }

        /// <summary>
        /// OpenCondition must be present in content, while CloseCondition may be missing.
        /// </summary>
        public string OpenCondition { get; set; }

        [ContentSerializer(Optional = true)]
        public string CloseCondition { get; set; }

        [ContentSerializer(Optional = true)]
        public string TargetType { get; set; }

        /// <summary>
        /// When omitted, TargetID is 0 and TargetType is null, so readers cannot tell a missing
        /// target from a zero id by TargetID alone.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public int TargetID { get; set; }

        [ContentSerializer(Optional = true)]
        public bool WhenInArea { get; set; }
    }
}

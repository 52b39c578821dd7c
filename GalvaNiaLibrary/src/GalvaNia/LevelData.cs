/*
 * Describes one level for content loading: an id and name, up to three tile layers, a tile size, a
 * required count and speech entries. Members marked optional may be missing from the content and
 * then keep their default values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using GalvaNiaLibrary;

namespace GalvaNia
{
    [Serializable]
    public class LevelData
    {
        public int Id { get; set; }
        public string Name { get; set; }

        [ContentSerializer(Optional = true)]
        public string Font { get; set; }
        /// <summary>
        /// Tiles has no Optional flag, so each level's content must supply it, while the background
        /// and foreground layers may be left out.
        /// </summary>
        public TileProps[] Tiles;

        [ContentSerializer(Optional = true)]
        public TileProps[] BackgroundTiles;

        [ContentSerializer(Optional = true)]
        public TileProps[] ForegroundTiles;
        public int NoRequired { get; set; }
        public Point TileSize { get; set; }

        /// <summary>
        /// Speech entries are optional; a level without any speech leaves this array unset.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public SpeechRenderingData[] Speech;
    }
}

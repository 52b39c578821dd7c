/*
 * Serializable record for one tile: a UID, a type, a texture string, a list of target ints and
 * start and end positions. Each value sits in a private field behind a get/set property that does
 * no checking, so any value assigned is stored as given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace GalvaNiaLibrary
{
    [Serializable]
    public class TileProps
    {
        private int m_uid;
        private int m_type;
        private String m_textureString;
        /// <summary>
        /// The constructor never creates this list, so Target stays null until something assigns
        /// it.
        /// </summary>
        private List<int> m_target;
        /// <summary>
        /// These fields have no access modifier, so they are private by default, like the fields
        /// above.
        /// </summary>
        Vector3 m_startPosition;
        Vector3 m_endPosition;

        public TileProps()
        {
        }

        public int UID
        {
            get { return m_uid; }
            set { m_uid = value; }
        }

        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public List<int> Target
        {
            get { return m_target; }
            // The setter stores the list reference itself, so later changes to that list through
            // other references show up here too.
            set { m_target = value; }
        }

        public Vector3 StartPosition
        {
            get { return m_startPosition; }
            // Vector3 is a struct, so both the getter and the setter work with copies, and
            // changing a returned vector does not change the tile.
            set { m_startPosition = value; }
        }

        public Vector3 EndPosition
        {
            get { return m_endPosition; }
            set { m_endPosition = value; }
        }

        public String TextureString
        {
            get { return m_textureString; }
            set { m_textureString = value; }
        }
    }
}

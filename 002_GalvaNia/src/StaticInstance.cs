using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Scaled, positioned transform for one static model instance, mirrored into a slot of a shared
    /// matrix array.
    /// </summary>
    public class StaticInstance
    {
        private Vector3 m_position;

        private Matrix m_transform;
        private Texture2D m_texture;
        private Matrix[] m_arrayRef;
        private int m_index;

        public StaticInstance(Vector3 p, Texture2D t)
        {
            m_texture = t;
            m_position = p;

            // Only the transform is lowered by 1.2; m_position keeps the unadjusted value.
            p.Y -= 1.2f;
            
            m_transform = Matrix.CreateScale(7);

            m_transform *= Matrix.CreateTranslation(p);
        }

        /// <summary>
        /// Must be called before SetNewMatrix, which writes into this array at this index.
        /// </summary>
        public void AssignArray(Matrix[] m, int i)
        {
            m_arrayRef = m;
            m_index = i;
        }

        public Matrix Transform
        {
            get { return m_transform; }
        }

        public void SetNewMatrix(Matrix m) 
        { 
            m_transform = m;
            m_arrayRef[m_index] = m;
        }

        public Texture2D Texture
        {
            get { return m_texture; }
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// One placement of a shared model. It can also write its matrix into a shared per-instance
    /// array slot.
    /// </summary>
    public class StaticInstance
    {

        private Vector3 m_position;
        private Matrix m_transform;
        private Texture2D m_texture;
        string m_modelString;

        Matrix[] m_arrayRef;   //a refrence to the static instances matrix array - used to change the array value
        int m_index;          //the position in the array

        public StaticInstance(Vector3 position, Texture2D texture)
        {
            m_modelString = "bush3";
            m_texture = texture;
            m_position = position;
            // position is a copy, so m_position keeps the unlowered height. Scale runs before
            // translation so the 7.8 scale does not move the 1.2 offset.
            position.Y -= 1.2f;
            m_transform = Matrix.CreateScale(7.8f) *  Matrix.CreateTranslation(position);

        }

        public void AssignArray(Matrix[] transforms , int index)
        {
            m_arrayRef = transforms;
            m_index = index;
        }

        public Matrix Transform
        {
            get { return m_transform; }
            set
            {
                m_transform = value;
            }
            
        }

        /// <summary>
        /// Unlike the Transform setter, this also updates the shared array slot given to
        /// AssignArray.
        /// </summary>
        public void SetNewMatrix(Matrix transform)
        {
            m_transform = transform;
            if (m_arrayRef != null)
            {
                m_arrayRef[m_index] = transform;
            }

        }

        public Texture2D Texture
        {
            get { return m_texture; }
        }

        public string ModelString
        {
            get { return m_modelString; }
            set
            {
                m_modelString = value;
            }

        }
        

    }
}

/*
 * Holds a sprite with its position, velocity and rotation. The constructor sets the origin to the
 * sprite's centre using integer division, so a 33×20 texture gets (16, 10). The texture must not
 * be null, and assigning a new Sprite later leaves Origin unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace GalvaNia
{
    public class Particle2D
    {
        private Texture2D _sprite;
        private Vector2 _kPosition;
        private Vector2 _kOrigin;
        private Vector2 _kVelocity;
        private float _fRotation;

        public Texture2D Sprite { get { return _sprite; } set { _sprite = value; } }
        public Vector2 Position { get { return _kPosition; } set { _kPosition = value; } }
        public Vector2 Origin { get { return _kOrigin; } set { _kOrigin = value; } }
        public Vector2 Velocity { get { return _kVelocity; } set { _kVelocity = value; } }
        public float Rotation { get { return _fRotation; } set { _fRotation = value; } }

        public Particle2D(Texture2D tex, Vector2 kPos, Vector2 kVel)
        {
            _sprite = tex;
            _kPosition = kPos;
            _kOrigin = new Vector2(_sprite.Width / 2, _sprite.Height / 2);
            _kVelocity = kVel;
        }

      
    }
}

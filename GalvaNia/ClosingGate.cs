/*
 * A movable gate that slides toward its end position while activated and back to its start
 * position otherwise, moving a fixed amount each frame. After moving, Update copies the new
 * position to the physics body, the world matrix and the shared instanced-model matrix, in that
 * order. Then it carries either player splitter along when the gate's geometry touches it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GalvaNia;

namespace GalvaNia
{
    class ClosingGate : Gate
    {
        public ClosingGate(Level level, 
                    Vector3 startpos, 
                    Vector3 endpos, 
                    float waittime,
                    float movetime, 
                    string modelName,
                    string textureName,
                    bool isActive, 
                    bool isStatic)
            : base(level, startpos, endpos, waittime, movetime, modelName, textureName, isActive, isStatic)
        {
            // Shrinks the gate a little and sets it 20 units back in Z, while Update only compares
            // X and Y, so this depth offset never changes when the gate counts as arrived.
            scale = .95f;
            position.Z -= 20f;
        }
        
        public override void Update(GameTime gameTime)
        {
            //checks whether the object should be moving up or back down
            if (IsActivated &&
                ((position - m_endPosition).X < -.1f || (position - m_endPosition).X > .1f ||
                 (position - m_endPosition).Y < -.1f || (position - m_endPosition).Y > .1f))
            {
                // Fixed per-frame step assuming 60 updates a second; e.g. a 200-unit travel with a
                // 2-second move time gives 200/120 per frame.
                m_velocity = (m_endPosition - m_startPosition) / ((float)m_timeToMove.TotalSeconds * 60);
                position += m_velocity;
            }
            else
            {
                // Runs whenever the gate is not activated, or has come within 0.1 of the end on
                // both X and Y, so deactivating part-way sends it back from wherever it stands.
                if ((position - m_startPosition).X < -.1f || (position - m_startPosition).X > .1f ||
                    (position - m_startPosition).Y < -.1f || (position - m_startPosition).Y > .1f)
                {
                    m_velocity = (m_startPosition - m_endPosition) / ((float)m_timeToMove.TotalSeconds * 60);
                    position += m_velocity;
                }
                else
                {
                    // A gate at rest gets zero velocity, so a splitter touching it is passed no
                    // push below.
                    m_velocity = Vector3.Zero;
                }

            }
            body.Position = Position2D;
            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;
            // XNA multiplies row vectors, so the model is scaled by 7.2 and lowered 2 units before
            // the gate's own scale and translation are applied.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.2f)*Matrix.CreateTranslation(new Vector3(0, -2, 0))*world);

            // Passes this frame's velocity so a splitter touching the gate moves with it by the
            // same step.
            if(geom.Collide(level.Player.Splitter1.Geom))
            {
                level.Player.Splitter1.MoveOnMovingPlatform(new Vector2(m_velocity.X,m_velocity.Y));
            }
            if (geom.Collide(level.Player.Splitter2.Geom))
            {
                level.Player.Splitter2.MoveOnMovingPlatform(new Vector2(m_velocity.X, m_velocity.Y));
            }
        }
    }
}

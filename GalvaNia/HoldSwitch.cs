/*
 * Lowers a switch while something presses it and lets it rise again after release, keeping its
 * targets activated only while it is pressed. Movement in each Update uses the pressed state from
 * the previous frame, because TestRay is checked after the movement code.
 */
#region Using Statements
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace GalvaNia
{
    //-----------------------------------------------------------------------------
    // HoldSwitch Class
    //-----------------------------------------------------------------------------
    class HoldSwitch : Toggle
    {
        /// <summary>
        /// Armed once the switch has sunk to pressedPosition; until then, a released switch stays
        /// wherever it stopped.
        /// </summary>
        private bool canPopUp;

        public HoldSwitch(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isStatic, isActive) 
        {
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing values provided by the framework</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Sinks 0.2 per frame until it passes below pressedPosition, and rises 0.1 per frame
            // until it passes above startPosition, so rising takes about twice as many frames: a
            // 1.0 drop needs roughly 5 steps down and 10 up.
            if(isPressed == true && position.Y >= pressedPosition.Y)
            {
                Vector2 shiftAmount = new Vector2(0, -0.2f);
                body.Position += shiftAmount;   
                position.X = body.Position.X;
                position.Y = body.Position.Y;
                canPopUp = false;
            }
            else if(isPressed == false && position.Y <= startPosition.Y && canPopUp == true)
            {
                Vector2 shiftAmount = new Vector2(0, 0.1f);
                body.Position += shiftAmount;
                position.X = body.Position.X;
                position.Y = body.Position.Y;
            }
            else if(position.Y <= pressedPosition.Y)
            {
                canPopUp = true;
            }
            // Targets are set active on every pressed frame but cleared only on the frame the
            // press ends.
            if (TestRay() == true)
            {
                isPressed = true;
                foreach (GameObject t in m_target)
                {
                    t.IsActivated = true;
                }
            }
            else
            {
                if (isPressed == true)
                {
                    isPressed = false;
                    foreach (GameObject t in m_target)
                    {
                        t.IsActivated = false;
                    }
                }
            }

            // The drawn position comes from position, which the branches above keep in step with
            // the body.
            world.Translation = position;
        }
    }
}

/*
 * Ends the level when the player reaches the floor strip inherited from Cannon. A whole player
 * only needs the first splitter to touch it. A split player needs one splitter touching it while
 * the two splitters also touch each other, and is then rejoined. On success both splitters are
 * flagged, the first is snapped to the goal's body position and cleared, a sound plays and a
 * gamepad vibrates.
 */
#region Using Statements
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
#endregion

namespace GalvaNia
{
    //-----------------------------------------------------------------------------
    // Goal Class
    //-----------------------------------------------------------------------------
    public class Goal : Cannon
    {
        #region Constructors
        public Goal(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
            width = 2;
            height = 4;


            // Runs after Cannon's constructor has already built the three-piece body. The geom
            // used here has collision response off, so it raises OnCollision without pushing
            // anything. The angle and world matrix are then reset to an unrotated placement at
            // position.
            CreateRectangleBody(width, height, 1.0f);
            body.IgnoreGravity = true;
            geom.CollisionResponseEnabled = false;
            geom.OnCollision += OnCollision;

            rotation = 0;
            body.Rotation = 0;
            world = Matrix.Identity;
            world.Translation = position;
        }
        #endregion
        #region Updates

        /// <summary>
        /// Overrides Cannon.Update without calling it, so the goal never captures a splitter or
        /// turns.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (level.Player.IsSplit)
            {
                if (IsColliding(geoms[1], level.Player.Splitter1.Geom) == true || IsColliding(geoms[1], level.Player.Splitter2.Geom) == true)
                {
                    // Both splitters must touch each other, not only the goal, before Rejoin is
                    // called.
                    if (IsColliding(level.Player.Splitter1.Geom, level.Player.Splitter2.Geom))
                    {
                        level.Player.Splitter1.LevelGoal = this;
                        Sound.Play("Tada");
                        // Vibration is set to 0.3 on both motors and is not switched off here.
                        GamePad.SetVibration(SYTAREL_Statics.playerOne, 0.3f, 0.3f);
                        level.Player.Splitter1.ReachedGoal = true;
                        level.Player.Splitter2.ReachedGoal = true;
                        level.Player.Splitter1.SetPosition(body.Position);
                        level.Player.Splitter1.ClearProperties();

                        level.Player.Rejoin();
                    }

                }
            }
            else
            {
                if (IsColliding(geoms[1], level.Player.Splitter1.Geom) == true)
                {
                    Sound.Play("Tada");
                    GamePad.SetVibration(SYTAREL_Statics.playerOne, 0.3f, 0.3f);
                    level.Player.Splitter1.LevelGoal = this;
                    level.Player.Splitter1.ReachedGoal = true;
                    level.Player.Splitter2.ReachedGoal = true;
                    level.Player.Splitter1.SetPosition(body.Position);
                    level.Player.Splitter1.ClearProperties();
                }
            }            
        }
        #endregion
    }
}

/*
 * A falling platform that activates itself from a ray test rather than by contact. Until it is
 * activated, each update casts a 20-unit segment along negative Y from its position against each
 * splitter's geometry, and any hit sets IsActivated. The inherited Update then runs the countdown
 * and the fall.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using System.Collections.Generic;
#endregion

namespace GalvaNia
{
    class Icycle : FallingPlatform
    {

        public Icycle(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            :base(level, position, modelName, textureName,isActive, isStatic)
        {
            timeUntilFall = TimeSpan.FromSeconds(0.006);
        }
        public override void Update(GameTime gameTime)
        {
            if (!IsActivated)
            {
                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Y_OFFSET, level.Player.Splitter1.Geom, true, ref intersections);
                // The intersections list is static and shared by every icicle, so it is cleared
                // after a hit to leave it empty for the next test.
                if (intersections.Count != 0)
                {
                    IsActivated = true;
                    intersections.Clear();
                }

                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Y_OFFSET, level.Player.Splitter2.Geom, true, ref intersections);
                if (intersections.Count != 0)
                {
                    IsActivated = true;
                    intersections.Clear();
                }
            }
              
            

            base.Update(gameTime);
            // The icicle's instance hangs 8 units lower than a falling platform's (see Level.CreateIcycle).
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.8f) * Matrix.CreateTranslation(new Vector3(0, -9.2f, 0)) * world);
        }

        /// <summary>
        /// Unlike FallingPlatform.Reset, this also clears IsActivated. Otherwise the inherited
        /// Update would raise hasTriggered again and the icicle would fall as soon as the level
        /// restarts.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            body.IgnoreGravity = true;
            body.IsStatic = true;
            isStatic = true;
            IsActivated = false;
            hasTriggered = false;
            timeRemaining = timeUntilFall;
            UpdateWorldPosition();
        }

        static List<Vector2> intersections = new List<Vector2>();
        Vector2 Y_OFFSET = new Vector2(0, -20);
    }

}

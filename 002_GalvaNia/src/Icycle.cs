using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Components;

namespace GalvaNia
{
    /// <summary>
    /// A falling platform that triggers when a splitter passes through a vertical ray below it.
    /// </summary>
    class Icycle : FallingPlatform
    {
        /// <summary>
        /// The ray runs 40 units down from the icicle's position.
        /// </summary>
        private Vector2 Y_OFFSET = new Vector2(0, -40.0f);
        /// <summary>
        /// Static, so the list is shared by all icicles; it is cleared after each hit so results
        /// from one check do not carry into the next.
        /// </summary>
        static List<Vector2> intersections = new List<Vector2>();
        public Icycle(Level level, Vector3 position, string modelName, string textureName, bool isActive, bool isStatic)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsActivated)
            {
                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Y_OFFSET, level.Player.Splitter1.Geom, true, ref intersections);
                if (intersections.Count != 0)
                {
                    IsActivated = true;
                    intersections.Clear();
                }
                // Checked separately so either half of a split player can set off the icicle.
                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Y_OFFSET, level.Player.Splitter2.Geom, true, ref intersections);
                if (intersections.Count != 0)
                {
                    IsActivated = true;
                    intersections.Clear();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Also clears IsActivated; without it the ray check would stay skipped and the icicle
        /// would fall again on the next trigger.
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
    }
}

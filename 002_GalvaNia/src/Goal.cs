using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Reuses the cannon's constructor and geoms, then adds its own sensor body; Update does not
    /// call the cannon's Update, so it never captures or aims.
    /// </summary>
    class Goal : Cannon
    {
        public Goal(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, position, modelName, textureName, isActive, isStatic)
        {
            width = 2;
            height = 4;
            CreateRectangleBody(width, height, 1);
            body.IgnoreGravity = true;
            // Response off makes the geom a sensor, so splitters pass through it.
            geom.CollisionResponseEnabled = false;
            geom.OnCollision += OnCollision;
            rotation = 0;
            body.Rotation = 0;
            this.world = Matrix.Identity;
            this.world.Translation = position;
        }

        public override void Update(GameTime gameTime)
        {
            // The goal only counts while the player is joined; a split player cannot finish.
            if (!level.Player.IsSplit)
            {
                if (IsColliding(geoms[1], level.Player.Splitter1.Geom))
                {
                    // Both halves are flagged, because when joined only Splitter1 is tested.
                    level.Player.Splitter1.ReachedGoal = true;
                    level.Player.Splitter2.ReachedGoal = true;
                    level.Player.Splitter1.SetPosition(body.Position);
                    level.Player.Splitter1.ClearProperties();
                }
            }
        }    
    }
}

/*
 * A heavy rolling hazard with a circle body of radius 7 and mass 20. Each update its drawn
 * rotation grows by a two-hundredth of its horizontal speed, so moving at 100 units along X adds
 * 0.5. Reset stops it before the base reset runs.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

#endregion
namespace GalvaNia
{
    class Boulder : GameObject
    {

        public Boulder(Level level, string modelName, Vector3 position, string textureName)
            : base(level, modelName, position, true, false)
        {
            Scale = 4f;
            mass = 20;
            texture = AssetManager.GetTexture(textureName);
            CreateCircleBody(7, mass, 50);

            geom.RestitutionCoefficient = 0.5f;
            geom.FrictionCoefficient = 0.5f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            //If the boulder moves, the boulder rotates to match the direction it moves.
            rotation += body.LinearVelocity.X / 200;
        }

        public override void Reset()
        {
            // Velocity is cleared first so that no leftover speed survives the reset.
            body.LinearVelocity = Vector2.Zero;
            base.Reset();
        }
    }
}

/*
 * Builds a U-shaped catcher: one body of mass 1 carries three rectangle geoms, two walls and a
 * floor, with no bounce or friction. Update copies the body's physics rotation into the drawn
 * rotation, and Reset sets it back to zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    class Basket : GameObject
    {
        Geom[] geoms;

        public Basket(Level level, Vector3 position, string modelName, string textureName, bool isStatic, bool isActive)
            : base(level , modelName, textureName, position, isActive, isStatic)
        {
            this.width = 4.0f;
            this.height = 4.0f;
            this.mass = 1.0f;
            // The body comes straight from the factory rather than through CreateRectangleBody, so
            // it has no geom of its own and its shape comes only from the three geoms below.
            this.body = FarseerGames.FarseerPhysics.Factories.BodyFactory.Instance
                .CreateRectangleBody(level.PhysicsSimulator, 
                    this.width, this.height, this.mass);
            this.body.Position = startPosition;
            this.body.IsStatic = this.IsStatic;

            // Walls are 2 wide and centred at x = -3 and x = 3, so they span -4..-2 and 2..4,
            // leaving a 4-wide gap that the 4-wide floor at y = -2 closes from below.
            this.geoms = new Geom[3];
            // Left
            this.geoms[0] = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance
                .CreateRectangleGeom(level.PhysicsSimulator, this.body, 
                2.0f, 4.0f, new Vector2(-3.0f, 0.0f), 0);

            // Bottom
            this.geoms[1] = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance
                .CreateRectangleGeom(level.PhysicsSimulator, this.body, 
                4.0f, 1.0f, new Vector2(0.0f,  -2.0f), 0);

            // Right
            this.geoms[2] = FarseerGames.FarseerPhysics.Factories.GeomFactory.Instance
                .CreateRectangleGeom(level.PhysicsSimulator, this.body,
                    2.0f, 4.0f, new Vector2(3.0f, 0.0f), 0);

            foreach (Geom g in this.geoms)
            {
                g.RestitutionCoefficient = 0.0f;
                g.FrictionCoefficient = 0.0f;
            }

            this.UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            // Copies the body's tilt before base.Update runs.
            this.rotation = body.Rotation;
            base.Update(gameTime);
        }

        public override void Reset()
        {
            base.Reset();
            this.body.Rotation = 0.0f;
        }
    }
}

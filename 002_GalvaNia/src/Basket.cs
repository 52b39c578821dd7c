using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace GalvaNia
{
    /// <summary>
    /// Basket body carrying three rectangle geoms that form an open container, with the physics
    /// rotation copied to the drawn model.
    /// </summary>
    class Basket : GameObject
    {
        Geom[] geoms;

        public Basket(Level level, Vector3 position, string modelName, string textureName, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            // The 4x4 size is used only for the main body; the three geoms below set the actual
            // collision shape.
            width = 4; 
            height = 4; 
            mass = 1;

            body = BodyFactory.Instance.CreateRectangleBody(level.PhysicsSimulator, width, height, mass);
            body.Position = startPosition;
            body.IsStatic = IsStatic;

            // Two 2x4 side walls centred at x = -3 and x = +3 (spanning -4..-2 and 2..4), and a
            // 4x1 floor centred at y = -2, leaving a 4-unit-wide gap between the walls.
            geoms = new Geom[3];

            geoms[0] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body,
                2f, 4f, new Vector2(-3f, 0f), 0);
            geoms[1] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body,
                4f, 1f, new Vector2(0, -2f), 0);
            geoms[2] = GeomFactory.Instance.CreateRectangleGeom(level.PhysicsSimulator, body,
                2f, 4f, new Vector2(3f, 0f), 0);

            // Zero restitution and friction on every wall, so objects landing in the basket don't
            // bounce back out.
            foreach (Geom geom in geoms)
            {
                geom.RestitutionCoefficient = 0;
                geom.FrictionCoefficient = 0;
            }

            UpdateWorldPosition();
        }

        public override void Update(GameTime gameTime)
        {
            // Keeps the drawn model's rotation in step with the physics body before the base
            // update uses it.
            this.rotation = Body.Rotation;
            
            base.Update(gameTime);
        }
        public override void Reset()
        {
            base.Reset();
            // Reset also stands the basket upright again, so it never restarts tilted.
            body.Rotation = 0;
        }
    }
}

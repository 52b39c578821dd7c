// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics), which no package serves. Written
// from the game's own calls only: the body and geom factories, in the overloads the game uses.
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Factories
{
    public class BodyFactory
    {
        private static BodyFactory instance = new BodyFactory();

        public static BodyFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A body with a rectangle's moment of inertia, added to the simulator.
        /// </summary>
        public Body CreateRectangleBody(PhysicsSimulator physicsSimulator, float width, float height, float mass)
        {
            Body body = new Body(mass, mass * (width * width + height * height) / 12);
            physicsSimulator.Add(body);
            return body;
        }

        /// <summary>
        /// A body with a disc's moment of inertia, added to the simulator.
        /// </summary>
        public Body CreateCircleBody(PhysicsSimulator physicsSimulator, float radius, float mass)
        {
            Body body = new Body(mass, mass * radius * radius / 2);
            physicsSimulator.Add(body);
            return body;
        }
    }

    public class GeomFactory
    {
        private static GeomFactory instance = new GeomFactory();

        public static GeomFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A rectangle centred on the body, added to the simulator.
        /// </summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height)
        {
            return CreateRectangleGeom(physicsSimulator, body, width, height, Vector2.Zero, 0);
        }

        /// <summary>
        /// A rectangle centred at offset from the body (turned with it), added to the simulator.
        /// </summary>
        public Geom CreateRectangleGeom(PhysicsSimulator physicsSimulator, Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            Geom geom = CreateRectangleGeom(body, width, height, offset, rotationOffset);
            physicsSimulator.Add(geom);
            return geom;
        }

        /// <summary>
        /// A rectangle centred at offset from the body; the caller adds it to the simulator.
        /// </summary>
        public Geom CreateRectangleGeom(Body body, float width, float height, Vector2 offset, float rotationOffset)
        {
            float x = width / 2;
            float y = height / 2;
            Vector2[] vertices = { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
            return new Geom(body, vertices, 0, offset, rotationOffset);
        }

        /// <summary>
        /// A circle centred on the body, added to the simulator. The circle is exact:
        /// numberOfEdges only set how finely Farseer drew it as a polygon.
        /// </summary>
        public Geom CreateCircleGeom(PhysicsSimulator physicsSimulator, Body body, float radius, int numberOfEdges)
        {
            Geom geom = new Geom(body, null, radius, Vector2.Zero, 0);
            physicsSimulator.Add(geom);
            return geom;
        }
    }
}

// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics), which no package serves. Written
// from the game's own calls only: geoms (rectangles and circles), contacts, collision events and
// line-segment tests.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics.Collisions
{
    /// <summary>
    /// Raised each step two geoms touch, with geom1 the geom it was added to. Returning false
    /// cancels that step's collision response.
    /// </summary>
    public delegate bool CollisionEventHandler(Geom geom1, Geom geom2, ContactList contactList);

    /// <summary>
    /// Raised on the step two touching geoms stop touching.
    /// </summary>
    public delegate void SeparationEventHandler(Geom geom1, Geom geom2);

    /// <summary>
    /// A point where two geoms touch. Normal points from the first geom to the second;
    /// Separation is negative while they overlap (a small positive one is a point about to touch).
    /// </summary>
    public class Contact
    {
        public Vector2 Position;
        public Vector2 Normal;
        public float Separation;
    }

    public class ContactList : List<Contact>
    {
    }

    /// <summary>
    /// A geom hit by a line segment and the points where the segment crosses it.
    /// </summary>
    public struct GeomPointPair
    {
        public Geom Geom;
        public List<Vector2> Points;
    }

    /// <summary>
    /// The shape of a body for collisions: a rectangle or a circle, placed on the body.
    /// </summary>
    public class Geom
    {
        private static int nextId;

        /// <summary>
        /// A public field, as the game reads geom.body.
        /// </summary>
        public Body body;

        public CollisionEventHandler OnCollision;
        public SeparationEventHandler OnSeparation;

        internal int id;
        internal bool inSimulation;
        internal Vector2[] localVertices;
        internal float radius;
        private Vector2 offset;
        private float rotationOffset;

        internal Geom(Body body, Vector2[] localVertices, float radius, Vector2 offset, float rotationOffset)
        {
            id = nextId++;
            this.body = body;
            this.localVertices = localVertices;
            this.radius = radius;
            this.offset = offset;
            this.rotationOffset = rotationOffset;
            CollisionCategories = CollisionCategory.All;
            CollidesWith = CollisionCategory.All;
            CollisionEnabled = true;
            CollisionResponseEnabled = true;
        }

        public Body Body
        {
            get { return body; }
        }

        /// <summary>
        /// The game object this geom belongs to.
        /// </summary>
        public object Owner { get; set; }

        public CollisionCategory CollisionCategories { get; set; }

        public CollisionCategory CollidesWith { get; set; }

        /// <summary>
        /// Geoms of one non-zero group never collide.
        /// </summary>
        public int CollisionGroup { get; set; }

        public bool CollisionEnabled { get; set; }

        /// <summary>
        /// When false the geom passes through others, but OnCollision is still raised.
        /// </summary>
        public bool CollisionResponseEnabled { get; set; }

        public float RestitutionCoefficient { get; set; }

        public float FrictionCoefficient { get; set; }

        /// <summary>
        /// True when the two shapes overlap now, whatever their collision settings.
        /// </summary>
        public bool Collide(Geom geom)
        {
            return Narrowphase.Collide(this, geom, new ContactList());
        }

        internal bool IsCircle
        {
            get { return localVertices == null; }
        }

        internal bool TakesPart
        {
            get { return inSimulation && CollisionEnabled && body.inSimulation && body.Enabled; }
        }

        internal Vector2 WorldCenter
        {
            get { return body.position + Rotate(offset, (float)Math.Cos(body.rotation), (float)Math.Sin(body.rotation)); }
        }

        internal Vector2[] WorldVertices()
        {
            Vector2 center = WorldCenter;
            float angle = body.rotation + rotationOffset;
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Vector2[] world = new Vector2[localVertices.Length];
            for (int i = 0; i < world.Length; i++)
            {
                world[i] = center + Rotate(localVertices[i], cos, sin);
            }
            return world;
        }

        internal void GetBounds(out Vector2 min, out Vector2 max)
        {
            if (IsCircle)
            {
                Vector2 center = WorldCenter;
                min = center - new Vector2(radius);
                max = center + new Vector2(radius);
                return;
            }
            Vector2[] world = WorldVertices();
            min = world[0];
            max = world[0];
            foreach (Vector2 vertex in world)
            {
                min = Vector2.Min(min, vertex);
                max = Vector2.Max(max, vertex);
            }
        }

        private static Vector2 Rotate(Vector2 v, float cos, float sin)
        {
            return new Vector2(v.X * cos - v.Y * sin, v.X * sin + v.Y * cos);
        }
    }

    /// <summary>
    /// Contact points between two shapes, normals pointing from a to b. Polygons are convex and
    /// counter-clockwise.
    /// </summary>
    internal static class Narrowphase
    {
        private const float SpeculativeMargin = 0.1f;

        /// <summary>
        /// Fills contacts and returns true when the shapes touch or overlap.
        /// </summary>
        public static bool Collide(Geom a, Geom b, ContactList contacts)
        {
            if (a.IsCircle && b.IsCircle)
            {
                return Circles(a.WorldCenter, a.radius, b.WorldCenter, b.radius, contacts);
            }
            if (b.IsCircle)
            {
                return PolygonCircle(a.WorldVertices(), b.WorldCenter, b.radius, 1, contacts);
            }
            if (a.IsCircle)
            {
                return PolygonCircle(b.WorldVertices(), a.WorldCenter, a.radius, -1, contacts);
            }
            return Polygons(a.WorldVertices(), b.WorldVertices(), contacts);
        }

        private static bool Circles(Vector2 centerA, float radiusA, Vector2 centerB, float radiusB, ContactList contacts)
        {
            Vector2 d = centerB - centerA;
            float distance = d.Length();
            float separation = distance - radiusA - radiusB;
            if (separation > 0)
            {
                return false;
            }
            Vector2 normal = distance > 0 ? d / distance : Vector2.UnitY;
            Add(contacts, centerA + normal * (radiusA + separation * 0.5f), normal, separation);
            return true;
        }

        /// <summary>
        /// sign 1: the polygon is a; sign -1: the circle is a.
        /// </summary>
        private static bool PolygonCircle(Vector2[] polygon, Vector2 center, float radius, int sign, ContactList contacts)
        {
            int edge = 0;
            float faceSeparation = float.MinValue;
            for (int i = 0; i < polygon.Length; i++)
            {
                float s = Vector2.Dot(EdgeNormal(polygon, i), center - polygon[i]);
                if (s > radius)
                {
                    return false;
                }
                if (s > faceSeparation)
                {
                    faceSeparation = s;
                    edge = i;
                }
            }

            Vector2 v1 = polygon[edge];
            Vector2 v2 = polygon[(edge + 1) % polygon.Length];
            Vector2 normal;
            float separation;
            Vector2 point;
            if (faceSeparation > 0 && Vector2.Dot(center - v1, v2 - v1) <= 0)
            {
                separation = Vector2.Distance(center, v1) - radius;
                normal = Vector2.Normalize(center - v1);
                point = v1;
            }
            else if (faceSeparation > 0 && Vector2.Dot(center - v2, v1 - v2) <= 0)
            {
                separation = Vector2.Distance(center, v2) - radius;
                normal = Vector2.Normalize(center - v2);
                point = v2;
            }
            else
            {
                // The centre faces the edge, or lies inside the polygon.
                normal = EdgeNormal(polygon, edge);
                separation = faceSeparation - radius;
                point = center - normal * faceSeparation;
            }
            if (separation > 0)
            {
                return false;
            }
            Add(contacts, point, normal * sign, separation);
            return true;
        }

        private static bool Polygons(Vector2[] a, Vector2[] b, ContactList contacts)
        {
            int edgeA, edgeB;
            float separationA = MaxSeparation(a, b, out edgeA);
            if (separationA > 0)
            {
                return false;
            }
            float separationB = MaxSeparation(b, a, out edgeB);
            if (separationB > 0)
            {
                return false;
            }

            // The reference face is the one of least overlap; points of the other polygon's
            // facing edge, clipped to its sides, are the contacts.
            Vector2[] reference = a, incident = b;
            int edge = edgeA;
            float sign = 1;
            if (separationB > separationA + 0.0005f)
            {
                reference = b;
                incident = a;
                edge = edgeB;
                sign = -1;
            }
            Vector2 normal = EdgeNormal(reference, edge);

            int incidentEdge = 0;
            float minDot = float.MaxValue;
            for (int i = 0; i < incident.Length; i++)
            {
                float dot = Vector2.Dot(normal, EdgeNormal(incident, i));
                if (dot < minDot)
                {
                    minDot = dot;
                    incidentEdge = i;
                }
            }

            Vector2 v1 = reference[edge];
            Vector2 v2 = reference[(edge + 1) % reference.Length];
            Vector2 tangent = Vector2.Normalize(v2 - v1);
            Vector2[] points = { incident[incidentEdge], incident[(incidentEdge + 1) % incident.Length] };
            if (!Clip(points, -tangent, -Vector2.Dot(tangent, v1)) || !Clip(points, tangent, Vector2.Dot(tangent, v2)))
            {
                return false;
            }

            // A point a little apart is kept too while the other touches, so a body lying on a
            // face is held at both ends and does not rock.
            bool touching = false;
            foreach (Vector2 point in points)
            {
                float separation = Vector2.Dot(normal, point - v1);
                if (separation <= SpeculativeMargin)
                {
                    Add(contacts, point, normal * sign, separation);
                    touching |= separation <= 0;
                }
            }
            return touching;
        }

        /// <summary>
        /// The largest distance of polygon b in front of one of polygon a's edges.
        /// </summary>
        private static float MaxSeparation(Vector2[] a, Vector2[] b, out int edge)
        {
            edge = 0;
            float max = float.MinValue;
            for (int i = 0; i < a.Length; i++)
            {
                Vector2 normal = EdgeNormal(a, i);
                float min = float.MaxValue;
                foreach (Vector2 vertex in b)
                {
                    min = Math.Min(min, Vector2.Dot(normal, vertex - a[i]));
                }
                if (min > max)
                {
                    max = min;
                    edge = i;
                }
            }
            return max;
        }

        /// <summary>
        /// Keeps the part of segment points where Dot(normal, p) &lt;= offset.
        /// </summary>
        private static bool Clip(Vector2[] points, Vector2 normal, float offset)
        {
            float d0 = Vector2.Dot(normal, points[0]) - offset;
            float d1 = Vector2.Dot(normal, points[1]) - offset;
            if (d0 > 0 && d1 > 0)
            {
                return false;
            }
            if (d0 > 0)
            {
                points[0] = points[0] + (points[1] - points[0]) * (d0 / (d0 - d1));
            }
            else if (d1 > 0)
            {
                points[1] = points[0] + (points[1] - points[0]) * (d0 / (d0 - d1));
            }
            return true;
        }

        private static Vector2 EdgeNormal(Vector2[] polygon, int i)
        {
            Vector2 edge = polygon[(i + 1) % polygon.Length] - polygon[i];
            return Vector2.Normalize(new Vector2(edge.Y, -edge.X));
        }

        private static void Add(ContactList contacts, Vector2 position, Vector2 normal, float separation)
        {
            contacts.Add(new Contact { Position = position, Normal = normal, Separation = separation });
        }
    }

    /// <summary>
    /// Line-segment tests against geoms.
    /// </summary>
    public static class RayHelper
    {
        /// <summary>
        /// Adds to intersectionPoints each point where the segment crosses the geom's outline, or
        /// with detectUsingAABB its bounding box's outline (as Farseer does). A segment lying
        /// wholly inside crosses nothing.
        /// </summary>
        public static void LineSegmentGeomIntersect(Vector2 point1, Vector2 point2, Geom geom, bool detectUsingAABB, ref List<Vector2> intersectionPoints)
        {
            if (detectUsingAABB)
            {
                Vector2 min, max;
                geom.GetBounds(out min, out max);
                Vector2[] box = { min, new Vector2(max.X, min.Y), max, new Vector2(min.X, max.Y) };
                SegmentPolygon(point1, point2, box, intersectionPoints);
            }
            else if (geom.IsCircle)
            {
                SegmentCircle(point1, point2, geom.WorldCenter, geom.radius, intersectionPoints);
            }
            else
            {
                SegmentPolygon(point1, point2, geom.WorldVertices(), intersectionPoints);
            }
        }

        /// <summary>
        /// Every geom in the simulator that the segment crosses, with its points.
        /// </summary>
        public static List<GeomPointPair> LineSegmentAllGeomsIntersect(Vector2 point1, Vector2 point2, PhysicsSimulator simulator, bool detectUsingAABB)
        {
            List<GeomPointPair> pairs = new List<GeomPointPair>();
            foreach (Geom geom in simulator.geomList)
            {
                List<Vector2> points = new List<Vector2>();
                LineSegmentGeomIntersect(point1, point2, geom, detectUsingAABB, ref points);
                if (points.Count > 0)
                {
                    pairs.Add(new GeomPointPair { Geom = geom, Points = points });
                }
            }
            return pairs;
        }

        private static void SegmentPolygon(Vector2 point1, Vector2 point2, Vector2[] polygon, List<Vector2> points)
        {
            Vector2 d = point2 - point1;
            for (int i = 0; i < polygon.Length; i++)
            {
                Vector2 v1 = polygon[i];
                Vector2 e = polygon[(i + 1) % polygon.Length] - v1;
                float denominator = d.X * e.Y - d.Y * e.X;
                if (denominator == 0)
                {
                    continue;
                }
                Vector2 w = v1 - point1;
                float t = (w.X * e.Y - w.Y * e.X) / denominator;
                float u = (w.X * d.Y - w.Y * d.X) / denominator;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
                {
                    points.Add(point1 + d * t);
                }
            }
        }

        private static void SegmentCircle(Vector2 point1, Vector2 point2, Vector2 center, float radius, List<Vector2> points)
        {
            Vector2 d = point2 - point1;
            Vector2 f = point1 - center;
            float a = Vector2.Dot(d, d);
            float b = 2 * Vector2.Dot(f, d);
            float c = Vector2.Dot(f, f) - radius * radius;
            float discriminant = b * b - 4 * a * c;
            if (a == 0 || discriminant < 0)
            {
                return;
            }
            float root = (float)Math.Sqrt(discriminant);
            float t1 = (-b - root) / (2 * a);
            float t2 = (-b + root) / (2 * a);
            if (t1 >= 0 && t1 <= 1)
            {
                points.Add(point1 + d * t1);
            }
            if (t2 >= 0 && t2 <= 1 && t2 != t1)
            {
                points.Add(point1 + d * t2);
            }
        }
    }
}

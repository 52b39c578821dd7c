// Stand-in for Farseer Physics 2.x (FarseerGames.FarseerPhysics), which no package serves. Written
// from the game's own calls only: the simulator, bodies, rectangle and circle geoms, collision
// events and line-segment tests, with a small impulse solver behind them.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
    /// <summary>
    /// Collision categories. Two geoms collide unless neither one's categories meet the other's
    /// CollidesWith.
    /// </summary>
    [Flags]
    public enum CollisionCategory
    {
        None = 0,
        Cat1 = 1,
        Cat10 = 1 << 9,
        Cat11 = 1 << 10,
        All = int.MaxValue
    }

    /// <summary>
    /// Holds the bodies and geoms and steps them: gravity, contacts with restitution and friction,
    /// and the OnCollision / OnSeparation events.
    /// </summary>
    public class PhysicsSimulator
    {
        private const int VelocityIterations = 10;
        private const int PositionIterations = 3;
        private const float AllowedPenetration = 0.01f;
        private const float PositionCorrection = 0.8f;

        private Vector2 gravity;
        private List<Body> bodyList = new List<Body>();
        internal List<Geom> geomList = new List<Geom>();
        private HashSet<(Geom, Geom)> touching = new HashSet<(Geom, Geom)>();

        public PhysicsSimulator(Vector2 gravity)
        {
            this.gravity = gravity;
        }

        public void Add(Body body)
        {
            if (!body.inSimulation)
            {
                body.inSimulation = true;
                bodyList.Add(body);
            }
        }

        public void Add(Geom geom)
        {
            if (!geom.inSimulation)
            {
                geom.inSimulation = true;
                geomList.Add(geom);
            }
        }

        /// <summary>
        /// Takes the body out at once, also in the middle of a step.
        /// </summary>
        public void Remove(Body body)
        {
            body.inSimulation = false;
            bodyList.Remove(body);
        }

        /// <summary>
        /// Takes the geom out at once, also in the middle of a step.
        /// </summary>
        public void Remove(Geom geom)
        {
            geom.inSimulation = false;
            geomList.Remove(geom);
        }

        public void Update(float dt)
        {
            // Contacts and events. Handlers may add or remove items, so the step walks a copy and
            // checks each geom again before it is used.
            Geom[] geoms = geomList.ToArray();
            // Pairs come from a sweep along x over the bounding boxes.
            Vector2[] min = new Vector2[geoms.Length];
            Vector2[] max = new Vector2[geoms.Length];
            int[] order = new int[geoms.Length];
            float[] left = new float[geoms.Length];
            for (int i = 0; i < geoms.Length; i++)
            {
                geoms[i].GetBounds(out min[i], out max[i]);
                order[i] = i;
                left[i] = min[i].X;
            }
            Array.Sort(left, order);
            HashSet<(Geom, Geom)> nowTouching = new HashSet<(Geom, Geom)>();
            List<(Geom, Geom)> responding = new List<(Geom, Geom)>();
            List<ContactList> respondingContacts = new List<ContactList>();

            for (int p = 0; p < order.Length; p++)
            {
                int i = order[p];
                for (int q = p + 1; q < order.Length && min[order[q]].X <= max[i].X; q++)
                {
                    int j = order[q];
                    if (min[i].Y > max[j].Y || min[j].Y > max[i].Y)
                    {
                        continue;
                    }
                    Geom a = geoms[i];
                    Geom b = geoms[j];
                    if (a.id > b.id)
                    {
                        a = geoms[j];
                        b = geoms[i];
                    }
                    if (!MayCollide(a, b))
                    {
                        continue;
                    }
                    ContactList contactList = new ContactList();
                    if (!Narrowphase.Collide(a, b, contactList))
                    {
                        continue;
                    }
                    nowTouching.Add((a, b));

                    bool response = true;
                    if (a.OnCollision != null && a.TakesPart && b.TakesPart)
                    {
                        response &= a.OnCollision(a, b, contactList);
                    }
                    if (b.OnCollision != null && a.TakesPart && b.TakesPart)
                    {
                        response &= b.OnCollision(b, a, contactList);
                    }
                    if (response && a.CollisionResponseEnabled && b.CollisionResponseEnabled)
                    {
                        responding.Add((a, b));
                        respondingContacts.Add(contactList);
                    }
                }
            }

            foreach ((Geom a, Geom b) in touching)
            {
                if (!nowTouching.Contains((a, b)))
                {
                    if (a.OnSeparation != null)
                    {
                        a.OnSeparation(a, b);
                    }
                    if (b.OnSeparation != null)
                    {
                        b.OnSeparation(b, a);
                    }
                }
            }
            touching = nowTouching;

            // Pairs a handler has taken out since they were found give no response.
            List<ContactPoint> points = new List<ContactPoint>();
            List<(Geom, Geom)> pairs = new List<(Geom, Geom)>();
            for (int i = 0; i < responding.Count; i++)
            {
                (Geom a, Geom b) = responding[i];
                if (!a.TakesPart || !b.TakesPart || !a.CollisionResponseEnabled || !b.CollisionResponseEnabled)
                {
                    continue;
                }
                pairs.Add((a, b));
                float restitution = (a.RestitutionCoefficient + b.RestitutionCoefficient) * 0.5f;
                float friction = (a.FrictionCoefficient + b.FrictionCoefficient) * 0.5f;
                foreach (Contact contact in respondingContacts[i])
                {
                    points.Add(new ContactPoint(a.body, b.body, contact, restitution, friction, dt));
                }
            }

            Body[] bodies = bodyList.ToArray();
            foreach (Body body in bodies)
            {
                if (body.Moves)
                {
                    if (!body.IgnoreGravity)
                    {
                        body.force += gravity * body.mass;
                    }
                    body.LinearVelocity += body.force / body.mass * dt;
                    body.angularVelocity += body.torque / body.momentOfInertia * dt;
                }
            }

            for (int iteration = 0; iteration < VelocityIterations; iteration++)
            {
                foreach (ContactPoint point in points)
                {
                    point.Solve();
                }
            }

            foreach (Body body in bodies)
            {
                if (body.Moves)
                {
                    body.position += body.LinearVelocity * dt;
                    body.rotation += body.angularVelocity * dt;
                }
                body.force = Vector2.Zero;
                body.torque = 0;
            }

            // Push overlapping pairs apart, measuring each pair again after every move.
            ContactList fresh = new ContactList();
            for (int iteration = 0; iteration < PositionIterations; iteration++)
            {
                foreach ((Geom a, Geom b) in pairs)
                {
                    float inverseMassA = a.body.InverseMass;
                    float inverseMassB = b.body.InverseMass;
                    if (inverseMassA + inverseMassB == 0)
                    {
                        continue;
                    }
                    fresh.Clear();
                    if (!Narrowphase.Collide(a, b, fresh))
                    {
                        continue;
                    }
                    float penetration = 0;
                    foreach (Contact contact in fresh)
                    {
                        penetration = Math.Max(penetration, -contact.Separation);
                    }
                    if (penetration <= AllowedPenetration)
                    {
                        continue;
                    }
                    Vector2 correction = fresh[0].Normal * (PositionCorrection * (penetration - AllowedPenetration) / (inverseMassA + inverseMassB));
                    a.body.position -= correction * inverseMassA;
                    b.body.position += correction * inverseMassB;
                }
            }
        }

        /// <summary>
        /// Farseer's pair filter: both geoms in the simulation and enabled, not on one body, not
        /// both static, not in one non-zero group, and a category match one way or the other.
        /// </summary>
        private static bool MayCollide(Geom a, Geom b)
        {
            if (!a.TakesPart || !b.TakesPart)
            {
                return false;
            }
            if (a.body == b.body || (a.body.IsStatic && b.body.IsStatic))
            {
                return false;
            }
            if (a.CollisionGroup == b.CollisionGroup && a.CollisionGroup != 0)
            {
                return false;
            }
            return (a.CollisionCategories & b.CollidesWith) != CollisionCategory.None ||
                (b.CollisionCategories & a.CollidesWith) != CollisionCategory.None;
        }

        /// <summary>
        /// One contact point between two bodies, solved by sequential impulses: the normal impulse
        /// stops approach (and gives the bounce), the friction impulse is held within friction
        /// times the normal impulse.
        /// </summary>
        private class ContactPoint
        {
            private Body a, b;
            private Vector2 normal, tangent, rA, rB;
            private float normalMass, tangentMass, friction, targetSpeed;
            private float normalImpulse, tangentImpulse;

            public ContactPoint(Body a, Body b, Contact contact, float restitution, float friction, float dt)
            {
                this.a = a;
                this.b = b;
                this.friction = friction;
                normal = contact.Normal;
                tangent = new Vector2(-normal.Y, normal.X);
                rA = contact.Position - a.position;
                rB = contact.Position - b.position;

                float rnA = Cross(rA, normal), rnB = Cross(rB, normal);
                float rtA = Cross(rA, tangent), rtB = Cross(rB, tangent);
                float inverseMass = a.InverseMass + b.InverseMass;
                float kn = inverseMass + a.InverseInertia * rnA * rnA + b.InverseInertia * rnB * rnB;
                float kt = inverseMass + a.InverseInertia * rtA * rtA + b.InverseInertia * rtB * rtB;
                normalMass = kn > 0 ? 1 / kn : 0;
                tangentMass = kt > 0 ? 1 / kt : 0;

                // The bounce comes from the approach speed before this step's gravity, so a
                // resting body does not hop. A point still apart may close its gap this step.
                if (contact.Separation > 0)
                {
                    targetSpeed = -contact.Separation / dt;
                }
                else
                {
                    float approach = Vector2.Dot(RelativeVelocity(), normal);
                    targetSpeed = approach < 0 ? -restitution * approach : 0;
                }
            }

            public void Solve()
            {
                float impulse = normalMass * (targetSpeed - Vector2.Dot(RelativeVelocity(), normal));
                float total = Math.Max(normalImpulse + impulse, 0);
                Apply(normal * (total - normalImpulse));
                normalImpulse = total;

                float maxFriction = friction * normalImpulse;
                impulse = tangentMass * -Vector2.Dot(RelativeVelocity(), tangent);
                total = MathHelper.Clamp(tangentImpulse + impulse, -maxFriction, maxFriction);
                Apply(tangent * (total - tangentImpulse));
                tangentImpulse = total;
            }

            private Vector2 RelativeVelocity()
            {
                return b.LinearVelocity + Cross(b.angularVelocity, rB) - a.LinearVelocity - Cross(a.angularVelocity, rA);
            }

            private void Apply(Vector2 impulse)
            {
                a.LinearVelocity -= impulse * a.InverseMass;
                a.angularVelocity -= a.InverseInertia * Cross(rA, impulse);
                b.LinearVelocity += impulse * b.InverseMass;
                b.angularVelocity += b.InverseInertia * Cross(rB, impulse);
            }

            private static float Cross(Vector2 u, Vector2 v)
            {
                return u.X * v.Y - u.Y * v.X;
            }

            private static Vector2 Cross(float w, Vector2 r)
            {
                return new Vector2(-w * r.Y, w * r.X);
            }
        }
    }
}

// The game's files also name these Farseer namespaces in `using` lines, without using a type
// from them.
namespace FarseerGames.FarseerPhysics.Mathematics
{
}

namespace FarseerGames.FarseerPhysics.Utilities
{
}

namespace FarseerGames.FarseerPhysics.Components
{
}

/*
 * A floor switch that latches. Each update it casts a short upward segment from its centre against
 * the activator geoms. On the first hit it turns all its targets on and sinks to its pressed
 * position with a click. In this class only Reset clears isPressed and turns the targets off
 * again. InitActivators must be called before the first Update, since the ray test loops over that
 * list.
 */
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace GalvaNia
{
    class Toggle : GameObject
    {
        /// <summary>
        /// Segment length: the ray runs from the switch centre to 3 units above it.
        /// </summary>
        private static Vector2 Y_OFFSET = new Vector2(0f, 3f);     
        /// <summary>
        /// A shared scratch list for ray hits across all toggles. It is cleared after a hit, so it
        /// stays empty between tests.
        /// </summary>
        private static List<Vector2> intersections = new List<Vector2>();
        protected bool isPressed;
        protected Vector2 pressedPosition;
        protected List<Geom> m_Activators;

        /// <summary>
        /// Set only once the switch has sunk to pressedPosition. This keeps the rise branch from
        /// running before a full press.
        /// </summary>
        private bool canPopUp;

        public Toggle(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            scale = .8f;
            width = 4f * scale;
            height = 4f * scale;
            mass = .5f;

            CreateRectangleBody(width, height, mass);

            body.IgnoreGravity = true;

            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;
            // Pressed-down position:
            pressedPosition = new Vector2(position.X, position.Y);
            pressedPosition.Y -= 1.3f;
        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list do not affect which geoms can
        /// press this switch.
        /// </summary>
        public void InitActivators(List<Geom> activators)
        {
            m_Activators = new List<Geom>();
            m_Activators.AddRange(activators);
        }

        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            // Gives whatever touches it a restitution of 0.4.
            geom2.RestitutionCoefficient = 0.4f;
            return true;
        }
        protected virtual void OnSeperation(Geom geom1, Geom geom2)
        {
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Sinks 0.2 per update. Starting at Y=10 with pressedPosition 8.7, it passes 8.8 and
            // lands at 8.6, and that last step plays the click.
            if (isPressed && position.Y >= pressedPosition.Y)
            {
                Vector2 shiftAmount = new Vector2(0, -.2f);

                body.Position += shiftAmount;
                position.X = body.Position.X;
                position.Y = body.Position.Y;

                if (body.Position.Y <= pressedPosition.Y)
                    Sound.Play("Click");

                canPopUp = false;

            }
            else if (!isPressed && position.Y <= startPosition.Y && canPopUp)
            {
                Vector2 shiftAmount = new Vector2(0, .1f);
                body.Position += shiftAmount;
                position.X = body.Position.X;
                position.Y = body.Position.Y;
            }
            else if (position.Y <= pressedPosition.Y)
            {
                canPopUp = true;
            }

            // The test runs every update, but targets are switched on only once per press.
            if (TestRay() && !isPressed)
            {
                isPressed = true;
                foreach (GameObject target in m_target)
                    target.IsActivated = true;
            }

            world.Translation = position;
            // The instance the level draws it with sinks and rises with it.
            InstanceRef.SetNewMatrix(Matrix.CreateScale(7.8f) * Matrix.CreateTranslation(position - new Vector3(0, 1.2f, 0)));
        }

        public override void Reset()
        {
            base.Reset();

            isPressed = false;

            foreach (GameObject target in m_target)
                target.IsActivated = false;
        }

        protected virtual bool TestRay()
        {
            foreach (Geom geom in m_Activators)
            {
                // Finds where the segment crosses this activator geom. A true last argument is
                // passed to the helper, and any crossing counts as a press.
                RayHelper.LineSegmentGeomIntersect(Position2D, Position2D + Y_OFFSET, geom, true, ref intersections);

                if (intersections.Count != 0)
                {
                    intersections.Clear();
                    return true;
                }
            }

            return false;
        }
    }    
}

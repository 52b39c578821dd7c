/*
 * A switch that turns its targets on when something touches it and sinks while the contact lasts.
 * Collision and separation events from the physics geom set and clear isActivated. Update first
 * runs Toggle's own ray test and motion, then applies this class's sink and rise. Separating only
 * lets the switch rise again: its targets stay on until Reset.
 */
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace GalvaNia.Objects
{
    class ToggleMultiple : Toggle
    {
        /// <summary>
        /// Set by the collision event and cleared by the separation event. It says whether the
        /// switch is touched right now.
        /// </summary>
        protected bool isActivated;
        protected Vector2 activatedPosition;

        private bool canPopUp;

        public ToggleMultiple(Level level, string modelName, string textureName, Vector3 position, bool isStatic, bool isActive)
            : base(level, modelName, textureName, position, isActive, isStatic)
        {
            scale = .8f;
            width = 4f * scale;
            height = 4f * scale;
            mass = .5f;

            CreateRectangleBody(width, height, mass);
            geom.OnCollision += OnCollision;
            geom.OnSeparation += OnSeperation;

            body.IgnoreGravity = true;

            world = Matrix.Identity;
            world *= Matrix.CreateScale(scale);
            world.Translation = position;
            // Pressed-down position:
            activatedPosition = new Vector2(position.X, position.Y);
            activatedPosition.Y -= 1.3f;
        }

        /// <summary>
        /// Targets are switched on only at the first contact after a release. Returning true keeps
        /// the collision in effect.
        /// </summary>
        protected virtual bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (!isActivated)
            {
                isActivated = true;
                foreach (GameObject target in m_target)
                    target.IsActivated = true;
            }
            return true;
        }

        /// <summary>
        /// Targets are not turned off here.
        /// </summary>
        protected virtual void OnSeperation(Geom geom1, Geom geom2)
        {
            isActivated = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The switch sinks 0.2 per update while touched, until it is below activatedPosition.
            // From a start of Y=10, it takes 7 steps to reach 8.6, under 8.7.
            if (isActivated && position.Y >= activatedPosition.Y)
            {
                Vector2 shiftAmount = new Vector2(0, -.2f);

                body.Position += shiftAmount;
                position.X = body.Position.X;
                position.Y = body.Position.Y;

                canPopUp = false;

            }
            else if (!isActivated && position.Y <= startPosition.Y && canPopUp)
            {
                Vector2 shiftAmount = new Vector2(0, .1f);
                body.Position += shiftAmount;
                position.X = body.Position.X;
                position.Y = body.Position.Y;
            }
            else if (position.Y <= activatedPosition.Y)
            {
                // The switch may rise only after it has reached bottom. It then climbs 0.1 per
                // update until it passes its start.
                canPopUp = true;
            }

            world.Translation = position;
        }

        public override void Reset()
        {
            base.Reset();

            isActivated = false;

            // Reset is the only place that turns the targets back off.
            foreach (GameObject target in m_target)
                target.IsActivated = false;
        }
    }
}

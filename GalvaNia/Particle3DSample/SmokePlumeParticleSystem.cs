#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating a rising plume of smoke.
    /// </summary>
    class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }


        /// <summary>
        /// Set the properties that will be used by this particle system.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "smoke";

            // Hard cap on live smoke particles for this system.
            settings.MaxParticles = 500;

            // Each particle lives two seconds.
            settings.Duration = System.TimeSpan.FromSeconds(2.0);

            // Drifts sideways up to 5 either way while starting upward at 2 to 5.
            settings.MinHorizontalVelocity = -5.0f;
            settings.MaxHorizontalVelocity = 5.0f;

            settings.MinVerticalVelocity = 2.0f;
            settings.MaxVerticalVelocity = 5.0f;

            // Set gravity upside down, so the smoke will float upward.
            settings.Gravity = new Vector3(0, 3.0f, 0);

            // Particles end their life moving at 75% of their starting speed.
            settings.EndVelocity = 0.75f;

            settings.MinRotateSpeed = -1.0f;
            settings.MaxRotateSpeed = 1.0f;

            settings.MinStartSize = 2.0f;
            settings.MaxStartSize = 5.0f;

            // Particles grow from 2–5 at birth to 8–10 by the end, so the plume widens as it
            // rises.
            settings.MinEndSize = 8.0f;
            settings.MaxEndSize = 10.0f;
        }
    }
}

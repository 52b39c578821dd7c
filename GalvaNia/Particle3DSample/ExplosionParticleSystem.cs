/*
 * Sets up the base particle system for a short grey puff of up to 100 particles. Each particle
 * lasts one to two seconds, flies out 5 to 10 units a second sideways and up to 5 up or down, and
 * grows from a start size of 3–5 to an end size of 10–15.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Particle3DSample
{
    /// <summary>
    /// The puff of smoke where a splitter splits or joins.
    /// </summary>
    class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "explosion";

            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(1);
            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 5;
            settings.MaxHorizontalVelocity = 10;

            settings.MinVerticalVelocity = -5;
            settings.MaxVerticalVelocity = 5;

            // Zero slows each particle to a stop: one starting at 10 units a second with a
            // 1-second life ends 5 units out.
            settings.EndVelocity = 0;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = -1;
            settings.MaxRotateSpeed = 1;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 5;

            settings.MinEndSize = 10;
            settings.MaxEndSize = 15;
        }
    }
}

/*
 * Sets up a particle system for purple pops: up to 800 particles, each colored between DarkMagenta
 * and Purple and living about 3.5 seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Particle3DSample
{
    class PopParticleSystem : ParticleSystem
    {
        public PopParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "purpleFire";

            settings.MaxParticles = 800;

            settings.Duration = TimeSpan.FromSeconds(3.5);

            settings.DurationRandomness = 0.5f;

            // A wide sideways spread of -5.5 to 5.5, with vertical speed from -1 to 3, so the
            // burst leans upward.
            settings.MinHorizontalVelocity = -5.5f;
            settings.MaxHorizontalVelocity = 5.5f;

            settings.MinVerticalVelocity = -1.0f;
            settings.MaxVerticalVelocity = 3.0f;

            settings.EndVelocity = 0.0f;

            settings.MinColor = Color.DarkMagenta;
            settings.MaxColor = Color.Purple;

            settings.MinRotateSpeed = -1.0f;
            settings.MaxRotateSpeed = 1.0f;

            // Every particle starts at size 10 and ends between 1 and 5, so the end size is always
            // below the start size.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 1;
            settings.MaxEndSize = 5;
        }
    }
}

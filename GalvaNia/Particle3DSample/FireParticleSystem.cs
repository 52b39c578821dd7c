/*
 * Fills in the base ParticleSystem's settings for a fire effect: faint particles of the "fire"
 * texture that rise, spread sideways and grow as they age. Only the settings are chosen here;
 * creating, moving and drawing particles is left to the base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for creating a flaming fire effect.
    /// </summary>
    class FireParticleSystem : ParticleSystem
    {
        public FireParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "fire";

            // Caps how many fire particles can exist together at 2400.
            settings.MaxParticles = 2400;

            settings.Duration = TimeSpan.FromSeconds(1);

            settings.DurationRandomness = 1;

            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 5;

            // A small upward start speed, with the upward gravity set below, makes the particles
            // keep rising.
            settings.MinVerticalVelocity = 1;
            settings.MaxVerticalVelocity = 3;

            // flame movement
            settings.Gravity = new Vector3(0, 1, 0);


            // Set colors and sizes.

            settings.MinColor = new Color(255, 255, 255, 10);
            // Alpha of only 10 to 40 out of 255 keeps each particle faint, so the flame's
            // brightness comes from many overlapping particles.
            settings.MaxColor = new Color(255, 255, 255, 40);

            settings.MinStartSize = 1;
            settings.MaxStartSize = 3;

            // End sizes are larger than start sizes, so each particle swells as it ages, for
            // example from 2 to 6.
            settings.MinEndSize = 5;
            settings.MaxEndSize = 8;
        }
    }
}

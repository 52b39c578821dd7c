#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Helper for emitting particles from a moving object.
    /// </summary>
    public class ParticleEmitter
    {
        #region Constructor

        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;
        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // particlesPerSecond must be non-zero; a value of 0 gives infinity, and the loop below
            // then never emits.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }


        #endregion

        #region Methods


        /// <summary>
        /// Updates the emitter, creating the appropriate number
        /// of particles in the appropriate positions.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame emits nothing, which also keeps velocity from dividing by zero.
            if (dt > 0)
            {
                Vector3 positionDelta = newPosition - previousPosition;
                Vector3 velocity = positionDelta / dt;
                // Time carried over from the last frame is added in, so emission stays at a steady
                // rate across frames.
                float timeToSpend = (timeLeftOver + dt);
                float currentTime = -timeLeftOver;
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Work out the position of the new particle, interpolating along the previous frame movement vector
                    float mu = currentTime / dt;

                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(pos, velocity);

                }

                timeLeftOver = timeToSpend;

            }
            // Updated even when dt is 0, so the next frame's delta starts from here.
            previousPosition = newPosition;
        }

        #endregion
    }
}

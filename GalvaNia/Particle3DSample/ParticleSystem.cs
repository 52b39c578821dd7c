/*
 * Keeps particles in a fixed ring sized by the derived system's MaxParticles and adds each one
 * with a random spread. Update retires the oldest once the longest possible life has passed, and
 * Draw renders each survivor with SpriteBatch at its projected screen point. Calls must come in
 * order: Initialize runs InitializeSettings and sizes the ring, LoadContent loads the texture
 * named in the settings, and SetCamera must supply view and projection before Draw. A particle
 * stores only its start state; Draw works out its position, size, rotation and colour from its age
 * each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Base of the 3D particle systems (fire, smoke plume, pop, explosion). Particles are kept in
    /// a ring of ParticleVertex, move by the settings of the derived system, and are drawn as
    /// camera-facing sprites at their projected positions.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        ParticleSettings settings = new ParticleSettings();
        ContentManager content;
        Texture2D texture;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Live particles run from firstActiveParticle up to firstFreeParticle, wrapping around.
        /// </summary>
        ParticleVertex[] particles;
        /// <summary>
        /// Equal indices mean empty, and AddParticle keeps one slot unused so that a full ring
        /// differs from an empty one, so at most MaxParticles - 1 particles live at once.
        /// </summary>
        int firstActiveParticle;
        int firstFreeParticle;

        /// <summary>
        /// Seconds counted by Update; each particle stores this value when added, and its age is
        /// measured against it.
        /// </summary>
        float currentTime;

        Matrix view;
        Matrix projection;

        static Random random = new Random();

        /// <summary>
        /// Multiplies the colour of every particle drawn.
        /// </summary>
        public Color TintColour { get; set; }

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
            TintColour = Color.White;
        }

        public override void Initialize()
        {
            InitializeSettings(settings);

            // Sized only after InitializeSettings, so the derived system's MaxParticles is used.
            particles = new ParticleVertex[settings.MaxParticles];

            base.Initialize();
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            SwapTexture(settings.TextureName);
        }

        /// <summary>
        /// Draws the particles with another texture from now on.
        /// </summary>
        public void SwapTexture(string textureName)
        {
            texture = content.Load<Texture2D>(@"Textures\" + textureName);
        }

        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Particles retire in the order they were added, once the longest life has passed.
            float longestLife = (float)settings.Duration.TotalSeconds * (1 + settings.DurationRandomness);

            while (firstActiveParticle != firstFreeParticle &&
                   currentTime - particles[firstActiveParticle].Time > longestLife)
            {
                firstActiveParticle = (firstActiveParticle + 1) % particles.Length;
            }
        }

        public bool HasParticles
        {
            get { return firstActiveParticle != firstFreeParticle; }
        }

        public void ClearParticles()
        {
            // Marks the ring empty at once; the old slots are overwritten by later adds.
            firstActiveParticle = firstFreeParticle;
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            int nextFreeParticle = (firstFreeParticle + 1) % particles.Length;

            // A full ring drops the new particle without notice.
            if (nextFreeParticle == firstActiveParticle)
                return;

            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            // The sideways push has a random speed in range and a random direction in the X–Z
            // plane: speed 10 at angle 0 adds 10 to X only.
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            // Four random bytes picked once per particle; Draw reads them as its choices of
            // duration (X), size (Y), rotation speed (Z) and colour (W).
            particles[firstFreeParticle].Random = new Color((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));
            particles[firstFreeParticle].Time = currentTime;

            firstFreeParticle = nextFreeParticle;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            Matrix viewProjection = view * projection;
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2;

            // The colour built below carries straight, not premultiplied, alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            for (int i = firstActiveParticle; i != firstFreeParticle; i = (i + 1) % particles.Length)
            {
                ParticleVertex particle = particles[i];
                Vector4 randomValues = particle.Random.ToVector4();

                float age = currentTime - particle.Time;
                // With DurationRandomness 1 and a random X of 0.5, the particle lives 1.5 times
                // Duration.
                float duration = (float)settings.Duration.TotalSeconds * (1 + settings.DurationRandomness * randomValues.X);
                float normalizedAge = age / duration;

                // Update retires slots against the longest life, so shorter-lived particles linger
                // in the ring and are skipped here.
                if (normalizedAge > 1)
                    continue;

                // The speed eases from its start to EndVelocity times that over the life.
                float startVelocity = particle.Velocity.Length();
                float endVelocity = startVelocity * settings.EndVelocity;
                float velocityIntegral = startVelocity * normalizedAge +
                                         (endVelocity - startVelocity) * normalizedAge * normalizedAge / 2;

                Vector3 position = particle.Position;

                // A zero velocity cannot be normalized, so a still particle keeps its start point.
                if (startVelocity > 0)
                    position += Vector3.Normalize(particle.Velocity) * velocityIntegral * duration;

                // age times normalizedAge equals age² / duration, so the gravity drift grows with
                // the square of the age.
                position += settings.Gravity * age * normalizedAge;

                Vector4 clip = Vector4.Transform(new Vector4(position, 1), viewProjection);

                // A point at or behind the camera has no usable projection, so it is skipped.
                if (clip.W <= 0)
                    continue;

                Vector3 screen = viewport.Project(position, projection, view, Matrix.Identity);

                float startSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, randomValues.Y);
                float endSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, randomValues.Y);
                float size = MathHelper.Lerp(startSize, endSize, normalizedAge);
                // Converts world size to pixels from the projection's vertical scale and the depth
                // in clip.W; the sprite scale below divides by the texture width so the sprite
                // spans that many pixels.
                float pixels = size * projection.M22 * viewport.Height / (2 * clip.W);

                float rotation = MathHelper.Lerp(settings.MinRotateSpeed, settings.MaxRotateSpeed, randomValues.Z) * age;

                // Fades in quickly and out slowly over the particle's life.
                Vector4 color = Vector4.Lerp(settings.MinColor.ToVector4(), settings.MaxColor.ToVector4(), randomValues.W);
                // x(1 − x)² peaks at x = 1/3 with 4/27 ≈ 0.148, so the 6.7 factor brings the peak
                // alpha to about 0.99 a third of the way through the life.
                color.W *= normalizedAge * (1 - normalizedAge) * (1 - normalizedAge) * 6.7f;
                // TintColour scales every channel, alpha included.
                color *= TintColour.ToVector4();

                spriteBatch.Draw(texture, new Vector2(screen.X, screen.Y), null, new Color(color), rotation, origin,
                                 pixels / texture.Width, SpriteEffects.None, 0);
            }

            spriteBatch.End();
        }
    }
}

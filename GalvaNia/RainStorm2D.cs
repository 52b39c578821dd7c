using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// Screen-space falling sprites. Camera velocity is added to their positions, so they drift
    /// with the view.
    /// </summary>
    public class RainStorm2D
    {

        ScreenManager screenManager;
        private int _numParts;
        private List<Particle2D> _particles;
        Random rand;

        public RainStorm2D(ScreenManager screenManager, int particleCount, string baseImage, int variantCount)
        {
            this.screenManager = screenManager;
            rand = new Random();
            _numParts = particleCount;
            _particles = new List<Particle2D>(_numParts);
            // Random.Next excludes its upper bound. With variantCount 3 the textures picked are
            // baseImage + "1" to "3".
            int variantLimit = variantCount + 1;
            for (int i = 0; i < _numParts; i++)
            {
                // Each sprite starts at a random on-screen point with 30 to 119 pixels per second
                // on each axis, so it always moves right and down.
                _particles.Add(new Particle2D(AssetManager.GetTexture(baseImage + rand.Next(1, variantLimit)), new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width), rand.Next(0, screenManager.GraphicsDevice.Viewport.Height)), new Vector2(rand.Next(30, 120), rand.Next(30, 120))));
                _particles[i].Rotation = rand.Next(0, 6);
            }

        }

        public void Update(GameTime gameTime,Camera cam)
        {
            // shorthand for the elapsed game time in seconds
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // loop through the particles and update their positions and rotations.
            // if a particle has left the screen to the right or bottom,
            // put it back at the top.
            foreach (Particle2D particle in _particles)
            {

                // Camera velocity is scaled by ms/500, twice the ms/1000 rate used for the
                // sprite's own velocity.
                particle.Position += new Vector2(cam.Velocity.X, cam.Velocity.Y) * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 500f;
                particle.Position += particle.Velocity* (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f;
                // Only right or bottom exits wrap, since sprite velocities are positive. A wrapped
                // sprite restarts one sprite height above the top edge.
                if (particle.Position.X > screenManager.GraphicsDevice.Viewport.Width + particle.Sprite.Width || particle.Position.Y > screenManager.GraphicsDevice.Viewport.Height + particle.Sprite.Height)
                {
                    particle.Position = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width), -particle.Sprite.Height);
                }
                    // Spin is 2 radians per second. The modulo below keeps the angle within one
                    // turn.
                    particle.Rotation += elapsedSeconds * 2;

                    {
                        // if rotation has passed 2*pi, subtract 2*pi radians from it
                        particle.Rotation %= MathHelper.TwoPi;
                    }
                
            }
        }

        public void Draw(GameTime gameTime, Camera cam)
        {
            // this simplified solution assumes our camera is always looking at object's center
            Vector3 position = Vector3.Negate(cam.View.Translation);
            // Shrinks with camera distance: Z 50 gives 0.5, and Z 100 or more gives 0.
            float scale = 1.0f - MathHelper.Clamp(position.Z / 100, 0, 1);
            screenManager.SpriteBatch.Begin();
            foreach (Particle2D p in _particles)
            {
                // draw the entire sprite around its origin

                screenManager.SpriteBatch.Draw(p.Sprite, p.Position, null, Color.White, p.Rotation , p.Origin,scale , SpriteEffects.None, 0f);
            }
           screenManager.SpriteBatch.End();
        }


    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /// <summary>
    /// Screen-space particles that fall, spin and drift with the camera, drawn over the scene.
    /// </summary>
    public class RainStorm2D
    {
        ScreenManager screenManager;

        int _numParts;//Count
        List<Particle2D> _particles;
        System.Random rand;

        public RainStorm2D(ScreenManager sm, int num, string baseImage, int vars)
        {
            screenManager = sm;
            rand = new Random();
            _numParts = num;

            _particles = new List<Particle2D>(_numParts);
            for (int i = 0; i < _numParts; i++)
            {
                // Texture is picked from baseImage plus a number from 1 to vars inclusive; speed
                // is 30 to 119 pixels per second on each axis.
                _particles.Add(new Particle2D(AssetManager.GetTexture(baseImage + rand.Next(1, vars + 1).ToString()), new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width), rand.Next(0, screenManager.GraphicsDevice.Viewport.Height)), new Vector2(rand.Next(30, 120), rand.Next(30, 120))));
                // Starting rotation is a whole number of radians from 0 to 5.
                _particles[i].Rotation = rand.Next(0, 6);
            }
        }

        public void Update(GameTime gameTime, Camera cam)
        { 
            float elapsed, pi;
            elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            pi = (float)Math.PI;

            foreach (Particle2D p in _particles)
            {
                // Camera velocity is applied at twice its per-second rate, since milliseconds are
                // divided by 500 rather than 1000.
                p.Position += new Vector2(cam.Velocity.X, cam.Velocity.Y) * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 500f;
                p.Position += (p.Velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds) / 1000f;

                // A particle is recycled only past the right or bottom edge; it restarts above the
                // top at a random X.
                if (p.Position.X > screenManager.GraphicsDevice.Viewport.Width + p.Sprite.Width || p.Position.Y > screenManager.GraphicsDevice.Viewport.Height + p.Sprite.Height)
                    p.Position = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width), -p.Sprite.Height);
                p.Rotation += ((elapsed) * 2f);
                // Keeps rotation in 0 to 2π so the float does not grow without bound.
                p.Rotation = p.Rotation % (pi * 2f);
            }
        }

        public void Draw(GameTime gameTime, Camera cam)
        {//Draw it
            Vector3 viewPos = Vector3.Negate(cam.View.Translation);
            // Zooming out shrinks the particles: at Z of 50 the scale is 0.5, and at Z of 100 or
            // more it is 0 or negative.
            float minDist = MathHelper.Clamp(viewPos.Z / 100f, 0, 8);
            float minDist2 = (1 - minDist);

            screenManager.SpriteBatch.Begin();
            foreach (Particle2D p in _particles)
                screenManager.SpriteBatch.Draw(p.Sprite, p.Position, null, Color.White, p.Rotation, p.Origin, minDist2, SpriteEffects.None, 0f);
            screenManager.SpriteBatch.End();
         }
    }
}

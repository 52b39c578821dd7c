/*
 * Drifting cloud sprites, each with its own screen position and horizontal velocity in pixels per
 * second. A constructor picks textures, speeds, directions and start positions at random. Update
 * moves each cloud, optionally shifting it against the camera, and wraps it to the far side at a
 * fresh height once it leaves the screen. Draw sizes and layers each cloud from its velocity and
 * may also slow it, which changes what the next Update reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GalvaNia;
namespace GalvaNia
{
    partial class ParallaxClouds
    {
        //parallax cloud arrays
        ScreenManager screenManager;
        Texture2D[] tex_clouds;
        Vector2 vec_Origin;
        /// <summary>
        /// Length of all three per-cloud arrays; Update and Draw loop to this count, so it must
        /// match them.
        /// </summary>
        int m_iNumClouds;
        Vector2[] vec_cloudsPos;
        Vector2[] vec_cloudsVel;
        /// <summary>
        /// Exclusive upper bound for a cloud's Y when placed; the wrap code calls rand.Next(20,
        /// this), which throws if it is below 20.
        /// </summary>
        float m_fMaxYLimit;
        System.Random rand;
        public ParallaxClouds(ScreenManager sm)
        {
            screenManager = sm;
            m_iNumClouds = 10;
            vec_cloudsPos = new Vector2[m_iNumClouds];
            vec_cloudsVel = new Vector2[m_iNumClouds];
            tex_clouds = new Texture2D[m_iNumClouds];
            // Keeps clouds at least 25 pixels above the bottom of the viewport; here Y starts in
            // the range 0 to height - 25.
            m_fMaxYLimit = screenManager.GraphicsDevice.Viewport.Height - 25;
            rand = new System.Random();
            for (int i = 0; i < vec_cloudsVel.Length; i++)
            {
                tex_clouds[i] = AssetManager.GetTexture("clouds-grassy-1");
                vec_Origin = new Vector2(tex_clouds[i].Width / 2, tex_clouds[i].Height / 2);
                // speed is 5 to 24 and the multiplier is 1 to 4, so the starting speed is 5 to 96
                // pixels per second before any flip.
                float speed =rand.Next(5, 25);
                vec_cloudsVel[i] = new Vector2(-speed *rand.Next(1,5), 0);
                if (vec_cloudsVel[i].X > 25)
                    vec_cloudsVel[i].X = speed;

                //randomly swap the direction of the cloud
                if (rand.Next(0, 2)==1)
                    vec_cloudsVel[i].X *= -1;
            }

            for (int i = 0; i < vec_cloudsPos.Length; i++)
            {
                // X is a screen position plus up to one texture width, so some clouds start off
                // the right edge; with viewport 800 and texture 256, X falls between 0 and 1054.
                vec_cloudsPos[i] = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width) + rand.Next(0, tex_clouds[i].Width), rand.Next(0, (int)m_fMaxYLimit));
            }
        }

        /// <summary>
        /// Same setup as the default constructor, but the caller gives the count, height limit and
        /// texture family, and the starting Y begins at 20 rather than 0.
        /// </summary>
        public ParallaxClouds(ScreenManager sm, int numClouds, float maxHeight, string texName)
        {
            screenManager = sm;
            m_iNumClouds = numClouds;
            vec_cloudsPos = new Vector2[m_iNumClouds];
            vec_cloudsVel = new Vector2[m_iNumClouds];
            tex_clouds = new Texture2D[m_iNumClouds];
            m_fMaxYLimit = maxHeight;
            rand = new System.Random();
            for (int i = 0; i < vec_cloudsVel.Length; i++)
            {
                // Appends a number from 1 to 4 to texName, so textures named texName1 to texName4
                // must be available.
                tex_clouds[i] = AssetManager.GetTexture(texName + rand.Next(1, 5));
                vec_Origin = new Vector2(tex_clouds[i].Width / 2, tex_clouds[i].Height / 2);
                float speed = rand.Next(5, 25);
                vec_cloudsVel[i] = new Vector2(-speed * rand.Next(1, 5), 0);
                if (vec_cloudsVel[i].X > 25)
                    vec_cloudsVel[i].X = speed;

                //randomly swap the direction of the cloud
                if (rand.Next(0, 2) == 1)
                    vec_cloudsVel[i].X *= -1;
            }

            for (int i = 0; i < vec_cloudsPos.Length; i++)
            {
                vec_cloudsPos[i] = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width) + rand.Next(0, tex_clouds[i].Width), rand.Next(20, (int)m_fMaxYLimit));
            }
        }


        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < m_iNumClouds; i++)
            {
                // Elapsed milliseconds over 1000 gives seconds, so velocity is in pixels per
                // second; at -40 and a 16 ms frame the cloud moves 0.64 pixels left.
                vec_cloudsPos[i] += vec_cloudsVel[i] * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

                // A leftward cloud more than a texture width past the left edge reappears a
                // texture width beyond the right edge; with viewport 800 and texture 256, X below
                // -256 jumps to 1056.
                if (vec_cloudsPos[i].X < 0 - tex_clouds[i].Width && vec_cloudsVel[i].X < 0)
                {
                    vec_cloudsPos[i].X = screenManager.GraphicsDevice.Viewport.Width + tex_clouds[i].Width;
                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
                // Mirror case for rightward clouds. Checking the velocity sign keeps a cloud just
                // respawned outside the opposite edge from being wrapped straight back.
                if (vec_cloudsPos[i].X > screenManager.GraphicsDevice.Viewport.Width + tex_clouds[i].Width && vec_cloudsVel[i].X > 0)
                {
                    vec_cloudsPos[i].X = 0 - tex_clouds[i].Width;
                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
            }
        }

        public void Update(GameTime gameTime, Camera cam)
        {
            for (int i = 0; i < m_iNumClouds; i++)
            {
                // The camera's velocity is subtracted first, so clouds slide opposite to camera
                // motion; vertical camera movement also shifts Y, which the wrap checks do not
                // limit.
                vec_cloudsPos[i] -= new Vector2(cam.Velocity.X, cam.Velocity.Y) * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;
                vec_cloudsPos[i] += vec_cloudsVel[i] * (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

                if (vec_cloudsPos[i].X < 0 - tex_clouds[i].Width && vec_cloudsVel[i].X < 0)
                {
                    vec_cloudsPos[i].X = screenManager.GraphicsDevice.Viewport.Width + tex_clouds[i].Width;
                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
                if (vec_cloudsPos[i].X > screenManager.GraphicsDevice.Viewport.Width + tex_clouds[i].Width && vec_cloudsVel[i].X > 0)
                {
                    vec_cloudsPos[i].X = 0 - tex_clouds[i].Width;
                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
            }
        }

        public void Draw(GameTime gameTime, byte transitionAlpha)
        {
            SpriteBatch sb = screenManager.SpriteBatch;

            // Identity transform keeps clouds in screen space; transitionAlpha fades every cloud
            // together.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None,Matrix.Identity);

            for (int i = 0; i < m_iNumClouds; i++)
            {
                // Velocity doubles as size: X times 0.015, clamped to 0.1–0.5. Leftward clouds
                // have negative X, so they always clamp to 0.1; rightward X of 40 gives 0.6,
                // clamped to 0.5.
                float scale = vec_cloudsVel[i].X * 0.015f;
                scale = MathHelper.Clamp(scale, 0.1f, 0.5f);
                // Any cloud drawn below 0.2 gets speed 10 in its current direction: leftward -60
                // becomes -10, rightward 10 stays 10. Update then uses this changed velocity.
                if (scale < 0.2f)
                {
                    if (vec_cloudsVel[i].X * -1 > 0)
                        vec_cloudsVel[i].X = -10;
                    else vec_cloudsVel[i].X = 10;
                }

                // Scale already lies in 0.1–0.5, so depth equals scale, and the sprite sort stacks
                // clouds by size.
                float layerDepth = MathHelper.Clamp(scale, .1f, .9f);
                 // Each cloud turns about the centre of its own texture.
                 sb.Draw(tex_clouds[i], vec_cloudsPos[i], null, new Color(Color.White, transitionAlpha), 0.0f, Global.GetTextureOrigin(tex_clouds[i]), scale,SpriteEffects.None, layerDepth);
            }

            sb.End();
            
        }

    }
}

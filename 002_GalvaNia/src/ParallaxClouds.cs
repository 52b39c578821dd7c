using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GalvaNia
{
    /// <summary>
    /// This class will manage the texture and movement of clouds in the main menu for a parallaxing effect.
    /// Has access to the Screen Manager to determine Viewport
    /// </summary>
    class ParallaxClouds
    {
        //The screen manager of the game.
        private ScreenManager screenManager;

        //The clouds texture.
        private Texture2D tex_clouds;

        //The default position of the texture (The bounding box center).
        private Vector2 vec_Origin;

        //The number of clouds on the screen
        private int m_iNumClouds;

        //Array of the clouds position on the screen.
        private Vector2[] vec_cloudsPos;

        //Array of the clouds velocity.
        private Vector2[] vec_cloudsVel;

        /// <summary>
        /// This is the upper bound for a cloud's random Y. Constructor 1 sets it to the viewport
        /// height minus the texture height; constructor 2 takes it from the caller.
        /// </summary>
        private float m_fMaxYLimit;

        //Random Number Generator.
        private Random rand;

        #region Constructor
        /// <summary>
        /// Creates the clouds.
        /// </summary>
        /// <param name="sm"></param>
        public ParallaxClouds(ScreenManager sm)
        {
            //Set up the default variables.
            screenManager = sm;
            // This constructor always makes 10 clouds placed over the whole usable height; the
            // second one lets the caller choose the count and height.
            m_iNumClouds = 10;
            vec_cloudsPos = new Vector2[m_iNumClouds];
            vec_cloudsVel = new Vector2[m_iNumClouds];

            //Load the texture
            tex_clouds = AssetManager.GetTexture("clouds2");

            vec_Origin = new Vector2(tex_clouds.Width / 2, tex_clouds.Height / 2);

            // If the texture is taller than the viewport, this goes negative and rand.Next below
            // throws.
            m_fMaxYLimit = screenManager.GraphicsDevice.Viewport.Height - tex_clouds.Height;

            rand = new Random();

            //Create random vector velocities for all the clouds.
            for (int i = 0; i < vec_cloudsVel.Length; ++i)
            {
                // Random.Next has an exclusive upper bound, so speed is between 5 and 24 and the
                // multiplier is between 1 and 4.
                float speed = rand.Next(5, 25);

                // The X velocity is first made negative, between -96 and -5 px/s.
                vec_cloudsVel[i] = new Vector2(-speed * rand.Next(1, 5), 0);

                // X is never positive at this point, so this branch cannot change anything.
                if (vec_cloudsVel[i].X > 25)
                {
                    vec_cloudsVel[i].X = speed;
                }

                //Clouds can randomly go left or right.
                if (rand.Next(0, 2) == 1)
                {
                    vec_cloudsVel[i].X *= -1;
                }
            }

            //Create a random position for all the clouds.
            for (int i = 0; i < vec_cloudsPos.Length; ++i)
            {
                // The starting X can be up to the viewport width plus a texture width, so some
                // clouds begin off-screen to the right.
                vec_cloudsPos[i] = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width)
                                             + rand.Next(0, tex_clouds.Width),
                                                            rand.Next(0, (int)m_fMaxYLimit));
            }
        }
        #endregion

        #region Constructor 2
        /// <summary>
        /// Creates the given number of clouds below the given height.
        /// </summary>
        /// <param name="sm"></param>
        /// <param name="numClouds"></param>
        /// <param name="maxHeight"></param>
        public ParallaxClouds(ScreenManager sm, int numClouds, float maxHeight)
        {
            //Set up the default variables.
            screenManager = sm;
            // numClouds must be zero or more, and maxHeight must be above 20, or rand.Next(20,
            // ...) throws.
            m_iNumClouds = numClouds;
            vec_cloudsPos = new Vector2[m_iNumClouds];
            vec_cloudsVel = new Vector2[m_iNumClouds];

            //Load the texture
            tex_clouds = AssetManager.GetTexture("clouds2");

            vec_Origin = new Vector2(tex_clouds.Width / 2, tex_clouds.Height / 2);

            m_fMaxYLimit = maxHeight;

            rand = new Random();

            //Create random vector velocities for all the clouds.
            for (int i = 0; i < vec_cloudsVel.Length; ++i)
            {
                // The speeds are picked the same way as in the first constructor.
                float speed = rand.Next(5, 25);

                vec_cloudsVel[i] = new Vector2(-speed * rand.Next(1, 5), 0);

                if (vec_cloudsVel[i].X > 25)
                {
                    vec_cloudsVel[i].X = speed;
                }

                //Clouds can randomly go left or right.
                if (rand.Next(0, 2) == 1)
                {
                    vec_cloudsVel[i].X *= -1;
                }
            }

            //Create a random position for all the clouds.
            for (int i = 0; i < vec_cloudsPos.Length; ++i)
            {
                // Here the minimum Y is 20, matching the respawn range used in Update.
                vec_cloudsPos[i] = new Vector2(rand.Next(0, screenManager.GraphicsDevice.Viewport.Width)
                                             + rand.Next(0, tex_clouds.Width),
                                                            rand.Next(20, (int)m_fMaxYLimit));
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates the moving clouds.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < m_iNumClouds; i++)
            {
                // The movement is scaled by elapsed milliseconds over 1000, so velocity is in
                // pixels per second no matter the frame rate.
                vec_cloudsPos[i] += vec_cloudsVel[i] * (float)(gameTime.ElapsedGameTime.TotalMilliseconds) / 1000.0f;

                // A cloud wraps only once it is a full texture width past the edge it is heading
                // toward; it then reappears on the far side at a new random height.
                if (vec_cloudsPos[i].X < 0 - tex_clouds.Width && vec_cloudsVel[i].X < 0)
                {
                    vec_cloudsPos[i].X = screenManager.GraphicsDevice.Viewport.Width + tex_clouds.Width;

                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }

                if (vec_cloudsPos[i].X > screenManager.GraphicsDevice.Viewport.Width + tex_clouds.Width && vec_cloudsVel[i].X > 0)
                {
                    vec_cloudsPos[i].X = 0 - tex_clouds.Width;

                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
            }
        }

        /// <summary>
        /// Updates the moving clouds, offset by the camera movement.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="cam"></param>
        public void Update(GameTime gameTime, Camera cam)
        {
            // This overload does the same wrapping as the one above, but first moves the clouds
            // against the camera's velocity so they stay fixed in the world as the view moves.
            for (int i = 0; i < m_iNumClouds; i++)
            {
                // Offset the cloud movement by the camera
                vec_cloudsPos[i] -= new Vector2(cam.Velocity.X, cam.Velocity.Y) * (float)(gameTime.ElapsedGameTime.TotalMilliseconds) / 1000.0f;
                vec_cloudsPos[i] += vec_cloudsVel[i] * (float)(gameTime.ElapsedGameTime.TotalMilliseconds) / 1000.0f;

                if (vec_cloudsPos[i].X < 0 - tex_clouds.Width && vec_cloudsVel[i].X < 0)
                {
                    vec_cloudsPos[i].X = screenManager.GraphicsDevice.Viewport.Width + tex_clouds.Width;

                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }

                if (vec_cloudsPos[i].X > screenManager.GraphicsDevice.Viewport.Width + tex_clouds.Width && vec_cloudsVel[i].X > 0)
                {
                    vec_cloudsPos[i].X = 0 - tex_clouds.Width;

                    vec_cloudsPos[i].Y = rand.Next(20, (int)m_fMaxYLimit);
                }
            }
        }
        /// <summary>
        /// Will draw the clouds on the screen.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="transitionAlpha"></param>
        public void Draw(GameTime gameTime, byte transitionAlpha)
        {
            SpriteBatch spriteBatch = this.screenManager.SpriteBatch;
            // FrontToBack sorting with a depth tied to scale draws larger clouds last, on top of
            // smaller ones.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.None, Matrix.Identity);
            for (int i = 0; i < m_iNumClouds; i++)
            {
                // Scale is derived from X velocity, so leftward clouds (negative X) clamp to the
                // minimum 0.1; a cloud at +30 px/s gets 0.45.
                float scale = vec_cloudsVel[i].X * 0.015f;
                scale = MathHelper.Clamp(scale, 0.1f, 0.5f);
                // Scale already lies in 0.1 to 0.5, so this clamp leaves it unchanged and depth
                // simply equals scale.
                float depth = MathHelper.Clamp(scale, 0.1f, 0.9f);

                spriteBatch.Draw(tex_clouds,
                    vec_cloudsPos[i],
                    null,
                    new Color(Color.White, transitionAlpha),
                    0f,
                    vec_Origin,
                    scale,
                    SpriteEffects.None,
                    depth);
            }
            spriteBatch.End();
        }
        #endregion
    }
}

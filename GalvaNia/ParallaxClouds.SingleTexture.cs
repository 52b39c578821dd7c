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
    partial class ParallaxClouds
    {
        #region Constructor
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
            // numClouds must be one or more, and maxHeight must be above 20, or rand.Next(20,
            // ...) throws.
            m_iNumClouds = numClouds;
            vec_cloudsPos = new Vector2[m_iNumClouds];
            vec_cloudsVel = new Vector2[m_iNumClouds];
            tex_clouds = new Texture2D[m_iNumClouds];

            //Load the texture
            Array.Fill(tex_clouds, AssetManager.GetTexture("clouds2"));

            vec_Origin = new Vector2(tex_clouds[0].Width / 2, tex_clouds[0].Height / 2);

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
                                             + rand.Next(0, tex_clouds[i].Width),
                                                            rand.Next(20, (int)m_fMaxYLimit));
            }
        }

        #endregion

    }
}

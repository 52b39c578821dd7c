using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GalvaNia
{
    /*
     * This class is used to draw furry objects (usually planets) through GPU fur shader.
     */
    abstract class FurryObject : GameObject
    {
        protected Vector3 displacement;
        protected Texture2D furTexture;
        protected Effect furEffect;
        /* Number of layers to be generated in the fur.*/
        protected int nrOfLayers = 100;
        /* Maximum hair length of the fur.*/
        protected float maxHairLength = 0.2f;
        /* Density of a fur. Determines how many hairs it has per square unit.*/
        protected float density = 0.1f;

        /*
         * Constructor calls all setup functions.
         */
        public FurryObject(Level level, string modelName, string textureName, float radius, float mass, Vector3 position, bool isStatic, bool isActive)
            : base(level, modelName, position, isActive, isStatic)
        {
            texture = AssetManager.GetTexture( textureName );
            this.radius = radius;
            width = height = radius;
            this.mass = mass;
            // Load runs from the base constructor, so an override executes before any derived
            // constructor body has set its own fields.
            Load();
        }
        /* Load the furry object assets: fur texture and fur model.*/
        protected virtual void Load()
        {
            furEffect = AssetManager.GetEffect("FurEffect");
            // Single-level 500x500 colour texture; its size sets how finely hair strands can be
            // placed.
            furTexture = new Texture2D(level.ScreenManager.GraphicsDevice, 500, 500, false, SurfaceFormat.Color);

            CreateCircleBody(radius, mass, 50);
            // The body must exist before the texture is filled; the fill depends only on density
            // and nrOfLayers.
            FillFurTexture(furTexture, density);
        }

        /*
         * Fills a texture with hair strands. Texture size sets a resolution
         * of strands.
         * Density sets maximum count of strands compared to texture size.
         * 1.0f is 100% of full strand fill of all pixels, 0.5f is 50% of that.
         */
        private void FillFurTexture(Texture2D furTexture, float density)
        {
            int width = furTexture.Width;
            int height = furTexture.Height;
            // With the 500x500 texture this is 250000 pixels.
            int bufferSize = width * height;

            Color[] pixels = new Color[bufferSize];
            Random r = new Random();

            for (int i = 0; i < bufferSize; i++)
            {
                pixels[i] = Color.TransparentBlack;
            }

            // Example: density 0.1 gives 25000 strand pixels; spread over 100 layers that is 250
            // per layer.
            int pixelsFilled = (int)(density * bufferSize);
            int pixelsPerLayer = pixelsFilled / nrOfLayers;

            for (int i = 0; i < pixelsFilled; i++)
            {
                // find random position
                int y = r.Next(height);
                int x = r.Next(width);
                
                // determine which layer it is (so we get even distribution)
                int layer = i / pixelsPerLayer;
                // Strands are assigned to layers in draw order, so each layer gets about the same
                // count; layer 0 gets 0.
                float layerPercentage = (float)layer / nrOfLayers;

                // correct for self-shadowing (non-linear growth)
                layerPercentage = (float)Math.Sqrt(layerPercentage);

                // The red channel stores how far up the shell this strand reaches. For example,
                // layer 25 of 100 gives 0.25, sqrt 0.5, red 127. Alpha 255 marks a hair;
                // transparent pixels have none.
                pixels[(y * width) + x] = new Color((int)(layerPercentage * 255), 0, 0, 255);
            }
            // Pixels picked twice keep the value of the last strand written there.
            furTexture.SetData(pixels);
        }
        /* Draw body shell by layers, then draw a body to simulate skin*/
        public override void Draw()
        {
            if (IsActive)
            {
                // Absolute bone transforms are needed so every mesh part sits correctly in each
                // shell pass.
                Matrix[] bones = new Matrix[model.Bones.Count];
                model.CopyAbsoluteBoneTransformsTo(bones);

                Camera camera = level.Camera;

                furEffect.Parameters["Displacement"].SetValue(displacement);
                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);

                furEffect.Parameters["View"].SetValue(camera.View);
                furEffect.Parameters["Projection"].SetValue(camera.Projection);
                furEffect.Parameters["MaxHairLength"].SetValue(maxHairLength);
                furEffect.Parameters["FurTexture"].SetValue(furTexture);
                furEffect.Parameters["Texture"].SetValue(texture);

                furEffect.Begin();

                // The whole model is drawn once per layer, so draw cost grows linearly with
                // nrOfLayers.
                for (int i = 0; i < nrOfLayers; i++)
                {
                    // CurrentLayer runs from 0 up to (nrOfLayers-1)/nrOfLayers, never reaching 1.
                    furEffect.Parameters["CurrentLayer"].SetValue((float)i / (float)nrOfLayers);
                    // Parameter changes made after Begin only reach the GPU once CommitChanges is
                    // called.
                    furEffect.CommitChanges();

                    furEffect.CurrentTechnique.Passes[0].Begin();
                    DrawModelGeometry(bones, furEffect, Global.Graphics);
                    furEffect.CurrentTechnique.Passes[0].End();
                }
                furEffect.End();
            }
        }
    }
}

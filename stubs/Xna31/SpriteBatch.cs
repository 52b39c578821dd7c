// Stands in for XNA 3.1's SpriteBlendMode, SaveStateMode and the SpriteBatch.Begin forms that take
// them; MonoGame (the XNA 4.0 shape) takes a BlendState instead.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
    }

    /// <summary>
    /// None, the only mode the game uses: MonoGame's SpriteBatch saves no device state either.
    /// </summary>
    public enum SaveStateMode
    {
        None,
    }

    public static class Xna31SpriteBatchExtensions
    {
        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode), null, null, null, null, transformMatrix);
            }
        }

        /// <summary>
        /// AlphaBlend is MonoGame's AlphaBlend, the blending its parameterless Begin uses for the
        /// premultiplied textures its content pipeline builds.
        /// </summary>
        static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            return blendMode == SpriteBlendMode.None ? BlendState.Opaque : BlendState.AlphaBlend;
        }
    }
}

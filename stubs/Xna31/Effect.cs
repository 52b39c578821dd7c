// Stands in for XNA 3.1's Effect.Begin/End/CommitChanges and EffectPass.Begin/End, which
// MonoGame (the XNA 4.0 shape) replaced with EffectPass.Apply.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class Xna31EffectExtensions
    {
        // The pass begun last; CommitChanges applies it again so parameters set since reach the GPU.
        static EffectPass activePass;

        extension(Effect effect)
        {
            public void Begin()
            {
            }

            public void End()
            {
            }

            public void CommitChanges()
            {
                if (activePass != null)
                    activePass.Apply();
            }
        }

        extension(EffectPass pass)
        {
            public void Begin()
            {
                pass.Apply();
                activePass = pass;
            }

            public void End()
            {
                activePass = null;
            }
        }
    }
}

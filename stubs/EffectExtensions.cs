// Stands in for XNA 3.1's Effect.Begin(SaveStateMode)/End() and EffectPass.Begin()/End(). A pass's
// Begin applies it (MonoGame's Apply); with SaveState, End gives back the blend, depth-stencil and
// rasterizer states that were bound at Begin.
using System.Runtime.CompilerServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class EffectExtensions
    {
        sealed record SavedStates(BlendState Blend, DepthStencilState DepthStencil, RasterizerState Rasterizer);

        static readonly ConditionalWeakTable<Effect, SavedStates> saved = new();

        extension(Effect effect)
        {
            public void Begin(SaveStateMode saveStateMode)
            {
                GraphicsDevice d = effect.GraphicsDevice;
                if (saveStateMode == SaveStateMode.SaveState)
                    saved.AddOrUpdate(effect, new SavedStates(d.BlendState, d.DepthStencilState, d.RasterizerState));
                else
                    saved.Remove(effect);
            }

            public void End()
            {
                if (!saved.TryGetValue(effect, out SavedStates s)) return;
                saved.Remove(effect);
                GraphicsDevice d = effect.GraphicsDevice;
                d.BlendState = s.Blend;
                d.DepthStencilState = s.DepthStencil;
                d.RasterizerState = s.Rasterizer;
            }
        }

        extension(EffectPass pass)
        {
            public void Begin() => pass.Apply();
            public void End() { }
        }
    }
}

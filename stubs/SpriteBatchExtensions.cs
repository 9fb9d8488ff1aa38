// Stands in for XNA 3.1's SpriteBatch.Begin(SpriteBlendMode, SpriteSortMode, SaveStateMode) and its
// enums SpriteBlendMode and SaveStateMode. XNA 3.1 blended non-premultiplied (SourceAlpha,
// InverseSourceAlpha); its Additive was SourceAlpha, One, as is MonoGame's BlendState.Additive.
// SaveState cannot be honoured (SpriteBatch.End is MonoGame's own); the game passes None.
namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SaveStateMode { None, SaveState }

    public static class SpriteBatchExtensions
    {
        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) =>
                spriteBatch.Begin(sortMode, blendMode switch
                {
                    SpriteBlendMode.None => BlendState.Opaque,
                    SpriteBlendMode.Additive => BlendState.Additive,
                    _ => BlendState.NonPremultiplied,
                });
        }
    }
}

// Stands in for XNA 3.1's SpriteBatch.Begin(SpriteBlendMode, SpriteSortMode, SaveStateMode) and its
// enums SpriteBlendMode and SaveStateMode. The game begins with AlphaBlend, which in XNA 3.1
// blended non-premultiplied (SourceAlpha, InverseSourceAlpha), and SaveStateMode.None;
// WaterWithIslands, which nothing creates, names SaveState.
namespace Microsoft.Xna.Framework.Graphics
{
	public enum SpriteBlendMode
	{
		AlphaBlend
	}

	public enum SaveStateMode
	{
		None,
		SaveState
	}

	public static class SpriteBatchExtensions
	{
		extension(SpriteBatch spriteBatch)
		{
			public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
			{
				spriteBatch.Begin(sortMode, BlendState.NonPremultiplied);
			}
		}
	}
}

// Stands in for XNA 3.1's ResolveTexture2D, only used by WaterWithIslands, which nothing creates:
// a Texture2D that GraphicsDevice.ResolveBackBuffer copies the back buffer into. Only level 0 is
// filled, so it has no mipmaps whatever numberLevels says.
namespace Microsoft.Xna.Framework.Graphics
{
	public class ResolveTexture2D : Texture2D
	{
		public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
			: base(graphicsDevice, width, height, false, format)
		{
		}
	}
}

/*
 * Sets the preferred back-buffer size and puts the title on the current game's window.
 */
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public static class AspectRatio
	{
		public static void InitializeDevice(GraphicsDeviceManager graphics, int width, int height, string title)
		{
			graphics.PreferredBackBufferWidth = width;
			graphics.PreferredBackBufferHeight = height;
			// Current is set in the MaximinusGame constructor, so a game must be constructed
			// before this runs.
			MaximinusGame.Current.Window.Title = title;
		}
	}
}

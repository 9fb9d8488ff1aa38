using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	/// <summary>
	/// An image and the name shown under it in the menus (a plane, an ocean).
	/// </summary>
	public class TextureWithName
	{
		public Texture2D Texture { get; private set; }
		public string Name { get; private set; }

		public TextureWithName(Texture2D texture, string name)
		{
			Texture = texture;
			Name = name;
		}
	}
}

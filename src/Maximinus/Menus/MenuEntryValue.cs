using Microsoft.Xna.Framework.Graphics;

namespace Maximinus.Menus
{
	/// <summary>
	/// One value of a menu entry: a text, an image or an image with its name, drawn in the font
	/// given. Values that are not Selectable are passed over by Left and Right.
	/// </summary>
	public class MenuEntryValue<T>
	{
		public bool Selectable { get; set; }
		internal readonly int id;
		internal readonly T value;
		internal readonly SpriteFont font;

		/// <summary>
		/// The last argument is kept for the callers' signature; nothing reads it.
		/// </summary>
		public MenuEntryValue(int id, T value, SpriteFont font, int unused)
		{
			this.id = id;
			this.value = value;
			this.font = font;
			Selectable = true;
		}
	}
}

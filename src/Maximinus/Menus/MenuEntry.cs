using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Maximinus.Menus
{
	/// <summary>
	/// A line of a MenuScreen: a plain entry, a choice among texts (booleans are Off/On) or a
	/// choice among images. choiceValue is the index of the current value, -1 for none yet.
	/// </summary>
	public class MenuEntry
	{
		public int choiceValue;
		internal readonly int id;
		internal readonly string text;
		internal readonly List<MenuEntryValue<string>> values;
		internal readonly List<MenuEntryValue<TextureWithName>> images;
		internal List<Color> colors;

		internal MenuEntry(int id, string text, List<MenuEntryValue<string>> values, List<MenuEntryValue<TextureWithName>> images, int choiceValue)
		{
			this.id = id;
			this.text = text;
			this.values = values;
			this.images = images;
			this.choiceValue = choiceValue;
		}

		internal int Count
		{
			get { return values != null ? values.Count : images != null ? images.Count : 0; }
		}

		internal bool IsSelectable(int index)
		{
			return values != null ? values[index].Selectable : images[index].Selectable;
		}

		internal int ValueId(int index)
		{
			return values != null ? values[index].id : images[index].id;
		}
	}
}

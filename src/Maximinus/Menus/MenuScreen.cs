using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus.Menus
{
	/// <summary>
	/// A screen with a list of entries: Up and Down move among them (wrapping), Left and Right
	/// step the current entry's value to the next selectable one (wrapping) and raise
	/// ChangedValue with the entry's id and the value's id. Activated gives the current entry's id.
	/// </summary>
	public class MenuScreen : Screen
	{
		const float RowGap = 6f;
		const float ValueGap = 20f;
		static readonly Vector2 ImageBox = new Vector2(400f, 225f);
		static readonly Vector2 ThumbBox = new Vector2(80f, 45f);
		const float ThumbGap = 10f;

		public List<MenuEntry> entries = new List<MenuEntry>();
		public event EventHandler<Utils.EventArgs2Integers> ChangedValue;
		int current;
		readonly int entryOnShow;

		/// <summary>
		/// entryOnShow, when given, is the entry selected each time the screen is shown; otherwise
		/// the screen keeps its last selection.
		/// </summary>
		public MenuScreen(int id, string title, Drawing2D draw2D, AlignX alignX, bool unused, int entryOnShow = -1)
			: base(id, title, draw2D, alignX, unused)
		{
			this.entryOnShow = entryOnShow;
		}

		public void AddEntry(string text, int id)
		{
			entries.Add(new MenuEntry(id, text, null, null, -1));
		}

		public void AddMultipleChoiceEntry(string text, int id, List<MenuEntryValue<string>> values, int initial)
		{
			entries.Add(new MenuEntry(id, text, values, null, initial));
		}

		public void AddBooleanEntry(string text, int id, bool initial)
		{
			List<MenuEntryValue<string>> values = new List<MenuEntryValue<string>>();
			values.Add(new MenuEntryValue<string>(0, "Off", draw2D.Font, 0));
			values.Add(new MenuEntryValue<string>(1, "On", draw2D.Font, 0));
			AddMultipleChoiceEntry(text, id, values, Utils.BoolToInt(initial));
		}

		public void AddMultipleChoiceImageEntry(string text, int id, List<MenuEntryValue<TextureWithName>> values, int initial)
		{
			entries.Add(new MenuEntry(id, text, null, values, initial));
		}

		/// <summary>
		/// One colour for each value of the entry at that index, tinting its image or text.
		/// </summary>
		public void UpdateCustomColorForEntry(int entry, List<Color> colors)
		{
			entries[entry].colors = colors;
		}

		internal override void Show()
		{
			base.Show();
			if (entryOnShow >= 0)
			{
				current = entryOnShow;
			}
		}

		internal override void HandleInput(Utils.Input.ActionMenu action)
		{
			switch (action)
			{
				case Utils.Input.ActionMenu.Up:
					current = (current + entries.Count - 1) % entries.Count;
					return;
				case Utils.Input.ActionMenu.Down:
					current = (current + 1) % entries.Count;
					return;
				case Utils.Input.ActionMenu.Left:
				case Utils.Input.ActionMenu.Right:
					ChangeValue(entries[current], action == Utils.Input.ActionMenu.Right ? 1 : -1);
					return;
			}
			base.HandleInput(action);
		}

		protected override int CurrentEntryId
		{
			get { return entries[current].id; }
		}

		void ChangeValue(MenuEntry entry, int step)
		{
			int count = entry.Count;
			int value = entry.choiceValue >= 0 ? entry.choiceValue : step > 0 ? -1 : count;
			for (int i = 0; i < count; i++)
			{
				value = (value + step + count) % count;
				if (value == entry.choiceValue)
				{
					return;
				}
				if (entry.IsSelectable(value))
				{
					entry.choiceValue = value;
					if (ChangedValue != null)
					{
						ChangedValue(this, new Utils.EventArgs2Integers(entry.id, entry.ValueId(value)));
					}
					return;
				}
			}
		}

		protected override Vector2 BodySize()
		{
			Vector2 size = Vector2.Zero;
			foreach (MenuEntry entry in entries)
			{
				Vector2 row = RowSize(entry);
				size.X = Math.Max(size.X, row.X);
				size.Y += row.Y;
			}
			return size;
		}

		Vector2 RowSize(MenuEntry entry)
		{
			SpriteFont font = draw2D.Font;
			float label = font.MeasureString(entry.text).X;
			if (entry.images != null)
			{
				float width = Math.Max(label, Math.Max(ImageBox.X + 90f, entry.images.Count * (ThumbBox.X + ThumbGap)));
				float height = (entry.text.Length > 0 ? font.LineSpacing + RowGap : 0f) + ImageBox.Y + font.LineSpacing + ThumbBox.Y + 3f * RowGap + 5f;
				return new Vector2(width, height);
			}
			if (entry.values != null)
			{
				label = ValueColumn();
				foreach (MenuEntryValue<string> value in entry.values)
				{
					label = Math.Max(label, ValueColumn() + value.font.MeasureString(value.value).X);
				}
			}
			return new Vector2(label, font.LineSpacing + RowGap);
		}

		/// <summary>
		/// The values of choice entries stand in one column after the widest of their labels.
		/// </summary>
		float ValueColumn()
		{
			float widest = 0f;
			foreach (MenuEntry entry in entries)
			{
				if (entry.values != null)
				{
					widest = Math.Max(widest, draw2D.Font.MeasureString(entry.text).X);
				}
			}
			return widest + ValueGap;
		}

		/// <summary>
		/// Each row at the body's left, the current one marked; an image entry shows the current
		/// value large between arrows, its name, and a row of all values.
		/// </summary>
		protected override void DrawBody(Rectangle body)
		{
			SpriteFont font = draw2D.Font;
			float y = body.Y;
			for (int i = 0; i < entries.Count; i++)
			{
				MenuEntry entry = entries[i];
				Color color = i == current ? ColorStringSelected : ColorStringNormal;
				if (entry.images != null)
				{
					DrawImageEntry(entry, body.Center.X, y, color);
				}
				else
				{
					if (i == current)
					{
						DrawText(">", font, new Vector2(body.X - 25f, y), color, 1f);
					}
					DrawText(entry.text, font, new Vector2(body.X, y), color, 1f);
					if (entry.values != null && entry.choiceValue >= 0)
					{
						MenuEntryValue<string> value = entry.values[entry.choiceValue];
						Color valueColor = entry.colors != null && entry.choiceValue < entry.colors.Count ? Fade(entry.colors[entry.choiceValue]) : color;
						DrawText(value.value, value.font, new Vector2(body.X + ValueColumn(), y), valueColor, 1f);
					}
				}
				y += RowSize(entry).Y;
			}
		}

		void DrawImageEntry(MenuEntry entry, int centerX, float y, Color color)
		{
			SpriteFont font = draw2D.Font;
			if (entry.text.Length > 0)
			{
				DrawTextCentered(entry.text, font, centerX, y, color);
				y += font.LineSpacing + RowGap;
			}
			Rectangle box = new Rectangle((int)(centerX - ImageBox.X / 2f), (int)y, (int)ImageBox.X, (int)ImageBox.Y);
			float arrowY = box.Center.Y - font.LineSpacing / 2f;
			DrawText("<", font, new Vector2(box.X - 35f, arrowY), color, 1f);
			DrawText(">", font, new Vector2(box.Right + 20f, arrowY), color, 1f);
			if (entry.choiceValue >= 0)
			{
				MenuEntryValue<TextureWithName> value = entry.images[entry.choiceValue];
				DrawImage(value.value.Texture, box, ImageColor(entry, entry.choiceValue));
				DrawTextCentered(value.value.Name, value.font, centerX, box.Bottom + RowGap, color);
			}
			y = box.Bottom + 2f * RowGap + font.LineSpacing;
			float x = centerX - (entry.images.Count * (ThumbBox.X + ThumbGap) - ThumbGap) / 2f;
			for (int i = 0; i < entry.images.Count; i++)
			{
				Rectangle thumb = new Rectangle((int)(x + i * (ThumbBox.X + ThumbGap)), (int)y, (int)ThumbBox.X, (int)ThumbBox.Y);
				DrawImage(entry.images[i].value.Texture, thumb, ImageColor(entry, i));
				if (i == entry.choiceValue)
				{
					draw2D.SpriteBatch.Draw(draw2D.BlankTex, new Rectangle(thumb.X, thumb.Bottom + 2, thumb.Width, 3), null, color, 0f, Vector2.Zero, SpriteEffects.None, DepthImage);
				}
			}
		}

		/// <summary>
		/// The custom colour if there is one, else plain, or dark when the value is locked.
		/// </summary>
		Color ImageColor(MenuEntry entry, int index)
		{
			if (entry.colors != null && index < entry.colors.Count)
			{
				return Fade(entry.colors[index]);
			}
			return Fade(entry.images[index].Selectable ? Color.White : new Color(Color.Black, 128));
		}
	}
}

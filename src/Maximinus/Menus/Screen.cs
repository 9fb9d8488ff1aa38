using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus.Menus
{
	/// <summary>
	/// A menu page: a title over one entry, a text (several lines allowed), an image, or an image
	/// with its name. It is laid out on a 720-pixel-high plan, kept centred on taller screens, and
	/// fades in when shown. Activate and cancel raise Activated and Cancelled.
	/// </summary>
	public class Screen
	{
		public enum State
		{
			Hidden,
			TransitionOn,
			Active
		}

		/// <summary>
		/// The game's sprites are drawn at 0.1 in the FrontToBack batch; the menus go above them,
		/// text above images.
		/// </summary>
		protected const float DepthImage = 0.5f;
		protected const float DepthText = 0.6f;
		const float FadeMilliseconds = 250f;
		const float TitleScale = 1.5f;
		/// <summary>
		/// Puts the first difficulty row of the Completion message on y 250, where GameMenus
		/// draws its chart.
		/// </summary>
		const float TitleTop = 122f;
		const float LeftX = 155f;
		const int Margin = 25;
		static readonly Vector2 ImageBox = new Vector2(800f, 400f);

		public State state = State.Hidden;
		public event EventHandler<Utils.EventArgsInteger> Activated;
		public event EventHandler Cancelled;

		protected Drawing2D draw2D;
		float alpha;
		readonly int id;
		readonly string title;
		readonly AlignX alignX;
		object entry;
		int entryId;

		/// <summary>
		/// The bool is false from every caller; nothing depends on it.
		/// </summary>
		public Screen(int id, string title, Drawing2D draw2D, AlignX alignX, bool unused)
		{
			this.id = id;
			this.title = title;
			this.draw2D = draw2D;
			this.alignX = alignX;
		}

		public int Id
		{
			get { return id; }
		}

		public Color ColorTex
		{
			get { return Fade(Color.White); }
		}

		public Color ColorStringNormal
		{
			get { return Fade(Color.Black); }
		}

		protected Color ColorStringSelected
		{
			get { return Fade(Color.Lerp(Color.DarkRed, Color.OrangeRed, MaximinusGame.PulsingRatioSmooth(1f))); }
		}

		/// <summary>
		/// The body of the screen with a margin around it.
		/// </summary>
		public Rectangle Overlay
		{
			get
			{
				Rectangle body = Layout(out _);
				body.Inflate(Margin, Margin);
				return body;
			}
		}

		/// <summary>
		/// The title line, as wide as the title or the body; Empty when there is no title.
		/// </summary>
		public Rectangle OverlayTitle
		{
			get
			{
				Layout(out Rectangle titleRect);
				if (title.Length == 0)
				{
					return Rectangle.Empty;
				}
				titleRect.Inflate(Margin, 0);
				return titleRect;
			}
		}

		/// <summary>
		/// Replaces the one entry; a string, a Texture2D or a TextureWithName is drawn.
		/// </summary>
		public void SetEntry<T>(MenuEntryValue<T> entry)
		{
			this.entry = entry;
			entryId = entry.id;
		}

		internal virtual void Show()
		{
			state = State.TransitionOn;
			alpha = 0f;
		}

		internal void Hide()
		{
			state = State.Hidden;
		}

		internal void Update(GameTime gameTime)
		{
			if (state == State.TransitionOn)
			{
				alpha = Math.Min(1f, alpha + (float)gameTime.ElapsedGameTime.TotalMilliseconds / FadeMilliseconds);
				if (alpha >= 1f)
				{
					state = State.Active;
				}
			}
		}

		internal virtual void HandleInput(Utils.Input.ActionMenu action)
		{
			if (action == Utils.Input.ActionMenu.Activate && Activated != null)
			{
				Activated(this, new Utils.EventArgsInteger(CurrentEntryId));
			}
			else if (action == Utils.Input.ActionMenu.Cancel && Cancelled != null)
			{
				Cancelled(this, EventArgs.Empty);
			}
		}

		protected virtual int CurrentEntryId
		{
			get { return entryId; }
		}

		internal void Draw()
		{
			if (state == State.Hidden)
			{
				return;
			}
			Rectangle body = Layout(out Rectangle titleRect);
			if (title.Length > 0)
			{
				float width = draw2D.Font.MeasureString(title).X * TitleScale;
				float x = alignX == AlignX.Left ? titleRect.X : titleRect.Center.X - width / 2f;
				DrawText(title, draw2D.Font, new Vector2(x, titleRect.Y), ColorStringNormal, TitleScale);
			}
			DrawBody(body);
		}

		/// <summary>
		/// Places the title at the top and the body under it (centred on the screen when there is
		/// no title), both at the left margin or centred.
		/// </summary>
		Rectangle Layout(out Rectangle titleRect)
		{
			Vector2 screen = draw2D.ScreenSize;
			Vector2 titleSize = title.Length == 0 ? Vector2.Zero : draw2D.Font.MeasureString(title) * TitleScale;
			Vector2 bodySize = BodySize();
			float width = Math.Max(titleSize.X, bodySize.X);
			float top = TitleTop + (screen.Y - 720f) / 2f;
			titleRect = new Rectangle((int)(alignX == AlignX.Left ? LeftX : (screen.X - width) / 2f), (int)top, (int)width, (int)titleSize.Y);
			float bodyTop = title.Length == 0 ? (screen.Y - bodySize.Y) / 2f : top + titleSize.Y + 30f;
			return new Rectangle((int)(alignX == AlignX.Left ? LeftX : (screen.X - bodySize.X) / 2f), (int)bodyTop, (int)bodySize.X, (int)bodySize.Y);
		}

		protected virtual Vector2 BodySize()
		{
			switch (entry)
			{
				case MenuEntryValue<string> text:
					return text.font.MeasureString(text.value);
				case MenuEntryValue<Texture2D> image:
					return FitSize(image.value, ImageBox);
				case MenuEntryValue<TextureWithName> named:
					Vector2 size = FitSize(named.value.Texture, ImageBox);
					return new Vector2(Math.Max(size.X, named.font.MeasureString(named.value.Name).X), size.Y + 10f + named.font.LineSpacing);
			}
			return Vector2.Zero;
		}

		protected virtual void DrawBody(Rectangle body)
		{
			switch (entry)
			{
				case MenuEntryValue<string> text:
					DrawText(text.value, text.font, new Vector2(body.X, body.Y), ColorStringNormal, 1f);
					break;
				case MenuEntryValue<Texture2D> image:
					DrawImage(image.value, body, ColorTex);
					break;
				case MenuEntryValue<TextureWithName> named:
					Rectangle box = new Rectangle(body.X, body.Y, body.Width, body.Height - 10 - named.font.LineSpacing);
					DrawImage(named.value.Texture, box, ColorTex);
					DrawTextCentered(named.value.Name, named.font, body.Center.X, box.Bottom + 10, ColorStringNormal);
					break;
			}
		}

		/// <summary>
		/// Carries the screen's fade in the alpha (the batch blends non-premultiplied).
		/// </summary>
		protected Color Fade(Color color)
		{
			return new Color(color.R, color.G, color.B, (byte)(color.A * alpha));
		}

		protected void DrawText(string text, SpriteFont font, Vector2 position, Color color, float scale)
		{
			draw2D.SpriteBatch.DrawString(font, text, new Vector2((int)position.X, (int)position.Y), color, 0f, Vector2.Zero, scale, SpriteEffects.None, DepthText);
		}

		protected void DrawTextCentered(string text, SpriteFont font, float centerX, float y, Color color)
		{
			DrawText(text, font, new Vector2(centerX - font.MeasureString(text).X / 2f, y), color, 1f);
		}

		/// <summary>
		/// The image's size once fitted into the box, keeping its shape, at most doubled.
		/// </summary>
		protected static Vector2 FitSize(Texture2D texture, Vector2 box)
		{
			float scale = Math.Min(2f, Math.Min(box.X / texture.Width, box.Y / texture.Height));
			return new Vector2(texture.Width * scale, texture.Height * scale);
		}

		protected void DrawImage(Texture2D texture, Rectangle box, Color color)
		{
			Vector2 size = FitSize(texture, new Vector2(box.Width, box.Height));
			Rectangle destination = new Rectangle((int)(box.Center.X - size.X / 2f), (int)(box.Center.Y - size.Y / 2f), (int)size.X, (int)size.Y);
			draw2D.SpriteBatch.Draw(texture, destination, null, color, 0f, Vector2.Zero, SpriteEffects.None, DepthImage);
		}
	}
}

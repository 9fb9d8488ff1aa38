using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	/// <summary>
	/// A dial of the time that has run: the disc, a hand turned by the ratio, and the seconds
	/// left written in the middle.
	/// </summary>
	public class UITimer
	{
		Texture2D dial;
		Texture2D blank;

		public void LoadContent(ContentManager content)
		{
			dial = content.Load<Texture2D>("textures/timer");
		}

		/// <summary>
		/// ratio 0 points the hand up, 1 has turned it once round clockwise.
		/// </summary>
		public void render(SpriteBatch spriteBatch, Rectangle rect, Color color, float ratio, int seconds, SpriteFont font, float scale)
		{
			if (blank == null)
			{
				blank = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
				blank.SetData(new Color[] { Color.White });
			}
			Vector2 centre = new Vector2(rect.Center.X, rect.Center.Y);
			spriteBatch.Draw(dial, rect, null, color, 0f, Vector2.Zero, SpriteEffects.None, 0f);
			float angle = MathHelper.TwoPi * MathHelper.Clamp(ratio, 0f, 1f) - MathHelper.PiOver2;
			spriteBatch.Draw(blank, centre, null, Color.Black, angle, new Vector2(0f, 0.5f),
				new Vector2(rect.Width * 0.5f, 3f), SpriteEffects.None, 0f);
			string text = seconds.ToString();
			Vector2 size = font.MeasureString(text) * scale;
			spriteBatch.DrawString(font, text, centre - size * 0.5f, Color.Black, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}
	}
}

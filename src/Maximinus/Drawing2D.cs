using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	/// <summary>
	/// Draws text, lines and sprites into the SpriteBatch that its caller has begun, and maps
	/// screen positions into the space of the particles (Y up, one unit a pixel).
	/// </summary>
	public class Drawing2D
	{
		GraphicsDevice device;
		SpriteBatch spriteBatch;
		SpriteFont font;
		Texture2D blankTex;

		public Drawing2D(GraphicsDevice device, ContentManager content, SpriteBatch spriteBatch, SpriteFont font)
		{
			this.device = device;
			this.spriteBatch = spriteBatch;
			this.font = font;
			blankTex = new Texture2D(device, 1, 1);
			blankTex.SetData(new Color[] { Color.White });
		}

		public Vector2 ScreenSize
		{
			get { return new Vector2(device.PresentationParameters.BackBufferWidth, device.PresentationParameters.BackBufferHeight); }
		}

		public GraphicsDevice Device
		{
			get { return device; }
		}

		public SpriteFont Font
		{
			get { return font; }
		}

		public SpriteBatch SpriteBatch
		{
			get { return spriteBatch; }
		}

		/// <summary>
		/// One white pixel, stretched and tinted to draw plain rectangles.
		/// </summary>
		public Texture2D BlankTex
		{
			get { return blankTex; }
		}

		public void DrawString(string text, Vector2 position, Color color)
		{
			DrawString(text, position, color, 1f);
		}

		public void DrawString(string text, Vector2 position, Color color, float scale)
		{
			spriteBatch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		/// <summary>
		/// The text turns from its colour to selectColor and grows a little as ratio goes from 0
		/// to 1.
		/// </summary>
		public void DrawStringWithSelectEffect(string text, Vector2 position, Color color, Color selectColor, float scale, float ratio)
		{
			DrawString(text, position, Color.Lerp(color, selectColor, ratio), scale * (1f + 0.1f * ratio));
		}

		public void Draw(RoundLine line, float width, Color color, GameTime gameTime)
		{
			Vector2 segment = line.P1 - line.P0;
			spriteBatch.Draw(blankTex, line.P0, null, color, (float)Math.Atan2(segment.Y, segment.X),
				new Vector2(0f, 0.5f), new Vector2(segment.Length(), width), SpriteEffects.None, 0f);
		}

		public void Draw(List<RoundLine> lines, float width, Color color, GameTime gameTime)
		{
			foreach (RoundLine line in lines)
			{
				Draw(line, width, color, gameTime);
			}
		}

		public Vector3 ChangePositionFor2D(Vector2 screenPosition)
		{
			return new Vector3(screenPosition.X, ScreenSize.Y - screenPosition.Y, 0f);
		}

		public static Matrix ViewMatrixFor3DObjects(Vector2 screenSize)
		{
			return Matrix.CreateLookAt(new Vector3(0f, 0f, 1f), Vector3.Zero, Vector3.Up);
		}

		public static Matrix ProjMatrixFor3DObjects(Vector2 screenSize)
		{
			return Matrix.CreateOrthographicOffCenter(0f, screenSize.X, 0f, screenSize.Y, 0.1f, 10f);
		}
	}
}

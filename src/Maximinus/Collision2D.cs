using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public static class Collision2D
	{
		/// <summary>
		/// The screen rectangle that holds a rectangle once transformed.
		/// </summary>
		public static Rectangle CalculateBoundingRectangle(Rectangle rectangle, Matrix transform)
		{
			Vector2[] corners = new Vector2[]
			{
				new Vector2(rectangle.Left, rectangle.Top),
				new Vector2(rectangle.Right, rectangle.Top),
				new Vector2(rectangle.Left, rectangle.Bottom),
				new Vector2(rectangle.Right, rectangle.Bottom)
			};
			Vector2 min = new Vector2(float.MaxValue);
			Vector2 max = new Vector2(float.MinValue);
			foreach (Vector2 corner in corners)
			{
				Vector2 transformed = Vector2.Transform(corner, transform);
				min = Vector2.Min(min, transformed);
				max = Vector2.Max(max, transformed);
			}
			return new Rectangle((int)min.X, (int)min.Y, (int)(max.X - min.X), (int)(max.Y - min.Y));
		}

		/// <summary>
		/// Walks the pixels of sprite A, finds each one in sprite B, and hits where neither is
		/// transparent; the point is in A's texture space.
		/// </summary>
		public static bool IntersectPixels(Matrix transformA, int widthA, int heightA, Color[] dataA,
			Matrix transformB, int widthB, int heightB, Color[] dataB, out Vector2 collisionPoint)
		{
			Matrix aToB = transformA * Matrix.Invert(transformB);
			Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, aToB);
			Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, aToB);
			Vector2 rowStart = Vector2.Transform(Vector2.Zero, aToB);

			for (int yA = 0; yA < heightA; yA++)
			{
				Vector2 positionInB = rowStart;
				for (int xA = 0; xA < widthA; xA++)
				{
					int xB = (int)Math.Round(positionInB.X);
					int yB = (int)Math.Round(positionInB.Y);
					if (xB >= 0 && xB < widthB && yB >= 0 && yB < heightB
						&& dataA[xA + yA * widthA].A != 0 && dataB[xB + yB * widthB].A != 0)
					{
						collisionPoint = new Vector2(xA, yA);
						return true;
					}
					positionInB += stepX;
				}
				rowStart += stepY;
			}
			collisionPoint = Vector2.Zero;
			return false;
		}
	}
}

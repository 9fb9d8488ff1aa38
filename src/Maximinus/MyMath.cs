using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public static class MyMath
	{
		public static Vector2 Vector2InvertY(Vector2 vector)
		{
			return new Vector2(vector.X, -vector.Y);
		}

		/// <summary>
		/// The angle of a direction from the X axis, in radians, as SpriteBatch rotates.
		/// </summary>
		public static float AngleRadFromVectorNorm(Vector2 vector)
		{
			return (float)Math.Atan2(vector.Y, vector.X);
		}

		/// <summary>
		/// The signed angle that turns from to to, in degrees between -180 and 180.
		/// </summary>
		public static double AngleDegBetweenVectors(Vector2 from, Vector2 to)
		{
			double angle = MathHelper.ToDegrees(AngleRadFromVectorNorm(to) - AngleRadFromVectorNorm(from));
			if (angle > 180)
			{
				angle -= 360;
			}
			else if (angle < -180)
			{
				angle += 360;
			}
			return angle;
		}

		/// <summary>
		/// The vector turned a quarter anticlockwise in trigonometric axes (Y up), which is a
		/// quarter clockwise on the screen.
		/// </summary>
		public static Vector2 Vector2Orthogonal(Vector2 vector)
		{
			return new Vector2(vector.Y, -vector.X);
		}

		public static Vector2 LerpVector2(Vector2 from, Vector2 to, float amount)
		{
			return Vector2.Lerp(from, to, amount);
		}
	}
}

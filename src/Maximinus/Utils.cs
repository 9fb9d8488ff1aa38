/*
 * Static helpers used across the game. They wrap guide and marketplace calls so that a failure is
 * only logged, and they turn game time and flags into plain numbers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	public static partial class Utils
	{
		/// <summary>
		/// A bare line feed, whatever line ending the platform uses.
		/// </summary>
		public static string newLine = "\n";

		public const int TargetFPS = 60;

		public class EventArgsInteger : EventArgs
		{
			public int value;

			public EventArgsInteger(int value)
			{
				this.value = value;
			}
		}

		public class EventArgs2Integers : EventArgs
		{
			public int value1;
			public int value2;

			public EventArgs2Integers(int value1, int value2)
			{
				this.value1 = value1;
				this.value2 = value2;
			}
		}

		public static class Textures
		{
			public enum TexSize { _512, X2, Small }

			/// <summary>
			/// One set of textures is shipped, whatever the size class.
			/// </summary>
			public static Texture2D LoadTex(ContentManager content, string dir, TexSize size, string name)
			{
				// The name is appended directly to dir, so dir must end with a separator; size
				// plays no part in the path.
				return content.Load<Texture2D>(dir + name);
			}
		}

		public static bool IsXboxGuideActive
		{
			get { return Guide.IsVisible; }
		}

		/// <summary>
		/// One step of 1/steps toward 1, never past 1.
		/// </summary>
		public static float incrementRatio(float ratio, int steps)
		{
			// With ratio 0.9 and 4 steps, 0.9 + 0.25 = 1.15 is capped to 1. With 0 steps, 1f / 0
			// is positive infinity, so the result is 1.
			return Math.Min(1f, ratio + 1f / steps);
		}

		public static int BoolToInt(bool value)
		{
			return value ? 1 : 0;
		}

		public static bool IntToBool(int value)
		{
			return value != 0;
		}

		public static void ShowMarketPlace_DontRaiseException(PlayerIndex playerIndex)
		{
			try
			{
				Guide.ShowMarketplace(playerIndex);
			}
			catch (Exception exception)
			{
				// Any exception is written to the console and then dropped, so the caller carries
				// on.
				Console.WriteLine(exception.Message);
			}
		}

		/// <summary>
		/// With a fixed time step the game clock is read, else the real one.
		/// </summary>
		public static int TotalMilliseconds(GameTime gameTime, bool fixedTimeStep)
		{
			// The cast drops the fraction, so 1234.9 ms becomes 1234.
			return (int)(fixedTimeStep ? gameTime.TotalGameTime : gameTime.TotalRealTime).TotalMilliseconds;
		}

		public static float ElapsedMilliseconds(GameTime gameTime, bool fixedTimeStep)
		{
			return (float)gameTime.ElapsedGameTime.TotalMilliseconds;
		}
	}
}

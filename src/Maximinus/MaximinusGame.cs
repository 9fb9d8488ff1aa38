using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	/// <summary>
	/// Base of the maker's games: counts the frames and keeps the clock that the pulsing prompts
	/// follow.
	/// </summary>
	public class MaximinusGame : Game
	{
		public enum ID { MissileEscape }

		/// <summary>
		/// Frames counted once per Update since the start.
		/// </summary>
		public static int CurrentFrame;

		/// <summary>
		/// One full pulse of PulsingRatioSmooth, in seconds.
		/// </summary>
		const double pulsePeriodSeconds = 1.0;

		static double totalSeconds;

		internal static MaximinusGame Current;

		ID id;

		public MaximinusGame(ID id)
		{
			this.id = id;
			Current = this;
		}

		protected override void Update(GameTime gameTime)
		{
			CurrentFrame++;
			totalSeconds = gameTime.TotalGameTime.TotalSeconds;
			base.Update(gameTime);
		}

		/// <summary>
		/// Goes smoothly from 0 to max and back once a period.
		/// </summary>
		public static float PulsingRatioSmooth(float max)
		{
			return max * (float)(0.5 - 0.5 * Math.Cos(2 * Math.PI * totalSeconds / pulsePeriodSeconds));
		}
	}
}

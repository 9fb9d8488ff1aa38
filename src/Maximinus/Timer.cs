/*
 * Reads TotalGameTime at Restart, Pause and UnPause. The elapsed value is the current time, or the
 * moment of pausing while paused, minus the start and all earlier pauses, so it stands still
 * during a pause. Restart has to come first: until then every query sees the timer as not started,
 * and the duration queries compare the elapsed value with the duration given to Restart.
 */
using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	/// <summary>
	/// Counts the seconds of game time since it was started, leaving out the time it spent
	/// paused.
	/// </summary>
	public class Timer
	{
		bool started;
		bool paused;
		double startSeconds;
		double pausedSinceSeconds;
		double pausedTotalSeconds;
		float durationSeconds;

		/// <summary>
		/// Not started.
		/// </summary>
		public Timer()
		{
		}

		public Timer(GameTime gameTime, float durationSeconds)
		{
			Restart(gameTime, durationSeconds);
		}

		public bool Started
		{
			get { return started; }
		}

		public bool Paused
		{
			get { return paused; }
		}

		static double Now(GameTime gameTime)
		{
			return gameTime.TotalGameTime.TotalSeconds;
		}

		public void Restart(GameTime gameTime, float durationSeconds)
		{
			this.durationSeconds = durationSeconds;
			startSeconds = Now(gameTime);
			pausedTotalSeconds = 0;
			paused = false;
			started = true;
		}

		public void Stop()
		{
			started = false;
			paused = false;
		}

		public double ValueSeconds(GameTime gameTime)
		{
			if (!started)
			{
				return 0;
			}
			// Worked example: started at 10 s and paused from 15 to 18 s, a read at 20 s gives 20
			// - 10 - 3 = 7. A read at 16 s, while still paused, gives 15 - 10 - 0 = 5.
			return (paused ? pausedSinceSeconds : Now(gameTime)) - startSeconds - pausedTotalSeconds;
		}

		public bool IsFinished(GameTime gameTime)
		{
			return started && ValueSeconds(gameTime) >= durationSeconds;
		}

		public double RemainingSeconds(GameTime gameTime)
		{
			// Clamped at zero, so a finished timer reports 0 rather than a negative time.
			return Math.Max(0, durationSeconds - ValueSeconds(gameTime));
		}

		public float RemainingRatio(GameTime gameTime)
		{
			return (float)(RemainingSeconds(gameTime) / durationSeconds);
		}

		public void Pause(GameTime gameTime)
		{
			if (!paused)
			{
				paused = true;
				pausedSinceSeconds = Now(gameTime);
			}
		}

		public void UnPause(GameTime gameTime)
		{
			if (paused)
			{
				pausedTotalSeconds += Now(gameTime) - pausedSinceSeconds;
				paused = false;
			}
		}
	}
}

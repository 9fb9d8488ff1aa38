// Stands in for XNA 3.1's GameTime.TotalRealTime. The game sets IsFixedTimeStep to false, and then
// MonoGame's TotalGameTime is real (wall-clock) time since the game started.
using System;

namespace Microsoft.Xna.Framework
{
	public static class GameTimeExtensions
	{
		extension(GameTime gameTime)
		{
			public TimeSpan TotalRealTime
			{
				get { return gameTime.TotalGameTime; }
			}
		}
	}
}

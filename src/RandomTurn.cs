/*
 * Produces a smooth random steering signal for Steer_RadioCommand. Each Reset picks a side, a
 * duration of 50 to 149 frames and a peak strength between 0 and 0.999. CurrentTurnInfo rises from
 * 0 to the peak at mid-span and falls back. Timing comes from the global frame counter, so the
 * caller only has to Reset when Finished.
 */
using Microsoft.Xna.Framework;
using System;
using Maximinus;

namespace Missile_Escape___x86
{
	public class RandomTurn
	{
		const int maxFrames = 150;
		const int minFrames = 50;
		float maxTurn = 1.0f;
		int startFrame;
		int endFrame;

		public bool Finished
		{
			get
			{
				return MaximinusGame.CurrentFrame > endFrame;
			}
		}

		bool sens;

		Random rand;

		public RandomTurn(Random rand)
		{
			this.rand = rand;
			endFrame = -1;
		}

		public void Reset()
		{
			sens = rand.Next(2) == 0;

			startFrame = MaximinusGame.CurrentFrame;
			
			endFrame = startFrame + minFrames + rand.Next(maxFrames - minFrames);

			maxTurn = rand.Next(1000) / 1000f;
		}

		public float CurrentTurnInfo
		{
			get
			{
				float currentRatio;

				if (CurrentRatio < 0.5f)
				   currentRatio = CurrentRatio * 2f;
				else
				   currentRatio = 1f - (CurrentRatio - 0.5f) * 2f;

				// At mid-span currentRatio is 1, giving plus or minus maxTurn; at a quarter of the
				// span it is 0.5, and SmoothStep leaves it at 0.5.
				return MathHelper.SmoothStep(0, 1, currentRatio) * (sens ? 1 : -1 ) * maxTurn;
			}
		}

		float CurrentRatio
		{
			get
			{
				return (float) (MaximinusGame.CurrentFrame - startFrame) / (endFrame - startFrame);
			}
		}
	}
}

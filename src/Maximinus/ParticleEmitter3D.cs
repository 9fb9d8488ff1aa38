using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	/// <summary>
	/// Adds particles to a system at a steady rate along the way an object goes.
	/// </summary>
	public class ParticleEmitter3D
	{
		private readonly ParticleSystem3D particleSystem;
		private readonly float timeBetweenParticles;
		private Vector3 previousPosition;
		private float timeLeftOver;

		public ParticleEmitter3D(ParticleSystem3D particleSystem, float particlesPerSecond, Vector3 position)
		{
			this.particleSystem = particleSystem;
			timeBetweenParticles = 1f / particlesPerSecond;
			previousPosition = position;
		}

		public void Reset(Vector3 position)
		{
			previousPosition = position;
			timeLeftOver = 0f;
		}

		/// <summary>
		/// Spreads this frame's particles evenly from the last position to the new one; after a
		/// wrap it only starts again from the new position.
		/// </summary>
		public void Update(GameTime gameTime, Vector3 newPosition, bool wrapped)
		{
			float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (wrapped)
			{
				Reset(newPosition);
				return;
			}
			if (elapsed > 0f)
			{
				// a long stall gives no more than a second's worth of particles
				float timeToSpend = Math.Min(timeLeftOver + elapsed, 1f);
				float currentTime = -timeLeftOver;
				while (timeToSpend > timeBetweenParticles)
				{
					currentTime += timeBetweenParticles;
					timeToSpend -= timeBetweenParticles;
					float mu = MathHelper.Clamp(currentTime / elapsed, 0f, 1f);
					particleSystem.AddParticle(Vector3.Lerp(previousPosition, newPosition, mu), Vector3.Zero);
				}
				timeLeftOver = timeToSpend;
			}
			previousPosition = newPosition;
		}
	}
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Maximinus
{
	/// <summary>
	/// The engine, looped while it should play, louder and higher the harder the plane turns.
	/// </summary>
	public class EngineSound
	{
		SoundEffectInstance sound;
		float maxVolume;

		public EngineSound(SoundEffectInstance sound, float maxVolume)
		{
			this.sound = sound;
			this.maxVolume = maxVolume;
			sound.IsLooped = true;
		}

		/// <summary>
		/// turnRatio goes from 0, straight on, to 1, the tightest turn.
		/// </summary>
		public void Update(GameTime gameTime, bool play, float turnRatio)
		{
			if (!play)
			{
				if (sound.State == SoundState.Playing)
				{
					sound.Pause();
				}
				return;
			}
			float turn = MathHelper.Clamp(turnRatio, 0f, 1f);
			sound.Volume = maxVolume * (0.6f + 0.4f * turn);
			sound.Pitch = 0.5f * turn;
			if (sound.State != SoundState.Playing)
			{
				sound.Play();
			}
		}
	}
}

/*
 * Loads and plays the game's audio through static state, so LoadContent must run before PlaySFX or
 * UpdateEngine. PlaySFX fires one-shot effects picked by SFXID. UpdateEngine is called each frame:
 * it drives the engine sound and pauses or resumes the looping music according to the
 * GameState.Sounds flags.
 */
using System;
using Maximinus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Missile_Escape___x86
{
	class Audio
	{
		public enum SFXID	{Warning, Explosion, Menu, Plane};
		const string		contentDir = "audio/";
		const float			engineMaxVolume = 0.50f;
		const float			MusicVolume = 0.25f;
		static SoundEffect	sndWarning;
		static SoundEffect	sndExplosion;
		static SoundEffect	sndMenu;
		static SoundEffectInstance Music;
		static EngineSound	engine;

		public static void LoadContent(ContentManager content)
		{
			sndWarning = content.Load<SoundEffect>(contentDir + SFXID.Warning.ToString());
			sndExplosion = content.Load<SoundEffect>(contentDir + SFXID.Explosion.ToString());
			sndMenu = content.Load<SoundEffect>(contentDir + SFXID.Menu.ToString());
			// executed once outside the gameplay loop, but we got to pass the instance to our class.
			engine = new EngineSound(content.Load<SoundEffect>(contentDir + SFXID.Plane.ToString()).CreateInstance(), engineMaxVolume);
			Music = content.Load<SoundEffect>(contentDir + "PurpleRider").CreateInstance();
			Music.IsLooped = true;
			// Play followed by Pause leaves the music Paused rather than Stopped, which is the
			// only state from which UpdateEngine resumes it.
			Music.Play();
			Music.Pause();
			Music.Volume = MusicVolume;
		}

		public static void PlaySFX(SFXID id)
		{
			SoundEffect sfx;
			switch (id) {
			case SFXID.Warning: sfx = sndWarning; break;
			case SFXID.Explosion: sfx = sndExplosion; break;
			case SFXID.Menu: sfx = sndMenu; break;
			// Plane has no case because its sound only plays through the engine instance, so
			// PlaySFX(SFXID.Plane) throws.
			default: throw new Exception("unsupported sfx id : " + id);
			}

			sfx.Play();
		}

		public static void UpdateEngine(GameTime gameTime, bool planeIsAlive, float turnRatio, bool overrideMusicDisable)
		{
			engine.Update(gameTime, planeIsAlive && GameState.Sounds.SoundPlane, turnRatio);

			// The override keeps the music paused whatever GameState.Sounds.Music says.
			if (overrideMusicDisable) {
				if (Music.State == SoundState.Playing)
					Music.Pause();
			}
			else {
				if (GameState.Sounds.Music && Music.State == SoundState.Paused)
					Music.Resume();
				else if (!GameState.Sounds.Music && Music.State == SoundState.Playing)
					Music.Pause();
			}
		}
	}
}

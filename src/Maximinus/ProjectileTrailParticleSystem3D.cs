using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Maximinus
{
	/// <summary>
	/// The smoke left behind a flying object: it goes from start to end colour over its duration
	/// and grows to twice its size. velocity is the random spread in units (pixels) per second.
	/// </summary>
	public class ProjectileTrailParticleSystem3D : ParticleSystem3D
	{
		public ProjectileTrailParticleSystem3D(Game game, ContentManager content, Color start, Color end,
		                                       float durationSeconds, string texture, float size, float velocity,
		                                       bool additiveBlending) : base(game, content)
		{
			textureName = texture;
			maxParticles = 8000;
			duration = durationSeconds;
			minSpeed = 0f;
			maxSpeed = velocity;
			startColor = start;
			endColor = end;
			minStartSize = maxStartSize = size;
			minEndSize = maxEndSize = size * 2f;
			minRotateSpeed = -1f;
			maxRotateSpeed = 1f;
			AdditiveBlending = additiveBlending;
		}
	}
}

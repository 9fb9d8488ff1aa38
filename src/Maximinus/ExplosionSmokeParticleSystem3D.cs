using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Maximinus
{
	/// <summary>
	/// Grey smoke drifting out slowly from the point hit, living longer than the fire.
	/// </summary>
	public class ExplosionSmokeParticleSystem3D : ParticleSystem3D
	{
		public ExplosionSmokeParticleSystem3D(Game game, ContentManager content) : base(game, content)
		{
			textureName = "smoke";
			maxParticles = 200;
			duration = 3f;
			durationRandomness = 0.5f;
			minSpeed = 0f;
			maxSpeed = 80f;
			endVelocity = 0f;
			startColor = new Color(90, 90, 90, 200);
			endColor = new Color(160, 160, 160, 120);
			minStartSize = 30f;
			maxStartSize = 50f;
			minEndSize = 120f;
			maxEndSize = 200f;
			minRotateSpeed = -0.5f;
			maxRotateSpeed = 0.5f;
			fadeIn = 0.1f;
		}
	}
}

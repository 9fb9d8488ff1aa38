using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Maximinus
{
	/// <summary>
	/// Bright fire bursting out from the point hit; the game passes zero velocities, the spread is
	/// this system's own.
	/// </summary>
	public class ExplosionParticleSystem3D : ParticleSystem3D
	{
		public ExplosionParticleSystem3D(Game game, ContentManager content) : base(game, content)
		{
			textureName = "explosion";
			maxParticles = 400;
			duration = 1f;
			durationRandomness = 1f;
			minSpeed = 60f;
			maxSpeed = 220f;
			endVelocity = 0f;
			startColor = new Color(255, 230, 120, 255);
			endColor = new Color(200, 40, 0, 255);
			minStartSize = 20f;
			maxStartSize = 40f;
			minEndSize = 80f;
			maxEndSize = 160f;
			minRotateSpeed = -1f;
			maxRotateSpeed = 1f;
		}
	}
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Maximinus
{
	/// <summary>
	/// Soft clouds that fade in and out where they are put, drifting a little.
	/// </summary>
	public class CloudsParticleSystem3D : ParticleSystem3D
	{
		/// <summary>The clouds along the border of the play area.</summary>
		public CloudsParticleSystem3D(Game game, ContentManager content)
			: this(game, content, 4f, 60, 120, new Color(Color.White, 90), 15)
		{
		}

		/// <param name="durationSeconds">life of a cloud</param>
		/// <param name="minSize">smallest size, in units (pixels)</param>
		/// <param name="maxSize">largest size, in units (pixels)</param>
		/// <param name="color">colour and opacity</param>
		/// <param name="spread">random drift, in units (pixels) per second</param>
		public CloudsParticleSystem3D(Game game, ContentManager content, float durationSeconds, int minSize, int maxSize,
		                              Color color, int spread) : base(game, content)
		{
			textureName = "cloud";
			maxParticles = 6000;
			duration = durationSeconds;
			minSpeed = 0f;
			maxSpeed = spread;
			startColor = endColor = color;
			minStartSize = minEndSize = minSize;
			maxStartSize = maxEndSize = maxSize;
			minRotateSpeed = -0.3f;
			maxRotateSpeed = 0.3f;
			fadeIn = 0.25f;
		}
	}
}

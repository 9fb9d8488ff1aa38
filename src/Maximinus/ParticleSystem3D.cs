/*
 * Particles are never stepped: each keeps its birth time and launch values, and Draw derives
 * position, size, colour, alpha and rotation from its age. AddParticle appends with random spread,
 * Update resets the shared clock from game time plus an offset and drops expired particles, and
 * Draw projects the rest through the matrices given to SetCamera. Nothing shows until LoadContent
 * has loaded the texture.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Maximinus
{
	/// <summary>
	/// Billboard particles in a Y-up space projected through the camera given to SetCamera and
	/// drawn as sprites with a SpriteBatch of its own. Subclasses choose the texture and settings.
	/// </summary>
	public abstract class ParticleSystem3D : DrawableGameComponent
	{
		struct Particle
		{
			public Vector3 Position;
			public Vector3 Velocity;
			public double Birth;
			public float Duration;
			public float StartSize;
			public float EndSize;
			public float Rotation;
			public float RotateSpeed;
		}

		/// <summary>
		/// One generator is shared by every system, since it is static.
		/// </summary>
		protected static readonly Random random = new Random();

		// settings, chosen by the subclasses
		protected string textureName;
		protected int maxParticles = 1000;
		protected float duration = 1f;
		protected float durationRandomness;
		protected float minSpeed, maxSpeed;		// random spread, in units (pixels) per second
		protected float endVelocity = 1f;		// fraction of the speed left at the end of life
		protected Color startColor = Color.White, endColor = Color.White;
		protected float minStartSize = 10f, maxStartSize = 10f;
		protected float minEndSize = 10f, maxEndSize = 10f;
		protected float minRotateSpeed, maxRotateSpeed;
		protected float fadeIn;					// fraction of life spent fading in; 0 shows at once

		private readonly ContentManager content;
		private readonly List<Particle> particles = new List<Particle>();
		private Texture2D texture;
		private SpriteBatch spriteBatch;
		/// <summary>
		/// Identity until SetCamera is called.
		/// </summary>
		private Matrix view = Matrix.Identity, projection = Matrix.Identity;
		private double currentTime;
		/// <summary>
		/// Sum of all AddToCurrentTime calls, kept so that Update does not lose it.
		/// </summary>
		private double timeOffset;

		public bool AdditiveBlending { get; set; }

		protected ParticleSystem3D(Game game, ContentManager content) : base(game)
		{
			this.content = content;
		}

		public void SetCamera(Matrix view, Matrix projection)
		{
			this.view = view;
			this.projection = projection;
		}

		public void AddParticle(Vector3 position, Vector3 velocity)
		{
			// The list is in birth order, so index 0 is the oldest particle.
			if (particles.Count >= maxParticles)
			{
				// the oldest one makes room
				particles.RemoveAt(0);
			}
			float angle = (float)(random.NextDouble() * MathHelper.TwoPi);
			float speed = MathHelper.Lerp(minSpeed, maxSpeed, (float)random.NextDouble());
			Particle particle;
			particle.Position = position;
			// The random spread lies in the XY plane only; Z comes from the given velocity alone.
			particle.Velocity = velocity + new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f) * speed;
			particle.Birth = currentTime;
			// With duration 2 and durationRandomness 0.5, life falls between 2 and 3 seconds.
			particle.Duration = duration * (1f + durationRandomness * (float)random.NextDouble());
			particle.StartSize = MathHelper.Lerp(minStartSize, maxStartSize, (float)random.NextDouble());
			particle.EndSize = MathHelper.Lerp(minEndSize, maxEndSize, (float)random.NextDouble());
			particle.Rotation = (float)(random.NextDouble() * MathHelper.TwoPi);
			particle.RotateSpeed = MathHelper.Lerp(minRotateSpeed, maxRotateSpeed, (float)random.NextDouble());
			particles.Add(particle);
		}

		public void ClearAllParticles()
		{
			particles.Clear();
		}

		/// <summary>
		/// Ages every particle alive by the given seconds; particles added later are not aged.
		/// </summary>
		public void AddToCurrentTime(float seconds)
		{
			timeOffset += seconds;
			currentTime += seconds;
		}

		protected override void LoadContent()
		{
			// textureName must be set, as the subclass constructors do, before this runs.
			texture = content.Load<Texture2D>("textures/particles/" + textureName);
			spriteBatch = new SpriteBatch(GraphicsDevice);
		}

		public override void Update(GameTime gameTime)
		{
			currentTime = gameTime.TotalGameTime.TotalSeconds + timeOffset;
			// A particle lives while its age is below Duration.
			particles.RemoveAll(p => currentTime - p.Birth >= p.Duration);
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			// texture is null until LoadContent has run.
			if (particles.Count == 0 || texture == null)
			{
				return;
			}
			Viewport viewport = GraphicsDevice.Viewport;
			Matrix viewProj = view * projection;
			// The centre as origin makes sprites rotate and scale about their middle.
			Vector2 origin = new Vector2(texture.Width, texture.Height) / 2f;
			float texSize = Math.Max(texture.Width, texture.Height);

			spriteBatch.Begin(SpriteSortMode.Deferred, AdditiveBlending ? BlendState.Additive : BlendState.NonPremultiplied);
			foreach (Particle p in particles)
			{
				float age = (float)(currentTime - p.Birth);
				// t is the fraction of life used; at t = 1 with endVelocity 0 the distance formula
				// gives half of Velocity times Duration.
				float t = age / p.Duration;
				if (t < 0f || t >= 1f)
				{
					continue;
				}
				// the speed goes linearly from its start to endVelocity times it
				Vector3 position = p.Position + p.Velocity * p.Duration * (t + (endVelocity - 1f) * t * t / 2f);
				Vector4 clip = Vector4.Transform(new Vector4(position, 1f), viewProj);
				// W at or below zero lies at or behind the camera, where the division below would
				// flip or fail.
				if (clip.W <= 0f)
				{
					continue;
				}
				// Clip X -1 maps to the viewport's left edge and 1 to its right; Y is flipped
				// because screen Y grows downward.
				Vector2 screen = new Vector2(viewport.X + (clip.X / clip.W + 1f) * 0.5f * viewport.Width,
				                             viewport.Y + (1f - clip.Y / clip.W) * 0.5f * viewport.Height);
				// M22 of a perspective projection scales world size to the viewport; with M22 1,
				// height 720, W 100 and size 10, the sprite is 36 pixels.
				float sizePixels = MathHelper.Lerp(p.StartSize, p.EndSize, t) * projection.M22 * viewport.Height / (2f * clip.W);

				Color color = Color.Lerp(startColor, endColor, t);
				// Alpha falls linearly over life and rises over the first fadeIn fraction; fadeIn
				// 0.2 at t 0.1 gives 0.9 × 0.5 = 0.45.
				float alpha = (1f - t) * (fadeIn > 0f ? Math.Min(1f, t / fadeIn) : 1f);
				color.A = (byte)(color.A * alpha);

				// Dividing by the larger texture side makes that side span sizePixels.
				spriteBatch.Draw(texture, screen, null, color, p.Rotation + p.RotateSpeed * age, origin,
				                 sizePixels / texSize, SpriteEffects.None, 0f);
			}
			spriteBatch.End();
		}
	}
}

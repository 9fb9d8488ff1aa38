/*
 * A missile homes on the plane, aiming ahead of it by an amount that grows as it closes in. Each
 * reset gives it a random leftward heading. From level 2, or when inserted mid-game, it also gets
 * a random trade-off between top speed and turning. Each missile owns a Random seeded from game
 * time and its number, and its number also picks its entry point and, once the plane is dead, the
 * direction it circles.
 */
using System;
using Microsoft.Xna.Framework;
using Maximinus;

namespace Missile_Escape___x86
{
	class Missile : FlyingObject
	{
		static float MissileSpeedMax = 17f;
		static float MissileTurnSpeed = 0.06f;

		static float maxRandomOffset = 0.8f;

		float randomRatio;

		int number;

		System.Random rand;

		public Missile(GameTime gameTime, int number, string texName, Drawing2D draw2D, GamePlayArea gamePlayArea, ParticleSystem3D tailSmoke)
			: base (
			texName, MissileSpeedMax, MissileTurnSpeed, 
			gamePlayArea.MissileInsertionInfoLevels(number), 
			draw2D, gamePlayArea, tailSmoke, MissileEscape.ParticleSystems.TailInfo.Missile.particlesPerSecond, false, MissileEscape.ParticleSystems.TailInfo.Missile.type
			)
		{
			this.number = number;

			rand = new System.Random(Utils.TotalMilliseconds(gameTime, MissileEscape.FixedTimeStep) * 1000 * (number + 1));
		}

		public override void Reset(int levelNum, int difficulty)
		{
			base.Reset(levelNum, difficulty);


			// Components in -1000..999 give a random heading, which InitializeDirectionAfterReset
			// then turns leftward.
			InitializeDirectionAfterReset(new Vector2(rand.Next(-1000, 1000), rand.Next(-1000, 1000)));
			if (levelNum >= 2)
			{
				RandomizeAttributes();
			}
		}

		/// <summary>
		/// randomRatio (0..0.999) trades speed for agility. speedMax runs from 3.4 to 85 while
		/// turnSpeed runs the other way, from 0.108 down to 0.012; at 0.5 they are 44.2 and 0.06.
		/// speedMin and speedOffset keep their constructor values.
		/// </summary>
		void RandomizeAttributes()
		{
			randomRatio = rand.Next(0, 1000) / 1000f;

			speedMax = MathHelper.Lerp(MissileSpeedMax * (1 - maxRandomOffset), MissileSpeedMax * (1 + 5 * maxRandomOffset), randomRatio);
			turnSpeed = MathHelper.Lerp(MissileTurnSpeed * (1 - maxRandomOffset), MissileTurnSpeed * (1 + 1 * maxRandomOffset), 1 - randomRatio);
		}

		/// <summary>
		/// Once the plane is dead, the missile drops to minimum speed, returns to the base turn
		/// speed and circles, even numbers one way and odd numbers the other. Otherwise it aims at
		/// the plane's position plus the plane's per-frame displacement times a lead factor. That
		/// factor is 1 beyond 20 pixels and 20 minus the distance within them, so at 5 pixels it
		/// aims 15 displacements ahead.
		/// </summary>
		public void UpdateTargeting(Plane p)
		{
			if (p.Dead)
			{
				speed = speedMin;
				turnSpeed = MissileTurnSpeed * (1 + 0 * maxRandomOffset);
				Steer_RadioCommand(number % 2 == 0 ? 1 : -1);
				return;
			}

			float distance = Vector2.Distance(Position, p.Position);

			float anticipationRatio;
			if (distance > 20)
				anticipationRatio = 1;
			else
				anticipationRatio = 20 - distance;

			Vector2 targetPosition = p.Position + (p.VeloTimeSpeed * anticipationRatio);


			SteerToWantedPosition(targetPosition);
		}

		public void InitializeForInsertionWhilePlaying(Vector2 insertPos)
		{
			this.position = insertPos;
			
			InitializeDirection(gamePlayArea.Center - Position);
			
			ResetTail();

			RandomizeAttributes();
		}

		/// <summary>
		/// A missile dies as soon as it wraps. It also shrinks by 0.005 per call from scale 1 to
		/// about 0.75, which takes roughly 50 calls.
		/// </summary>
		public void UpdateEndLevel(GameTime gameTime)
		{
			if (this.Dead || frozen)
			{
				return;
			}

			if (wrappedLastFrame)
			{
				Dead = true;
			}

			if (this.scale > 0.75f)
			{
				this.scale -= 0.005f;
			}
		}
	}
}

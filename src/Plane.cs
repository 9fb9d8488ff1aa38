/*
 * The player's plane is a FlyingObject with a higher top speed and sharper turning. Its speed
 * stays at the value set by Reset because its UpdateFriction does nothing. A static table lists
 * the selectable plane textures with display names, tail style and unlock state. UpdateDemo lets a
 * plane fly itself, steered by RandomTurn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Maximinus;

namespace Missile_Escape___x86
{
	class Plane : FlyingObject
	{
		#region class variables
		static float PlaneSpeedMax = 19f;
		static float PlaneTurnSpeed = 0.12f;

		System.Random randDemo;
		RandomTurn randomTurn;

		/// <summary>
		/// Unlock flags are read once when the class is initialised; UpdateTexturesUnlock refreshes
		/// them in place.
		/// </summary>
		public static Texture[] Textures = new Texture[]
		{
			new Texture ("plane-su30" , "Russia"   , true  , Completion.IsPlaneUnlocked(0)),
			new Texture ("plane-mirage2000", "France"   , false , Completion.IsPlaneUnlocked(1)),
			new Texture ("plane-eurofighter" , "Europe"   , true  , Completion.IsPlaneUnlocked(2)),
			new Texture ("plane-f22"  , "USA 1"    , true  , Completion.IsPlaneUnlocked(3)),
			new Texture ("plane-sr71" , "USA 2"    , true  , Completion.IsPlaneUnlocked(4)),
			new Texture ("plane-b2"   , "USA 3"    , true  , Completion.IsPlaneUnlocked(5)),
		};

		public class Texture
		{
			public string filename;
			public string name;
			public bool doubleTail;
			public bool unlocked;

			public Texture(string filename, string name, bool doubleTail, bool unlocked)
			{
				this.filename = filename;
				this.name = name;
				this.doubleTail = doubleTail;
				this.unlocked = unlocked;
			}
		}
		#endregion Variables

		public Plane(string texName, Drawing2D draw2D, GamePlayArea gamePlayArea, ParticleSystem3D tailSmoke)
			: base(
			texName, PlaneSpeedMax, PlaneTurnSpeed,
			new Vector2(gamePlayArea.StartPoint.X + 150f, gamePlayArea.size.Y/2f ),
			draw2D, gamePlayArea, tailSmoke, MissileEscape.ParticleSystems.TailInfo.Plane.particlesPerSecond, true, MissileEscape.ParticleSystems.TailInfo.Plane.type
			)
		{
		}

		public static void UpdateTexturesUnlock()
		{
			for (int i = 0; i < Textures.Length; i++)
			{
				Textures[i].unlocked = Completion.IsPlaneUnlocked(i);
			}
		}

		protected override void UpdateFriction()
		{
			//const
		}

        /// <summary>
        /// After the base reset, the plane moves back along X by 3*TargetFPS frames of travel at
        /// its reset speed, about three seconds of flight, and is wrapped. The tail is reset again
        /// because its anchor has moved.
        /// </summary>
        public override void Reset(int levelNum, int difficulty)
        {
			base.Reset(levelNum, difficulty);
			position.X -= 3 * Utils.TargetFPS * speed * GlobalFactor;
			position = gamePlayArea.WrapPosition(position);
			ResetTail();
        }

		/// <summary>
		/// Hides the plane while its centre lies in menuOverlay. A zero velocity marks a plane that
		/// has never been reset, so the first call resets it and sets GlobalFactor 0.9. It then
		/// places plane 0, 1 or 2 at the top-left, bottom-left or top-right corner (any other
		/// number throws) and aims it at the centre. Its turns come from a Random seeded with
		/// number + 1, so each demo plane repeats the same sequence of turns.
		/// </summary>
		public void UpdateDemo(GameTime gameTime, int number, Rectangle menuOverlay)
		{
			Hidden = CheckCollisionWith(menuOverlay);
			if (velocity == Vector2.Zero)
			{

				this.Reset(0, 2);
				GlobalFactor = 0.9f;
				
				if (number == 0)
				{
					position = gamePlayArea.StartPoint;
				}
				else if (number == 1)
				{
					position = gamePlayArea.StartPoint + new Vector2(0, gamePlayArea.size.Y);
				}
				else if (number == 2)
				{
					position = gamePlayArea.StartPoint + new Vector2(gamePlayArea.size.X, 0);
				}
				else throw new Exception("debug");

				randDemo = new Random(number + 1);

				velocity = Vector2.Normalize(gamePlayArea.Center - position); 
				
				randomTurn = new RandomTurn(randDemo);
				randomTurn.Reset();
			}

			// A new random turn starts as soon as the previous one ends.
			if (randomTurn.Finished)
			{
				randomTurn.Reset();
			}
			Steer_RadioCommand(randomTurn.CurrentTurnInfo);

			Update(gameTime);
		}
	}
}

/*
 * Owns the player plane, a fixed pool of missiles, three demo planes and the gameplay area, and
 * updates and draws them according to GameState. The constructor builds the area and planes.
 * LoadContent loads the textures. PostInit fills the missile pool, and NewMissile reads the
 * missile texture that LoadContent sets, so LoadContent has to run first for missiles to be
 * textured. Missiles at indexes below nbMissiles are live and the rest stay dead in the pool.
 * Update advances objects by state and, on a collision, spawns explosion particles and moves the
 * state to EndLevel.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Missile_Escape___x86
{
	class Objects
	{
		const int demoPlanesCount = 3;
		/// <summary>
		/// Size of the missile pool. nbMissiles can rise to this but not past it.
		/// </summary>
		const int MaxMissiles = 20;
		public Plane plane;
		Missile[] missiles;
		public GamePlayArea gamePlayArea;
		MissileEscape.ParticleSystems particleSystems;
		/// <summary>
		/// Number of live missiles, starting at 1. ResetMissiles and AddMissileWhilePlaying rely on
		/// missiles[0..nbMissiles-1] being the live ones.
		/// </summary>
		public int nbMissiles;
		public bool padIndexFound;
		Maximinus.Drawing2D draw2D;
		GameState state;
		Texture2D texMissile;
		public List<Texture2D> texPlane;
		public Maximinus.Disc missileAlert;
		Texture2D warning;
		private Vector2 warningOrigin;
		public bool debugCollision;
		Maximinus.CrossRoundLine debugCollisionPoint;
		
		public GamePlayArea GamePlayArea
		{
			get { return gamePlayArea; }
		}

		Plane[] demoPlanes = new Plane[demoPlanesCount];

		public Objects(Maximinus.Drawing2D draw2D, GameState state, MissileEscape.ParticleSystems particleSystems)
		{
			this.draw2D = draw2D;
			this.state = state;
			this.particleSystems = particleSystems;
			// resolution independent resizing of gameplay area
			this.nbMissiles = 1;
			this.missiles = new Missile[MaxMissiles];
			Vector2 size = Vector2.Zero;
			// The area is 90% of the screen width at a 16:9 ratio, with a 5% left margin, and is
			// centered vertically. For a 1280x720 screen this gives a size of 1152x648 at position
			// (64,36).
			size.X = draw2D.ScreenSize.X * 0.9f;
			size.Y = size.X * 9.0f / 16.0f;
			Vector2 pos = Vector2.Zero;
			pos.X = draw2D.ScreenSize.X * 0.05f;
			pos.Y = draw2D.ScreenSize.Y * 0.5f - size.Y * 0.5f;
			gamePlayArea = new GamePlayArea(draw2D, particleSystems.cloudsOutline, pos, size);
			plane = new Plane("bogus", draw2D, gamePlayArea, particleSystems.tailSmokePlane);
			missileAlert = new Maximinus.Disc(Vector2.Zero);
			// initialize the demo planes
			for (int i = 0; i < demoPlanesCount; i++)
			{
				// Named demo-plane-0 to demo-plane-2.
				demoPlanes[i] = new Plane("demo-plane-" + i.ToString("0"), draw2D,
					gamePlayArea, particleSystems.tailSmokePlane);
			}
		}

		/// <summary>
		/// Fills every pool slot with a dead missile. render2D and Update iterate the whole array,
		/// so they need this to have run first.
		/// </summary>
		public void PostInit(GameTime gameTime)
		{
			for (int i = 0; i < MaxMissiles; i++)
			{
				missiles[i] = NewMissile(gameTime, i);
			}
		}

		/// <summary>
		/// Makes the first nbMissiles missiles alive and the rest dead. With nbMissiles at 3,
		/// indexes 0 to 2 live and 3 to 19 are dead.
		/// </summary>
		public void ResetMissiles(GameTime gameTime)
		{
			for (int i = 0; i < MaxMissiles; i++)
			{
				missiles[i].Reset(this.nbMissiles, this.state.difficulty);
				missiles[i].Dead = i >= this.nbMissiles;
			}
		}

		/// <summary>
		/// Activates the next pooled missile at the alert position. It needs nbMissiles below
		/// MaxMissiles, since at 20 the index is out of range.
		/// </summary>
		public void AddMissileWhilePlaying(GameTime gameTime)
		{
			missiles[nbMissiles].Dead = false;
			missiles[nbMissiles].InitializeForInsertionWhilePlaying(missileAlert.Pos);
			nbMissiles++;
		}

		Missile NewMissile(GameTime gameTime, int number)
		{
			return NewMissile(gameTime, number, true);
		}

		/// <summary>
		/// When ModeCampaign is false, the missile is placed relative to the plane's position.
		/// Every new missile is returned dead.
		/// </summary>
		Missile NewMissile(GameTime gameTime, int number, bool ModeCampaign)
		{
			Missile newOne = new Missile(gameTime, number, "missile02", draw2D, gamePlayArea,
				particleSystems.tailSmokeMissile);
			newOne.SetTexture(texMissile, false);
			newOne.Reset(this.nbMissiles, state.difficulty);
			if (!ModeCampaign)
			{
				newOne.InitializeForInsertionWhilePlaying(plane.Position);
			}
			newOne.Dead = true;
			return newOne;
		}


		public void LoadContent(ContentManager Content)
		{
			texMissile = Maximinus.Utils.Textures.LoadTex(Content, "textures/", Maximinus.Utils.Textures.TexSize.X2, "missile03");
			texPlane = new List<Texture2D>();
			foreach (Plane.Texture tex in Plane.Textures)
			{
				texPlane.Add(Maximinus.Utils.Textures.LoadTex(Content, "textures/", Maximinus.Utils.Textures.TexSize.X2, tex.filename));
			}
			// bogus plane display before menus
			SetPlaneTex(0);
			// demo planes on menu screens
			for (int i = 0; i < demoPlanesCount; i++)
			{
				// The demo planes use texture entries 1, 3 and 5, so Plane.Textures needs at least
				// six entries. The value -1 is never reached while demoPlanesCount is 3.
				int j = -1;
				if (i == 0)
				{
					j = 1;
				}
				else if (i == 1)
				{
					j = 3;
				}
				else if (i == 2)
				{
					j = 5;
				}
				demoPlanes[i].SetTexture(texPlane[j], Plane.Textures[j].doubleTail);
			}
			// other stuff
			warning = Maximinus.Utils.Textures.LoadTex(Content, "textures/", Maximinus.Utils.Textures.TexSize.X2, "warning");
			warningOrigin = new Vector2(warning.Width / 2, warning.Height / 2);
		}

		public void SetPlaneTex(int planeNum)
		{
			plane.SetTexture(texPlane[planeNum], Plane.Textures[planeNum].doubleTail);
		}

		public void renderGamePlayArea(GameTime gameTime)
		{
			this.gamePlayArea.render3D(gameTime);
		}

		public void render2D(GameTime gameTime)
		{
			// In Init nothing is drawn here. In StartLevel only the plane is drawn, without
			// missiles.
			if (state.Current != GameState.State.Init)
			{
				if (state.Current != GameState.State.StartLevel)
				{
					foreach (Missile missile in missiles)
					{
						missile.render2D(gameTime);
					}
				}
				// do not display bogus plane in init state
				plane.render2D(gameTime);
			}
			switch (state.Current)
			{
				case GameState.State.Playing:
					// A zero position means no alert is shown. The warning is drawn 80 pixels from
					// the alert toward the area center on each axis. For example, an alert left of
					// and above the center gets an offset of (+80,+80). It is drawn red with alpha
					// 196 and a pulsing scale.
					if (missileAlert.Pos != Vector2.Zero)
					{
						draw2D.SpriteBatch.Draw(warning, missileAlert.Pos + new Vector2(missileAlert.Pos.X < gamePlayArea.Center.X ? 1 : -1,
							missileAlert.Pos.Y < gamePlayArea.Center.Y ? 1 : -1) * 80.0f, null, new Color(Color.Red, 196),
							0.0f, warningOrigin, Maximinus.MaximinusGame.PulsingRatioSmooth(0.5f) + 0.5f, SpriteEffects.None, 0.0f);
					}
					break;
				case GameState.State.EndLevel:
					// The collision cross is shown only when debugging a failed level.
					if (debugCollision && !state.LevelSuccess)
					{
						draw2D.Draw(debugCollisionPoint.list, 1.0f, Color.Red, gameTime);
					}
					break;
			}
		}

		public void renderDemo(GameTime gameTime)
		{
			foreach (Plane object2D in demoPlanes)
			{
				object2D.render2D(gameTime);
			}
		}

		public void UpdateDemo(GameTime gameTime, Rectangle menuOverlay)
		{
			for (int i = 0; i < demoPlanes.Length; i++)
			{
				demoPlanes[i].UpdateDemo(gameTime, i, menuOverlay);
			}
		}

		// debug: displays timer in level
		void DrawTimer(double value)
		{
			draw2D.DrawString("Level " + nbMissiles + " / " + value.ToString("0.0"),
				new Vector2(draw2D.ScreenSize.X * 0.75f, draw2D.ScreenSize.Y * 0.75f), Color.Yellow);
		}

		public void Update(GameTime gameTime)
		{
			// quit trial fall back onto the previous state for ease of processing
			GameState.State currentState =
				state.Current == GameState.State.QuitTrial ? state.Previous : state.Current;
			switch (currentState)
			{
				case GameState.State.StartLevel:
					plane.Update(gameTime);
					break;
				case GameState.State.Playing:
					// On a hit, the collision point is stored for debug drawing, explosion and
					// smoke particles spawn there, and the state moves to EndLevel.
					if (CheckCollisions(gameTime))
					{
						debugCollisionPoint = new Maximinus.CrossRoundLine(
						    plane.CollisionPointTransformed, 20.0f);
						Vector3 velocity = Vector3.Zero;
						// All particles spawn at the collision point with a zero initial velocity.
						for (int index = 0; index < MissileEscape.ParticleSystems.numExplosionParticles; index++)
						{
							particleSystems.explosion.AddParticle(
								draw2D.ChangePositionFor2D(plane.CollisionPointTransformed), velocity);
						}
						for (int index = 0; index < MissileEscape.ParticleSystems.numExplosionSmokeParticles; index++)
						{
							particleSystems.explosionSmoke.AddParticle(
								draw2D.ChangePositionFor2D(plane.CollisionPointTransformed), velocity);
						}
						state.Change(gameTime, GameState.State.EndLevel);
						// for collision debug only...
						if (debugCollision)
						{
							// make missiles dead or alive, depending on their state…
							for (int index = 0; index < nbMissiles; index++)
							{
								missiles[index].Dead = !missiles[index].Dead;
								// we still want missiles frozen, this does not happen in EndLevel state
								missiles[index].Freeze();
							}
							plane.Dead = false;
						}
					}
					else
					{
						// Read once per frame, so every missile retargets on the same frame.
						bool missileUpdateTargeting = state.MissileUpdateTargeting(gameTime);
						foreach (Missile missile in missiles)
						{
							if (missileUpdateTargeting)
							{
								missile.UpdateTargeting(plane);
							}
							missile.Update(gameTime, missileUpdateTargeting);
						}
						plane.Update(gameTime);
					}
					break;
				case GameState.State.EndLevel:
					// On success, missiles run their end-level update. On failure, the plane is
					// not updated and missiles keep homing on it.
					if (state.LevelSuccess)
					{
						foreach (Missile missile in missiles)
						{
							missile.Update(gameTime);
							// missiles use EndLevel to change to dead state
							missile.UpdateEndLevel(gameTime);
						}
						plane.Update(gameTime);
					}
					else
					{
						foreach (Missile missile in missiles)
						{
							missile.Update(gameTime, false);
							missile.UpdateTargeting(plane);
						}
					}
					break;
			}
		}

		private bool CheckCollisions(GameTime gameTime)
		{
			foreach (Missile missile in missiles)
			{
				// Dead missiles are skipped. The first hit ends the search.
				if (!missile.Dead && plane.CheckCollisionWith(missile))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears only the missile smoke. The plane's tail smoke is untouched.
		/// </summary>
		public void ResetTailSmoke()
		{
			particleSystems.tailSmokeMissile.ClearAllParticles();
		}
	}
}

/*
 * Plays whole games through the Driver with an automatic pilot and checks the rules of Missions
 * and Survival, both steering schemes, plane unlocking, the last level and the demo planes. Each
 * frame, GameplayPilot reads the plane and the live missiles from the game's objects, picks arrow
 * keys, holds them and steps one frame. The tests share the one game of the run, so each resets it
 * through MainMenu, or FromFrameZero then Fresh, instead of relying on what an earlier test left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;
using static MissileEscape.Tests.Driver;
using GamePlane = Missile_Escape___x86.Plane;
using Id = Missile_Escape___x86.GameMenus.ScreenID;
using S = Missile_Escape___x86.GameState.State;

namespace MissileEscape.Tests
{
	/// <summary>
	/// Starts games from the main menu and flies them with the arrows, as a player looking at the
	/// screen would: Dodge steers (Radial) where the missiles will be farthest, Ram at the nearest one.
	/// </summary>
	static class GameplayPilot
	{
		/// <summary>
		/// The eight arrows clockwise from up, with y pointing down the screen; the diagonals are
		/// not unit length, so Dodge normalises them before use.
		/// </summary>
		static readonly Vector2[] arrows =
		{
			new Vector2(0, -1), new Vector2(1, -1), new Vector2(1, 0), new Vector2(1, 1),
			new Vector2(0, 1), new Vector2(-1, 1), new Vector2(-1, 0), new Vector2(-1, -1),
		};

		/// <summary>
		/// The main menu of a game as just started: the frame count from zero as in a new process,
		/// so the missiles, seeded from the clock of the second frame, fly the same whatever ran before.
		/// </summary>
		public static void MainMenu(bool trial = true)
		{
			// The frame count is zeroed before ToMainMenu runs any frames, so the second frame,
			// whose clock seeds the missiles, falls at the same point in every test.
			FromFrameZero();
			ToMainMenu(trial);
		}

		/// <summary>
		/// The frame count from zero, as in a new process, once the game exists.
		/// </summary>
		public static void FromFrameZero()
		{
			// Creating the game runs a first frame, so that has to happen before the count is
			// zeroed, not after.
			if (Driver.Game == null)
			{
				Fresh();
			}
			Maximinus.MaximinusGame.CurrentFrame = 0;
		}

		/// <summary>
		/// Missions or Survival from the main menu, then the ocean: the countdown starts.
		/// </summary>
		public static void Start(GameMode.ID mode)
		{
			// Survival sits one Down below the first entry; without it, Enter takes the first
			// entry, Missions.
			if (mode == GameMode.ID.Survival)
			{
				Press(Keys.Down);
			}
			// The first Enter opens the ocean screen, and the second takes the highlighted ocean
			// and begins the countdown.
			Press(Keys.Enter);
			Run(2);
			Assert.Equal(Id.ChooseBG, Screen);
			Press(Keys.Enter);
			Assert.Equal(S.StartLevel, State.Current);
		}

		public static Missile[] Missiles
		{
			// The private array also holds dead missiles; Live filters those out.
			get { return (Missile[])Field(Driver.Objects, "missiles"); }
		}

		public static IEnumerable<Missile> Live
		{
			get { return Missiles.Where(m => !m.Dead); }
		}

		/// <summary>
		/// From b to a the short way round the wrapping field.
		/// </summary>
		public static Vector2 Across(Vector2 a, Vector2 b)
		{
			// Each axis is wrapped to the nearer copy: with a width of 800, a.X = 790 and b.X = 10
			// give d.X = 780, Round(0.975) = 1, so d.X becomes -20.
			Vector2 size = Driver.Objects.gamePlayArea.size;
			Vector2 d = a - b;
			d.X -= size.X * (float)Math.Round(d.X / size.X);
			d.Y -= size.Y * (float)Math.Round(d.Y / size.Y);
			return d;
		}

		public static Keys[] KeysFor(Vector2 direction)
		{
			List<Keys> keys = new List<Keys>();
			// With a unit direction, 0.38 is about sin 22.5°, so directions within 22.5° of an
			// axis give one key and the rest give a diagonal pair. Dodge passes unnormalised
			// arrows, whose components are 0 or ±1, so they read the same.
			if (direction.X > 0.38f) keys.Add(Keys.Right);
			if (direction.X < -0.38f) keys.Add(Keys.Left);
			if (direction.Y > 0.38f) keys.Add(Keys.Down);
			if (direction.Y < -0.38f) keys.Add(Keys.Up);
			return keys.ToArray();
		}

		/// <summary>
		/// The arrow whose turn keeps the plane farthest from the missiles over the next 40 frames,
		/// the missiles going straight on.
		/// </summary>
		public static Keys[] Dodge()
		{
			GamePlane plane = Driver.Objects.plane;
			// The plane's movement for one frame; Dodge uses its length as the speed and its
			// direction as the starting heading.
			Vector2 step = plane.VeloTimeSpeed * plane.GlobalFactor;
			Vector2 best = arrows[0];
			float bestDistance = -1;
			foreach (Vector2 arrow in arrows)
			{
				Vector2 wanted = Vector2.Normalize(arrow);
				Vector2 heading = Vector2.Normalize(step);
				Vector2 position = plane.Position;
				Missile[] live = Live.ToArray();
				Vector2[] at = live.Select(m => m.Position).ToArray();
				float nearest = float.MaxValue;
				// Each simulated frame turns the heading twice toward the arrow, adding 0.12 of it
				// and renormalising each time; this turn is modelled here rather than taken from
				// the game.
				for (int frame = 0; frame < 40; frame++)
				{
					heading = Vector2.Normalize(Vector2.Normalize(heading + wanted * 0.12f) + wanted * 0.12f);
					position += heading * step.Length();
					for (int i = 0; i < live.Length; i++)
					{
						// Missiles go straight on at their current velocity; nearest keeps the
						// closest approach to any missile over all 40 frames, measured across the
						// wrap.
						at[i] += live[i].VeloTimeSpeed * live[i].GlobalFactor;
						nearest = Math.Min(nearest, Across(position, at[i]).Length());
					}
				}
				// The strict comparison keeps the earlier arrow on a tie. With no live missiles,
				// nearest stays float.MaxValue for every arrow, so up is returned.
				if (nearest > bestDistance)
				{
					bestDistance = nearest;
					best = arrow;
				}
			}
			return KeysFor(best);
		}

		public static Keys[] Ram()
		{
			Vector2 plane = Driver.Objects.plane.Position;
			// First throws if no missile is alive; the direction is normalised so KeysFor reads it
			// as one of the eight arrows.
			Missile target = Live.OrderBy(m => Across(m.Position, plane).Length()).First();
			return KeysFor(Vector2.Normalize(Across(target.Position, plane)));
		}

		/// <summary>
		/// Waits out the countdown, then flies while the game plays, at most the given seconds.
		/// </summary>
		public static void Fly(Func<Keys[]> pilot, double seconds)
		{
			// 3.1 s covers the 3 s countdown with a few frames to spare.
			RunUntil(() => State.Current != S.StartLevel, 3.1);
			// The loop stops as soon as the level leaves Playing, whether cleared or hit;
			// releasing every key afterwards means later presses begin with nothing held.
			for (int frame = 0; frame < seconds * 60 && State.Current == S.Playing; frame++)
			{
				Hold(pilot());
				Step();
			}
			Hold();
		}
	}

	public class GameplayTests
	{
		[Fact]
		public void MissionsClearedLevelBringsOneMoreMissileAndAHitReplaysTheLevel()
		{
			GameplayPilot.MainMenu();
			GameplayPilot.Start(GameMode.ID.Campaign);
			// The first mission has a single missile.
			Assert.Equal(1, Driver.Objects.nbMissiles);
			double started = Now.TotalGameTime.TotalSeconds;
			RunUntil(() => State.Current != S.StartLevel, 3.1);
			Assert.Equal(S.Playing, State.Current);
			double countdown = Now.TotalGameTime.TotalSeconds - started;
			Assert.True(countdown > 2.95 && countdown < 3.05, "the countdown lasted " + countdown + " s after the ocean was chosen");

			// 11 s leaves room for the 10 s level, and the play time may run at most three frames
			// past 10 s.
			GameplayPilot.Fly(GameplayPilot.Dodge, 11);
			Assert.Equal(S.EndLevel, State.Current);
			Assert.True(State.LevelSuccess);
			Assert.InRange(State.PlayTime, 10, 10.05);
			Press(Keys.Enter);
			Assert.Equal(S.StartLevel, State.Current);
			// The next level brings one more missile and spawns both.
			Assert.Equal(2, Driver.Objects.nbMissiles);
			Assert.Equal(2, GameplayPilot.Live.Count());

			// Ramming loses the level; Enter replays it with the same two missiles and a live
			// plane.
			GameplayPilot.Fly(GameplayPilot.Ram, 11);
			Assert.Equal(S.EndLevel, State.Current);
			Assert.False(State.LevelSuccess);
			Assert.True(State.PlayTime < 10);
			Assert.True(Driver.Objects.plane.Dead);
			Press(Keys.Enter);
			Assert.Equal(S.StartLevel, State.Current);
			Assert.Equal(2, Driver.Objects.nbMissiles);
			Assert.False(Driver.Objects.plane.Dead);
		}

		[Fact]
		public void SurvivalAddsAMissileEveryFiveSecondsAfterAWarningUntilAHit()
		{
			GameplayPilot.MainMenu();
			GameplayPilot.Start(GameMode.ID.Survival);
			Assert.Equal(1, Driver.Objects.nbMissiles);
			RunUntil(() => State.Current == S.Playing, 3.1);
			// Checks the second and third missiles in turn. Each must be announced between 4 s and
			// 5 s on the level timer, then appear near the alert.
			for (int missiles = 2; missiles <= 3; missiles++)
			{
				Vector2 alert = Vector2.Zero;
				double warnedAt = -1;
				while (Driver.Objects.nbMissiles < missiles)
				{
					Assert.Equal(S.Playing, State.Current);
					Hold(GameplayPilot.Dodge());
					Step();
					// Only the first frame of each warning is recorded: the alert must sit on the
					// corner of the field that is nearest the plane.
					if (State.warningIncomingMissile && warnedAt < 0)
					{
						warnedAt = State.GameplayTimer.ValueSeconds(Now);
						alert = Driver.Objects.missileAlert.Pos;
						Vector2 plane = Driver.Objects.plane.Position;
						GamePlayArea area = Driver.Objects.gamePlayArea;
						Vector2[] corners = { area.StartPoint, new Vector2(area.EndPoint.X, area.StartPoint.Y), area.EndPoint, new Vector2(area.StartPoint.X, area.EndPoint.Y) };
						Assert.Equal(corners.OrderBy(c => Vector2.Distance(c, plane)).First(), alert);
					}
				}
				Assert.InRange(warnedAt, 4, 5);
				Assert.Equal(missiles, GameplayPilot.Live.Count());
				// The new missile starts within 60 units of the alerted corner, and the warning
				// and alert are then cleared.
				Assert.Contains(GameplayPilot.Live, m => Vector2.Distance(m.Position, alert) < 60);
				Assert.False(State.warningIncomingMissile);
				Assert.Equal(Vector2.Zero, Driver.Objects.missileAlert.Pos);
			}
			// Reaching the third missile is recorded in Completion for Survival at this
			// difficulty.
			Assert.True(Completion.Value((int)GameMode.ID.Survival, State.difficulty, 2));

			GameplayPilot.Fly(GameplayPilot.Ram, 5);
			Assert.Equal(S.EndLevel, State.Current);
			Assert.False(State.LevelSuccess);
			// A hit ends the run with the three missiles; Enter restarts Survival from one.
			Assert.Equal(3, Driver.Objects.nbMissiles);
			Press(Keys.Enter);
			Assert.Equal(S.StartLevel, State.Current);
			Assert.Equal(1, Driver.Objects.nbMissiles);
		}

		[Fact]
		public void ArrowsSteerThePlaneTowardThemInRadialAndTurnItInLeftRight()
		{
			GameplayPilot.MainMenu();
			GameplayPilot.Start(GameMode.ID.Campaign);
			// Radial is the scheme on a fresh start.
			Assert.Equal(Input.SteeringScheme.Radial, State.steeringScheme);
			foreach (Keys key in new[] { Keys.Up, Keys.Left, Keys.Down })
			{
				Hold(key);
				// A dot product above 0.99 means within about 8° of the arrow after 30 frames.
				Run(30);
				Vector2 wanted = key == Keys.Up ? new Vector2(0, -1) : key == Keys.Down ? new Vector2(0, 1) : new Vector2(-1, 0);
				Assert.True(Vector2.Dot(Heading, wanted) > 0.99f, key + " gives " + Heading);
			}

			// All steering here happens during the countdown, which the final assertion confirms;
			// in LeftRight, Up leaves the heading unchanged.
			Callbacks.ChangeInput((int)Input.SteeringScheme.LeftRight, false);
			Vector2 before = Heading;
			Hold(Keys.Up);
			Run(10);
			Assert.Equal(before, Heading);
			Hold(Keys.Right);
			Run(4);
			Assert.True(Turn(before, Heading) > 10, "Right turns clockwise");
			before = Heading;
			Hold(Keys.Left);
			Run(4);
			Assert.True(Turn(before, Heading) < -10, "Left turns anticlockwise");
			Hold();
			Assert.Equal(S.StartLevel, State.Current);
		}

		static Vector2 Heading
		{
			get { return Vector2.Normalize(Driver.Objects.plane.VeloTimeSpeed); }
		}

		/// <summary>
		/// Degrees from a to b, positive clockwise on the screen (y down).
		/// </summary>
		static double Turn(Vector2 a, Vector2 b)
		{
			// The sign comes from the 2D cross product: a = (1, 0) and b = (0, 1) give atan2(1, 0)
			// = 90°, which is clockwise because y points down.
			return MathHelper.ToDegrees((float)Math.Atan2(a.X * b.Y - a.Y * b.X, Vector2.Dot(a, b)));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void FinishingTheUnlockingLevelShowsTheNewPlaneUntilAOrFiveSeconds(bool pressA)
		{
			GameplayPilot.MainMenu();
			// The trial plays Easy, where mission 5 unlocks plane 1.
			Assert.Equal(0, State.difficulty);
			Assert.False(GamePlane.Textures[1].unlocked);
			GameplayPilot.Start(GameMode.ID.Campaign);
			// Levels 1 to 4 end on EndLevel and Enter goes on; the fifth goes to the unlock screen
			// instead.
			for (int level = 1; level <= 5; level++)
			{
				GameplayPilot.Fly(GameplayPilot.Dodge, 11);
				Assert.True(State.LevelSuccess);
				if (level < 5)
				{
					Assert.Equal(S.EndLevel, State.Current);
					Press(Keys.Enter);
				}
			}
			Assert.Equal(S.InMenu, State.Current);
			Assert.Equal(Id.PlaneUnlocked, Screen);
			Assert.True(GamePlane.Textures[1].unlocked);
			if (pressA)
			{
				Press(Keys.Enter);
			}
			else
			{
				// 290 frames is about 4.83 s and the screen is still up; it must close within the
				// next 0.3 s, which sets its limit near 5 s.
				Run(290);
				Assert.Equal(Id.PlaneUnlocked, Screen);
				RunUntil(() => State.Current != S.InMenu, 0.3);
			}
			Assert.Equal(S.EndLevel, State.Current);
			Assert.True(State.LevelSuccess);
			Press(Keys.Enter);
			// After Enter, level 6 begins with six missiles.
			Assert.Equal(6, Driver.Objects.nbMissiles);
		}

		[Theory]
		[InlineData(GameMode.ID.Campaign, 20)]
		[InlineData(GameMode.ID.Survival, 19)]
		public void TheLastLevelEndsOnTheCongratulations(GameMode.ID mode, int missiles)
		{
			GameplayPilot.MainMenu();
			// Mission 20 done before, so finishing it unlocks no plane.
			bool[] done = Completion.SaveData;
			done[Completion.nbLevels - 1] = true;
			Completion.Load(done);
			GameplayPilot.Start(mode);
			// Campaign starts on mission 20; Survival starts at 19, so one more arrival makes 20.
			// Both must end on Congrats with 20 missiles and no warning pending.
			Driver.Objects.nbMissiles = missiles;
			GameplayPilot.Fly(GameplayPilot.Dodge, 11);
			Assert.Equal(20, Driver.Objects.nbMissiles);
			Assert.False(State.warningIncomingMissile);
			Assert.Equal(S.InMenu, State.Current);
			Assert.Equal(Id.Congrats, Screen);
			Press(Keys.Enter);
			Assert.Equal(Id.Main, Screen);
			Assert.Equal(S.InMenu, State.Current);
		}

		[Fact]
		public void DemoPlanesFlyAfterSixtyFramesAndOnTheIdleMainMenu()
		{
			// Fresh stops on the title without pressing Enter, which leaves the demo planes to
			// fly.
			GameplayPilot.FromFrameZero();
			Fresh();
			GamePlane[] demo = (GamePlane[])Field(Driver.Objects, "demoPlanes");
			Vector2[] at = Positions(demo);
			// The demo stays still for 59 frames and moves within three more.
			Run(59);
			Assert.Equal(at, Positions(demo));
			Run(3);
			Assert.True(Moving(demo));
			GamePlayArea area = Driver.Objects.gamePlayArea;
			Assert.All(demo, p => Assert.True(p.Position.X >= area.StartPoint.X && p.Position.X <= area.EndPoint.X
				&& p.Position.Y >= area.StartPoint.Y && p.Position.Y <= area.EndPoint.Y));

			// The same steps as EnterToMainMenu, taken here so that the demo is not reset.
			Press(Keys.Enter);
			Run(2);
			WaitForBackground();
			Run(2);
			Assert.Equal(Id.Main, Screen);
			// the demo begun before the menus goes on while the main menu stays
			Run(300);
			Assert.True(Moving(demo));

			// The fourth entry opens the Completion screen, which stops the demo. Back on the main
			// menu, it stays still for 300 frames and moves within the next 60.
			Press(Keys.Down, Keys.Down, Keys.Down, Keys.Enter);
			Assert.Equal(Id.Completion, Screen);
			Assert.False(Moving(demo));
			Run(400);
			Assert.False(Moving(demo));
			Press(Keys.Escape);
			Assert.Equal(Id.Main, Screen);
			Run(300);
			Assert.False(Moving(demo));
			Run(60);
			Assert.True(Moving(demo));
		}

		static Vector2[] Positions(GamePlane[] planes)
		{
			return planes.Select(p => p.Position).ToArray();
		}

		/// <summary>
		/// Steps one frame; if even one plane did not move, the group counts as not moving.
		/// </summary>
		static bool Moving(GamePlane[] planes)
		{
			Vector2[] before = Positions(planes);
			Step();
			return Positions(planes).Zip(before, (a, b) => a != b).All(moved => moved);
		}
	}
}

/*
 * Checks single game rules against the running game set up by the shared driver: mode lookup,
 * wrapping positions across the play field, where survival missiles enter, plane–missile
 * collision, steering, the sky chosen per level, and missile placement after a pause. Most tests
 * start with Fresh() and then read or set objects directly through Driver.Objects and
 * GameplayPilot. Update is called with a GameTime of zero elapsed time, so transforms refresh
 * without anything moving. BackgroundChoose is used as static state, so the order of
 * NewGameChoiceIs and ChangeLevel calls decides what each background assertion sees.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Missile_Escape___x86;
using Xunit;
using static MissileEscape.Tests.Driver;
using Background = Missile_Escape___x86.MissileEscape.BackgroundChoose;
using S = Missile_Escape___x86.GameState.State;

namespace MissileEscape.Tests
{
	public class RulesTests
	{
		[Fact]
		public void GameModeGetFindsEachModeAndRefusesAnUnknownOne()
		{
			Assert.Same(GameMode.Campaign, GameMode.Get(GameMode.ID.Campaign));
			Assert.Same(GameMode.Survival, GameMode.Get(GameMode.ID.Survival));
			// (GameMode.ID)2 lies past the two modes looked up above, and Get must throw a plain
			// Exception for it, because Assert.Throws rejects a derived exception type.
			Assert.Throws<Exception>(() => GameMode.Get((GameMode.ID)2));
		}

		[Fact]
		public void WrapPositionBringsAPointBackIntoTheFieldAWholeFieldAtATime()
		{
			Fresh();
			GamePlayArea area = Driver.Objects.gamePlayArea;
			Vector2 inside = area.Center + new Vector2(400, -250);
			bool moved;
			// Points on the field's own edges, StartPoint and EndPoint, count as inside: they come
			// back unchanged and are not reported as moved.
			foreach (Vector2 point in new[] { inside, area.StartPoint, area.EndPoint })
			{
				Assert.Equal(point, area.WrapPosition(point, out moved));
				Assert.False(moved);
			}
			// Offsets of whole field sizes, including a jump of three widths right and two heights
			// up, must all come back to the same point within 0.01, so wrapping has to remove as
			// many field sizes as needed and not just one.
			foreach (Vector2 fields in new[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1), new Vector2(3, -2) })
			{
				Vector2 wrapped = area.WrapPosition(inside + fields * area.size, out moved);
				Assert.True(moved);
				Assert.True(Vector2.Distance(inside, wrapped) < 0.01f, fields + " gives " + wrapped);
			}
		}

		[Fact]
		public void SurvivalMissilesComeInAtTheCornerNearestThePlane()
		{
			Fresh();
			GamePlayArea area = Driver.Objects.gamePlayArea;
			// The four corners of the field, built from StartPoint and EndPoint.
			Vector2[] corners = { area.StartPoint, new Vector2(area.EndPoint.X, area.StartPoint.Y), area.EndPoint, new Vector2(area.StartPoint.X, area.EndPoint.Y) };
			foreach (Vector2 quarter in new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) })
			{
				// The plane sits 100 across and 60 up or down from the center, in each quarter in
				// turn, so the expected corner is simply the nearest one; for example, quarter (1,
				// -1) puts it at center + (100, -60).
				Vector2 plane = area.Center + quarter * new Vector2(100, 60);
				Assert.Equal(corners.OrderBy(c => Vector2.Distance(c, plane)).First(), area.MissileInsertionInfoSurvival(plane));
			}
		}

		/// <summary>
		/// The game's own plane (64 x 64) and a missile (40 x 16), both heading right, placed and
		/// their transforms brought up to date by a frame that lasts no time.
		/// </summary>
		static Missile PlaceBoth(Vector2 missileOffset)
		{
			Missile_Escape___x86.Plane plane = Driver.Objects.plane;
			Missile missile = GameplayPilot.Missiles[0];
			// Zero elapsed time lets Update recompute transforms and bounding rectangles without
			// moving either sprite.
			GameTime still = new GameTime(Now.TotalGameTime, TimeSpan.Zero);
			plane.Reset(1, 1);
			missile.Reset(1, 1);
			// The missile points right like the plane, so the offsets passed in are measured in
			// the same frame for both sprites.
			missile.InitializeDirection(new Vector2(1, 0));
			plane.Position = Driver.Objects.gamePlayArea.Center;
			missile.Position = plane.Position + missileOffset;
			plane.Update(still);
			missile.Update(still);
			return missile;
		}

		[Fact]
		public void CollisionNeedsTouchingSpritesAndIsPointedWhereTheyTouch()
		{
			Fresh();
			Run(3);
			Missile_Escape___x86.Plane plane = Driver.Objects.plane;
			// With the sizes given above and measuring between centers, 45 down is more than half
			// of 64 plus half of 16 (32 + 8 = 40), and 300 across is far ahead.
			foreach (Vector2 apart in new[] { new Vector2(0, 45), new Vector2(300, 0) })
			{
				Missile missile = PlaceBoth(apart);
				Assert.False(plane.CheckCollisionWith(missile), "apart by " + apart);
				// A miss must not mark either sprite dead.
				Assert.False(plane.Dead || missile.Dead);
			}
			// (45, 20) overlaps on both axes when measured between centers: 45 < 32 + 20 and 20 <
			// 40.
			Missile touching = PlaceBoth(new Vector2(45, 20));
			Assert.True(plane.CheckCollisionWith(touching));
			Assert.True(plane.Dead && touching.Dead);
			Point hit = plane.CollisionPointTransformed.ToPoint();
			Rectangle planeRect = plane.BoundingRect;
			Rectangle missileRect = touching.BoundingRect;
			// Each rectangle grows by one pixel, so a hit point that ToPoint rounds onto an edge
			// still counts as inside.
			planeRect.Inflate(1, 1);
			missileRect.Inflate(1, 1);
			Assert.True(planeRect.Contains(hit) && missileRect.Contains(hit), hit + " not on both sprites");
		}

		[Fact]
		public void PositiveRadioCommandTurnsClockwiseAndSteeringReachesTheWantedDirection()
		{
			Fresh();
			Missile_Escape___x86.Plane plane = Driver.Objects.plane;
			// A ratio of 0 checks that a zero command keeps the heading straight; rounding to 4
			// places turns tiny float errors into a sign of 0.
			foreach (float ratio in new[] { 0.5f, -0.5f, 0f })
			{
				plane.Reset(1, 1);
				plane.Steer_RadioCommand(ratio);
				Vector2 heading = Vector2.Normalize(plane.VeloTimeSpeed);
				// Heading right on the screen (y down), clockwise means toward +y.
				Assert.Equal(Math.Sign(ratio), Math.Sign(Math.Round(heading.Y, 4)));
				// the turn of this frame, in radians, as the engine sound reads it
				Assert.Equal(Math.Atan2(heading.Y, heading.X), plane.TurnRatioRadians, 3);
			}
			Vector2 wanted = new Vector2(-1, 2);
			// 60 steering calls toward (-1, 2), down-left on the screen, must line the heading up;
			// a dot product above 0.999 means an angle under about 2.6 degrees.
			for (int i = 0; i < 60; i++)
			{
				plane.SteerToWantedDirection(wanted);
			}
			Assert.True(Vector2.Dot(Vector2.Normalize(plane.VeloTimeSpeed), Vector2.Normalize(wanted)) > 0.999f);
		}

		[Fact]
		public void AlternateOceanSwapsItsSkyEachLevelWhileAtlanticAndPacificKeepTheirs()
		{
			Fresh();
			// The fixed choices Clouds and Coral give different sky matrices, and ChangeLevel
			// leaves a fixed choice's matrix unchanged.
			Background.NewGameChoiceIs(Background.ID.Clouds);
			Matrix clouds = Background.CurrentMatrix;
			Background.NewGameChoiceIs(Background.ID.Coral);
			Matrix coral = Background.CurrentMatrix;
			Assert.NotEqual(clouds, coral);
			Background.ChangeLevel();
			Assert.Equal(coral, Background.CurrentMatrix);
			Background.NewGameChoiceIs(Background.ID.Clouds);
			Assert.Equal(clouds, Background.CurrentMatrix);

			// Alternate flips between two matrices on each ChangeLevel and is back at the first
			// after two changes.
			Background.NewGameChoiceIs(Background.ID.Alternate);
			Matrix first = Background.CurrentMatrix;
			Background.ChangeLevel();
			Matrix second = Background.CurrentMatrix;
			Background.ChangeLevel();
			Assert.Equal(first, Background.CurrentMatrix);
			// Sorting by M22 compares the two pairs as sets, so the test does not depend on which
			// sky Alternate starts with.
			Assert.Equal(new[] { clouds, coral }.OrderBy(m => m.M22), new[] { first, second }.OrderBy(m => m.M22));

			// the water's reflection pass turns the sky for one draw and puts its world back
			Background.NewGameChoiceIs(Background.ID.Clouds);
			// Player.Render draws a whole frame, and the sky mesh's World must be the same
			// afterwards as before.
			Maximinus.Mesh sky = Get<Maximinus.Mesh>("skySphere");
			Matrix world = sky.World;
			Player.Render();
			Assert.Equal(world, sky.World);
		}

		[Fact]
		public void AfterAPauseInSurvivalTheNextMissileStillComesWhereItsWarningShowed()
		{
			// Survival is started from the main menu and flown for a short while, then paused with
			// P for 60 frames and resumed.
			GameplayPilot.MainMenu();
			GameplayPilot.Start(GameMode.ID.Survival);
			GameplayPilot.Fly(GameplayPilot.Dodge, 3);
			Press(Keys.P);
			Run(60);
			Press(Keys.P);
			Assert.Equal(S.Playing, State.Current);
			Vector2 alert = Vector2.Zero;
			// Frames are stepped one at a time while dodging, until a second missile appears; the
			// last warning position seen is kept.
			while (Driver.Objects.nbMissiles == 1 && State.Current == S.Playing)
			{
				Hold(GameplayPilot.Dodge());
				Step();
				if (State.warningIncomingMissile)
				{
					alert = Driver.Objects.missileAlert.Pos;
				}
			}
			// Hold() with no keys releases the dodge input before the checks.
			Hold();
			Assert.Equal(2, Driver.Objects.nbMissiles);
			Assert.NotEqual(Vector2.Zero, alert);
			// The new missile must lie within 60 of the warning marker, so the pause must not
			// shift where it comes in.
			Assert.Contains(GameplayPilot.Live, m => Vector2.Distance(m.Position, alert) < 60);
		}
	}
}

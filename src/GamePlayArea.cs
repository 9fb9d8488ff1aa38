/*
 * Defines the rectangular play area: its four corners, the wrap-around rule that keeps flying
 * objects inside it, the points where missiles enter, and a ring of cloud emitter points along its
 * border. The constructor fixes the corners and emitter points once. FlyingObject calls
 * WrapPosition on construction and every frame, and render3D feeds the cloud particle system every
 * 30 frames.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Maximinus;


namespace Missile_Escape___x86
{
	public class GamePlayArea
	{
		static Color color = Color.White;

		public Vector2 size;

		ParticleSystem3D clouds;
		List<Vector2> cloudsPoints;

		Drawing2D draw2D;

		/// <summary>
		/// P0-------P1
		/// |         |
		/// P3-------P2
		/// </summary>
		Vector2 P0, P1, P2, P3;

		Vector2 center;

		public Vector2 StartPoint
		{
			get { return P0; }
		}

		public Vector2 EndPoint
		{
			get { return P2; }
		}

		public Vector2 Center
		{
			get { return center; }
		}

		public GamePlayArea(Drawing2D draw2D, ParticleSystem3D clouds, Vector2 startPoint, Vector2 size)
		{
			this.clouds = clouds;
			cloudsPoints = new List<Vector2>();
			this.draw2D = draw2D;
			this.size = size;
			center = startPoint + size * 0.5f;

			// Throws when the right or bottom edge would lie past the screen size.
			if (startPoint.X + size.X > draw2D.ScreenSize.X
				||
				startPoint.Y + size.Y > draw2D.ScreenSize.Y)
			{
				throw new Exception("GamePlayArea size does not fit in screen");
			}
			
			P0 = startPoint;
			P1 = P0 + new Vector2(size.X, 0);
			P2 = P1 + new Vector2(0, size.Y);
			P3 = P2 + new Vector2(-size.X, 0);
			
			// initialize cloud points list
			for (int i = 0; i < size.X / 15f; ++i)
			{
				cloudsPoints.Add(new Vector2(P0.X + 15 * i, P0.Y));
				cloudsPoints.Add(new Vector2(P0.X + 15 * i, P0.Y + size.Y));
			}
			for (int i = 0; i < size.Y / 15f; ++i)
			{
				cloudsPoints.Add(new Vector2(P0.X, P0.Y + 15 * i));
				cloudsPoints.Add(new Vector2(P0.X + size.X, P0.Y + 15 * i));
			}
		}

		public void render3D(GameTime gameTime)
		{
			// On frames divisible by 30, one motionless cloud particle is added at every border
			// point.
			if (MaximinusGame.CurrentFrame % 30 == 0)
			{
				foreach (Vector2 cloudswirlPoint in cloudsPoints)
				{
					clouds.AddParticle(
						new Vector3(cloudswirlPoint.X, cloudswirlPoint.Y, 0),
						Vector3.Zero);
				}
			}
		}

		public Vector2 WrapPosition(Vector2 position)
		{
			bool ignore;
			return WrapPosition(position, out ignore);
		}

		/// <summary>
		/// Shifts each coordinate by whole area sizes until it lies between StartPoint and
		/// EndPoint; the edges themselves count as inside. With StartPoint.X 0 and width 800, X -10
		/// becomes 790 and X 1700 becomes 100. hasChanged reports any shift.
		/// </summary>
		public Vector2 WrapPosition(Vector2 position, out bool hasChanged)
		{
			Vector2 pos = new Vector2(position.X, position.Y);
			while (pos.X < StartPoint.X)
				pos.X += size.X;
			while (pos.X > EndPoint.X)
				pos.X -= size.X;
			while (pos.Y < StartPoint.Y)
				pos.Y += size.Y;
			while (pos.Y > EndPoint.Y)
				pos.Y -= size.Y;
			hasChanged = pos != position;
			return pos;
		}

		/// <summary>
		/// Reflects the corner opposite the plane through the centre, which gives the corner of the
		/// plane's own quadrant: for a plane in the bottom-right quadrant, the helper returns P0
		/// and this returns P2.
		/// </summary>
		public Vector2 MissileInsertionInfoSurvival(Vector2 planePos)
		{
			Vector2 oppositeInsertionInfo = MissileInsertionInfoSurvivalOppositeCorner(planePos);

			return oppositeInsertionInfo + (Center - oppositeInsertionInfo) * 2;
		}

		public Vector2 MissileInsertionInfoSurvivalOppositeCorner(Vector2 planePos)
		{

			bool right = planePos.X > this.StartPoint.X + this.size.X / 2f;
			bool bottom = planePos.Y > this.StartPoint.Y + this.size.Y / 2f;

			if (right)
			{
				if (bottom)
				{
					return this.P0;
				}
				else
				{
					return this.P3;
				}
			}
			else
			{
				if (bottom)
				{
					return this.P1;
				}
				else
				{
					return this.P2;
				}

			}

		}

		/// <summary>
		/// Missile n enters 2% of the width inside the right edge, at 36.6% times (n+1) of the
		/// height down: 36.6% for n 0 and 73.2% for n 1. For n 2 the point falls at 109.8%, and the
		/// FlyingObject constructor wraps it to 9.8%.
		/// </summary>
		public Vector2 MissileInsertionInfoLevels(int missileNumber)
		{
			return new Vector2(this.EndPoint.X - size.X * 0.02f, this.StartPoint.Y + size.Y * 0.366f * (missileNumber + 1));
		}
	}
}

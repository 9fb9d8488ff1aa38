/*
 * Moves a textured sprite through a wrap-around play area, steers it toward a wanted direction,
 * varies its speed, leaves a smoke or line trail behind it and tests pixel collisions against
 * another object. The constructor or Reset sets the starting state. Each frame a caller may steer
 * (Steer_RadioCommand, SteerToWantedDirection or SteerToWantedPosition), which bends velocity and
 * raises SteeringInThisFrame, and then calls Update, which moves, wraps, rebuilds the transform,
 * adjusts speed, extends the tail and clears the steering flag. SetTexture must run before drawing
 * or collision, because size, pixel data, origin and collision radius come from the texture.
 * Subclasses override Reset and UpdateFriction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using Maximinus;


namespace Missile_Escape___x86
{
	public class FlyingObject
	{
		public enum TailType { Smoke, Line }

		public Matrix Transforms
		{
			get { return transforms; }
		}
		public Rectangle BoundingRect
		{
			get { return boundingRect; }
		}
		public int Width
		{
			get { return tex.Width; }
		}
		public int Height
		{
			get { return tex.Height; }
		}

		public Color[] TexData
		{
			get { return texData; }
		}

		#region class variables
		protected Vector2 position;

        protected Vector2 velocity;

		private Vector2 initialPos;

		protected float speed;

		/// <summary>
		/// Set on both objects by a successful CheckCollisionWith; while true, Update and render2D
		/// return at once.
		/// </summary>
		public bool Dead;

		protected bool frozen;

		protected float scale;

		/// <summary>
		/// Read and cleared by UpdateFriction: on a frame without steering it keeps speed from
		/// growing for that one frame.
		/// </summary>
		public bool DontAccelerateThisFrame;
        
		private Matrix transforms;

        private Rectangle boundingRect;

        private Color[] texData;

        private double rotation;

		protected float speedMax;
		protected float speedMin;
		private float speedOffset;

		protected float turnSpeed;

		private string texName;

		Texture2D tex;

		protected GamePlayArea gamePlayArea;

		/// <summary>
		/// True when the last Update carried the object across an edge of the play area. The tail
		/// uses it to start a fresh segment, and Missile.UpdateEndLevel kills a missile on it.
		/// </summary>
		protected bool wrappedLastFrame;

		private int BirthDate;
		
		protected bool Hidden;

		private Vector2 collisionPoint;
		
		private float AngleDeg_Current_Wanted_Dir;
		private bool SteeringInThisFrame;
		private Vector2 wantedDirection;

		protected Vector2 offsetVector;

		protected Maximinus.Drawing2D draw2D;

		private TailType tailType;

		ParticleEmitter3D tail;
		ParticleEmitter3D tail2;
		private bool doubleTail;
		private float trailParticulesPerSec;

		List<RoundLine> tailLine1;
		List<RoundLine> tailLine2;

		private float turnRatio;
		#endregion Varibles

		/// <summary>
		/// Velocity is kept as a unit vector, so this is the point 25 pixels behind the object,
		/// shifted by offset and converted into the particle system's 3D space.
		/// </summary>
		Vector3 PositionForParticle(Vector2 offset)
		{
			return draw2D.ChangePositionFor2D(Position - 25 * velocity + offset);
		}

		/// <summary>
		/// Treats collisionPoint as a point in this object's texture coordinates and maps it to
		/// world space with the same chain as transforms: shift by the origin, rotate, then
		/// translate by position.
		/// </summary>
		public Vector2 CollisionPointTransformed
		{
			get
			{
				Vector2 point = collisionPoint - offsetVector;
				point = Vector2.Transform(point, Matrix.CreateRotationZ((float)rotation));
				point += position;
				return point;
			}
		}

		public Vector2 Position
		{
			get { return position; }
			set
			{
				position = value;
			}
		}

		/// <summary>
		/// Velocity is a unit direction, so this is the displacement per target-rate frame before
		/// GlobalFactor is applied; Missile also uses it to lead the plane.
		/// </summary>
		public Vector2 VeloTimeSpeed
		{
			get
			{
				return velocity * speed;
			}
		}

		public float TurnRatioRadians
		{
			get { return MathHelper.ToRadians(turnRatio); }
		}

		/// <summary>
		/// Maps the absolute turn of the last steering step to 0..1, where 1 means a turn of pi
		/// radians (180 degrees) in one frame.
		/// </summary>
		public float TurnRatioForEngine
		{
			get { return (float)(Math.Abs(TurnRatioRadians) / Math.PI); }
		}

		/// <summary>
		/// Speed multiplier chosen by difficulty in Reset; it stays -1 until the first Reset.
		/// </summary>
		public float GlobalFactor = -1;

		/// <summary>
		/// Half the larger texture side, set by SetTexture. CheckCollisionWith compares the sum of
		/// both radii with the distance between centres before running the pixel test.
		/// </summary>
		int collisionRadius = -1;

		public FlyingObject(string texName, float speedMax, float turnSpeed,
			Vector2 initialPos,
			Drawing2D draw2D,
			GamePlayArea gamePlayArea,
			ParticleSystem3D tailSmoke, float trailParticulesPerSec,
			bool doubleTail, TailType tailType)
        {
			this.texName = texName;
			this.speedMax = speedMax;
			// Speed moves by 0.5% of speedMax per frame within 60%..100% of speedMax. For a
			// missile with speedMax 17, speedOffset is 0.085 and speedMin is 10.2, so climbing
			// from minimum to maximum takes 80 frames.
			this.speedOffset = speedMax * 0.005f;
			this.speedMin = speedMax * 0.6f;
			this.turnSpeed = turnSpeed;
			this.draw2D = draw2D;

			// Wrapped once here and reused by every Reset, so a start point outside the area is
			// folded back inside.
			this.initialPos = gamePlayArea.WrapPosition(initialPos);
			this.position = this.initialPos;
			this.gamePlayArea = gamePlayArea;
			wrappedLastFrame = false;

			this.doubleTail = doubleTail;
			this.trailParticulesPerSec = trailParticulesPerSec;

			this.tailType = tailType;
			// Only the tail type chosen here gets its objects; the other stays null, which is why
			// all tail code branches on tailType first.
			if (tailType == TailType.Smoke)
			{
				tail = new ParticleEmitter3D(tailSmoke, trailParticulesPerSec, PositionForParticle(Vector2.Zero));
				if (doubleTail)
				{
					tail2 = new ParticleEmitter3D(tailSmoke, trailParticulesPerSec, PositionForParticle(Vector2.Zero));
				}
			}

			else if (tailType == TailType.Line)
			{
				tailLine1 = new List<RoundLine>();
				tailLine2 = new List<RoundLine>();
			}
		}	// FlyingObject ctor

        /// <summary>
        /// Difficulty 0, 1 or 2 selects GlobalFactor 0.7, 1 or 1.1; any other value throws before
        /// any state is changed. The object then restarts at its initial position, heading +X at
        /// speedMin, with an empty tail and a rebuilt transform.
        /// </summary>
        public virtual void Reset(int levelNum, int difficulty)
        {
			switch (difficulty)
			{
				case (0): GlobalFactor = 0.7f; break;
				case (1): GlobalFactor = 1f; break;
				case (2): GlobalFactor = 1.1f; break;
				
				default: throw new Exception("not implemented");
			}

			Dead = false;
			frozen = false;
			DontAccelerateThisFrame = false;

			scale = 1.0f;

			BirthDate = -1;

            speed = speedMin;

            velocity = new Vector2(1, 0f);

            rotation = MyMath.AngleRadFromVectorNorm(velocity);

            position = initialPos;

			ResetTail();

			collisionPoint = Vector2.Zero;

			turnRatio = 0f;
            UpdateMatrixTransforms();
        }

		protected void ResetTail()
		{
			if (tailType == TailType.Smoke)
			{
				tail.Reset(PositionForParticle(Vector2.Zero));
				if (doubleTail)
				{
					tail2.Reset(PositionForParticle(Vector2.Zero));
				}
			}

			else if (tailType == TailType.Line)
			{
				tailLine1.Clear();
				tailLine2.Clear();
			}
		}

		public void InitializeDirectionAfterReset(Vector2 direction)
		{
			velocity = Vector2.Normalize(direction);
			//bodge. negative value means when it is created: directly move on the screeen without having to wait for moving to it
			velocity.X = -Math.Abs(velocity.X);
			UpdateRotation();
		}

		public void InitializeDirection(Vector2 direction)
		{
			velocity = Vector2.Normalize(direction);
			UpdateRotation();
		}

		/// <summary>
		/// Caches the pixel colours used for per-pixel collision, puts the rotation origin at the
		/// texture centre and derives the collision radius. For a 64x40 texture the origin is (32,
		/// 20) and the radius 32. It also overwrites the doubleTail value given to the constructor.
		/// </summary>
		public void SetTexture(Texture2D tex, bool doubleTail)
		{
			this.tex = tex;
			offsetVector = new Vector2(tex.Width * 0.5f, tex.Height * 0.5f);
			collisionRadius = (int)(Math.Max(tex.Width, tex.Height) * 0.5f);
			
			texData = new Color[Width * Height];
            tex.GetData(texData);

			this.doubleTail = doubleTail;
		}

		private float TurnRatioForRotation
		{
			get
			{
				if (turnRatio == 0)
				{
					return 0;
				}

				return (turnRatio + (turnRatio > 0 ? -1.7f : 1.7f)) * 0.13f;
			}
		}

		float TurnRatioForTail
		{
			get
			{
				if (turnRatio == 0)
				{
					return 1f;
				}

				return 1f - (Math.Abs(turnRatio) - 2) * 0.05f;
			}
		}

		/// <summary>
		/// Draws the sprite at layer depth 0.1, then a black copy with alpha 30 at 80% size,
		/// shifted 60 pixels up and left at depth 1.0. For line tails it then draws each segment
		/// with opacity rising from 0 for the oldest to (n-1)/n for the newest.
		/// </summary>
		public virtual void render2D(GameTime gameTime)
        {
			if (Dead || Hidden)
			{
				return;
			}

			draw2D.SpriteBatch.Draw(tex, position, null, Color.White, (float)rotation, offsetVector, scale, SpriteEffects.None, 0.1f);
			draw2D.SpriteBatch.Draw(tex, position + new Vector2(-60, -60), null, new Color( Color.Black, 30), (float)rotation, offsetVector, 0.8f, SpriteEffects.None, 1.0f);

			if (tailType == TailType.Line)
			{
				for (int readIndex = 0; readIndex < tailLine1.Count; readIndex++)
				{
					Color tailColor = new Color (Color.Black, (float) readIndex / tailLine1.Count);

					draw2D.Draw(tailLine1[readIndex], 2f, tailColor, gameTime);
					if (doubleTail)
					{
						draw2D.Draw(tailLine2[readIndex], 2f, tailColor, gameTime);
					}
				}
			}
        }
		private void UpdateRotation()
		{
			rotation = MyMath.AngleRadFromVectorNorm(velocity);
		}

		public void Update(GameTime gameTime, bool DontAccelerateThisFrame)
		{
			this.DontAccelerateThisFrame = DontAccelerateThisFrame;
			Update(gameTime);
		}

        /// <summary>
        /// Order matters here. Rotation follows the heading set by this frame's steering. The move
        /// is scaled and wrapped, and the matrix is rebuilt from the new position. Speed is
        /// adjusted while SteeringInThisFrame still holds this frame's value, and the flag is
        /// cleared last.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
			if (Dead || frozen)
			{
				return;
			}

			if (BirthDate == -1)
			{
				BirthDate = MaximinusGame.CurrentFrame;
			}

			UpdateRotation();

			// A frame lasting exactly 1000/TargetFPS ms moves the object by
			// velocity*speed*GlobalFactor, and longer frames move it proportionally further. While
			// recording, a fixed 16.666 ms is used, so the motion does not depend on real frame
			// time.
			position += VeloTimeSpeed * GlobalFactor * ((GameState.Record == true) ? 16.666f : Utils.ElapsedMilliseconds(gameTime, MissileEscape.FixedTimeStep)) * Utils.TargetFPS / 1000f;
			position = gamePlayArea.WrapPosition(position, out wrappedLastFrame);

			UpdateMatrixTransforms();

			UpdateFriction();

			UpdateTailParticles(gameTime);

			// Without steering, the turn ratio decays by 10% per frame and snaps to zero below
			// 0.1. From 10 degrees this takes 44 frames (10*0.9^44 is about 0.097).
			if (SteeringInThisFrame == false && turnRatio != 0)
			{
				turnRatio *= 0.9f;
				if (Math.Abs(turnRatio) < 0.1f)
				{
					turnRatio = 0;
				}
			}

			SteeringInThisFrame = false;
        }

		/// <summary>
		/// Adds one step to the trail. A hidden object is treated as if it had just wrapped, so its
		/// trail does not join across the hidden stretch. Double tails sit 7 pixels to each side of
		/// the heading.
		/// </summary>
		public void UpdateTailParticles(GameTime gameTime)
		{
			if (Hidden)
			{
				wrappedLastFrame = true;
			}

			Vector2 vOrtho = doubleTail ? MyMath.Vector2Orthogonal(Vector2.Normalize(velocity)) * 7f : Vector2.Zero;

			if (tailType == TailType.Smoke)
			{
				if (doubleTail == false)
				{
					tail.Update(gameTime, PositionForParticle(Vector2.Zero), wrappedLastFrame);
				}
				else
				{
					tail.Update(gameTime, PositionForParticle(vOrtho), wrappedLastFrame);
					tail2.Update(gameTime, PositionForParticle(-(vOrtho)), wrappedLastFrame);
				}
			}
			
			else if (tailType == TailType.Line)
			{
				Vector2 offset = velocity * -25;

				Vector2 lastPoint1;
				Vector2 lastPoint2 = Vector2.Zero;

				// The first segment starts from the trail point of the initial position; later
				// segments continue from P1 of the newest segment, which keeps the line connected.
				if (tailLine1.Count == 0)
				{
					if (doubleTail == false)
					{
						lastPoint1 = this.initialPos + offset;
					}
					else
					{
						lastPoint1 = this.initialPos + offset + vOrtho;
						lastPoint2 = this.initialPos + offset - vOrtho;
					}
				}
				else if (doubleTail == false)
				{
					lastPoint1 = tailLine1[tailLine1.Count - 1].P1;
				}
				else
				{
					lastPoint1 = tailLine1[tailLine1.Count - 1].P1;
					lastPoint2 = tailLine2[tailLine1.Count - 1].P1;
				}

				if (doubleTail == false)
				{
					Vector2 newPoint = position + offset;

					// After a wrap, the new segment starts and ends at the same point, so no line
					// is drawn across the area.
					tailLine1.Add(new RoundLine(wrappedLastFrame ? newPoint : lastPoint1, newPoint));
				}
				else
				{
					Vector2 newPoint1 = position + offset + vOrtho;
					Vector2 newPoint2 = position + offset - vOrtho;

					tailLine1.Add(new RoundLine(wrappedLastFrame ? newPoint1 : lastPoint1, newPoint1));
					tailLine2.Add(new RoundLine(wrappedLastFrame ? newPoint2 : lastPoint2, newPoint2));
				}

				// Keeps at most trailParticulesPerSec/4 segments by dropping the oldest; at 60 per
				// second the trail holds 15.
				if (tailLine1.Count > trailParticulesPerSec / 4)
				{
					tailLine1.RemoveAt(0);
					if (doubleTail)
					{
						tailLine2.RemoveAt(0);
					}
				}
			}
		}

        /// <summary>
        /// Builds the world matrix (centre the texture on its origin, rotate, move to position) and
        /// the axis-aligned box around the rotated sprite, both used in collision tests. It does
        /// nothing until SetTexture has run.
        /// </summary>
        private void UpdateMatrixTransforms()
        {
            if (tex == null)
            {
                return;
            }
            transforms =
                Matrix.CreateTranslation(new Vector3(-offsetVector, 0)) *
                Matrix.CreateRotationZ((float)rotation) *
                Matrix.CreateTranslation(new Vector3(position, 0));

            boundingRect = Collision2D.CalculateBoundingRectangle(new Rectangle(0, 0, tex.Width, tex.Height), transforms);
        }

		/// <summary>
		/// When flying straight, the object speeds up by speedOffset unless DontAccelerateThisFrame
		/// is set. When steering, it slows down if the wanted direction is more than 15 degrees off
		/// the heading and speeds up otherwise. The result is clamped to speedMin..speedMax.
		/// </summary>
		protected virtual void UpdateFriction()
		{
			if (SteeringInThisFrame)
			{
				AngleDeg_Current_Wanted_Dir = (float)MyMath.AngleDegBetweenVectors(velocity, wantedDirection);
				{
					AngleDeg_Current_Wanted_Dir = Math.Abs(AngleDeg_Current_Wanted_Dir);
					// Folds the absolute angle into 0..180, so 350 degrees counts as 10.
					if (AngleDeg_Current_Wanted_Dir > 180)
					{
						AngleDeg_Current_Wanted_Dir = 360 - AngleDeg_Current_Wanted_Dir;
					}
				}

				if (AngleDeg_Current_Wanted_Dir > 15)
				{
					speed -= speedOffset;
				}
				else
				{
					speed += speedOffset;
				}
			}

			else
			{
				wantedDirection = velocity;
				AngleDeg_Current_Wanted_Dir = 0;
				if (DontAccelerateThisFrame == false)
				{
					speed += speedOffset;
				}
			}

			speed = MathHelper.Clamp(speed, speedMin, speedMax);
			DontAccelerateThisFrame = false;
		}

		/// <summary>
		/// steerRatio picks a side of the heading by its sign, and its size says how far toward the
		/// perpendicular to aim. The wanted direction is the heading lerped toward the
		/// perpendicular and normalised, so 1 asks for 90 degrees and 0.5 for 45 degrees; turnSpeed
		/// then limits the actual turn. Zero leaves the course unchanged.
		/// </summary>
		public void Steer_RadioCommand(float steerRatio)
		{
			if (steerRatio == 0)
			{
				return;
			}

			Vector2 orthogonal = MyMath.Vector2Orthogonal(velocity);

			//antitrigonometric sens
			if (steerRatio > 0)
			{
				//clockwise
				orthogonal = orthogonal * -1.0f;
			}

			SteerToWantedDirection(Vector2.Normalize(MyMath.LerpVector2(velocity, orthogonal, Math.Abs(steerRatio))));
		}

		/// <summary>
		/// Adds the wanted direction, weighted by turnSpeed, to the unit heading and renormalises.
		/// With turnSpeed 0.12 and a wanted direction at 90 degrees, the heading becomes
		/// normalize(1, 0.12), a turn of about 6.8 degrees this frame. The flag makes the next
		/// Update adjust speed instead of decaying turnRatio.
		/// </summary>
		public void SteerToWantedDirection(Vector2 wantedDirection)
		{
			this.wantedDirection = Vector2.Normalize(wantedDirection);
			SteeringInThisFrame = true;

			Vector2 oldVelocity = velocity;

			velocity = Vector2.Normalize(velocity + this.wantedDirection * turnSpeed);

			// The angle comes out in degrees, already folded into the ±180 range.
			turnRatio = (float) MyMath.AngleDegBetweenVectors(oldVelocity, velocity);
		}

		protected void SteerToWantedPosition(Vector2 wantedPosition)
		{
			Vector2 wantedDirection = wantedPosition - position;
			SteerToWantedDirection(wantedDirection);
		}

		/// <summary>
		/// First a cheap test of the centre distance against the summed radii, then a per-pixel
		/// overlap test using both transforms and pixel arrays. On an overlap both objects are
		/// marked dead. collisionPoint is written by the pixel test whenever the distance test
		/// passes.
		/// </summary>
		public bool CheckCollisionWith(FlyingObject otherObject)
		{
			Vector2 vect = Position - otherObject.Position;
			float dist = vect.Length();
			
			bool firstCollision = dist < (collisionRadius + otherObject.collisionRadius);

			if (firstCollision)
			{
				if (Collision2D.IntersectPixels(Transforms, Width, Height, TexData,
												otherObject.Transforms, otherObject.Width, otherObject.Height, otherObject.TexData, out collisionPoint))
				{
					otherObject.Dead = true;
					this.Dead = true;
					return true;
				}
			}
			return false;
		}

		public bool CheckCollisionWith(Rectangle menuOverlay)
		{
			// Only the centre point, truncated to integers, is tested against the rectangle.
			return menuOverlay.Contains((int)Position.X, (int)Position.Y);
		}

		/// <summary>
		/// Stops Update from moving the object until the next Reset clears the flag.
		/// </summary>
		public void Freeze()
		{
			frozen = true;
		}
	}
}

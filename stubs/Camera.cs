// Stands in for the camera of the support library's 3D renderer, which came with it and is not
// to be had. It does its matrix work for real, so the water and mesh stand-ins get true matrices.
using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class Camera
	{
		private Vector3 target = Vector3.Forward;

		public Vector3 Position { get; private set; }
		public Matrix View { get; private set; } = Matrix.Identity;
		public Matrix Projection { get; private set; } = Matrix.Identity;
		public Matrix ViewProj
		{
			get { return View * Projection; }
		}

		public void LookAt(Vector3 position, Vector3 target)
		{
			Position = position;
			this.target = target;
			BuildView();
		}

		public void SetLens(float fovY, float aspect, float near, float far)
		{
			Projection = Matrix.CreatePerspectiveFieldOfView(fovY, aspect, near, far);
		}

		public void BuildView()
		{
			// Looking straight up or down, Up cannot be the up vector: screen up is then -Z.
			Vector3 direction = Vector3.Normalize(target - Position);
			Vector3 up = Math.Abs(Vector3.Dot(direction, Vector3.Up)) > 0.999f ? Vector3.Forward : Vector3.Up;
			View = Matrix.CreateLookAt(Position, target, up);
		}
	}
}

// Stands in for the water component of the support library's 3D renderer: it rendered the
// reflected scene into a texture and drew a waving sea with a shader effect, which cannot be
// compiled off Windows. It still hands the reflection matrix of its plane to RenderObjects, and
// its Draw clears the frame to the water colour (the real water covered the whole screen).
using System;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class Water : DrawableGameComponent
	{
		public WaterOptions Options { get; set; } = new WaterOptions();
		public string EffectAsset { get; set; }
		public Matrix World { get; set; } = Matrix.Identity;
		public Action<Matrix> RenderObjects { get; set; }

		private Matrix viewProj = Matrix.Identity;
		private Vector3 cameraPosition;

		public Water(Game game) : base(game)
		{
		}

		public void SetCamera(Matrix viewProj, Vector3 position)
		{
			this.viewProj = viewProj;
			cameraPosition = position;
		}

		/// <summary>
		/// Hands the reflection through the water plane (y = World's height, normal up) to
		/// RenderObjects.
		/// </summary>
		public void UpdateWaterMaps(GameTime gameTime)
		{
			Microsoft.Xna.Framework.Plane plane = new Microsoft.Xna.Framework.Plane(Vector3.Up, -World.Translation.Y);
			RenderObjects?.Invoke(Matrix.CreateReflection(plane));
		}

		public override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(new Color(Options.WaterColor));
		}
	}
}

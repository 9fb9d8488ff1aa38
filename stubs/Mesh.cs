// Stands in for the mesh component of the support library's 3D renderer: it drew a model with a
// shader effect, and the content has neither (effects cannot be compiled off Windows, there are
// no models). It keeps what it is given and draws nothing.
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class Mesh : DrawableGameComponent
	{
		private Vector3 position;
		private float scale = 1f;

		public string MeshAsset { get; set; }
		public string EffectAsset { get; set; }
		public string EnvironmentTextureAsset { get; set; }
		public bool SpecularLighting { get; set; } = true;
		public Matrix World { get; set; } = Matrix.Identity;
		public Matrix View { get; set; } = Matrix.Identity;
		public Matrix Projection { get; set; } = Matrix.Identity;

		public Vector3 Position
		{
			get { return position; }
			set { position = value; BuildWorld(); }
		}

		public float Scale
		{
			get { return scale; }
			set { scale = value; BuildWorld(); }
		}

		public Mesh(Game game) : base(game)
		{
		}

		private void BuildWorld()
		{
			World = Matrix.CreateScale(scale) * Matrix.CreateTranslation(position);
		}

		public override void Draw(GameTime gameTime)
		{
		}
	}
}

// Stands in for the environment-mapped mesh (the sky sphere) of the support library's 3D
// renderer: its shader and model are not in the content. Like Mesh, it keeps what it is given
// and draws nothing. Inside namespace Maximinus this name hides System.Environment.
namespace Maximinus
{
	public class Environment : Mesh
	{
		public Environment(Microsoft.Xna.Framework.Game game) : base(game)
		{
		}
	}
}

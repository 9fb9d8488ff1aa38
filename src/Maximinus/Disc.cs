/*
 * Holds one position, in a public field that callers can change.
 */
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class Disc
	{
		public Vector2 Pos;

		public Disc(Vector2 pos)
		{
			Pos = pos;
		}
	}
}

/*
 * Holds a line segment by its two end points, both publicly settable.
 */
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class RoundLine
	{
		public Vector2 P0;
		public Vector2 P1;

		public RoundLine(Vector2 p0, Vector2 p1)
		{
			P0 = p0;
			P1 = p1;
		}
	}
}

using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Maximinus
{
	/// <summary>
	/// An X of two lines, size long, centred on a point.
	/// </summary>
	public class CrossRoundLine
	{
		public List<RoundLine> list;

		public CrossRoundLine(Vector2 centre, float size)
		{
			float half = size * 0.5f;
			list = new List<RoundLine>();
			list.Add(new RoundLine(centre + new Vector2(-half, -half), centre + new Vector2(half, half)));
			list.Add(new RoundLine(centre + new Vector2(-half, half), centre + new Vector2(half, -half)));
		}
	}
}

// Stands in for the settings of the support library's water renderer (see Water.cs); only
// WaterColor is used, the rest is kept.
using Microsoft.Xna.Framework;

namespace Maximinus
{
	public class WaterOptions
	{
		public int Width;
		public int Height;
		public float CellSpacing;
		public string WaveMapAsset0;
		public string WaveMapAsset1;
		public Vector2 WaveMapVelocity0;
		public Vector2 WaveMapVelocity1;
		public float WaveMapScale;
		public Vector4 WaterColor = Vector4.One;
		public Vector4 SunColor;
		public Vector3 SunDirection;
		public float SunFactor;
		public float SunPower;
		public Vector2 WaveMapOffset0;
		public Vector2 WaveMapOffset1;
	}
}

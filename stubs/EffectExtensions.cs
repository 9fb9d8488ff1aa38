// Stands in for XNA 3.1's Effect.Begin(SaveStateMode)/End() and EffectPass.Begin()/End(), only
// called by WaterWithIslands, which nothing creates. A MonoGame effect has nothing to begin or
// end: a pass is applied on its own, so a pass's Begin applies it and the rest do nothing.
namespace Microsoft.Xna.Framework.Graphics
{
	public static class EffectExtensions
	{
		extension(Effect effect)
		{
			public void Begin(SaveStateMode saveStateMode)
			{
			}

			public void End()
			{
			}
		}

		extension(EffectPass pass)
		{
			public void Begin()
			{
				pass.Apply();
			}

			public void End()
			{
			}
		}
	}
}

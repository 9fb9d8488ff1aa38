namespace Maximinus
{
	/// <summary>
	/// The frame rate display, shown or not.
	/// </summary>
	public class FrameRate
	{
		Drawing2D draw2D;
		bool visible;

		public FrameRate(Drawing2D draw2D, bool visible)
		{
			this.draw2D = draw2D;
			this.visible = visible;
		}
	}
}

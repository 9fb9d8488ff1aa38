namespace Maximinus.Menus
{
	/// <summary>
	/// Where a screen stands across: at a fixed left margin, or centred.
	/// </summary>
	public enum AlignX
	{
		Left,
		Center
	}
}

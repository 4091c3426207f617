using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The layout variables of a view: its position on each axis and its size.
	/// </summary>
	[Flags]
	public enum ConstraintTypeFlags
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
		Width = 4,
		Height = 8,
	}
}

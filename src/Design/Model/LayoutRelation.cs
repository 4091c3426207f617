using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The relation of a constraint ("lessThanOrEqual", "equal", "greaterThanOrEqual"). The raw
	/// values are those of NSLayoutRelation: the renderer casts one into the other.
	/// </summary>
	[Serializable]
	public enum LayoutRelation : long
	{
		LessThanOrEqual = -1,
		Equal = 0,
		GreaterThanOrEqual = 1,
	}
}

using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The attribute of a constraint's item, as the document names it ("width", "leading",
	/// "centerXWithinMargins"...). Raw values are those of NSLayoutAttribute.
	/// </summary>
	[Serializable]
	public enum LayoutAttribute
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
		Leading = 5,
		Trailing = 6,
		Width = 7,
		Height = 8,
		CenterX = 9,
		CenterY = 10,
		Baseline = 11,
		FirstBaseline = 12,
		LeftMargin = 13,
		RightMargin = 14,
		TopMargin = 15,
		BottomMargin = 16,
		LeadingMargin = 17,
		TrailingMargin = 18,
		CenterXWithinMargins = 19,
		CenterYWithinMargins = 20,
	}
}

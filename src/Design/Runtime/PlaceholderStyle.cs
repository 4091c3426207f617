using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// How a PlaceholderView looks and where it puts its label.
	/// </summary>
	[Flags]
	public enum PlaceholderStyle
	{
		None = 0,
		// Error colours: the real object could not be created or drawn.
		Error = 1,
		// Label centred in the view.
		CenterView = 2,
		// Label centred in the key window (a controller's full-screen view).
		CenterViewController = 4,
		// Label centred in the superview (a table's footer standing for its content).
		CenterSuperview = 8,
		// The controller look: filled edge to edge, large title.
		Inset = 16,
		ViewController = Inset | CenterViewController,
		TableView = CenterSuperview,
	}
}

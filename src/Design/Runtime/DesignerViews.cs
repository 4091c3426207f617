using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// The stack view the designer creates in place of a UIStackView.
	/// </summary>
	public class DesignerStackView : UIStackView
	{
	}

	/// <summary>
	/// Custom view of a space bar button item, so the bar's item views show which are spaces.
	/// </summary>
	public class ProxiedBarSpaceView : UIView
	{
	}

	public class FixedSpaceView : ProxiedBarSpaceView
	{
	}

	public class FlexibleSpaceView : ProxiedBarSpaceView
	{
	}
}

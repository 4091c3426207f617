using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// The stack view the designer creates for a `stackView` element (UIStackView itself is not
	/// instantiated: the designer's own subclass is never mistaken for a user's custom class).
	/// </summary>
	public class DesignerStackView : UIStackView
	{
		public DesignerStackView ()
		{
		}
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

using System;
using System.ComponentModel;
using CoreGraphics;
using Foundation;
using UIKit;

namespace CustomControls
{
	// A custom control as a user's project holds one: registered, shown in the designer, with an exported colour property.
	[Register ("BadgeView"), DesignTimeVisible (true)]
	public class BadgeView : UIView
	{
		public BadgeView (IntPtr handle) : base (handle)
		{
		}

		static bool initOverrideRan;

		// The designer creates the view through alloc/init with this override removed: it must not run there.
		[Export ("init")]
		public BadgeView ()
		{
			initOverrideRan = true;
		}

		[Export ("fillColor"), Browsable (true)]
		public UIColor FillColor {
			get { return BackgroundColor; }
			set { BackgroundColor = value; }
		}

		// The left half shows the image this assembly embeds, which the designer serves through imageNamed:.
		public override void Draw (CGRect rect)
		{
			if (!initOverrideRan)
				UIImage.FromBundle ("Images/badge")?.Draw (new CGRect (0, 0, Bounds.Width / 2, Bounds.Height));
		}
	}
}

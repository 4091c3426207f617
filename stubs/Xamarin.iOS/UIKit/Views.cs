// Stand-in for UIKit's stack, effect and web views and gesture recognizers (the iOS platform cannot run here): plain behaviour only.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	/// <summary>
	/// Arranged subviews are subviews; their frames stay where they are put (no stacking is solved).
	/// </summary>
	[Register ("UIStackView")]
	public class UIStackView : UIView
	{
		public UIStackView ()
		{
		}

		protected internal UIStackView (IntPtr handle) : base (handle)
		{
		}

		public void AddArrangedSubview (UIView view)
		{
			if (view != null && view.Superview != this)
				AddSubview (view);
		}

		public UILayoutConstraintAxis Axis { get; set; }

		public UIStackViewAlignment Alignment { get; set; }

		public UIStackViewDistribution Distribution { get; set; }

		public nfloat Spacing { get; set; }

		public bool BaselineRelativeArrangement { get; set; }

		public bool LayoutMarginsRelativeArrangement { get; set; }
	}

	[Register ("UIVisualEffect")]
	public class UIVisualEffect : NSObject
	{
		public UIVisualEffect ()
		{
		}

		protected internal UIVisualEffect (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UIBlurEffect")]
	public class UIBlurEffect : UIVisualEffect
	{
		public UIBlurEffect ()
		{
		}

		protected internal UIBlurEffect (IntPtr handle) : base (handle)
		{
		}

		// Nothing is blurred here, so the style is not kept.
		public static UIBlurEffect FromStyle (UIBlurEffectStyle style)
		{
			return new UIBlurEffect ();
		}
	}

	/// <summary>
	/// Content goes into the content view, which fills the effect view.
	/// </summary>
	[Register ("UIVisualEffectView")]
	public class UIVisualEffectView : UIView
	{
		UIView contentView;

		public UIVisualEffectView ()
		{
			CreateContentView ();
		}

		public UIVisualEffectView (UIVisualEffect effect)
		{
			Effect = effect;
			CreateContentView ();
		}

		protected internal UIVisualEffectView (IntPtr handle) : base (handle)
		{
			CreateContentView ();
		}

		void CreateContentView ()
		{
			contentView = new UIVisualEffectContentView { Frame = Bounds };
			AddSubview (contentView);
		}

		public UIVisualEffect Effect { get; set; }

		public UIView ContentView {
			get { return contentView; }
		}

		internal override void LayoutContent ()
		{
			if (contentView != null)
				contentView.Frame = Bounds;
		}
	}

	[Register ("_UIVisualEffectContentView")]
	internal class UIVisualEffectContentView : UIView
	{
	}

	[Register ("UIWebView")]
	public class UIWebView : UIView
	{
		public UIWebView ()
		{
		}

		protected internal UIWebView (IntPtr handle) : base (handle)
		{
		}

		public bool ScalesPageToFit { get; set; }

		public UIDataDetectorType DataDetectorTypes { get; set; }
	}

	[Register ("UIGestureRecognizer")]
	public class UIGestureRecognizer : NSObject
	{
		public UIGestureRecognizer ()
		{
		}

		protected internal UIGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public bool Enabled { get; set; } = true;

		public bool CancelsTouchesInView { get; set; } = true;

		public bool DelaysTouchesBegan { get; set; }

		public bool DelaysTouchesEnded { get; set; } = true;
	}

	[Register ("UITapGestureRecognizer")]
	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		public UITapGestureRecognizer ()
		{
		}

		protected internal UITapGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public nuint NumberOfTapsRequired { get; set; } = 1;

		public nuint NumberOfTouchesRequired { get; set; } = 1;
	}

	[Register ("UILongPressGestureRecognizer")]
	public class UILongPressGestureRecognizer : UIGestureRecognizer
	{
		public UILongPressGestureRecognizer ()
		{
		}

		protected internal UILongPressGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public double MinimumPressDuration { get; set; } = 0.5;

		public nfloat AllowableMovement { get; set; } = 10;

		public nuint NumberOfTapsRequired { get; set; }

		public nuint NumberOfTouchesRequired { get; set; } = 1;
	}

	[Register ("UIPanGestureRecognizer")]
	public class UIPanGestureRecognizer : UIGestureRecognizer
	{
		public UIPanGestureRecognizer ()
		{
		}

		protected internal UIPanGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public nuint MinimumNumberOfTouches { get; set; } = 1;

		public nuint MaximumNumberOfTouches { get; set; } = nuint.MaxValue;
	}

	[Register ("UIScreenEdgePanGestureRecognizer")]
	public class UIScreenEdgePanGestureRecognizer : UIPanGestureRecognizer
	{
		public UIScreenEdgePanGestureRecognizer ()
		{
		}

		protected internal UIScreenEdgePanGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public UIRectEdge Edges { get; set; }
	}

	[Register ("UIPinchGestureRecognizer")]
	public class UIPinchGestureRecognizer : UIGestureRecognizer
	{
		public UIPinchGestureRecognizer ()
		{
		}

		protected internal UIPinchGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public nfloat Scale { get; set; } = 1;
	}

	[Register ("UIRotationGestureRecognizer")]
	public class UIRotationGestureRecognizer : UIGestureRecognizer
	{
		public UIRotationGestureRecognizer ()
		{
		}

		protected internal UIRotationGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public nfloat Rotation { get; set; }
	}

	[Register ("UISwipeGestureRecognizer")]
	public class UISwipeGestureRecognizer : UIGestureRecognizer
	{
		public UISwipeGestureRecognizer ()
		{
		}

		protected internal UISwipeGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		public UISwipeGestureRecognizerDirection Direction { get; set; } = UISwipeGestureRecognizerDirection.Right;

		public nuint NumberOfTouchesRequired { get; set; } = 1;
	}
}

// Stand-in for UIKit's paragraph styles, text tabs and shadows (the iOS platform cannot run here): they keep what they are given.
using System;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Register ("NSParagraphStyle")]
	public class NSParagraphStyle : NSObject
	{
		NSTextTab[] tabStops;

		public NSParagraphStyle ()
		{
		}

		protected internal NSParagraphStyle (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Every property here can be set on NSParagraphStyle itself, unlike UIKit, where only
		/// NSMutableParagraphStyle lets a paragraph style change.
		/// </summary>
		public UITextAlignment Alignment { get; set; } = UITextAlignment.Natural;

		public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.WordWrap;

		public NSWritingDirection BaseWritingDirection { get; set; } = NSWritingDirection.Natural;

		public nfloat LineSpacing { get; set; }

		public nfloat ParagraphSpacing { get; set; }

		public nfloat ParagraphSpacingBefore { get; set; }

		public nfloat FirstLineHeadIndent { get; set; }

		public nfloat HeadIndent { get; set; }

		public nfloat TailIndent { get; set; }

		public nfloat MinimumLineHeight { get; set; }

		public nfloat MaximumLineHeight { get; set; }

		public nfloat LineHeightMultiple { get; set; }

		public float HyphenationFactor { get; set; }

		/// <summary>
		/// Twelve left tabs 28 points apart until others are given, as on the device.
		/// </summary>
		public NSTextTab[] TabStops {
			get {
				if (tabStops == null)
					tabStops = Enumerable.Range (1, 12).Select (i => new NSTextTab (UITextAlignment.Left, 28 * i, null)).ToArray ();
				return tabStops;
			}
			set { tabStops = value; }
		}
	}

	[Register ("NSMutableParagraphStyle")]
	public class NSMutableParagraphStyle : NSParagraphStyle
	{
		public NSMutableParagraphStyle ()
		{
		}

		protected internal NSMutableParagraphStyle (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("NSTextTab")]
	public class NSTextTab : NSObject
	{
		public NSTextTab (UITextAlignment alignment, nfloat location, NSDictionary options)
		{
			Alignment = alignment;
			Location = location;
			Options = options;
		}

		protected internal NSTextTab (IntPtr handle) : base (handle)
		{
		}

		public UITextAlignment Alignment { get; private set; }

		public nfloat Location { get; private set; }

		public NSDictionary Options { get; private set; }
	}

	[Register ("NSShadow")]
	public class NSShadow : NSObject
	{
		public NSShadow ()
		{
		}

		protected internal NSShadow (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// The colour stays null until set, unlike UIKit, where a new shadow's colour is black at
		/// one-third alpha.
		/// </summary>
		public UIColor ShadowColor { get; set; }

		public CGSize ShadowOffset { get; set; }
	}
}

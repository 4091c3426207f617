using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// A bar item (a tab bar item, or the base of bar button items). UIKit places it, so the
	/// renderer never pins it with constraints.
	/// </summary>
	[Serializable]
	public class ProxiedBarItem : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}

	[Serializable]
	public class ProxiedBarButtonItem : ProxiedBarItem
	{
		float? width;

		/// <summary>
		/// The width of the document, if given. Setting it also sets the width of Frame, which the
		/// parser copies onto the native item.
		/// </summary>
		public float? Width {
			get { return width; }
			set {
				width = value;
				var frame = Frame;
				Frame = new RectangleF (frame.X, frame.Y, value.GetValueOrDefault (), frame.Height);
			}
		}
	}
}

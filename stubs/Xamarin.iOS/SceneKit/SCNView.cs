// Stand-in for SceneKit's SCNView (the iOS platform cannot run here): an empty view, as no scene is rendered.
using System;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace SceneKit
{
	[Register ("SCNView")]
	public class SCNView : UIView
	{
		public SCNView ()
		{
		}

		protected internal SCNView (IntPtr handle) : base (handle)
		{
		}
	}
}

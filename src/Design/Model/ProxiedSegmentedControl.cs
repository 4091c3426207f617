using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A segmented control; its subviews are its segments.
	/// </summary>
	[Serializable]
	public class ProxiedSegmentedControl : ProxiedView
	{
	}

	/// <summary>
	/// A &lt;segment title="..." image="..."/&gt; of a segmented control. Its ProxiedObject is set to
	/// the native view that draws it once the control is laid out.
	/// </summary>
	[Serializable]
	public class Segment : ProxiedView
	{
		public string Title { get; set; }

		/// <summary>
		/// The name of the segment's image resource, if any.
		/// </summary>
		public string Image { get; set; }

		public override bool CanConstrain {
			get { return false; }
		}
	}
}

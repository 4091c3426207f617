using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;layoutGuides&gt; of a view controller (its parent).
	/// </summary>
	[Serializable]
	public class LayoutGuides : ModelObjectList<LayoutGuide>
	{
	}

	/// <summary>
	/// A &lt;viewControllerLayoutGuide type="top|bottom"/&gt;; ProxiedObject is its IUILayoutSupport.
	/// </summary>
	[Serializable]
	public class LayoutGuide : ProxiedUiKitObject
	{
		/// <summary>
		/// "top" or "bottom".
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// The guide's length as last measured.
		/// </summary>
		public float Length { get; set; }
	}
}

using System;
using System.Collections;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;layoutGuides&gt; of a view controller (its parent).
	/// </summary>
	[Serializable]
	public class LayoutGuides : ModelObject, IEnumerable<LayoutGuide>
	{
		public LayoutGuides ()
		{
			Items = new List<LayoutGuide> ();
		}

		public List<LayoutGuide> Items { get; set; }

		public int Count {
			get { return Items.Count; }
		}

		public void Add (LayoutGuide guide)
		{
			if (guide == null)
				return;
			guide.Parent = this;
			Items.Add (guide);
		}

		public IEnumerator<LayoutGuide> GetEnumerator ()
		{
			return Items.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		public override IEnumerable<ModelObject> Children {
			get { return Items; }
		}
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

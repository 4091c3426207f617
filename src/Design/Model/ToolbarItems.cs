using System;
using System.Collections;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;toolbarItems&gt; of a view controller: the bar button items its navigation
	/// controller's toolbar shows. The type system creates it for the element, hence the public
	/// constructor.
	/// </summary>
	[Serializable]
	public class ToolbarItems : ModelObject, IEnumerable<ProxiedBarButtonItem>
	{
		public ToolbarItems ()
		{
			Items = new List<ProxiedBarButtonItem> ();
		}

		public List<ProxiedBarButtonItem> Items { get; set; }

		public int Count {
			get { return Items.Count; }
		}

		public void Add (ProxiedBarButtonItem item)
		{
			if (item == null)
				return;
			item.Parent = this;
			Items.Add (item);
		}

		public IEnumerator<ProxiedBarButtonItem> GetEnumerator ()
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
}

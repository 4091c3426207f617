using System;
using System.Collections;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A model object that holds a list of child models of one kind (layout guides, toolbar
	/// items); each item added becomes its child.
	/// </summary>
	[Serializable]
	public abstract class ModelObjectList<T> : ModelObject, IEnumerable<T> where T : ModelObject
	{
		protected ModelObjectList ()
		{
			Items = new List<T> ();
		}

		public List<T> Items { get; set; }

		public int Count {
			get { return Items.Count; }
		}

		public void Add (T item)
		{
			if (item == null)
				return;
			item.Parent = this;
			Items.Add (item);
		}

		public IEnumerator<T> GetEnumerator ()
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

using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A &lt;scene&gt; of a storyboard: its view controller and the other objects of its
	/// &lt;objects&gt; element (placeholders, gesture recognizers...).
	/// </summary>
	[Serializable]
	public class Scene : VisualObject
	{
		public Scene ()
		{
			Objects = new List<ModelObject> ();
		}

		public ProxiedViewController ViewController { get; set; }

		/// <summary>
		/// The scene's objects other than the view controller.
		/// </summary>
		public List<ModelObject> Objects { get; set; }

		public override IEnumerable<ModelObject> Children {
			get { return CombineChildren (new ModelObject[] { ViewController }, Objects); }
		}
	}
}

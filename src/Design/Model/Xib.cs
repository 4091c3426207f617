using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// A xib document: its top-level objects (views, controllers, placeholders...).
	/// </summary>
	[Serializable]
	public class Xib : IosDocument
	{
		public Xib ()
		{
			Objects = new List<ModelObject> ();
		}

		public List<ModelObject> Objects { get; set; }

		public override IEnumerable<ModelObject> TopLevelObjects {
			get { return Objects; }
		}

		/// <summary>
		/// Replaces the top-level object with the given id.
		/// </summary>
		public override void ReplaceToplevelById (string id, ModelObject replacement)
		{
			if (string.IsNullOrEmpty (id) || replacement == null)
				return;

			replacement.Parent = this;
			var index = Objects.FindIndex (o => o != null && o.Id == id);
			if (index >= 0)
				Objects [index] = replacement;
			else
				Objects.Add (replacement);
		}
	}
}

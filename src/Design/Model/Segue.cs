using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A &lt;segue destination="..." kind="..." relationship="..."/&gt; connection.
	/// </summary>
	[Serializable]
	public class Segue : ModelObject
	{
		/// <summary>
		/// The id of the destination view controller.
		/// </summary>
		public string Destination { get; set; }

		/// <summary>
		/// The XML kind: "show", "push", "presentation", "relationship", "embed"...
		/// </summary>
		public string Kind { get; set; }

		/// <summary>
		/// For relationship segues, the relationship: "rootViewController", "viewControllers"...
		/// </summary>
		public string Relationship { get; set; }

		public string Identifier { get; set; }

		/// <summary>
		/// The kind with relationships told apart: "root" (navigation root), "tab" (tab of a tab bar
		/// controller), "master" and "detail" (split view), another relationship's own name, or
		/// else the kind.
		/// </summary>
		public string RichKind {
			get {
				if (Kind != "relationship")
					return Kind;
				switch (Relationship) {
				case "rootViewController":
					return "root";
				case "viewControllers":
					return "tab";
				case "masterViewController":
					return "master";
				case "detailViewController":
					return "detail";
				default:
					return Relationship ?? Kind;
				}
			}
		}
	}
}

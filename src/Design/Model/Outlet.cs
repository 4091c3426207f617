using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// An &lt;outlet property="..." destination="..."/&gt; connection of a model object.
	/// </summary>
	[Serializable]
	public class Outlet : ModelObject
	{
		/// <summary>
		/// The outlet's name: the selector (or property name) it is exported under.
		/// </summary>
		public string Property { get; set; }

		/// <summary>
		/// The id of the object the outlet points at.
		/// </summary>
		public string Destination { get; set; }
	}
}

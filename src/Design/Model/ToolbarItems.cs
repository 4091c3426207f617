using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The &lt;toolbarItems&gt; of a view controller: the bar button items its navigation
	/// controller's toolbar shows. The type system creates it for the element.
	/// </summary>
	[Serializable]
	public class ToolbarItems : ModelObjectList<ProxiedBarButtonItem>
	{
	}
}

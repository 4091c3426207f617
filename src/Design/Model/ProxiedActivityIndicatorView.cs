/*
 * An activity indicator view, with only the members ProxiedView gives.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedActivityIndicatorView : ProxiedView
	{
	}
}

/*
 * A page view controller with only its base controller's members.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedPageViewController : ProxiedViewController
	{
	}
}

/*
 * A button, modeled with nothing beyond the members of ProxiedView.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedButton : ProxiedView
	{
	}
}

/*
 * A stack view, with nothing added to the members of ProxiedView.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedStackView : ProxiedView
	{
	}
}

/*
 * Tap and long-press recognizers: UIKit objects with no view members.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedTapGestureRecognizer : ProxiedUiKitObject
	{
	}

	[Serializable]
	public class ProxiedLongPressGestureRecognizer : ProxiedUiKitObject
	{
	}
}

/*
 * A text view, modeled with only the members ProxiedView gives.
 */
using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedTextView : ProxiedView
	{
	}
}

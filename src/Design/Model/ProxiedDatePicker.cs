using System;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedDatePicker : ProxiedView
	{
		/// <summary>
		/// True when the document says useCurrentDate="NO", so its own date applies.
		/// </summary>
		public bool DontUseCurrentDate { get; set; }
	}
}

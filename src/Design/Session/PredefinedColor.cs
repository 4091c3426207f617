using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A named colour the IDE offers; Key is the UIColor class property, or null for a plain colour.
	/// </summary>
	[Serializable]
	public class PredefinedColor
	{
		public string Key { get; set; }
		public string DisplayName { get; set; }
		public string Color { get; set; }

		public static PredefinedColor New (string key, string displayName, string colorText)
		{
			return new PredefinedColor { Key = key, DisplayName = displayName, Color = colorText };
		}
	}
}

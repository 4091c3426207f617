using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The fonts a document can use: the system fonts, the font families of the device, and the
	/// fonts the IDE posted as resources.
	/// </summary>
	[Serializable]
	public class FontLibrary
	{
		public SystemFontInfo [] SystemFonts { get; set; }
		public FontInfo [] Fonts { get; set; }
		public FontInfo [] UserFonts { get; set; }

		[Serializable]
		public class FontInfo
		{
			public string FontFamily { get; set; }
			public string [] AvailableStyles { get; set; }
		}

		[Serializable]
		public class SystemFontInfo
		{
			public string Name { get; set; }
			public string FontFamily { get; set; }
			public string [] FontStyles { get; set; }
			public DeviceFamily [] SupportedDevices { get; set; }
		}
	}
}

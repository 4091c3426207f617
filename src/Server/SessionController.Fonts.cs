using System.Linq;
using UIKit;

namespace MonoTouch.Design.Server
{
	public partial class SessionController
	{
		/// <summary>
		/// The fonts of this session: the system fonts, the device's font families with their
		/// font names, and the custom fonts registered so far; built once per session.
		/// </summary>
		public FontLibrary FontLibrary {
			get {
				if (cachedFonts == null) {
					var everywhere = new [] { DeviceFamily.iPhone, DeviceFamily.iPad, DeviceFamily.AppleTV, DeviceFamily.AppleWatch };
					var size = UIFonts.SystemFontSize;
					cachedFonts = new FontLibrary {
						SystemFonts = new [] {
							SystemFont ("System", UIFont.SystemFontOfSize (size), everywhere),
							SystemFont ("System Bold", UIFont.BoldSystemFontOfSize (size), everywhere),
							SystemFont ("System Italic", UIFont.ItalicSystemFontOfSize (size), everywhere),
						},
						Fonts = UIFont.FamilyNames.OrderBy (f => f).Select (f => new FontLibrary.FontInfo {
							FontFamily = f,
							AvailableStyles = UIFont.FontNamesForFamilyName (f),
						}).ToArray (),
						UserFonts = FontResources.Values.Distinct ().ToArray (),
					};
				}
				return cachedFonts;
			}
		}
	}
}

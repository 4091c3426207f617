/*
 * Turns attributes and elements of an Interface Builder style XML document into UIKit values:
 * booleans, images, strings, integers, colors, fonts, flag enums, offsets and text attributes.
 * Each ParseX overload that takes a ParseContext unwraps it into an XAttribute or XElement and
 * passes that to a matching overload, which composite parsers can reuse. ParseTextAttributes, for
 * example, finds child elements by key and calls ParseFont, ParseColor and ParseOffset on them.
 * Flag enums are built by OR-ing the members whose attributes read YES. A color that cannot be
 * parsed is logged and becomes clear, while a font with neither a known type nor a name throws.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using System.Linq;
using CoreGraphics;
using UIKit;
using MonoTouch.Design.Server;

namespace MonoTouch.Design
{
	static class TypeParser
	{
		public static bool ParseBool (ParseContext ctx)
		{
			return ParseBool (ctx.AsXAttribute);
		}
	
		public static bool ParseBool (XAttribute attr)
		{
			// Only a present attribute whose text is YES, in any letter case, counts as true. So
			// "yes" gives true, while "NO", "true" or a missing attribute give false.
			return attr != null && StringComparer.OrdinalIgnoreCase.Equals ("YES", attr.Value);
		}
	
		public static UIImage ParseImage (ParseContext ctx)
		{
			var attr = ctx.AsXAttribute;
			// The attribute text is the image key. The explicit cast requires the context's
			// controller to be a SessionController.
			return ((SessionController)ctx.Controller).ImageResources.GetImage (attr.Value);
		}
	
		public static UIDataDetectorType ParseDataDetector (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			// The result starts with no detectors, and each of the four attributes set to YES adds
			// its flag. For example, phoneNumber="YES" and link="YES" give PhoneNumber | Link, and
			// an element with none of them gives the zero value.
			var detectorTypes = default (UIDataDetectorType);
			if (ParseBool (elem.Attribute ("phoneNumber"))) {
				detectorTypes |= UIDataDetectorType.PhoneNumber;
			}
			if (ParseBool (elem.Attribute ("link"))) {
				detectorTypes |= UIDataDetectorType.Link;
			}
			if (ParseBool (elem.Attribute ("address"))) {
				detectorTypes |= UIDataDetectorType.Address;
			}
			if (ParseBool (elem.Attribute ("calendarEvent"))) {
				detectorTypes |= UIDataDetectorType.CalendarEvent;
			}
			return detectorTypes;
		}
		
		public static string ParseString (ParseContext ctx)
		{
			return ctx.XObject.GetValue ();
		}
		
		public static int ParseInt (ParseContext ctx)
		{
			var value = ctx.XObject;
			
			// An attribute's own text is the number, while an integer element keeps it in its
			// value attribute. int.Parse throws on non-numeric text, and any other node kind is
			// rejected below.
			if (value is XAttribute)
				return int.Parse (((XAttribute)value).Value);
			
			if (value is XElement && ctx.LocalName == "integer")
				return int.Parse ((((XElement)value).AttributeOrDefault ("value", (string)null)));
				
			throw new NotSupportedException (value.ToString ());
		}
		
		public static UIColor ParseColor (ParseContext ctx)
		{
			return ParseColor (ctx.AsXElement);
		}
		
		public static UIColor ParseColor (XElement elem)
		{
			// A missing alpha defaults to 1, so the color is opaque.
			var alpha = elem.AttributeOrDefault ("alpha", 1f);
			var colorSpace = elem.AttributeOrDefault ("colorSpace", (string)null);
			
			// A custom color space names its real space in a second attribute, customColorSpace.
			if (colorSpace == "custom")
				colorSpace = elem.AttributeOrDefault ("customColorSpace", (string)null);

			CGColorSpace cs = null;
			nfloat [] comps = null;
			// White, sRGB, calibratedRGB and catalog colors return directly. deviceRGB and the
			// CMYK spaces only fill cs and comps, and the CGColor is built after the switch. Any
			// missing component reads as 0.
			switch (colorSpace) {
				case "calibratedWhite":
					return UIColor.FromWhiteAlpha (elem.AttributeOrDefault ("white", 0f), alpha);
				case "deviceRGB":
					cs = CGColorSpace.CreateDeviceRGB ();
					comps = new nfloat[] {
						elem.AttributeOrDefault<float> ("red", 0f),
						elem.AttributeOrDefault<float> ("green", 0f),
						elem.AttributeOrDefault<float> ("blue", 0f),
						alpha,
					};
					break;
				case "sRGB":
				case "calibratedRGB":
					return UIColor.FromRGBA (
						elem.AttributeOrDefault<float> ("red", 0f),
						elem.AttributeOrDefault<float> ("green", 0f),
						elem.AttributeOrDefault<float> ("blue", 0f),
						alpha);
				case "deviceCMYK":
				case "genericCMYKColorSpace":
					cs = CGColorSpace.CreateDeviceCmyk ();
					comps = new nfloat[] {
						elem.AttributeOrDefault<float> ("cyan", 0f),
						elem.AttributeOrDefault<float> ("magenta", 0f),
						elem.AttributeOrDefault<float> ("yellow", 0f),
						elem.AttributeOrDefault<float> ("black", 0f),
						alpha,
					};
					break;
				case "catalog":
					// Named catalog colors are not resolved and render as black.
					return UIColor.Black;
				// With no color space, the element may name a system color instead. Otherwise
				// control falls through to the error log and a clear color.
				case null:
						string systemColor = elem.AttributeOrDefault("cocoaTouchSystemColor", (string) null);
						if (systemColor != null)
							return systemColor.GetSystemColor();
						break;
			}
			
			// For example, deviceCMYK with cyan=1 and no other components gives the components {1,
			// 0, 0, 0, alpha}.
			if (cs != null)
				return UIColor.FromCGColor (new CGColor (cs, comps));
			
			LoggingService.LogError (string.Format ("Could not parse UIColor specified with the following data: '{0}'", elem.ToString ()));
			return UIColor.Clear;
		}
		
		public static UIFont ParseFont (ParseContext ctx)
		{
			return ParseFont (ctx.AsXElement);
		}
		
		public static UIFontWeight ParseFontWeight(XElement elem)
		{
			string weight = elem.AttributeOrDefault("weight", (string)null);
			if (string.IsNullOrEmpty(weight))
				return UIFontWeight.Regular;

			// The text is converted to PascalCase so that Enum.TryParse can match it against
			// member names. A missing, empty or unknown weight falls back to Regular.
			weight = weight.ToPascalCase();
			UIFontWeight result;
			if (!Enum.TryParse(weight, out result))
				return UIFontWeight.Regular;

			return result;
		}
		
		public static UIFont ParseFont (XElement elem)
		{
			UIFont font;
			nfloat size;
			
			// A style attribute takes precedence over every size and type attribute. It yields
			// null under legacy UI, and two old headline names are mapped to current text styles.
			if (elem.Attribute ("style") != null) {
				if (NativeExtensions.ApplicationUsesLegacyUI)
					return null;
					
				//  For backwards compatibility, we have a translator
				var fontName = (string)elem.Attribute ("style");
				switch (fontName) {
					case "UICTFontTextStyleHeadline1":
						fontName = "UICTFontTextStyleHeadline";
						break;
					case "UICTFontTextStyleHeadline2":
						fontName = "UICTFontTextStyleSubhead";
						break;
				}
					
				return ServerTypeSystem.FromXmlFontStyle (fontName);
			}
			
			var pointSize = elem.AttributeOrDefault ("pointSize", (string)null);
			var sizeAlias = elem.AttributeOrDefault ("size", (string)null);
			
			// pointSize wins over size. Size aliases map to UIFont constants, other text is parsed
			// as a number, and text that cannot be parsed falls back to the system size with a
			// logged error.
			if (!string.IsNullOrEmpty (pointSize)) {
				size = pointSize.ToDesignerFloat ();

			}
			
			else if (!string.IsNullOrEmpty (sizeAlias)) {
				switch (sizeAlias) {
					case "button": size = UIFont.ButtonFontSize; break;
					case "label": size = UIFont.LabelFontSize; break;
					case "smallSystem": size = UIFont.SmallSystemFontSize; break;
					case "system": size = UIFont.SystemFontSize; break;
					default:
						//  For backwards compatibility with really old IB files
						try {
							size = sizeAlias.ToDesignerFloat ();
						} catch {
							size = UIFont.SystemFontSize;
							LoggingService.LogError ("Font property 'size' has unsupported value of '{0}'. Ignoring this.", sizeAlias);
						}
						
						break;
				}
			
			} else {
				LoggingService.LogError ("'{0}' did not specify a 'pointSize' or 'size' attribute. Using system default font size.", elem.Name.LocalName);
				size = UIFont.SystemFontSize;
			}

			UIFontWeight weight = UIFontWeight.Regular;
			// Weight is read only on iOS 8.2 or later, tvOS or watchOS. Everywhere else it stays
			// Regular.
			if (ServerParser.AtLeastiOS82 || ServerParser.IsTVOS || ServerParser.IsWatchOS) {
				weight = ParseFontWeight (elem);
			}
			
			switch (elem.AttributeOrDefault ("type", (string)null)) {
				case "system":
					// A Regular weight uses the one-argument overload.
					if (weight == UIFontWeight.Regular) {
						font = UIFont.SystemFontOfSize (size);
					} else {
						font = UIFont.SystemFontOfSize (size, weight);
					}
					break;
				case "boldSystem":
					font = UIFont.BoldSystemFontOfSize (size);
					break;
				case "italicSystem":
					font = UIFont.ItalicSystemFontOfSize (size);
					break;
				default:
					var fontName = elem.AttributeOrDefault ("name", (string)null);
					
					if (fontName != null) {
						font = UIFont.FromName (fontName, size);
						// An unknown font name falls back to the system font at the same size
						// rather than failing.
						if (font == null || font.Handle == IntPtr.Zero)
							font = UIFont.SystemFontOfSize (size);
					} else {
						throw new NotImplementedException (elem.ToString ());
					}
					break;
			}
			
			return font;
		}
		
		public static UIViewAutoresizing ParseAutoresizingMask (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			var mask = default (UIViewAutoresizing);
			
			// Every attribute other than key is taken as a flag name and converted before its YES
			// check. Only flags that read YES are OR-ed in.
			foreach (var attr in elem.Attributes ().Where (attr => attr.Name.LocalName != "key")) {
				var e = ServerTypeSystem.XmlToEnum<UIViewAutoresizing> (attr.Name.LocalName);
				
				if (ParseBool (attr))
					mask |= e;
			}
			
			return mask;
		}
		
		public static UIRectEdge ParseRectEdge (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			var edge = default (UIRectEdge);
			
			// This follows the same scheme as the autoresizing mask, but maps names to UIRectEdge.
			foreach (var attr in elem.Attributes ().Where (attr => attr.Name.LocalName != "key")) {
				var e = ServerTypeSystem.XmlToEnum<UIRectEdge> (attr.Name.LocalName);
				
				if (ParseBool (attr))
					edge |= e;
			}
			
			return edge;
		}
		
		public static UIOffset ParseOffset (ParseContext ctx)
		{
			return ParseOffset (ctx.AsXElement);
		}
		
		public static UIOffset ParseOffset (XElement e)
		{
			// A missing component reads as 0.
			var h = e.AttributeOrDefault<float> ("horizontal", 0f);
			var v = e.AttributeOrDefault<float> ("vertical", 0f);
			
			return new UIOffset (h, v);
		}

		public static UIStringAttributes ParseTextAttributes (ParseContext ctx)
		{
			return ParseTextAttributes (ctx.AsXElement);
		}
		
		public static UIStringAttributes ParseTextAttributes (XElement e)
		{
			// Only keys present in the element set properties, and all others stay unset.
			UIStringAttributes attrs = new UIStringAttributes ();

			// Font specification
			if (e.ElementByKey ("fontDescription") != null) {
				attrs.Font = ParseFont (e.ElementByKey ("fontDescription"));
			}

			// Text color
			if (e.ElementByKey ("textColor") != null) {
				attrs.ForegroundColor = ParseColor (e.ElementByKey ("textColor"));
			}

			// Shadow
			if (e.ElementByKey ("textShadowColor") != null) {
				// The shadow is shared: whichever of color or offset comes first creates it, so
				// both end up on one NSShadow.
				if (attrs.Shadow == null)
					attrs.Shadow = new NSShadow ();
				attrs.Shadow.ShadowColor = ParseColor (e.ElementByKey ("textShadowColor"));
			}
			
			// Shadow offset
			if (e.ElementByKey ("textShadowOffset") != null) {
				if (attrs.Shadow == null)
					attrs.Shadow = new NSShadow ();

				var offset = ParseOffset (e.ElementByKey ("textShadowOffset"));
				// Horizontal maps to width and vertical to height. For example, horizontal=1 and
				// vertical=-1 give CGSize(1, -1).
				attrs.Shadow.ShadowOffset = new CGSize (offset.Horizontal, offset.Vertical);
			}

			return attrs;
		}
	}
}

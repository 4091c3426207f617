using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Reading Interface Builder XML: attributes with defaults, children by key, and the
	/// rect/size/inset elements. All of them accept a null element.
	/// </summary>
	public static class XLinqExtensions
	{
		public static string AttributeOrDefault (this XElement element, string name)
		{
			return element?.Attribute (name)?.Value;
		}

		public static string AttributeOrDefault (this XElement element, string name, string defaultValue)
		{
			return element?.Attribute (name)?.Value ?? defaultValue;
		}

		/// <summary>
		/// The attribute as a T: YES/NO for bool, invariant-culture numbers, enum member names;
		/// defaultValue when it is absent.
		/// </summary>
		public static T AttributeOrDefault<T> (this XElement element, string name, T defaultValue)
		{
			var value = element.AttributeOrDefault (name);
			if (value == null)
				return defaultValue;
			var type = Nullable.GetUnderlyingType (typeof (T)) ?? typeof (T);
			if (type == typeof (bool))
				return (T) (object) (StringComparer.OrdinalIgnoreCase.Equals (value, "YES") || StringComparer.OrdinalIgnoreCase.Equals (value, "true"));
			if (type.IsEnum)
				return (T) XmlEnumMapper.XmlToEnum (type, value);
			return (T) Convert.ChangeType (value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The attribute as the given size class sees it: from the most specific of the element's
		/// variations that apply to the size class and set it, else the element's own, else
		/// defaultValue. A null size class reads the element's own.
		/// </summary>
		public static string AttributeOrDefault (this XElement element, string name, SizeClass sizeClass, string defaultValue)
		{
			var variation = element.VariationsFor (sizeClass).LastOrDefault (v => v.Attribute (name) != null);
			return (variation ?? element).AttributeOrDefault (name, defaultValue);
		}

		/// <summary>
		/// The &lt;variation&gt; children that apply to the size class ("default" always, then those
		/// whose width and height classes are any or the size class's own), least specific first.
		/// </summary>
		public static IEnumerable<XElement> VariationsFor (this XElement element, SizeClass sizeClass)
		{
			if (element == null || sizeClass == null)
				return Enumerable.Empty<XElement> ();
			return element.Elements ("variation")
				.Select (v => {
					SizeClass key;
					return SizeClass.TryParse (v.AttributeOrDefault ("key"), out key) ? Tuple.Create (v, key) : null;
				})
				.Where (t => t != null && (t.Item2.Width == SizeClassKind.Any || t.Item2.Width == sizeClass.Width) && (t.Item2.Height == SizeClassKind.Any || t.Item2.Height == sizeClass.Height))
				.OrderBy (t => (t.Item2.Width == SizeClassKind.Any ? 0 : 1) + (t.Item2.Height == SizeClassKind.Any ? 0 : 1))
				.Select (t => t.Item1);
		}

		/// <summary>
		/// The first child element whose key attribute is key, or null.
		/// </summary>
		public static XElement ElementByKey (this XElement element, string key)
		{
			return element?.Elements ().FirstOrDefault (e => (string) e.Attribute ("key") == key);
		}

		public static void RemoveByKey (this XElement element, string key)
		{
			element.ElementByKey (key)?.Remove ();
		}

		public static string GetId (this XElement element)
		{
			return element.AttributeOrDefault ("id");
		}

		/// <summary>
		/// The child &lt;rect key="..." x y width height/&gt; (missing coordinates are 0), or null.
		/// </summary>
		public static RectangleF? GetRect (this XElement element, string key)
		{
			var rect = element.ElementByKey (key);
			if (rect == null)
				return null;
			return new RectangleF (rect.AttributeOrDefault ("x", 0f), rect.AttributeOrDefault ("y", 0f), rect.AttributeOrDefault ("width", 0f), rect.AttributeOrDefault ("height", 0f));
		}

		/// <summary>
		/// The child &lt;inset key="..." minX minY maxX maxY/&gt; as the change it makes to a frame:
		/// X and Y move by minX and minY, Width and Height shrink by minX + maxX and minY + maxY.
		/// </summary>
		public static RectangleF? GetInset (this XElement element, string key)
		{
			var inset = element.ElementByKey (key);
			if (inset == null)
				return null;
			float minX = inset.AttributeOrDefault ("minX", 0f), minY = inset.AttributeOrDefault ("minY", 0f);
			return new RectangleF (minX, minY, -(minX + inset.AttributeOrDefault ("maxX", 0f)), -(minY + inset.AttributeOrDefault ("maxY", 0f)));
		}

		public static SizeF? GetSize (this XElement element, string key)
		{
			var size = element.ElementByKey (key);
			if (size == null)
				return null;
			return new SizeF (size.AttributeOrDefault ("width", 0f), size.AttributeOrDefault ("height", 0f));
		}

		/// <summary>
		/// An attribute's value, or an element's text (decoded when it is marked base64-UTF8="YES").
		/// </summary>
		public static string GetValue (this XObject node)
		{
			var attribute = node as XAttribute;
			if (attribute != null)
				return attribute.Value;
			var element = node as XElement;
			if (element == null)
				return null;
			if (element.AttributeOrDefault ("base64-UTF8", false))
				return Encoding.UTF8.GetString (Convert.FromBase64String (element.Value.Trim ()));
			return element.Value;
		}

		public static XElement FirstWithAttributeValue (this IEnumerable<XElement> elements, string attributeName, string value)
		{
			return elements.FirstOrDefault (e => (string) e.Attribute (attributeName) == value);
		}

		/// <summary>
		/// YES in any letter case is true; anything else, or no attribute, is false.
		/// </summary>
		public static bool ParseBool (this XAttribute attribute)
		{
			return TypeParser.ParseBool (attribute);
		}
	}
}

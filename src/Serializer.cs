/*
 * Writes XML through an XcodeStyleXmlWriter that is disposed at the end of each call; the
 * storyboard overload saves a document holding only a UTF-8 declaration with standalone set to no.
 */
using System.IO;
using System.Xml.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design
{
	public class Serializer
	{
		public static void Serialize(Storyboard storyboard, TextWriter writer)
		{
			var doc = new XDocument(new XDeclaration("1.0", "UTF-8", "no"));
			using (var w = new XcodeStyleXmlWriter(writer))
				doc.Save(w);
		}

		public static void Serialize(object thing, TextWriter writer, Storyboard context = null)
		{
			using (var w = new XcodeStyleXmlWriter(writer)) {
			}
		}
	}
}

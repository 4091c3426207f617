using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class ConvertTests
	{
		const string Storyboard = "<document type='com.apple.InterfaceBuilder3.CocoaTouch.Storyboard.XIB' version='{0}' toolsVersion='1'><scenes><scene sceneID='s'>"
			+ "<viewController id='c'><view key='view' id='v'/></viewController><placeholder placeholderIdentifier='IBFirstResponder' id='r'/></scene></scenes></document>";

		static CommandResponse<string> Convert (ServerProcess server, string document, string from = null)
		{
			var parameters = from == null ? null : new Dictionary<string, string> { ["from"] = from };
			return server.Send<string> (RequestVerb.POST, "/1/convert", document, parameters);
		}

		[Fact]
		public void ConvertsOlderDocumentsWithIbtool ()
		{
			using (var server = new ServerProcess ()) {
				// An Interface Builder 3 archive becomes a document XIB.
				var archive = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Documents", "Archive.xib"));
				var xib = XDocument.Parse (Convert (server, archive).Payload).Root;
				Assert.Equal ("3.0", (string)xib.Attribute ("version"));
				var objects = xib.Element ("objects");
				Assert.Equal ("IBFilesOwner", (string)objects.Element ("placeholder").Attribute ("placeholderIdentifier"));
				var view = objects.Element ("view");
				Assert.Equal ("1", (string)view.Element ("color").Attribute ("white"));
				Assert.Equal ("460", (string)view.Element ("rect").Attribute ("height"));
				var label = view.Element ("subviews").Element ("label");
				Assert.Equal ("Hello", (string)label.Attribute ("text"));
				Assert.Equal ("40", (string)label.Element ("rect").Attribute ("y"));
				Assert.Equal ("1 0 0 1", String.Join (" ", new [] { "red", "green", "blue", "alpha" }.Select (a => (string)label.Element ("color").Attribute (a))));
				var button = view.Element ("subviews").Element ("button");
				Assert.Equal ("YES", (string)button.Attribute ("hidden"));
				Assert.Equal ("Tap", (string)button.Element ("state").Attribute ("title"));

				// A storyboard older than 3.0 gets its scenes' objects wrapped; a current one is kept
				// as it is, unless the `from` parameter names an older format.
				var legacy = XDocument.Parse (Convert (server, String.Format (Storyboard, "2.0")).Payload).Root;
				Assert.Equal ("3.0", (string)legacy.Attribute ("version"));
				Assert.Equal (new [] { "viewController", "placeholder" }, legacy.Descendants ("scene").Single ().Element ("objects").Elements ().Select (e => e.Name.LocalName));
				var current = String.Format (Storyboard, "3.0");
				Assert.Equal (current, Convert (server, current).Payload);
				var forced = XDocument.Parse (Convert (server, current, "MonoTouch.Design.LegacyStoryboardFileFormat").Payload).Root;
				Assert.Equal ("12121", (string)forced.Attribute ("toolsVersion"));
				// A `from` naming a type that is no format is not created; the document's own format is used.
				Assert.Equal (current, Convert (server, current, "System.Text.StringBuilder").Payload);
			}
		}

		[Fact]
		public void AnswersDocumentsItCannotConvertWithAnError ()
		{
			using (var server = new ServerProcess ()) {
				var invalid = Convert (server, "<document");
				Assert.Equal (400, invalid.Status);
				Assert.Equal ("Bad request", invalid.Payload);
				var other = Convert (server, "<html/>");
				Assert.Equal (400, other.Status);
				Assert.Equal ("<html type=\"\"> is not an Interface Builder document", other.Payload);
				var failing = Convert (server, "<archive type='com.apple.InterfaceBuilder3.CocoaTouch.XIB' version='8.00'><data/></archive>");
				Assert.Equal (500, failing.Status);
				Assert.Equal ("ibtool could not convert the ArchiveXibFileFormat document (exit code 1): ibtool: the archive has no root objects", failing.Payload);
			}
		}
	}
}

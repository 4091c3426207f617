/*
 * Posts images, fonts and assemblies to a session on a separate server process, then renders one
 * storyboard to check what each resource changed. Each test also posts one unreadable item and
 * waits for its log line, which shows a bad item is logged and skipped while the rest of the same
 * request is still used. Pixels are read back through Png as 0xRRGGBBAA values in row order, so
 * comparisons can cover whole images.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class ResourceTests
	{
		/// <summary>
		/// Written as 0xRRGGBBAA, the form Png returns.
		/// </summary>
		const uint Magenta = 0xFF00FFFF, Blue = 0x0000FFFF;

		// A 4x4 magenta PNG.
		static readonly byte [] MagentaPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEUlEQVR42mP4z/AfjhiI4wAAPSEf4aXOOfwAAAAASUVORK5CYII=");

		[Fact]
		public void PostedImageShowsOnTheImageViewAndOthersAsTheirDeclaredPlaceholders ()
		{
			using (var server = new ServerProcess ()) {
				var id = server.CreateSession ();
				// Posting resources answers with the fonts among them, so image resources alone
				// give an empty list.
				var fonts = server.Send<FontLibrary.FontInfo []> (RequestVerb.POST, "/1/session/" + id + "/resources", new [] {
					new ImageResource { Type = ImageResource.ResourceType.Bitmap, ResourceName = "junk", Content = Encoding.ASCII.GetBytes ("not an image"), Size = new SizeF (4, 4) },
					new ImageResource { Type = ImageResource.ResourceType.Bitmap, ResourceName = "photo", Content = MagentaPng, Size = new SizeF (8, 8) },
				}).Payload;
				Assert.Empty (fonts);
				server.WaitForLog ("Could not load image resource 'junk'");

				// The posted image shows instead of its declared placeholder, and the image never posted shows the placeholder of
				// its declared 4x4 size, stretched over the 40x40 view (80x80 pixels) in blocks of 20 pixels.
				var document = Render (server, id);
				Assert.All (Pixels (document, "photo"), p => Assert.Equal (Magenta, p));
				var placeholder = Pixels (document, "missing");
				Assert.True (placeholder.Distinct ().Count () > 1);
				// Each pixel must equal the top-left pixel of its 20 × 20 block. With 80 pixels
				// per row, i / 1600 * 1600 is the start of its band of 20 rows and i % 80 / 20 *
				// 20 is the block's first column. For i = 1725 (row 21, column 45) that gives 1600
				// + 40, the pixel at column 40, row 20.
				Assert.Equal (placeholder.Select ((p, i) => placeholder [i / 1600 * 1600 + i % 80 / 20 * 20]), placeholder);
			}
		}

		[Fact]
		public void PostedFontIsListedOnceWithItsFamilyAndStyles ()
		{
			using (var server = new ServerProcess ()) {
				var id = server.CreateSession ();
				var font = new ImageResource { Type = ImageResource.ResourceType.Font, ResourceName = "DesignerTest.ttf", Content = TrueTypeFont ("Designer Test Sans", "DesignerTestSans-Regular") };
				var junk = new ImageResource { Type = ImageResource.ResourceType.Font, ResourceName = "Junk.ttf", Content = Encoding.ASCII.GetBytes ("not a font") };

				// The junk font is skipped, so only the readable font comes back.
				var info = Assert.Single (PostFonts (server, id, junk, font));
				Assert.Equal ("Designer Test Sans", info.FontFamily);
				Assert.Equal (new [] { "DesignerTestSans-Regular" }, info.AvailableStyles);
				server.WaitForLog ("Custom font 'Junk.ttf' could not be loaded");

				// Posting the same font again still lists one family. The session's font library
				// then holds it once among its user fonts and also in its full list.
				Assert.Single (PostFonts (server, id, font));
				var library = server.Send<DesignSession> (RequestVerb.GET, "/1/session").Payload.FontLibrary;
				Assert.Equal ("Designer Test Sans", Assert.Single (library.UserFonts).FontFamily);
				Assert.Contains ("Designer Test Sans", library.Fonts.Select (f => f.FontFamily));
			}
		}

		[Fact]
		public void LoadedAssemblyRendersItsCustomClassWithItsImageAndRuntimeAttributes ()
		{
			// Built beside this project (same configuration) by its reference to tests/CustomControls.
			var output = Path.GetRelativePath (Path.GetFullPath (Path.Combine (AppContext.BaseDirectory, "..", "..", "..")), AppContext.BaseDirectory);
			var dll = Path.Combine (ServerProcess.RepositoryRoot, "tests", "CustomControls", output, "CustomControls.dll");
			using (var server = new ServerProcess ()) {
				var id = server.CreateSession ();
				var classes = server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.POST, "/1/session/" + id + "/assembly", new [] {
					new AssemblyResource { Name = "Junk", Content = Encoding.ASCII.GetBytes ("not an assembly") },
					new AssemblyResource { Name = "CustomControls", Content = File.ReadAllBytes (dll) },
				}).Payload;
				server.WaitForLog ("Could not load custom control assembly `Junk'");
				// The assembly's classes are keyed by registered name. BadgeView's fillColor
				// property is listed with the colour format, and its catalog snippet carries the
				// custom class.
				var badge = Assert.Single (classes, c => c.Key == "BadgeView").Value;
				Assert.Equal ("color", Assert.Single (badge.CustomProperties, p => p.Name == "fillColor").Format);
				Assert.Equal ("BadgeView", (string)badge.CatalogItem.Snippet.CreateFragmentElements () [0].Attribute ("customClass"));

				// The left half is the embedded image (Images/badge.png, asked for as "Images/badge"), which the control leaves out
				// once its init override has run; the right half is the colour of the runtime attribute.
				var view = Render (server, id).WalkChildren ().OfType<ProxiedView> ().Single (v => v.Id == "badge");
				Assert.Null (view.Error);
				// The image is 80 × 40 pixels; in every row, columns 0–39 are magenta and columns
				// 40–79 are blue.
				Assert.Equal (Enumerable.Range (0, 80 * 40).Select (i => i % 80 < 40 ? Magenta : Blue), Pixels (view));
			}
		}

		static ModelObject Render (ServerProcess server, string id)
		{
			var doc = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Documents", "Resources.storyboard"));
			var xml = "<render xamarin-freeze-misplacements=\"False\"><full>" + doc.Substring (doc.IndexOf ("<document")) + "</full></render>";
			// The full render must return exactly one model, the document itself.
			return (ModelObject)Assert.Single (server.Send<object []> (RequestVerb.POST, "/1/session/" + id + "/xml", xml).Payload);
		}

		static FontLibrary.FontInfo [] PostFonts (ServerProcess server, string id, params ImageResource [] fonts)
		{
			return server.Send<FontLibrary.FontInfo []> (RequestVerb.POST, "/1/session/" + id + "/resources", fonts).Payload;
		}

		static uint [] Pixels (ModelObject document, string id)
		{
			return Pixels (document.WalkChildren ().OfType<ProxiedView> ().Single (v => v.Id == id));
		}

		// The rendered image's pixels (0xRRGGBBAA), row by row.
		static uint [] Pixels (VisualObject view)
		{
			var png = new Png (view.RenderedImage);
			// Index i maps to column i % Width and row i / Width.
			return Enumerable.Range (0, png.Width * png.Height).Select (i => png [i % png.Width, i / png.Width]).ToArray ();
		}

		// A TrueType file holding only a `name` table (family, full and PostScript names), which is all the designer reads.
		static byte [] TrueTypeFont (string family, string postScriptName)
		{
			// Name IDs 1, 4 and 6 are the family, full and PostScript names; the full name reuses
			// the family text.
			var names = new [] { (Id: 1, Text: family), (Id: 4, Text: family), (Id: 6, Text: postScriptName) };
			var font = new MemoryStream ();
			void U16 (params int [] values)
			{
				foreach (var v in values) {
					font.WriteByte ((byte)(v >> 8));
					font.WriteByte ((byte)v);
				}
			}
			// Offset table: version 1.0 as two 16-bit halves, one table, then searchRange 16,
			// entrySelector 0 and rangeShift 0.
			U16 (1, 0, 1, 16, 0, 0);
			font.Write (Encoding.ASCII.GetBytes ("name"));
			// Directory entry: a zero checksum, offset 28 (the 12-byte header plus one 16-byte
			// entry), and a length of 6 header bytes, 12 per record and 2 per UTF-16 character.
			U16 (0, 0, 0, 28, 0, 6 + 12 * names.Length + names.Sum (n => n.Text.Length * 2));
			// name table header: format 0, the record count, and the offset of the string storage
			// that follows the records.
			U16 (0, names.Length, 6 + 12 * names.Length);
			int offset = 0;
			foreach (var n in names) {
				// Each record gives Windows platform 3, Unicode BMP encoding 1, language 0x409,
				// the name ID, the byte length and the offset into storage.
				U16 (3, 1, 0x409, n.Id, n.Text.Length * 2, offset);
				offset += n.Text.Length * 2;
			}
			foreach (var n in names)
				font.Write (Encoding.BigEndianUnicode.GetBytes (n.Text));
			return font.ToArray ();
		}
	}
}

using System;
using System.Buffers.Binary;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MonoTouch.Design.Proxies;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class WatchKitTests
	{
		static VisualObject [] Render (ServerProcess server, string session)
		{
			var document = XDocument.Load (Path.Combine (AppContext.BaseDirectory, "Documents", "Watch.storyboard")).Root;
			var xml = "<render xamarin-freeze-misplacements=\"false\"><full>" + document + "</full></render>";
			var models = server.Send<object []> (RequestVerb.POST, "/1/session/" + session + "/xml", xml).Payload;
			return ((ModelObject)models.Single ()).WalkChildren ().OfType<VisualObject> ().ToArray ();
		}

		[Fact]
		public void RendersAWatchInterfaceWithItsItemsAndPlaceholders ()
		{
			using (var server = new ServerProcess ()) {
				var models = Render (server, server.CreateSession ());
				var controller = Assert.IsType<ProxiedWKInterfaceController> (models [1]);
				Assert.Equal (new RectangleF (0, 0, 136, 170), controller.Frame);
				// The items in document order, stacked top to bottom below the watch's status bar.
				var label = models [2];
				var image = Assert.IsType<ProxiedWKInterfaceImage> (models [3]);
				var group = Assert.IsType<ProxiedWKInterfaceGroup> (models [4]);
				var button = models [5];
				Assert.Equal (new [] { "Lbl-1a-2bc", "Img-1a-2bc", "Grp-1a-2bc", "Btn-1a-2bc" }, models.Skip (2).Select (m => m.Id));
				Assert.Equal (19, label.Frame.Y);
				Assert.InRange (label.Frame.Width, 1, 135);
				Assert.Equal (new RectangleF (0, label.Frame.Bottom + 4, 136, 40), image.Frame);
				Assert.Equal (new RectangleF (0, image.Frame.Bottom + 4, 136, 30), group.Frame);
				Assert.Equal (group.Frame.Bottom + 4, button.Frame.Y);
				Assert.Empty (group.Subviews);
				// The missing image is drawn as the placeholder picture.
				var placeholder = new Png (image.RenderedImage);
				Assert.Contains (Enumerable.Range (0, placeholder.Width * placeholder.Height), i => (placeholder [i % placeholder.Width, i / placeholder.Width] & 0xFF) != 0);
				// Every model carries a PNG of its frame at scale 2 and no error: the missing image and the
				// empty group are drawn as placeholders.
				foreach (var model in models.Skip (1)) {
					Assert.Null (model.Error);
					var png = model.RenderedImage;
					Assert.Equal ("PNG", System.Text.Encoding.ASCII.GetString (png, 1, 3));
					Assert.Equal (model.Frame.Width * 2, BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (16)));
					Assert.Equal (model.Frame.Height * 2, BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (20)));
				}
			}
		}

		[Fact]
		public void UsesAPostedImageInsteadOfThePlaceholder ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var png = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
				var resource = new ImageResource { Type = ImageResource.ResourceType.Bitmap, ResourceName = "photo.png", Content = png, Size = new SizeF (50, 30) };
				server.Send<FontLibrary.FontInfo []> (RequestVerb.POST, "/1/session/" + session + "/resources", new [] { resource });
				var image = Assert.IsType<ProxiedWKInterfaceImage> (Render (server, session) [3]);
				// The item takes the posted image's size, as the watch sizes an image item to its image.
				Assert.Equal (new SizeF (50, 30), image.Frame.Size);
				Assert.Null (image.Error);
			}
		}
	}
}

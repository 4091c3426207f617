/*
 * Checks optimised reloads and batched loads of a storyboard on a separate server process. An
 * optimised reload needs an earlier full load in the same session and returns the changed scenes
 * in the order they were sent. A batch of elements loads with a whole document given as context.
 * The Reporter label from this assembly reports, as its error, the width and text it was created
 * with, which shows what each reload applied.
 */
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class ReloadTests
	{
		static void AssertPartialReloadFailed (ServerProcess server, string session, string render)
		{
			// Sent raw rather than through the helper that asserts a typed reply, because a failed
			// reload answers with status 500 and an exception.
			var response = server.Send (new CommandRequest<string> { Verb = RequestVerb.POST, Path = "/1/session/" + session + "/xml", Payload = render });
			Assert.Equal (500, response.Status);
			Assert.Contains ("PartialReloadFailedException", response.Exception.ToString ());
		}

		[Fact]
		public void OptimisedReloadReturnsTheChangedScenesInTheOrderSent ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var document = XDocument.Parse (RenderTests.Document ("Main.storyboard")).Root;
				var navScene = document.Descendants ("scene").First ();
				var mainScene = document.Descendants ("scene").Last ();
				// Nothing to reload into before a full load.
				AssertPartialReloadFailed (server, session, RenderTests.Render ("optimised", mainScene.ToString ()));

				RenderTests.PostThisAssembly (server, session);
				var label = mainScene.Descendants ("label").First ();
				label.SetAttributeValue ("customClass", "Reporter");
				// The full load gives the baseline "Hello" label, 120 wide, that the later reload
				// must change.
				var full = (Storyboard)RenderTests.Load (server, session, RenderTests.Render ("full", document.ToString ())).Single ();
				Assert.Equal ("120 Hello", RenderTests.Find<ProxiedView> (full, "label").Error.Message);
				label.SetAttributeValue ("text", "Goodbye");
				label.Element ("rect").SetAttributeValue ("width", "150");
				// The navigation controller loads after its root, but the scenes come back in the order sent.
				var scenes = RenderTests.Load (server, session, RenderTests.Render ("optimised", mainScene.ToString () + navScene)).Cast<Scene> ().ToArray ();
				Assert.Equal (new [] { "mainScene", "navScene" }, scenes.Select (s => s.Id));
				var after = RenderTests.Find<ProxiedView> (scenes [0], "label");
				Assert.Equal ("150 Goodbye", after.Error.Message);
				// The new width 150 reaches both the frame and the rendering, which is 300 × 42
				// pixels at scale 2.
				Assert.Equal (new RectangleF (16, 80, 150, 21), after.Frame);
				Assert.Equal (new Size (300, 42), RenderTests.PngSize (after.RenderedImage));

				// An element the reload does not recognise also fails, even after a successful
				// reload in the same session.
				AssertPartialReloadFailed (server, session, RenderTests.Render ("optimised", "<unknown/>"));
			}
		}

		[Fact]
		public void BatchedElementsLoadAgainstTheDocumentContext ()
		{
			using (var server = new ServerProcess ()) {
				var document = XDocument.Parse (RenderTests.Document ("Main.storyboard")).Root;
				// A scene and the single button from one document are concatenated into the batch,
				// and the whole document goes alongside as context.
				var batch = document.Descendants ("scene").Last ().ToString () + document.Descendants ("button").Single ();
				var models = RenderTests.Load (server, server.CreateSession (), "<render><batch>" + batch + "</batch><documentContext>" + document + "</documentContext></render>");

				// Models come back in batch order, one per element.
				Assert.Equal (new [] { "mainScene", "button" }, models.Cast<ModelObject> ().Select (m => m.Id));
				// The context's navigation controller gives the scene its navigation bar.
				Assert.Equal (new RectangleF (0, 20, 375, 44), ((Scene)models [0]).ViewController.NavigationItem.Frame);
				var button = Assert.IsType<ProxiedButton> (models [1]);
				Assert.Equal (new RectangleF (16, 120, 100, 30), button.Frame);
				// The centre pixel of the button's 200 × 60 rendering is opaque blue.
				Assert.Equal (0x0000FFFFu, RenderTests.Pixel (button.RenderedImage, 100, 30));
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Foundation;
using MonoTouch.Design.Server.Commands;
using UIKit;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class RenderTests
	{
		// Custom classes of the "app": the tests post this assembly to the session, as the IDE posts the project's.

		[Register ("ViewController"), DesignTimeVisible (true)]
		public class ViewController : UIViewController
		{
			public ViewController (IntPtr handle) : base (handle)
			{
			}

			[Export ("titleLabel")]
			public UILabel TitleLabel { get; set; }

			// Awakened after the outlets are attached: only a set outlet makes the label yellow.
			public override void AwakeFromNib ()
			{
				TitleLabel.BackgroundColor = UIColor.FromRGB (255, 255, 0);
			}
		}

		[Register ("BrokenView"), DesignTimeVisible (true)]
		public class BrokenView : UIView
		{
			public BrokenView (IntPtr handle) : base (handle)
			{
				throw new InvalidOperationException ("cannot be created");
			}
		}

		// Tells, as its error, the width and the text the document gave it.
		[Register ("Reporter"), DesignTimeVisible (true)]
		public class Reporter : UILabel
		{
			public Reporter (IntPtr handle) : base (handle)
			{
			}

			public override void AwakeFromNib ()
			{
				throw new Exception (Frame.Width + " " + Text);
			}
		}

		internal static string Document (string name)
		{
			var text = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Documents", name));
			return text.Substring (text.IndexOf ("<document", StringComparison.Ordinal));
		}

		internal static string Render (string kind, string content, bool freeze = false)
		{
			return "<render xamarin-freeze-misplacements=\"" + (freeze ? "True" : "False") + "\"><" + kind + ">" + content + "</" + kind + "></render>";
		}

		internal static object [] Load (ServerProcess server, string session, string render, Dictionary<string, string> parameters = null)
		{
			return server.Send<object []> (RequestVerb.POST, "/1/session/" + session + "/xml", render, parameters).Payload;
		}

		internal static void PostThisAssembly (ServerProcess server, string session)
		{
			var assembly = typeof (RenderTests).Assembly;
			var resource = new AssemblyResource { Name = assembly.FullName, Content = File.ReadAllBytes (assembly.Location) };
			server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.POST, "/1/session/" + session + "/assembly", new [] { resource });
		}

		internal static T Find<T> (ModelObject root, string id) where T : ModelObject
		{
			return (T)root.WalkChildren ().Single (m => m.Id == id);
		}

		internal static Size PngSize (byte [] png)
		{
			var image = new Png (png);
			return new Size (image.Width, image.Height);
		}

		internal static uint Pixel (byte [] png, int x, int y)
		{
			return new Png (png) [x, y];
		}

		const uint Red = 0xFF0000FF, Blue = 0x0000FFFF, White = 0xFFFFFFFF, Yellow = 0xFFFF00FF;

		[Fact]
		public void FullLoadOfAStoryboardReturnsItsRenderedModel ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				PostThisAssembly (server, session);
				var text = Document ("Main.storyboard");
				var storyboard = (Storyboard)Load (server, session, Render ("full", text)).Single ();

				Assert.Equal (new [] { "navScene", "mainScene" }, storyboard.Scenes.Select (s => s.Id));
				var main = (ProxiedViewController)storyboard.Scenes [1].ViewController;
				Assert.Equal (new RectangleF (0, 0, 375, 667), main.Frame);
				// Under the navigation controller's bar.
				Assert.Equal (new RectangleF (0, 20, 375, 44), main.NavigationItem.Frame);
				// Its bar button item is measured at the bar's right end.
				var edit = Assert.IsType<ProxiedBarButtonItem> (main.NavigationItem.Subviews.Single ());
				Assert.True (edit.Frame.X > 187 && edit.Frame.Right <= 375 && edit.Frame.Height == 44, edit.Frame.ToString ());

				// Every view outside the static table's sections has the frame of the document, and a PNG of that size at scale 2.
				foreach (var rect in XDocument.Parse (text).Descendants ("rect").Where (r => (string)r.Attribute ("key") == "frame" && !r.Ancestors ("sections").Any ())) {
					Func<string, float> value = name => float.Parse ((string)rect.Attribute (name), CultureInfo.InvariantCulture);
					var view = Find<ProxiedView> (storyboard, (string)rect.Parent.Attribute ("id"));
					Assert.Equal (new RectangleF (value ("x"), value ("y"), value ("width"), value ("height")), view.Frame);
				}
				foreach (var view in main.View.WalkChildren ().OfType<ProxiedView> ().Prepend (main.View))
					Assert.Equal (Size.Round (new SizeF (view.ContentSize.Width * 2, view.ContentSize.Height * 2)), PngSize (view.RenderedImage));

				// The outlet is on the model and on the native controller, which made the label yellow in the renderings.
				var outlet = main.Outlets.Single ();
				Assert.Equal (("titleLabel", "label"), (outlet.Property, outlet.Destination));
				Assert.Null (main.Error);
				var label = Find<ProxiedView> (main, "label");
				Assert.Equal (Yellow, Pixel (label.RenderedImage, 120, 21));
				Assert.Equal (Yellow, Pixel (main.View.RenderedImage, 2 * 20, 2 * 85));
				Assert.Equal (White, Pixel (main.View.RenderedImage, 2 * 300, 2 * 150));
				Assert.Equal (Blue, Pixel (Find<ProxiedView> (main, "button").RenderedImage, 10, 10));

				// The two required heights of the label exclude each other.
				var conflicting = main.View.Constraints.Where (c => c.IsConflicting).Select (c => c.Id);
				Assert.Equal (new [] { "cHeight", "cHeightConflict" }, conflicting);
			}
		}

		[Fact]
		public void FullLoadOfAXibDrawsTheViewsToHideTransparent ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var hide = new Dictionary<string, string> { ["viewstohide"] = "shade" };
				var xib = (Xib)Load (server, session, Render ("full", Document ("Views.xib")), hide).Single ();

				// Without simulated metrics the top-level view keeps its own size, not the screen's.
				var top = xib.Objects.OfType<ProxiedView> ().Single ();
				Assert.Equal (new RectangleF (0, 0, 200, 100), top.Frame);
				Assert.Equal (new Size (400, 200), PngSize (top.RenderedImage));
				var box = Find<ProxiedView> (xib, "box");
				Assert.Equal (new RectangleF (10, 10, 50, 30), box.Frame);
				Assert.Equal (Red, Pixel (box.RenderedImage, 50, 30));
				Assert.Equal (Red, Pixel (top.RenderedImage, 2 * 20, 2 * 20));
				Assert.Equal (Blue, Pixel (top.RenderedImage, 2 * 150, 2 * 20));
				Assert.Equal (Blue, Pixel (top.RenderedImage, 2 * 80, 2 * 20));
				Assert.Equal (0u, Pixel (Find<ProxiedView> (xib, "shade").RenderedImage, 50, 30) & 0xFF);
			}
		}

		[Fact]
		public void ScreenSizeFollowsTheSimulatedMetrics ()
		{
			using (var server = new ServerProcess ()) {
				var storyboard = (Storyboard)Load (server, server.CreateSession (), Render ("full", Document ("Metrics.storyboard"))).Single ();
				// A freeform size wins over the document's frame; a retina 4 screen in landscape is 568 × 320.
				Assert.Equal (new RectangleF (0, 0, 300, 400), Find<ProxiedViewController> (storyboard, "free").Frame);
				Assert.Equal (new RectangleF (0, 0, 300, 400), Find<ProxiedView> (storyboard, "freeRoot").Frame);
				Assert.Equal (new RectangleF (0, 0, 568, 320), Find<ProxiedViewController> (storyboard, "wide").Frame);
				Assert.Equal (new RectangleF (0, 0, 568, 320), Find<Scene> (storyboard, "wideScene").Frame);
			}
		}

		[Fact]
		public void FrozenMisplacementsRecomputeTheFramesOfViewsNotMarkedMisplaced ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				PostThisAssembly (server, session);
				// Each root view reports the width the document gave it when it was created.
				foreach (var freeze in new [] { false, true }) {
					var storyboard = (Storyboard)Load (server, session, Render ("full", Document ("Metrics.storyboard"), freeze)).Single ();
					Assert.Equal (freeze ? "568 " : "320 ", Find<ProxiedView> (storyboard, "wideRoot").Error.Message);
					Assert.Equal ("375 ", Find<ProxiedView> (storyboard, "freeRoot").Error.Message);
					Assert.Equal (new RectangleF (0, 0, 568, 320), Find<ProxiedView> (storyboard, "wideRoot").Frame);
				}
			}
		}

		[Fact]
		public void FaultyContentGivesErrorsWhileTheRestRenders ()
		{
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var response = server.Send (new CommandRequest<string> { Verb = RequestVerb.POST, Path = "/1/session/" + session + "/xml", Payload = "<render><full>" });
				Assert.Equal ((400, "Bad request"), (response.Status, response.Exception.Message));

				PostThisAssembly (server, session);
				var xib = (Xib)Load (server, session, Render ("full", Document ("Views.xib"))).Single ();
				// A view that cannot be created is an error placeholder, not the view of the document.
				var broken = Find<ProxiedView> (xib, "broken");
				Assert.Contains ("cannot be created", broken.Error.ToString ());
				Assert.Equal (0xFAD1D1FFu, Pixel (broken.RenderedImage, 50, 40));
				// A custom class that is no view is reported and the element's own kind is made.
				var wrong = Find<ProxiedView> (xib, "wrong");
				Assert.Equal ("Custom class of type 'MonoTouch.Design.Server.Tests.RenderTests+ViewController' is not a subclass of 'UIKit.UIView'", wrong.Error.Message);
				Assert.Equal (0x00FF00FFu, Pixel (wrong.RenderedImage, 50, 40));
				Assert.Null (Find<ProxiedView> (xib, "box").Error);
				Assert.Equal (Red, Pixel (xib.Objects.OfType<ProxiedView> ().Single ().RenderedImage, 2 * 20, 2 * 20));
			}
		}
	}
}

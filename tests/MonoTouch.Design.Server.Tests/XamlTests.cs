using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using MonoTouch.Design.Server.Commands;
using MonoTouch.Design.XamlViewer;
using Xamarin.Forms;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class XamlTests
	{
		const uint Blue = 0x0000ffff, Red = 0xff0000ff, Yellow = 0xffff00ff, White = 0xffffffff;

		static RenderData Render (ServerProcess server, string session, string xaml, int scale, params SizeF [] sizes)
		{
			var info = new XamlRenderInfo { Xaml = xaml, Sizes = sizes, ContentScale = scale };
			return server.Send<RenderData> (RequestVerb.POST, "/1/session/" + session + "/xaml", info).Payload;
		}

		[Fact]
		public void RendersPagesAtEachSizeAsFormsLaysThemOut ()
		{
			var grid = (string)typeof (XamarinFormsPreviewer.iOS.AppDelegate).GetField ("xaml", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null);
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var data = Render (server, session, grid, 2, new SizeF (640, 960), new SizeF (1000, 600));
				Assert.Null (data.Exception);
				Assert.Equal (2, data.Renderings.Length);
				for (int i = 0; i < 2; i++) {
					var png = new Png (data.Renderings [i]);
					Assert.Equal (i == 0 ? 640 : 1000, png.Width);
					Assert.Equal (i == 0 ? 960 : 600, png.Height);
					// Padding 20 on top (iOS), the autosized label in the top-left cell.
					Assert.Equal (White, png [4, 36]);
					Assert.Equal (Blue, png [4, 44]);
					// The fixed 100×100 cell (points at scale 2) is red, 6 points of the grid's spacing
					// from the yellow label spanning two columns and the blue one spanning two rows.
					int w = png.Width, h = png.Height;
					Assert.Equal (Red, png [w - 199, h - 199]);
					Assert.Equal (Red, png [w - 1, h - 1]);
					Assert.Equal (White, png [w - 201, h - 1]);
					Assert.Equal (White, png [w - 1, h - 201]);
					Assert.Equal (Yellow, png [w - 213, h - 1]);
					Assert.Equal (Blue, png [w - 1, h - 213]);
				}

				// A view as the root is shown on a page; laid out at 3 pixels per point.
				var stack = "<StackLayout xmlns='http://xamarin.com/schemas/2014/forms' Spacing='0'><BoxView Color='Lime' HeightRequest='30'/><BoxView Color='Navy' HeightRequest='50'/></StackLayout>";
				data = Render (server, session, stack, 3, new SizeF (300, 600), new SizeF (600, 300));
				foreach (var bytes in data.Renderings) {
					var png = new Png (bytes);
					Assert.Equal (0x00ff00ffu, png [png.Width - 1, 89]);
					Assert.Equal (0x000080ffu, png [png.Width - 1, 90]);
					Assert.Equal (0x000080ffu, png [0, 239]);
					Assert.Equal (White, png [0, 240]);
				}
			}
		}

		[Fact]
		public void AnswersXamlThatDoesNotLoadWithItsError ()
		{
			const string forms = " xmlns='http://xamarin.com/schemas/2014/forms'";
			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var cases = new [] {
					("<ContentPage" + forms + ">", "System.Xml.XmlException", "Unexpected end of file"),
					("<Nothing" + forms + "/>", "Xamarin.Forms.Xaml.XamlParseException", "Type Nothing not found"),
					("<ContentPage" + forms + "><Label Nothing='1'/></ContentPage>", "Xamarin.Forms.Xaml.XamlParseException", "Cannot assign property \"Nothing\""),
					("<ResourceDictionary" + forms + "/>", "System.NotSupportedException", "A ResourceDictionary is neither a page nor a view."),
				};
				foreach (var (xaml, type, message) in cases) {
					var data = Render (server, session, xaml, 2, new SizeF (20, 20));
					Assert.Null (data.Renderings);
					Assert.False (data.XamarinFormsTooOld);
					Assert.Equal (type, data.Exception.ExceptionType);
					Assert.Contains (message, data.Exception.Message);
				}
				Assert.NotNull (Render (server, session, "<ContentPage" + forms + "/>", 2, new SizeF (20, 20)).Renderings);
			}
		}

		// Forms registers the [Dependency] types of the assemblies loaded since its last rendering only
		// when POST …/assembly has refreshed its registrar: the posted view is visible only if it finds
		// its assembly's Palette through the DependencyService.
		[Fact]
		public void RendersACustomViewOfAPostedAssembly ()
		{
			var assembly = new PersistedAssemblyBuilder (new AssemblyName ("FormsControls"), typeof (object).Assembly);
			var module = assembly.DefineDynamicModule ("FormsControls");
			var palette = module.DefineType ("Controls.Palette", TypeAttributes.Public);
			palette.DefineDefaultConstructor (MethodAttributes.Public);
			assembly.SetCustomAttribute (new CustomAttributeBuilder (typeof (DependencyAttribute).GetConstructors () [0], new object [] { palette }));
			assembly.SetCustomAttribute (new CustomAttributeBuilder (typeof (XmlnsDefinitionAttribute).GetConstructors () [0], new object [] { "urn:controls", "Controls" }));
			var swatch = module.DefineType ("Controls.Swatch", TypeAttributes.Public, typeof (BoxView));
			var il = swatch.DefineConstructor (MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator ();
			il.Emit (OpCodes.Ldarg_0);
			il.Emit (OpCodes.Call, typeof (BoxView).GetConstructor (Type.EmptyTypes));
			il.Emit (OpCodes.Ldarg_0);
			il.Emit (OpCodes.Ldc_I4_0);
			il.Emit (OpCodes.Call, typeof (DependencyService).GetMethod ("Get").MakeGenericMethod (palette));
			il.Emit (OpCodes.Ldnull);
			il.Emit (OpCodes.Cgt_Un);
			il.Emit (OpCodes.Call, typeof (VisualElement).GetProperty ("IsVisible").SetMethod);
			il.Emit (OpCodes.Ret);
			palette.CreateType ();
			swatch.CreateType ();
			var bytes = new MemoryStream ();
			assembly.Save (bytes);

			using (var server = new ServerProcess ()) {
				var session = server.CreateSession ();
				var page = "<ContentPage xmlns='http://xamarin.com/schemas/2014/forms' xmlns:c='urn:controls'><c:Swatch Color='Green'/></ContentPage>";
				Assert.Equal ("Xamarin.Forms.Xaml.XamlParseException", Render (server, session, page, 1, new SizeF (20, 20)).Exception.ExceptionType);
				var resource = new AssemblyResource { Name = "FormsControls", Content = bytes.ToArray () };
				server.Send<SerializableDictionary<CustomClassInfo>> (RequestVerb.POST, "/1/session/" + session + "/assembly", new [] { resource });
				var data = Render (server, session, page, 1, new SizeF (20, 20));
				Assert.Null (data.Exception);
				Assert.Equal (0x008000ffu, new Png (data.Renderings [0]) [10, 10]);
			}
		}
	}
}

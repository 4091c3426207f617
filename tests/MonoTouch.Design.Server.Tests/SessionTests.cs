using System;
using System.Collections.Generic;
using System.Linq;
using MonoTouch.Design.Server.Commands;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	public class SessionTests
	{
		[Theory]
		[InlineData (false)]
		[InlineData (true)]
		public void CreatesSessionsFromTheStandInDeviceAndXcode (bool http)
		{
			using (var server = new ServerProcess (http)) {
				var first = server.Send<DesignSession> (RequestVerb.GET, "/1/session").Payload;
				var second = server.Send<DesignSession> (RequestVerb.GET, "/1/session").Payload;
				Assert.NotEqual (first.Id, second.Id);
				Assert.Equal (new Version (10, 3), first.IosVersion);
				Assert.Equal (new Version (8, 3, 3), first.XcodeVersion);
				// The Xcode 9 folder of the data pack is left out for the stand-in's Xcode 8.3.3.
				Assert.Equal (new [] { "IBLayoutSpacing.strings", "IBSimulatedScreenSizes.plist" }, first.DataPack.Select (e => e.Filename).OrderBy (n => n));
				Assert.NotEmpty (first.FontLibrary.SystemFonts);
				Assert.Equal ("English (United States)", first.LocaleRegistry ["en_US"]);
				Assert.Equal (first.LocaleRegistry.Keys.OrderBy (k => k), first.LocaleRegistry.Keys);
				Assert.Equal (UIColorConverter.ColorToString (UIKit.UIColor.White, true), first.DefaultPredefinedColors.Single (c => c.DisplayName == "White Color").Color);

				var response = server.Send (new CommandRequest { Verb = RequestVerb.GET, Path = "/1/nothing" });
				Assert.Equal (404, response.Status);
				Assert.Equal ("Couldn't GET /1/nothing", response.Exception.Message);

				// A request that carries a type no command takes is refused before it is handled.
				var foreign = server.Send (new CommandRequest<Version> { Verb = RequestVerb.GET, Path = "/1/session", Payload = new Version (1, 0) });
				Assert.Equal (400, foreign.Status);
				Assert.Contains ("A request cannot carry MonoTouch.Design.Server.Commands.CommandRequest`1[System.Version]", foreign.Exception.Message);
			}
		}

		[Fact]
		public void AnswersAFailingHandlerWith500 ()
		{
			using (var server = new ServerProcess ()) {
				var id = server.CreateSession ();
				var response = server.Send (new CommandRequest<string> { Verb = RequestVerb.POST, Path = "/1/session/" + id + "/xml", Payload = "<unknown/>" });
				Assert.Equal (500, response.Status);
				Assert.Contains ("NotSupportedException", response.Exception.ToString ());
			}
		}

		[Fact]
		public void LogsTheErrorWithoutAPortAndAppliesViewAs ()
		{
			var none = new Dictionary<string, string> { ["UNIX_PORT"] = null, ["HTTP_PORT"] = null };
			var error = Assert.Throws<TimeoutException> (() => new ServerProcess (environment: none).Dispose ());
			Assert.Contains ("You must specify either the `UNIX_PORT` or `HTTP_PORT` environment variable", error.Message);

			const string xib = "<document type=\"com.apple.InterfaceBuilder3.CocoaTouch.XIB\" version=\"3.0\" targetRuntime=\"iOS.CocoaTouch\"><objects>" +
				"<view contentMode=\"scaleToFill\" id=\"top\"><rect key=\"frame\" x=\"0.0\" y=\"0.0\" width=\"375\" height=\"667\"/><subviews>" +
				"<view contentMode=\"scaleToFill\" id=\"sub\"><rect key=\"frame\" x=\"0.0\" y=\"30\" width=\"100\" height=\"50\"/>" +
				"<inset key=\"insetFor6xAndEarlier\" minX=\"0.0\" minY=\"20\" maxX=\"0.0\" maxY=\"0.0\"/></view></subviews></view></objects></document>";
			foreach (var legacy in new [] { false, true }) {
				using (var server = new ServerProcess (environment: new Dictionary<string, string> { ["VIEW_AS"] = legacy ? "device32" : "" })) {
					var id = server.CreateSession ();
					var xml = "<render xamarin-freeze-misplacements=\"False\"><full>" + xib + "</full></render>";
					var doc = (Xib)server.Send<object []> (RequestVerb.POST, "/1/session/" + id + "/xml", xml).Payload [0];
					var view = ((ProxiedView)doc.Objects.Single ()).Subviews.Single ();
					Assert.Equal (legacy ? 50 : 30, view.Frame.Y);
				}
			}
		}
	}
}

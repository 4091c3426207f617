using System;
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
				Assert.NotEmpty (first.DataPack);
				Assert.NotEmpty (first.FontLibrary.SystemFonts);
				Assert.Contains ("en_US", first.LocaleRegistry.Keys);
				Assert.Equal (first.LocaleRegistry.Keys.OrderBy (k => k, StringComparer.Ordinal), first.LocaleRegistry.Keys);
				Assert.NotEmpty (first.DefaultPredefinedColors);
			}
		}

		[Fact]
		public void AnswersAnUnknownPathWith404 ()
		{
			using (var server = new ServerProcess ()) {
				var response = server.Send (new CommandRequest { Verb = RequestVerb.GET, Path = "/1/nothing" });
				Assert.Equal (404, response.Status);
				Assert.Equal ("Couldn't GET /1/nothing", response.Exception.Message);
			}
		}
	}
}

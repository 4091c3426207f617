using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// What the IDE learns about the server when it opens a session.
	/// </summary>
	[Serializable]
	public class DesignSession
	{
		public DesignSession (string id)
		{
			Id = id;
		}

		public string Id { get; private set; }
		public Version IosVersion { get; set; }
		public Version XcodeVersion { get; set; }
		public DataPackEntry [] DataPack { get; set; }
		public FontLibrary FontLibrary { get; set; }
		public SerializableDictionary<string> LocaleRegistry { get; set; }
		public PredefinedColor [] DefaultPredefinedColors { get; set; }
		public string [] LoadedAssemblies { get; set; }

		/// <summary>
		/// The version of the Xcode bundle at xcodeAppRoot: CFBundleShortVersionString of its
		/// Contents/version.plist. Throws when the file is missing or holds no such version.
		/// </summary>
		public static Version ReadXcodeVersion (string xcodeAppRoot)
		{
			var plist = XDocument.Load (Path.Combine (xcodeAppRoot, "Contents", "version.plist"));
			var key = plist.Descendants ("key").First (k => k.Value == "CFBundleShortVersionString");
			return Version.Parse (key.ElementsAfterSelf ().First ().Value);
		}
	}
}

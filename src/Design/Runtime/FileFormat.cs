using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// The format of an Interface Builder document. Documents of an older format are converted to
	/// the current one (document version 3.0) by Xcode's ibtool; current ones are taken as they are.
	/// </summary>
	public abstract class FileFormat
	{
		protected abstract string Extension { get; }

		protected virtual bool IsCurrent {
			get { return true; }
		}

		/// <summary>
		/// The format of a document, from its root: an Interface Builder 3 &lt;archive&gt;, or a
		/// &lt;document&gt; whose type says storyboard or XIB and whose version says how old it is.
		/// </summary>
		public static FileFormat GetFormat (XElement xml)
		{
			var type = (string) xml.Attribute ("type") ?? string.Empty;
			if (!type.StartsWith ("com.apple.InterfaceBuilder", StringComparison.Ordinal))
				throw new IPhoneDesignerException (HttpStatusCode.BadRequest, string.Format ("<{0} type=\"{1}\"> is not an Interface Builder document", xml.Name.LocalName, type));
			if (xml.Name.LocalName == "archive")
				return new ArchiveXibFileFormat ();
			if (!type.Contains ("Storyboard"))
				return new XibFileFormat ();
			Version version;
			if (Version.TryParse ((string) xml.Attribute ("version"), out version) && version.Major < 3)
				return new LegacyStoryboardFileFormat ();
			return new StoryboardFileFormat ();
		}

		/// <summary>
		/// The document in the current format: upgraded with `ibtool --upgrade IN --write OUT`
		/// when it is older, else unchanged.
		/// </summary>
		public virtual string TryConvert (string ibtoolPath, string xml)
		{
			if (IsCurrent)
				return xml;
			var input = Path.Combine (Path.GetTempPath (), Guid.NewGuid ().ToString ("N") + Extension);
			var output = Path.ChangeExtension (input, ".upgraded" + Extension);
			try {
				File.WriteAllText (input, xml);
				var info = new ProcessStartInfo (ibtoolPath) { UseShellExecute = false, RedirectStandardError = true };
				foreach (var arg in new [] { "--upgrade", input, "--write", output })
					info.ArgumentList.Add (arg);
				using (var ibtool = Process.Start (info)) {
					var errors = ibtool.StandardError.ReadToEnd ();
					ibtool.WaitForExit ();
					if (ibtool.ExitCode != 0 || !File.Exists (output))
						throw new IPhoneDesignerException (HttpStatusCode.InternalServerError, string.Format ("ibtool could not convert the {0} document (exit code {1}): {2}", GetType ().Name, ibtool.ExitCode, errors.Trim ()));
				}
				return File.ReadAllText (output);
			} finally {
				File.Delete (input);
				File.Delete (output);
			}
		}
	}

	public class XibFileFormat : FileFormat
	{
		protected override string Extension {
			get { return ".xib"; }
		}
	}

	public class StoryboardFileFormat : FileFormat
	{
		protected override string Extension {
			get { return ".storyboard"; }
		}
	}

	/// <summary>
	/// XIBs of Interface Builder 3 (Xcode 3 and 4): a keyed archive of objects.
	/// </summary>
	public class ArchiveXibFileFormat : XibFileFormat
	{
		protected override bool IsCurrent {
			get { return false; }
		}
	}

	/// <summary>
	/// Storyboards of document version 1.0 and 2.0.
	/// </summary>
	public class LegacyStoryboardFileFormat : StoryboardFileFormat
	{
		protected override bool IsCurrent {
			get { return false; }
		}
	}
}

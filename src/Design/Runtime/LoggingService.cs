using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MonoTouch.Design
{
	/// <summary>
	/// The server's log, written to stderr. Arguments the format does not use (e.g. an exception
	/// passed after "Could not load:") are appended to the message rather than dropped.
	/// </summary>
	public static class LoggingService
	{
		static readonly Regex placeholder = new Regex (@"(?<!\{)\{(\d+)");

		public static void LogError (string format, params object [] args)
		{
			Log ("ERROR", format, args);
		}

		public static void LogWarning (string format, params object [] args)
		{
			Log ("WARNING", format, args);
		}

		public static void LogInfo (string format, params object [] args)
		{
			Log ("INFO", format, args);
		}

		static void Log (string level, string format, object [] args)
		{
			args = args ?? new object [0];
			format = format ?? string.Empty;
			var used = placeholder.Matches (format).Select (m => int.Parse (m.Groups [1].Value)).ToList ();
			string text;
			try {
				text = args.Length > 0 ? string.Format (format, args) : format;
			} catch (FormatException) {
				text = format;
				used.Clear ();
			}
			var rest = args.Where ((a, i) => !used.Contains (i)).Select (a => Convert.ToString (a));
			Console.Error.WriteLine ("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, string.Join (" ", new [] { text }.Concat (rest)));
		}
	}
}

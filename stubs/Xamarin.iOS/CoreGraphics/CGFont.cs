// Stand-in for CoreGraphics' data providers and fonts (the iOS platform cannot run here): font names from the `name` table.
using System;
using System.Text;
using ObjCRuntime;

namespace CoreGraphics
{
	// Base of the CoreGraphics objects: a unique non-zero handle from the runtime's counter.
	public abstract class CGNativeObject : INativeObject, IDisposable
	{
		protected CGNativeObject ()
		{
			Handle = Runtime.NewHandle ();
		}

		public IntPtr Handle { get; private set; }

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
		}
	}

	public class CGDataProvider : CGNativeObject
	{
		internal readonly byte [] Bytes;

		public CGDataProvider (byte [] buffer, int offset, int count)
		{
			Bytes = new byte [count];
			Buffer.BlockCopy (buffer, offset, Bytes, 0, count);
		}
	}

	public class CGFont : CGNativeObject
	{
		CGFont (string family, string fullName, string postScriptName)
		{
			FamilyName = family;
			FullName = fullName;
			PostScriptName = postScriptName;
		}

		internal string FamilyName { get; }
		public string FullName { get; }
		public string PostScriptName { get; }

		// Reads the names of a TrueType/OpenType font (or of the first font of a collection); null when the bytes are not a font.
		public static CGFont CreateFromProvider (CGDataProvider provider)
		{
			var b = provider?.Bytes;
			try {
				int font = 0;
				if (b.Length >= 16 && Tag (b, 0) == "ttcf")
					font = (int) U32 (b, 12);
				var version = U32 (b, font);
				if (version != 0x00010000 && version != 0x74727565 && Tag (b, font) != "OTTO")
					return null;
				int tables = U16 (b, font + 4);
				for (int i = 0; i < tables; i++) {
					int rec = font + 12 + i * 16;
					if (Tag (b, rec) == "name")
						return FromNameTable (b, (int) U32 (b, rec + 8));
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is NullReferenceException) {
			}
			return null;
		}

		static CGFont FromNameTable (byte [] b, int table)
		{
			int count = U16 (b, table + 2), strings = table + U16 (b, table + 4);
			var names = new string [17];
			var ranks = new int [17];
			for (int i = 0; i < count; i++) {
				int rec = table + 6 + i * 12;
				int platform = U16 (b, rec), encoding = U16 (b, rec + 2), language = U16 (b, rec + 4), id = U16 (b, rec + 6);
				if (id >= names.Length)
					continue;
				// Windows English first, then any Unicode record, then Macintosh Roman.
				int rank = platform == 3 ? (language == 0x409 ? 4 : 3) : platform == 0 ? 2 : platform == 1 && encoding == 0 ? 1 : 0;
				if (rank <= ranks [id])
					continue;
				int length = U16 (b, rec + 8), offset = strings + U16 (b, rec + 10);
				names [id] = rank > 1 ? Encoding.BigEndianUnicode.GetString (b, offset, length) : Encoding.Latin1.GetString (b, offset, length);
				ranks [id] = rank;
			}
			var family = names [16] ?? names [1];
			if (string.IsNullOrEmpty (family) || string.IsNullOrEmpty (names [6]))
				return null;
			return new CGFont (family, names [4] ?? family, names [6]);
		}

		static string Tag (byte [] b, int at) => Encoding.ASCII.GetString (b, at, 4);
		static int U16 (byte [] b, int at) => (b [at] << 8) | b [at + 1];
		static uint U32 (byte [] b, int at) => ((uint) U16 (b, at) << 16) | (uint) U16 (b, at + 2);
	}
}

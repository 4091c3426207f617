// Stand-in's PNG codec for UIKit's images (the iOS platform cannot run here): writes RGBA, reads 8/16-bit non-interlaced images.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UIKit
{
	static class Png
	{
		static readonly byte [] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint [] CrcTable = new uint [256];

		static Png ()
		{
			for (uint n = 0; n < 256; n++) {
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				CrcTable [n] = c;
			}
		}

		// Encodes straight RGBA pixels (rows top to bottom) as a colour type 6 PNG.
		internal static byte [] Encode (int width, int height, byte [] rgba)
		{
			var output = new MemoryStream ();
			output.Write (Signature);
			var header = new byte [13];
			Put32 (header, 0, (uint) width);
			Put32 (header, 4, (uint) height);
			header [8] = 8;
			header [9] = 6;
			WriteChunk (output, "IHDR", header);
			var raw = new MemoryStream ();
			using (var z = new ZLibStream (raw, CompressionLevel.Optimal, true)) {
				for (int y = 0; y < height; y++) {
					z.WriteByte (0);
					z.Write (rgba, y * width * 4, width * 4);
				}
			}
			WriteChunk (output, "IDAT", raw.ToArray ());
			WriteChunk (output, "IEND", Array.Empty<byte> ());
			return output.ToArray ();
		}

		// The size from the IHDR chunk; false when the data is not a PNG.
		internal static bool TryReadSize (byte [] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 33 || !data.AsSpan (0, 8).SequenceEqual (Signature) || Encoding.ASCII.GetString (data, 12, 4) != "IHDR")
				return false;
			width = (int) Get32 (data, 16);
			height = (int) Get32 (data, 20);
			return width > 0 && height > 0;
		}

		// Straight RGBA pixels, or null when the data is not a PNG (or too big to hold); pixels of a form it does not read (interlaced, under 8 bits) stay transparent.
		internal static byte [] Decode (byte [] data, out int width, out int height)
		{
			if (!TryReadSize (data, out width, out height) || (long) width * height > 1 << 26)
				return null;
			var rgba = new byte [width * height * 4];
			int depth = data [24], type = data [25], interlace = data [28];
			int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (channels == 0 || (depth != 8 && depth != 16) || (type == 3 && depth != 8) || interlace != 0)
				return rgba;
			var idat = new MemoryStream ();
			byte [] palette = null, transparency = null;
			for (int at = 8; at + 12 <= data.Length;) {
				int length = (int) Get32 (data, at);
				if (length < 0 || at + 12 + length > data.Length)
					break;
				var tag = Encoding.ASCII.GetString (data, at + 4, 4);
				if (tag == "IDAT")
					idat.Write (data, at + 8, length);
				else if (tag == "PLTE")
					palette = data.AsSpan (at + 8, length).ToArray ();
				else if (tag == "tRNS")
					transparency = data.AsSpan (at + 8, length).ToArray ();
				else if (tag == "IEND")
					break;
				at += 12 + length;
			}
			int bpp = channels * depth / 8, stride = width * bpp;
			var rows = new byte [(stride + 1) * height];
			try {
				idat.Position = 0;
				using (var z = new ZLibStream (idat, CompressionMode.Decompress))
					z.ReadAtLeast (rows, rows.Length, false);
			} catch (InvalidDataException) {
				return rgba;
			}
			var previous = new byte [stride];
			var line = new byte [stride];
			for (int y = 0; y < height; y++) {
				int filter = rows [y * (stride + 1)];
				Array.Copy (rows, y * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++) {
					int left = i >= bpp ? line [i - bpp] : 0, up = previous [i], corner = i >= bpp ? previous [i - bpp] : 0;
					line [i] += (byte) (filter switch { 1 => left, 2 => up, 3 => (left + up) / 2, 4 => Paeth (left, up, corner), _ => 0 });
				}
				for (int x = 0; x < width; x++) {
					int o = (y * width + x) * 4, s = x * bpp, step = depth / 8;
					if (type == 3) {
						int index = line [s];
						for (int c = 0; c < 3; c++)
							rgba [o + c] = palette != null && index * 3 + c < palette.Length ? palette [index * 3 + c] : (byte) 0;
						rgba [o + 3] = transparency != null && index < transparency.Length ? transparency [index] : (byte) 255;
						continue;
					}
					// Only the first, high-order byte of a 16-bit sample is read, so 16-bit images
					// come out at 8 bits per channel, where UIKit keeps the 16-bit depth.
					byte Sample (int n) => line [s + n * step];
					bool gray = channels < 3;
					rgba [o] = Sample (0);
					rgba [o + 1] = gray ? Sample (0) : Sample (1);
					rgba [o + 2] = gray ? Sample (0) : Sample (2);
					// A tRNS chunk is applied only to palette images: grey and truecolour pixels
					// that match its colour key stay opaque, whereas UIKit decodes them as
					// transparent.
					rgba [o + 3] = channels == 2 ? Sample (1) : channels == 4 ? Sample (3) : (byte) 255;
				}
				(previous, line) = (line, previous);
			}
			return rgba;
		}

		static int Paeth (int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs (p - a), pb = Math.Abs (p - b), pc = Math.Abs (p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}

		static void WriteChunk (Stream output, string tag, byte [] body)
		{
			var chunk = new byte [body.Length + 12];
			Put32 (chunk, 0, (uint) body.Length);
			Encoding.ASCII.GetBytes (tag, 0, 4, chunk, 4);
			body.CopyTo (chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < body.Length + 8; i++)
				crc = CrcTable [(crc ^ chunk [i]) & 0xFF] ^ (crc >> 8);
			Put32 (chunk, body.Length + 8, crc ^ 0xFFFFFFFF);
			output.Write (chunk);
		}

		static uint Get32 (byte [] b, int at) => (uint) (b [at] << 24 | b [at + 1] << 16 | b [at + 2] << 8 | b [at + 3]);

		static void Put32 (byte [] b, int at, uint v)
		{
			b [at] = (byte) (v >> 24);
			b [at + 1] = (byte) (v >> 16);
			b [at + 2] = (byte) (v >> 8);
			b [at + 3] = (byte) v;
		}
	}
}

/*
 * Decodes a PNG byte array in one pass. It walks the chunks, collects the IDAT data, inflates it
 * with zlib, undoes each row's filter and widens RGB to RGBA, so the indexer can return any pixel
 * as one big-endian 0xRRGGBBAA number. All work happens in the constructor; the indexer and Big
 * only read.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace MonoTouch.Design.Server.Tests
{
	/// <summary>
	/// Decodes a PNG that the program sent (8-bit RGB or RGBA, not interlaced) to read its pixels.
	/// Shared by the tests that check renderings.
	/// </summary>
	public sealed class Png
	{
		readonly byte [] rgba;

		public int Width { get; }
		public int Height { get; }

		public Png (byte [] data)
		{
			// Checks the eight-byte signature first, since chunks start right after it.
			Assert.Equal ("\x89PNG\r\n\x1a\n", Encoding.Latin1.GetString (data, 0, 8));
			var idat = new MemoryStream ();
			int channels = 4;
			for (int at = 8; at < data.Length; ) {
				// Each chunk is length, type, data and a four-byte CRC, hence the step of length +
				// 12; the CRC is not checked.
				int length = (int)Big (data, at);
				var type = Encoding.ASCII.GetString (data, at + 4, 4);
				if (type == "IHDR") {
					Width = (int)Big (data, at + 8);
					Height = (int)Big (data, at + 12);
					// Bit depth must be 8 and the interlace method 0; colour type 6 is RGBA and 2
					// is RGB.
					Assert.Equal (8, data [at + 16]);
					Assert.Equal (0, data [at + 20]);
					channels = data [at + 17] == 6 ? 4 : data [at + 17] == 2 ? 3 : throw new NotSupportedException ("colour type " + data [at + 17]);
				} else if (type == "IDAT")
					idat.Write (data, at + 8, length);
				at += length + 12;
			}
			var raw = new MemoryStream ();
			idat.Position = 0;
			using (var z = new ZLibStream (idat, CompressionMode.Decompress))
				z.CopyTo (raw);
			var bytes = raw.ToArray ();
			int stride = Width * channels;
			var rows = new byte [Height * stride];
			for (int y = 0; y < Height; y++) {
				// Each decoded row is one filter byte followed by stride bytes, so row y begins at
				// y * (stride + 1).
				int filter = bytes [y * (stride + 1)];
				for (int i = 0; i < stride; i++) {
					int x = bytes [y * (stride + 1) + 1 + i];
					// a, b and c are the left, upper and upper-left bytes of the same channel, or
					// zero outside the image. The filters add them back modulo 256 through the
					// byte cast, and Paeth picks whichever is nearest to a + b - c, preferring a,
					// then b.
					int a = i >= channels ? rows [y * stride + i - channels] : 0;
					int b = y > 0 ? rows [(y - 1) * stride + i] : 0;
					int c = y > 0 && i >= channels ? rows [(y - 1) * stride + i - channels] : 0;
					int p = a + b - c, pa = Math.Abs (p - a), pb = Math.Abs (p - b), pc = Math.Abs (p - c);
					rows [y * stride + i] = (byte)(x + filter switch {
						0 => 0, 1 => a, 2 => b, 3 => (a + b) / 2,
						4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c,
						_ => throw new NotSupportedException ("filter " + filter),
					});
				}
			}
			rgba = new byte [Width * Height * 4];
			for (int i = 0; i < Width * Height; i++) {
				// RGB pixels get alpha 255, so both colour types read the same way through the
				// indexer.
				Array.Copy (rows, i * channels, rgba, i * 4, channels);
				if (channels == 3)
					rgba [i * 4 + 3] = 255;
			}
		}

		/// <summary>The pixel as 0xRRGGBBAA.</summary>
		public uint this [int x, int y] {
			get { return Big (rgba, (y * Width + x) * 4); }
		}

		static uint Big (byte [] data, int at)
		{
			return (uint)(data [at] << 24 | data [at + 1] << 16 | data [at + 2] << 8 | data [at + 3]);
		}
	}
}

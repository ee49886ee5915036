// Stand-in for the Unity engine (UnityEngine): the PNG encoder/decoder behind Texture2D.EncodeToPNG/LoadImage (8-bit, non-interlaced).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class Png
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static readonly uint[] CrcTable = BuildCrc();

		static uint[] BuildCrc()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
			return t;
		}
		static uint Crc(byte[] data, int start, int len)
		{
			uint c = 0xFFFFFFFFu;
			for (int i = start; i < start + len; i++) c = CrcTable[(c ^ data[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}
		static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
		static uint ReadBE(byte[] b, int i) => (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
			Array.Copy(data, 0, buf, 4, data.Length);
			WriteBE(s, (uint)data.Length);
			s.Write(buf, 0, buf.Length);
			WriteBE(s, Crc(buf, 0, buf.Length));
		}
		static byte B(float f) => (byte)Math.Clamp((int)MathF.Round(f * 255f), 0, 255);

		public static byte[] Encode(int w, int h, Color[] px)
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				var row = new byte[1 + w * 4];
				for (int y = h - 1; y >= 0; y--)
				{
					for (int x = 0; x < w; x++)
					{
						Color c = px[y * w + x];
						row[1 + x * 4] = B(c.r); row[2 + x * 4] = B(c.g); row[3 + x * 4] = B(c.b); row[4 + x * 4] = B(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			var ms = new MemoryStream();
			ms.Write(Signature, 0, 8);
			var ihdr = new MemoryStream();
			WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
			// Every texture is written as 8-bit RGBA (colour type 6) whatever its format, unlike
			// Unity, which writes RGB24 textures without an alpha channel.
			ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			Chunk(ms, "IHDR", ihdr.ToArray());
			Chunk(ms, "IDAT", raw.ToArray());
			Chunk(ms, "IEND", Array.Empty<byte>());
			return ms.ToArray();
		}

		public static bool Decode(byte[] data, out int w, out int h, out Color[] px)
		{
			w = h = 0; px = null;
			// Only PNG data is accepted here, so JPG bytes make this stub return false, unlike
			// Unity's LoadImage, which also decodes JPG.
			if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature)) return false;
			int depth = 0, type = 0, interlace = 0; byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int i = 8; i + 8 <= data.Length;)
			{
				int len = (int)ReadBE(data, i);
				string t = Encoding.ASCII.GetString(data, i + 4, 4);
				int d = i + 8;
				if (d + len > data.Length) return false;
				if (t == "IHDR") { w = (int)ReadBE(data, d); h = (int)ReadBE(data, d + 4); depth = data[d + 8]; type = data[d + 9]; interlace = data[d + 12]; }
				else if (t == "PLTE") palette = data.AsSpan(d, len).ToArray();
				else if (t == "tRNS") trns = data.AsSpan(d, len).ToArray();
				else if (t == "IDAT") idat.Write(data, d, len);
				else if (t == "IEND") break;
				i = d + len + 4;
			}
			int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (w <= 0 || h <= 0 || depth != 8 || channels == 0 || interlace != 0) return false;
			int stride = w * channels;
			var img = new byte[h * stride];
			idat.Position = 0;
			using (var z = new ZLibStream(idat, CompressionMode.Decompress))
			{
				var prev = new byte[stride]; var cur = new byte[stride];
				for (int y = 0; y < h; y++)
				{
					int f = z.ReadByte();
					if (f < 0) return false;
					z.ReadExactly(cur, 0, stride);
					for (int x = 0; x < stride; x++)
					{
						int a = x >= channels ? cur[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
						int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
						int add = f switch { 1 => a, 2 => b, 3 => (a + b) >> 1, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
						cur[x] = (byte)(cur[x] + add);
					}
					Array.Copy(cur, 0, img, y * stride, stride);
					(prev, cur) = (cur, prev);
				}
			}
			px = new Color[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int o = y * stride + x * channels;
					Color32 c = type switch
					{
						0 => new Color32(img[o], img[o], img[o], 255),
						2 => new Color32(img[o], img[o + 1], img[o + 2], 255),
						3 => new Color32(palette[img[o] * 3], palette[img[o] * 3 + 1], palette[img[o] * 3 + 2], trns != null && img[o] < trns.Length ? trns[img[o]] : (byte)255),
						4 => new Color32(img[o], img[o], img[o], img[o + 1]),
						_ => new Color32(img[o], img[o + 1], img[o + 2], img[o + 3]),
					};
					px[(h - 1 - y) * w + x] = c;
				}
			return true;
		}
	}
}

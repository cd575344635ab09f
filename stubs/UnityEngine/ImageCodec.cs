// Part of the Unity engine stand-in (not a Unity API): PNG encoding and decoding (8-bit, not
// interlaced) for Texture2D, and the size of a JPEG (its pixels read as grey: no JPEG decoder).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	internal static class ImageCodec
	{
		static readonly uint[] s_crc = BuildCrc();

		static uint[] BuildCrc()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		static uint Crc(byte[] type, byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in type) c = s_crc[(c ^ b) & 0xFF] ^ (c >> 8);
			foreach (byte b in data) c = s_crc[(c ^ b) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFFu;
		}

		static void WriteBE(Stream s, uint v)
		{
			s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
			WriteBE(s, (uint)data.Length);
			s.Write(t, 0, 4);
			s.Write(data, 0, data.Length);
			WriteBE(s, Crc(t, data));
		}

		// Unity textures start at the bottom row; PNG rows start at the top
		internal static byte[] EncodePng(int w, int h, Color32[] px)
		{
			MemoryStream raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream hdr = new MemoryStream();
			WriteBE(hdr, (uint)w); WriteBE(hdr, (uint)h);
			hdr.WriteByte(8); hdr.WriteByte(6); hdr.WriteByte(0); hdr.WriteByte(0); hdr.WriteByte(0);
			Chunk(png, "IHDR", hdr.ToArray());
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BE(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		internal static bool Decode(byte[] data, out int w, out int h, out Color32[] px)
		{
			w = h = 0; px = null;
			if (data == null || data.Length < 24) return false;
			if (data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
			{
				try { return DecodePng(data, out w, out h, out px); }
				catch (Exception) { return false; }
			}
			// A JPEG is only scanned for the first frame header the loop finds, to read its height
			// and width. Every pixel then comes out mid grey and opaque, unlike Unity's
			// Texture2D.LoadImage, which decodes the real pixels. A JPEG in which no such header
			// turns up falls through to false.
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF) { i++; continue; }
					byte m = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						px = new Color32[w * h];
						for (int k = 0; k < px.Length; k++) px[k] = new Color32(128, 128, 128, 255);
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		static bool DecodePng(byte[] d, out int w, out int h, out Color32[] px)
		{
			w = h = 0; px = null;
			int pos = 8, bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, trns = null;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= d.Length)
			{
				int len = BE(d, pos);
				string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
				int data = pos + 8;
				if (type == "IHDR")
				{
					w = BE(d, data); h = BE(d, data + 4);
					bitDepth = d[data + 8]; colorType = d[data + 9]; interlace = d[data + 12];
				}
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(d, data, palette, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(d, data, trns, 0, len); }
				else if (type == "IDAT") idat.Write(d, data, len);
				else if (type == "IEND") break;
				pos = data + len + 4;
			}
			if (bitDepth != 8 || interlace != 0) return false;
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0) return false;
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] r = raw.ToArray();
			int stride = w * channels;
			byte[] prev = new byte[stride], cur = new byte[stride];
			px = new Color32[w * h];
			int p = 0;
			for (int y = 0; y < h; y++)
			{
				int filter = r[p++];
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? cur[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int x = r[p++];
					switch (filter)
					{
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) / 2; break;
						case 4:
							int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
							x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break;
					}
					cur[i] = (byte)x;
				}
				int row = h - 1 - y;
				for (int xi = 0; xi < w; xi++)
				{
					int o = xi * channels;
					Color32 col;
					switch (colorType)
					{
						case 0: col = new Color32(cur[o], cur[o], cur[o], 255); break;
						case 2: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
						case 3:
							int idx = cur[o];
							col = palette != null && idx * 3 + 2 < palette.Length
								? new Color32(palette[idx * 3], palette[idx * 3 + 1], palette[idx * 3 + 2], trns != null && idx < trns.Length ? trns[idx] : (byte)255)
								: new Color32(0, 0, 0, 255);
							break;
						case 4: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
						default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
					}
					px[row * w + xi] = col;
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			return true;
		}
	}
}

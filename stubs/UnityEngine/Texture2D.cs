// Stand-in for Unity's engine: Texture2D with real pixel arrays, PNG encoding and decoding.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color32[] _pixels;
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; } = 1;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear = false)
		{
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Log2(Math.Max(1, Math.Max(width, height))) : 1;
			Alloc(width, height);
		}
		void Alloc(int w, int h) { _w = w; _h = h; _pixels = Enumerable.Repeat(new Color32(205, 205, 205, 205), w * h).ToArray(); }
		internal override Object Copy() { var t = (Texture2D)base.Copy(); t._pixels = (Color32[])_pixels.Clone(); return t; }
		public override int width { get => _w; set => throw new UnityException("Can't set width of a Texture2D"); }
		public override int height { get => _h; set => throw new UnityException("Can't set height of a Texture2D"); }
		bool Alpha => format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.ETC_RGB4;
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, _w - 1); y = Mathf.Clamp(y, 0, _h - 1); }
			else { x = ((x % _w) + _w) % _w; y = ((y % _h) + _h) % _h; }
			return y * _w + x;
		}
		Color32 Fit(Color32 c) { if (!Alpha) c.a = 255; return c; }
		public Color GetPixel(int x, int y) => _pixels[Index(x, y)];
		public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = Fit(color);
		/// <summary>
		/// miplevel is ignored. This stub keeps only one pixel level and returns it for every
		/// miplevel, where Unity returns the smaller pixel set of the requested mip level.
		/// </summary>
		public Color[] GetPixels(int miplevel = 0) => _pixels.Select(c => (Color)c).ToArray();
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
		{
			var r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = _pixels[(y + j) * _w + x + i];
			return r;
		}
		public void SetPixels(Color[] colors, int miplevel = 0) => SetPixels(0, 0, _w, _h, colors);
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
		{
			if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
			for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) _pixels[(y + j) * _w + x + i] = Fit(colors[j * blockWidth + i]);
		}
		/// <summary>
		/// Empty in this stub: nothing is uploaded and makeNoLongerReadable has no effect, so
		/// pixels stay readable. In Unity, that flag makes later pixel reads fail.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		public bool Resize(int width, int height) { Alloc(width, height); return true; }
		/// <summary>
		/// hasMipMap is ignored and mipmapCount keeps its old value, unlike Unity, where Resize
		/// sets up the mipmap chain from that flag.
		/// </summary>
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

		public byte[] EncodeToPNG()
		{
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var hdr = new byte[13];
			BE(hdr, 0, _w); BE(hdr, 4, _h); hdr[8] = 8; hdr[9] = 6;
			Chunk(ms, "IHDR", hdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = _h - 1; y >= 0; y--)
				{
					z.WriteByte(0);
					for (int x = 0; x < _w; x++) { var c = _pixels[y * _w + x]; z.Write(new[] { c.r, c.g, c.b, c.a }); }
				}
			Chunk(ms, "IDAT", raw.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			// Only PNG data is decoded here. JPG data, which Unity's LoadImage also accepts, fails
			// and leaves the 8x8 magenta texture with a false result.
			var img = Png.Decode(data);
			if (img == null)
			{
				Alloc(8, 8);
				for (int i = 0; i < 64; i++) _pixels[i] = new Color32(255, 0, 255, 255);
				return false;
			}
			format = Alpha || img.Value.alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			_w = img.Value.w; _h = img.Value.h;
			_pixels = img.Value.pixels;
			return true;
		}

		static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BE(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			BE(b, 8 + data.Length, (int)Crc32.Compute(b, 4, 4 + data.Length));
			s.Write(b);
		}
	}

	static class Crc32
	{
		static readonly uint[] _table = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; return c; }).ToArray();
		public static uint Compute(byte[] b, int at, int count)
		{
			uint c = 0xFFFFFFFF;
			for (int i = at; i < at + count; i++) c = _table[(c ^ b[i]) & 0xFF] ^ (c >> 8);
			return c ^ 0xFFFFFFFF;
		}
	}

	static class Png
	{
		static int BE(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

		public static (int w, int h, bool alpha, Color32[] pixels)? Decode(byte[] d)
		{
			if (d == null || d.Length < 33 || BE(d, 0) != -1991225785 || BE(d, 4) != 0x0D0A1A0A) return null;
			int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int at = 8; at + 8 <= d.Length;)
			{
				int len = BE(d, at);
				var kind = Encoding.ASCII.GetString(d, at + 4, 4);
				int p = at + 8;
				if (kind == "IHDR") { w = BE(d, p); h = BE(d, p + 4); depth = d[p + 8]; type = d[p + 9]; interlace = d[p + 12]; }
				else if (kind == "PLTE") palette = d.AsSpan(p, len).ToArray();
				else if (kind == "tRNS") trns = d.AsSpan(p, len).ToArray();
				else if (kind == "IDAT") idat.Write(d, p, len);
				else if (kind == "IEND") break;
				at = p + len + 4;
			}
			if (depth != 8 || interlace != 0 || w <= 0 || h <= 0) return null;
			int ch = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
			if (ch == 0) return null;
			idat.Position = 0;
			var raw = new MemoryStream();
			try { using var z = new ZLibStream(idat, CompressionMode.Decompress); z.CopyTo(raw); } catch (InvalidDataException) { return null; }
			var r = raw.ToArray();
			int stride = w * ch;
			if (r.Length < (stride + 1) * h) return null;
			var prev = new byte[stride];
			var px = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				int f = r[y * (stride + 1)];
				var line = r.AsSpan(y * (stride + 1) + 1, stride).ToArray();
				for (int i = 0; i < stride; i++)
				{
					int a = i >= ch ? line[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0;
					int add = f switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
					line[i] = (byte)(line[i] + add);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * ch;
					var c = type switch
					{
						0 => new Color32(line[o], line[o], line[o], 255),
						2 => new Color32(line[o], line[o + 1], line[o + 2], 255),
						3 => new Color32(palette[line[o] * 3], palette[line[o] * 3 + 1], palette[line[o] * 3 + 2], trns != null && line[o] < trns.Length ? trns[line[o]] : (byte)255),
						4 => new Color32(line[o], line[o], line[o], line[o + 1]),
						_ => new Color32(line[o], line[o + 1], line[o + 2], line[o + 3]),
					};
					px[(h - 1 - y) * w + x] = c;
				}
				prev = line;
			}
			return (w, h, type == 4 || type == 6 || trns != null, px);
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}
}

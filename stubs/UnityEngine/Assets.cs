// Stands in for Unity's asset types (Texture, Texture2D, RenderTexture, Sprite, Material, Mesh, AudioClip): blank placeholders that keep the values set on them; encoders give small valid images.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		[NonSerialized] internal int _width = 8;
		[NonSerialized] internal int _height = 8;

		public virtual int width { get { return _width; } set { _width = value; } }
		public virtual int height { get { return _height; } set { _height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		internal Texture2D()
		{
			format = TextureFormat.RGBA32;
		}

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
			format = TextureFormat.RGBA32;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			_width = width;
			_height = height;
			this.format = format;
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			return ImageCodec.BlankPng(_width, _height);
		}

		public byte[] EncodeToJPG()
		{
			return ImageCodec.BlankJpg();
		}

		public byte[] EncodeToJPG(int quality)
		{
			return ImageCodec.BlankJpg();
		}

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageCodec.ReadSize(data, out w, out h))
			{
				return false;
			}
			_width = w;
			_height = h;
			return true;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			this.depth = depth;
		}
	}

	public sealed class Sprite : Object
	{
		[NonSerialized] internal Texture2D _texture;
		[NonSerialized] internal Rect _rect = new Rect(0f, 0f, 8f, 8f);
		[NonSerialized] internal Vector2 _pivot = new Vector2(4f, 4f);
		[NonSerialized] internal float _pixelsPerUnit = 100f;

		internal Sprite()
		{
		}

		public Texture2D texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = new Texture2D((int)_rect.width, (int)_rect.height);
					_texture.name = name;
				}
				return _texture;
			}
		}

		public Rect rect { get { return _rect; } }
		public Rect textureRect { get { return _rect; } }
		public Vector2 pivot { get { return _pivot; } }
		public float pixelsPerUnit { get { return _pixelsPerUnit; } }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s._texture = texture;
			s._rect = rect;
			s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s._pixelsPerUnit = pixelsPerUnit;
			s._name = texture != null ? texture.name : "";
			return s;
		}

		internal static Sprite Blank(string inName)
		{
			Sprite s = new Sprite();
			s._name = inName;
			return s;
		}
	}

	public class Material : Object
	{
		[NonSerialized] private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		[NonSerialized] private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		[NonSerialized] private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		[NonSerialized] private Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

		public Material()
		{
		}

		public Material(Material source)
		{
			_name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
			_scales = new Dictionary<string, Vector2>(source._scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetTexture(string name, Texture value) { _textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return _textures.TryGetValue(name, out t) ? t : null; }
		public void SetTextureOffset(string name, Vector2 value) { _offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return _offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { _scales[name] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return _scales.TryGetValue(name, out v) ? v : Vector2.one; }

		internal override Object CloneAsset()
		{
			Material m = new Material(this);
			m._name = name + "(Clone)";
			return m;
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		public float length { get { return 0f; } }
	}

	internal static class ImageCodec
	{
		// An 8x8 grey baseline JPEG: one component, every block DC/AC zero, one-code Huffman tables.
		internal static byte[] BlankJpg()
		{
			List<byte> b = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0x00, 0x43, 0x00 };
			for (int i = 0; i < 64; i++)
			{
				b.Add(1);
			}
			b.AddRange(new byte[] { 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x08, 0x00, 0x08, 0x01, 0x01, 0x11, 0x00 });
			foreach (byte tableClass in new byte[] { 0x00, 0x10 })
			{
				b.AddRange(new byte[] { 0xFF, 0xC4, 0x00, 0x14, tableClass, 0x01 });
				b.AddRange(new byte[15]);
				b.Add(0x00);
			}
			b.AddRange(new byte[] { 0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, 0x3F, 0xFF, 0xD9 });
			return b.ToArray();
		}

		internal static byte[] BlankPng(int inWidth, int inHeight)
		{
			int w = Math.Max(1, Math.Min(inWidth, 4096));
			int h = Math.Max(1, Math.Min(inHeight, 4096));
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			WriteInt(ihdr, 0, w);
			WriteInt(ihdr, 4, h);
			ihdr[8] = 8;
			ihdr[9] = 6;
			WriteChunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		internal static bool ReadSize(byte[] data, out int outWidth, out int outHeight)
		{
			outWidth = 0;
			outHeight = 0;
			if (data == null || data.Length < 24)
			{
				return false;
			}
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				outWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				outHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						return false;
					}
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC2)
					{
						outHeight = (data[i + 5] << 8) | data[i + 6];
						outWidth = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		private static void WriteInt(byte[] inBuffer, int inOffset, int inValue)
		{
			inBuffer[inOffset] = (byte)(inValue >> 24);
			inBuffer[inOffset + 1] = (byte)(inValue >> 16);
			inBuffer[inOffset + 2] = (byte)(inValue >> 8);
			inBuffer[inOffset + 3] = (byte)inValue;
		}

		private static void WriteChunk(Stream inStream, string inType, byte[] inData)
		{
			byte[] header = new byte[8];
			WriteInt(header, 0, inData.Length);
			for (int i = 0; i < 4; i++)
			{
				header[4 + i] = (byte)inType[i];
			}
			inStream.Write(header, 0, 8);
			inStream.Write(inData, 0, inData.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8; i++)
			{
				crc = Crc(crc, header[i]);
			}
			foreach (byte v in inData)
			{
				crc = Crc(crc, v);
			}
			crc ^= 0xFFFFFFFF;
			byte[] tail = new byte[4];
			WriteInt(tail, 0, (int)crc);
			inStream.Write(tail, 0, 4);
		}

		private static uint Crc(uint inCrc, byte inByte)
		{
			inCrc ^= inByte;
			for (int k = 0; k < 8; k++)
			{
				inCrc = (inCrc & 1) != 0 ? 0xEDB88320 ^ (inCrc >> 1) : inCrc >> 1;
			}
			return inCrc;
		}
	}
}

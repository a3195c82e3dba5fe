// Stands in for Unity's asset types (Texture, Texture2D, RenderTexture, Sprite, Material, Mesh, AudioClip): blank placeholders that keep the values set on them; encoders give small valid images.
using System;
using System.Collections.Generic;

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
		internal Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Format and mip chain are ignored, where Unity creates the texture in the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			_width = width;
			_height = height;
		}

		/// <summary>
		/// Empty: no pixels are copied, unlike Unity, which reads them from the active render
		/// target into this texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public byte[] EncodeToJPG()
		{
			return ImageCodec.BlankJpg();
		}

		/// <summary>
		/// Only the size is read from a PNG or JPEG header and no pixels are decoded; other data
		/// gives false and leaves the size as it was.
		/// </summary>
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

		/// <summary>
		/// The depth buffer size is ignored.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
		}
	}

	public sealed class Sprite : Object
	{
		[NonSerialized] internal Texture2D _texture;
		[NonSerialized] internal Rect _rect = new Rect(0f, 0f, 8f, 8f);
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
		public void SetTextureScale(string name, Vector2 value) { _scales[name] = value; }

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

		/// <summary>
		/// Always 0, whatever clip it stands for, where Unity gives the clip's length in seconds.
		/// </summary>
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
	}
}

// Stands in for Unity's rendering components (Camera, Renderer and its kinds, MeshFilter, Canvas, CanvasGroup, ParticleSystem): nothing is drawn; values are kept, the camera maps screen to world.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				foreach (Component c in EngineCore.Live)
				{
					// Takes the first enabled camera on an active object in EngineCore.Live order
					// and ignores tags, where Unity returns the first enabled camera tagged
					// MainCamera.
					if (c is Camera && !c._destroyed && ((Camera)c)._enabled && c._gameObject.activeInHierarchy)
					{
						return (Camera)c;
					}
				}
				return null;
			}
		}

		private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			// Treats every camera as orthographic and unrotated, where Unity maps the point
			// through the camera's full transform and projection.
			return new Vector3(cam.x + (position.x - Screen.width / 2f) * k, cam.y + (position.y - Screen.height / 2f) * k, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3((position.x - cam.x) / k + Screen.width / 2f, (position.y - cam.y) / k + Screen.height / 2f, position.z - cam.z);
		}

		/// <summary>
		/// Draws nothing, so a targetTexture is left as it was, unlike Unity, which renders into
		/// it.
		/// </summary>
		public void Render()
		{
		}
	}

	public class Renderer : Component
	{
		private Material _sharedMaterial;
		[NonSerialized] private Material _instanceMaterial;

		public int sortingOrder { get; set; }

		public Material material
		{
			get
			{
				if (_instanceMaterial == null)
				{
					_instanceMaterial = _sharedMaterial != null ? (Material)_sharedMaterial.CloneAsset() : new Material();
				}
				return _instanceMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_instanceMaterial = value;
			}
		}

		public Material sharedMaterial
		{
			get { return _instanceMaterial ?? _sharedMaterial; }
			set
			{
				_sharedMaterial = value;
				_instanceMaterial = null;
			}
		}

		public Bounds bounds
		{
			get { return new Bounds(transform.position, BoundsSize()); }
		}

		internal virtual Vector3 BoundsSize()
		{
			// The size here is the world scale alone, not the size of the mesh as in Unity.
			return transform.lossyScale;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Vector3 BoundsSize()
		{
			if (sprite == null)
			{
				return Vector3.zero;
			}
			return Vector3.Scale(sprite.bounds.size, transform.lossyScale);
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class Canvas : Behaviour
	{
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		[NonSerialized] private Particle[] _particles = new Particle[0];
		[NonSerialized] private int _particleCount;
		internal int _maxParticles = 1000;
		internal MinMaxCurve _startSize = new MinMaxCurve(1f);
		internal float _shapeRadius = 1f;

		public MainModule main { get { return new MainModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, _particleCount);
			Array.Copy(_particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particleCount = Math.Min(Math.Max(0, size), Math.Min(particles.Length, _maxParticles));
			_particles = new Particle[_particleCount];
			Array.Copy(particles, _particles, _particleCount);
		}

		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem inSystem)
			{
				_system = inSystem;
			}

			public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
			public MinMaxCurve startSize { get { return _system._startSize; } set { _system._startSize = value; } }
			public float startSizeMultiplier { get { return _system._startSize.constant; } set { _system._startSize = new MinMaxCurve(value); } }
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem _system;

			internal ShapeModule(ParticleSystem inSystem)
			{
				_system = inSystem;
			}

			public float radius { get { return _system._shapeRadius; } set { _system._shapeRadius = value; } }
		}

		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Color32 startColor { get; set; }
			public float startSize { get; set; }
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}

// Stands in for Unity's UnityEngine.Transform and RectTransform: parent/children, local and world position, rotation and scale, UI rect values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal List<Transform> _children = new List<Transform>();
		[NonSerialized] internal Vector3 _localPosition;
		[NonSerialized] internal Quaternion _localRotation = Quaternion.identity;
		[NonSerialized] internal Vector3 _localScale = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null)
				{
					t = t._parent;
				}
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = _localRotation * Vector3.Scale(_localScale, position) + _localPosition;
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(_localRotation) * (p - _localPosition);
			return new Vector3(SafeDivide(p.x, _localScale.x), SafeDivide(p.y, _localScale.y), SafeDivide(p.z, _localScale.z));
		}

		private static float SafeDivide(float inValue, float inBy)
		{
			return inBy == 0f ? 0f : inValue / inBy;
		}

		public void Rotate(Vector3 eulers)
		{
			_localRotation = _localRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			_localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == this || (parent != null && parent.IsChildOf(this)))
			{
				Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children.");
				return;
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = _gameObject.activeInHierarchy;
			if (_parent != null)
			{
				_parent._children.Remove(this);
			}
			_parent = parent;
			if (parent != null)
			{
				parent._children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				_localScale = new Vector3(SafeDivide(worldScale.x, ps.x), SafeDivide(worldScale.y, ps.y), SafeDivide(worldScale.z, ps.z));
			}
			EngineCore.OnParentChanged(this, wasActive);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t._parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= _children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return _children[index];
		}

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public int GetSiblingIndex()
		{
			return _parent == null ? EngineCore.RootSiblingIndex(this) : _parent._children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// Has no effect on a root transform, so SetAsLastSibling also leaves roots where they
			// are, where Unity reorders root objects within their scene.
			if (_parent == null)
			{
				return;
			}
			List<Transform> list = _parent._children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(_children).GetEnumerator();
		}
	}

	public sealed class RectTransform : Transform
	{
		[NonSerialized] internal Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		[NonSerialized] internal Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		[NonSerialized] internal Vector2 _sizeDelta = new Vector2(100f, 100f);
		[NonSerialized] internal Vector2 _pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return _anchorMin; } set { _anchorMin = value; } }
		public Vector2 anchorMax { get { return _anchorMax; } set { _anchorMax = value; } }
		public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
		public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

		public Vector2 anchoredPosition
		{
			// Taken straight from localPosition; in Unity it is measured from the anchor reference
			// point, so the two differ when the anchors or the parent's pivot are not centred.
			get { return new Vector2(_localPosition.x, _localPosition.y); }
			set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				_sizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				_sizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, _pivot);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 parentSize = _parent is RectTransform ? ((RectTransform)_parent).rect.size : new Vector2(Screen.width, Screen.height);
				Vector2 size = _sizeDelta + Vector2.Scale(parentSize, _anchorMax - _anchorMin);
				return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
			}
		}
	}
}

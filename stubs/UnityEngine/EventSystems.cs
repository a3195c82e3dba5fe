// Stands in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem (current, selection, a plain rectangle raycast over Graphics), pointer event data and handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour()
		{
		}

		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system argument is ignored and not stored, unlike Unity's BaseEventData, which
		/// keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance;
		public int index;
		public int depth;
		public Vector2 screenPosition;
	}

	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> _systems = new List<EventSystem>();
		private static EventSystem _current;
		private GameObject _selected;

		/// <summary>
		/// This stub defaults the drag threshold to 5, whereas Unity's EventSystem defaults it to
		/// 10.
		/// </summary>
		public int pixelDragThreshold { get; set; } = 5;

		public static EventSystem current
		{
			get
			{
				if (_current != null)
				{
					return _current;
				}
				return _systems.Count > 0 ? _systems[0] : null;
			}
			set { _current = value; }
		}

		/// <summary>
		/// Nothing in this class assigns the selection, so it stays null, unlike Unity, where
		/// SetSelectedGameObject sets it.
		/// </summary>
		public GameObject currentSelectedGameObject { get { return _selected; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			_systems.Add(this);
		}

		protected override void OnDisable()
		{
			_systems.Remove(this);
			if (_current == this)
			{
				_current = null;
			}
			base.OnDisable();
		}

		// Hits every raycast-target Graphic on an active object whose rectangle (in world units) holds the position; front-most (last drawn) first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<Graphic> hits = new List<Graphic>();
			foreach (Component c in EngineCore.Live)
			{
				Graphic g = c as Graphic;
				if (g == null || g._destroyed || !g.raycastTarget || !g.isActiveAndEnabled)
				{
					continue;
				}
				RectTransform rt = (RectTransform)g.transform;
				Rect r = rt.rect;
				Vector3 min = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
				Vector3 max = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
				Vector2 p = eventData.position;
				if (p.x >= Mathf.Min(min.x, max.x) && p.x <= Mathf.Max(min.x, max.x) && p.y >= Mathf.Min(min.y, max.y) && p.y <= Mathf.Max(min.y, max.y))
				{
					hits.Add(g);
				}
			}
			hits.Sort((a, b) => CompareDrawOrder(b.transform, a.transform));
			for (int i = 0; i < hits.Count; i++)
			{
				RaycastResult result = new RaycastResult();
				result.gameObject = hits[i].gameObject;
				result.index = i;
				result.screenPosition = eventData.position;
				raycastResults.Add(result);
			}
		}

		private static int CompareDrawOrder(Transform a, Transform b)
		{
			List<int> pa = DrawPath(a);
			List<int> pb = DrawPath(b);
			for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++)
			{
				if (pa[i] != pb[i])
				{
					return pa[i].CompareTo(pb[i]);
				}
			}
			return pa.Count.CompareTo(pb.Count);
		}

		private static List<int> DrawPath(Transform t)
		{
			List<int> path = new List<int>();
			for (Transform x = t; x != null; x = x.parent)
			{
				path.Insert(0, x.GetSiblingIndex());
			}
			return path;
		}
	}
}

// Stands in for Unity's player loop (not a Unity API): object registry, component lifecycle messages, destroy and the frame phases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		public string Name;
		public bool Loaded;
		public int Handle;
	}

	internal static partial class EngineCore
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Component> Live = new List<Component>();
		private static int _prefabBuilding;
		private static readonly List<List<Component>> _batches = new List<List<Component>>();
		private static readonly List<Object> _destroyQueue = new List<Object>();
		private static readonly List<KeyValuePair<Object, float>> _delayedDestroys = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<ValueTuple<Type, string, Type>, MethodInfo> _methodCache = new Dictionary<ValueTuple<Type, string, Type>, MethodInfo>();
		private static bool _needsCompaction;

		private const BindingFlags kInstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// ---- registry ----

		internal static void OnGameObjectCreated(GameObject go)
		{
			if (_prefabBuilding > 0)
			{
				go._isPrefab = true;
				return;
			}
			go._scene = BuildingScene ?? EnsureActiveScene();
			Objects.Add(go);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go._destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return go._transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req != null && go.GetComponent(req) == null)
					{
						AddComponent(go, req);
					}
				}
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			AttachComponent(go, c);
			return c;
		}

		internal static void AttachComponent(GameObject go, Component c)
		{
			c._gameObject = go;
			go._components.Add(c);
			if (go._isPrefab)
			{
				return;
			}
			Live.Add(c);
			if (_batches.Count > 0)
			{
				c._batched = true;
				_batches[_batches.Count - 1].Add(c);
				return;
			}
			if (go.activeInHierarchy)
			{
				WakeComponent(c);
			}
		}

		internal static void BeginBatch()
		{
			_batches.Add(new List<Component>());
		}

		internal static List<Component> EndBatch()
		{
			List<Component> batch = _batches[_batches.Count - 1];
			_batches.RemoveAt(_batches.Count - 1);
			foreach (Component c in batch)
			{
				c._batched = false;
			}
			return batch;
		}

		internal static void WakeBatch(List<Component> inBatch)
		{
			foreach (Component c in inBatch)
			{
				if (!c._destroyed && c._gameObject.activeInHierarchy)
				{
					WakeComponent(c);
				}
			}
		}

		internal static void BeginPrefab()
		{
			_prefabBuilding++;
		}

		internal static void EndPrefab()
		{
			_prefabBuilding--;
		}

		// ---- lifecycle ----

		internal static void WakeComponent(Component c)
		{
			if (c._destroyed || c._batched || c._gameObject._isPrefab)
			{
				return;
			}
			if (!c._awoken)
			{
				c._awoken = true;
				SendMessage(c, "Awake");
			}
			if (c._destroyed || !(c is Behaviour) || c._enableCalled || !c.IsEnabledFlag || !c._gameObject.activeInHierarchy)
			{
				return;
			}
			c._enableCalled = true;
			SendMessage(c, "OnEnable");
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool inActive)
		{
			if (go._isPrefab)
			{
				return;
			}
			List<GameObject> list = new List<GameObject>();
			CollectActiveSubtree(go._transform, list, true);
			foreach (GameObject obj in list)
			{
				foreach (Component c in obj._components.ToArray())
				{
					if (inActive)
					{
						if (obj.activeInHierarchy)
						{
							WakeComponent(c);
						}
					}
					else
					{
						DisableComponent(c);
					}
				}
			}
		}

		private static void DisableComponent(Component c)
		{
			if (c._enableCalled)
			{
				c._enableCalled = false;
				SendMessage(c, "OnDisable");
			}
			if (c is MonoBehaviour)
			{
				StopAllCoroutines((MonoBehaviour)c);
			}
		}

		private static void CollectActiveSubtree(Transform t, List<GameObject> outList, bool inIsRoot)
		{
			if (!inIsRoot && !t._gameObject._activeSelf)
			{
				return;
			}
			outList.Add(t._gameObject);
			foreach (Transform child in t._children.ToArray())
			{
				CollectActiveSubtree(child, outList, false);
			}
		}

		private static void CollectSubtree(Transform t, List<GameObject> outList)
		{
			outList.Add(t._gameObject);
			foreach (Transform child in t._children.ToArray())
			{
				CollectSubtree(child, outList);
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b._gameObject == null || b._gameObject._isPrefab || b._batched || b._destroyed || !b._awoken || !b._gameObject.activeInHierarchy)
			{
				return;
			}
			if (b._enabled && !b._enableCalled)
			{
				b._enableCalled = true;
				SendMessage(b, "OnEnable");
			}
			else if (!b._enabled && b._enableCalled)
			{
				b._enableCalled = false;
				SendMessage(b, "OnDisable");
			}
		}

		internal static void OnParentChanged(Transform t, bool inWasActive)
		{
			GameObject go = t._gameObject;
			if (go._isPrefab)
			{
				return;
			}
			if (t._parent != null && !t._parent._gameObject._isPrefab && t._parent._gameObject._scene != go._scene)
			{
				SetSceneRecursive(go, t._parent._gameObject._scene);
			}
			bool now = go.activeInHierarchy;
			if (now != inWasActive)
			{
				OnHierarchyActiveChanged(go, now);
			}
		}

		internal static void SetSceneRecursive(GameObject go, SceneData inScene)
		{
			go._scene = inScene;
			foreach (Transform child in go._transform._children)
			{
				SetSceneRecursive(child._gameObject, inScene);
			}
		}

		internal static int RootSiblingIndex(Transform t)
		{
			int index = 0;
			foreach (GameObject go in Objects)
			{
				if (go._transform == t)
				{
					return index;
				}
				if (!go._destroyed && go._transform._parent == null && go._scene == t._gameObject._scene)
				{
					index++;
				}
			}
			return 0;
		}

		// ---- messages ----

		internal static MethodInfo FindMessage(Type inType, string inName, Type inArg)
		{
			ValueTuple<Type, string, Type> key = new ValueTuple<Type, string, Type>(inType, inName, inArg);
			MethodInfo found;
			if (_methodCache.TryGetValue(key, out found))
			{
				return found;
			}
			Type[] args = inArg == null ? Type.EmptyTypes : new Type[] { inArg };
			for (Type t = inType; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethod(inName, kInstanceAll, null, args, null);
				if (found != null)
				{
					break;
				}
			}
			_methodCache[key] = found;
			return found;
		}

		internal static object SendMessage(Component c, string inName)
		{
			MethodInfo m = FindMessage(c.GetType(), inName, null);
			if (m == null)
			{
				return null;
			}
			object result = InvokeSafe(m, c, null);
			if (inName == "Start" && result is IEnumerator && c is MonoBehaviour && !c._destroyed)
			{
				StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			return result;
		}

		internal static void SendMessage(Component c, string inName, bool inArg)
		{
			MethodInfo m = FindMessage(c.GetType(), inName, typeof(bool));
			if (m != null)
			{
				InvokeSafe(m, c, new object[] { inArg });
			}
		}

		internal static object InvokeSafe(MethodInfo m, object inTarget, object[] inArgs)
		{
			try
			{
				return m.Invoke(inTarget, inArgs);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		// ---- destroy ----

		internal static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj._destroyed)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			if (t > 0f)
			{
				_delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
				return;
			}
			_destroyQueue.Add(obj);
		}

		internal static void ProcessDestroys()
		{
			for (int i = _delayedDestroys.Count - 1; i >= 0; i--)
			{
				if (_delayedDestroys[i].Value <= Time.time)
				{
					_destroyQueue.Add(_delayedDestroys[i].Key);
					_delayedDestroys.RemoveAt(i);
				}
			}
			int guard = 0;
			while (_destroyQueue.Count > 0 && guard++ < 100)
			{
				Object[] batch = _destroyQueue.ToArray();
				_destroyQueue.Clear();
				foreach (Object obj in batch)
				{
					DestroyNow(obj);
				}
			}
			Compact();
		}

		internal static void Compact()
		{
			if (!_needsCompaction)
			{
				return;
			}
			_needsCompaction = false;
			Objects.RemoveAll(o => o._destroyed);
			Live.RemoveAll(c => c._destroyed);
			_coroutines.RemoveAll(co => co._done);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
			{
				return;
			}
			if (obj is GameObject)
			{
				DestroyGameObject((GameObject)obj);
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
			}
			else
			{
				obj._destroyed = true;
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed)
			{
				return;
			}
			if (!go._isPrefab && go.activeInHierarchy)
			{
				OnHierarchyActiveChanged(go, false);
			}
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(go._transform, subtree);
			if (!go._isPrefab)
			{
				foreach (GameObject obj in subtree)
				{
					foreach (Component c in obj._components.ToArray())
					{
						if (c is MonoBehaviour)
						{
							StopAllCoroutines((MonoBehaviour)c);
						}
						if (c._awoken && !c._destroyed)
						{
							SendMessage(c, "OnDestroy");
						}
					}
				}
			}
			Transform parent = go._transform._parent;
			if (parent != null)
			{
				parent._children.Remove(go._transform);
			}
			foreach (GameObject obj in subtree)
			{
				obj._destroyed = true;
				foreach (Component c in obj._components)
				{
					c._destroyed = true;
					c._enableCalled = false;
				}
			}
			_needsCompaction = true;
		}

		internal static void DestroyComponent(Component c)
		{
			if (c._destroyed || c is Transform)
			{
				return;
			}
			if (!c._gameObject._isPrefab)
			{
				DisableComponent(c);
				if (c._awoken)
				{
					SendMessage(c, "OnDestroy");
				}
			}
			c._gameObject._components.Remove(c);
			c._destroyed = true;
			_needsCompaction = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target)._gameObject;
			}
			if (go == null || go._isPrefab)
			{
				return;
			}
			if (go._transform._parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			SetSceneRecursive(go, DontDestroyScene());
		}

		internal static Object FindObjectOfType(Type type)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in Objects)
				{
					if (!go._destroyed && go.activeInHierarchy)
					{
						return go;
					}
				}
				return null;
			}
			foreach (Component c in Live)
			{
				if (!c._destroyed && type.IsInstanceOfType(c) && c._gameObject.activeInHierarchy)
				{
					return c;
				}
			}
			return null;
		}

		// ---- frame ----

		internal static void RunFrame()
		{
			// Unlike Unity's player loop, a frame here has no FixedUpdate, physics, OnGUI or
			// rendering phase.
			Time.BeginFrame();
			Input.BeginFrame();
			RunStarts();
			foreach (Component c in Live.ToArray())
			{
				if (c._started && c._enableCalled && !c._destroyed)
				{
					SendMessage(c, "Update");
				}
			}
			RunCoroutines(false);
			Animation.AdvanceAll();
			foreach (Component c in Live.ToArray())
			{
				if (c._started && c._enableCalled && !c._destroyed)
				{
					SendMessage(c, "LateUpdate");
				}
			}
			RunCoroutines(true);
			ProcessDestroys();
			ProcessSceneLoads();
		}

		private static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (Component c in Live.ToArray())
				{
					if (!c._started && c._enableCalled && !c._destroyed && c is MonoBehaviour)
					{
						c._started = true;
						any = true;
						SendMessage(c, "Start");
					}
				}
				if (!any)
				{
					break;
				}
			}
		}

		internal static void SendToAll(string inName, bool? inArg)
		{
			foreach (Component c in Live.ToArray())
			{
				if (c._destroyed || !c._enableCalled)
				{
					continue;
				}
				if (inArg.HasValue)
				{
					SendMessage(c, inName, inArg.Value);
				}
				else
				{
					SendMessage(c, inName);
				}
			}
		}
	}
}

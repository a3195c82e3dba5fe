// Stands in for Unity's serialization (not a Unity API): Instantiate clones, prefabs, blank assets and the filling of empty serialized references as a scene or prefab file would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	internal static partial class EngineCore
	{
		internal static readonly List<GameObject> Prefabs = new List<GameObject>();
		private static readonly Dictionary<string, Object> _blankAssets = new Dictionary<string, Object>();
		private static readonly Dictionary<Type, FieldInfo[]> _serializedFieldCache = new Dictionary<Type, FieldInfo[]>();
		private const int kMaxFillDepth = 4;

		// ---- prefabs and blank assets ----

		internal static GameObject MakePrefab(string inName, Action<GameObject> inBuild)
		{
			BeginPrefab();
			GameObject root;
			try
			{
				root = new GameObject(inName);
				if (inBuild != null)
				{
					inBuild(root);
				}
				List<Component> comps = new List<Component>();
				CollectComponents(root._transform, comps);
				FillSerializedFields(comps, true);
			}
			finally
			{
				EndPrefab();
			}
			Prefabs.Add(root);
			return root;
		}

		private static void CollectComponents(Transform t, List<Component> outList)
		{
			outList.AddRange(t._gameObject._components);
			foreach (Transform child in t._children)
			{
				CollectComponents(child, outList);
			}
		}

		internal static GameObject FindPrefab(string inPath)
		{
			string shortName = Path.GetFileName(inPath ?? "");
			foreach (GameObject p in Prefabs)
			{
				if (!p._destroyed && (p._name == inPath || p._name == shortName))
				{
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// A name with no asset still gives something here: the prefab of that name, a new empty
		/// prefab for GameObject, or a new blank asset for other creatable types, cached by scope,
		/// type and name; Unity's loading by name gives null for a missing asset.
		/// </summary>
		internal static Object BlankAsset(string inName, Type inType, string inScope)
		{
			if (inType == null || inName == null)
			{
				return null;
			}
			string key = inScope + inType.FullName + ":" + inName;
			Object found;
			if (_blankAssets.TryGetValue(key, out found) && !found._destroyed)
			{
				return found;
			}
			string shortName = Path.GetFileNameWithoutExtension(inName);
			Object asset;
			GameObject prefab = FindPrefab(inName) ?? FindPrefab(shortName);
			if (inType == typeof(GameObject))
			{
				asset = prefab ?? MakePrefab(shortName, null);
			}
			else if (typeof(Component).IsAssignableFrom(inType))
			{
				asset = prefab != null ? prefab.GetComponent(inType) : null;
			}
			else if (inType == typeof(Object))
			{
				asset = prefab;
			}
			else
			{
				asset = NewBlankAsset(inType, shortName);
			}
			if (asset != null)
			{
				_blankAssets[key] = asset;
			}
			return asset;
		}

		internal static Object NewBlankAsset(Type inType, string inName)
		{
			Object asset;
			if (inType == typeof(Sprite))
			{
				asset = Sprite.Blank(inName);
			}
			else if (inType == typeof(Texture) || inType == typeof(Texture2D))
			{
				asset = new Texture2D(8, 8);
			}
			else if (inType.IsAbstract || typeof(Component).IsAssignableFrom(inType) || inType == typeof(GameObject) || inType == typeof(Object) || inType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				return null;
			}
			else
			{
				asset = (Object)Activator.CreateInstance(inType, true);
			}
			asset._name = inName;
			return asset;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Transform inParent)
		{
			if ((object)original == null || original._destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original)._gameObject;
			}
			if (source == null)
			{
				return original.CloneAsset();
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			// Inside a scene build the clone joins the scene's batch and wakes with the scene.
			bool ownBatch = _batches.Count == 0;
			if (ownBatch)
			{
				BeginBatch();
			}
			List<Component> batch = null;
			GameObject clone;
			try
			{
				clone = CloneObject(source, map, pairs);
				clone._name = source._name + "(Clone)";
				foreach (KeyValuePair<Component, Component> p in pairs)
				{
					CopySerializedFields(p.Key, p.Value, map);
				}
				if (inParent != null)
				{
					clone._transform.SetParent(inParent, false);
				}
			}
			finally
			{
				if (ownBatch)
				{
					batch = EndBatch();
				}
			}
			if (batch != null)
			{
				WakeBatch(batch);
			}
			Object result;
			map.TryGetValue(original, out result);
			return result;
		}

		private static GameObject CloneObject(GameObject inSource, Dictionary<Object, Object> ioMap, List<KeyValuePair<Component, Component>> ioPairs)
		{
			GameObject go = new GameObject(inSource._name);
			go._activeSelf = inSource._activeSelf;
			go._layer = inSource._layer;
			go._tag = inSource._tag;
			ioMap[inSource] = go;
			RectTransform src = inSource._transform;
			RectTransform dst = go._transform;
			ioMap[src] = dst;
			dst._localPosition = src._localPosition;
			dst._localRotation = src._localRotation;
			dst._localScale = src._localScale;
			dst._anchorMin = src._anchorMin;
			dst._anchorMax = src._anchorMax;
			dst._sizeDelta = src._sizeDelta;
			dst._pivot = src._pivot;
			foreach (Component c in inSource._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour)
				{
					((Behaviour)copy)._enabled = ((Behaviour)c)._enabled;
				}
				ioMap[c] = copy;
				ioPairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (KeyValuePair<Component, Component> p in ioPairs)
			{
				if (p.Key._gameObject == inSource)
				{
					AttachComponent(go, p.Value);
				}
			}
			foreach (Transform child in inSource._transform._children)
			{
				GameObject childCopy = CloneObject(child._gameObject, ioMap, ioPairs);
				childCopy._transform._parent = dst;
				dst._children.Add(childCopy._transform);
				SetSceneRecursive(childCopy, go._scene);
			}
			return go;
		}

		private static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
		}

		// Fields Unity would serialize: public or [SerializeField] of a serializable type for game classes; every field not [NonSerialized] for the stand-in's own classes.
		private static FieldInfo[] SerializedFields(Type inType)
		{
			FieldInfo[] cached;
			if (_serializedFieldCache.TryGetValue(inType, out cached))
			{
				return cached;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = inType; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(kInstanceAll))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (engineType || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0)))
					{
						list.Add(f);
					}
				}
			}
			cached = list.ToArray();
			_serializedFieldCache[inType] = cached;
			return cached;
		}

		private static bool IsSerializableType(Type t, int inDepth)
		{
			if (inDepth > 2)
			{
				return false;
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), inDepth + 1);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(t.GetGenericArguments()[0], inDepth + 1);
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
			{
				return true;
			}
			return IsSerializableClass(t);
		}

		private static bool IsSerializableClass(Type t)
		{
			if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t) || t.Namespace == "System" || (t.Namespace != null && t.Namespace.StartsWith("System.")))
			{
				return false;
			}
			return typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		private static void CopySerializedFields(object inSource, object inDest, Dictionary<Object, Object> inMap)
		{
			foreach (FieldInfo f in SerializedFields(inSource.GetType()))
			{
				f.SetValue(inDest, CloneValue(f.GetValue(inSource), inMap, 0));
			}
		}

		private static object CloneValue(object inValue, Dictionary<Object, Object> inMap, int inDepth)
		{
			if (inValue == null)
			{
				return null;
			}
			Object obj = inValue as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return inMap.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = inValue.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || inDepth > 8)
			{
				return inValue;
			}
			if (t.IsArray)
			{
				Array src = (Array)inValue;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CloneValue(src.GetValue(i), inMap, inDepth + 1), i);
				}
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)inValue;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in src)
				{
					dst.Add(CloneValue(item, inMap, inDepth + 1));
				}
				return dst;
			}
			if (inValue is Events.UnityEventBase)
			{
				// run-time listeners stay behind; persistent ones come along, a target inside the copied object pointing to its copy
				Events.UnityEventBase copy = (Events.UnityEventBase)Activator.CreateInstance(t, true);
				foreach (Delegate call in ((Events.UnityEventBase)inValue)._persistent)
				{
					Object target = call.Target as Object;
					Object mapped;
					copy._persistent.Add((object)target != null && inMap.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(call.GetType(), mapped, call.Method) : call);
				}
				return copy;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						f.SetValue(copy, CloneValue(f.GetValue(inValue), inMap, inDepth + 1));
					}
				}
				return copy;
			}
			return inValue;
		}

		// ---- filling empty serialized references ----

		internal static void FillSerializedFields(List<Component> ioComponents, bool inPrefab)
		{
			// Unlike Unity, which leaves an empty object reference null, this fills each null
			// serialized field (an engine class's only when marked SerializeField): strings become
			// empty, arrays and Lists empty, [Serializable] classes new instances, a GameObject or
			// Transform field a new child named after the field, a Component field a match or a
			// new child carrying it, and other asset fields a blank asset.
			Dictionary<Component, int> depth = new Dictionary<Component, int>();
			for (int i = 0; i < ioComponents.Count; i++)
			{
				Component c = ioComponents[i];
				if (c._destroyed || c is Transform)
				{
					continue;
				}
				int d;
				depth.TryGetValue(c, out d);
				// Components added by filling get a depth one more than their owner's, and at
				// kMaxFillDepth their fields are left alone, which ends chains of components that
				// each add another; new components join the list, and so get filled, only for a
				// prefab.
				if (d >= kMaxFillDepth)
				{
					continue;
				}
				foreach (FieldInfo f in SerializedFields(c.GetType()))
				{
					bool engineField = f.DeclaringType.Assembly == typeof(Object).Assembly;
					if (engineField && !f.IsDefined(typeof(SerializeField), false))
					{
						continue;
					}
					object value = f.GetValue(c);
					if (value != null)
					{
						continue;
					}
					object filled = FillValue(c, f.FieldType, f.Name, inPrefab, d, ioComponents, depth);
					if (filled != null)
					{
						f.SetValue(c, filled);
					}
				}
			}
		}

		private static object FillValue(Component inOwner, Type inType, string inFieldName, bool inPrefab, int inDepth, List<Component> ioComponents, Dictionary<Component, int> ioDepth)
		{
			if (inType == typeof(string))
			{
				return "";
			}
			if (inType.IsArray)
			{
				return Array.CreateInstance(inType.GetElementType(), 0);
			}
			if (inType.IsGenericType && inType.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(inType);
			}
			if (!typeof(Object).IsAssignableFrom(inType))
			{
				return IsSerializableClass(inType) && inType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(inType, true) : null;
			}
			if (inType == typeof(GameObject))
			{
				return NewChild(inOwner, inFieldName);
			}
			if (typeof(Transform).IsAssignableFrom(inType))
			{
				return NewChild(inOwner, inFieldName)._transform;
			}
			if (typeof(Component).IsAssignableFrom(inType))
			{
				bool gameType = inType.Assembly != typeof(Object).Assembly;
				if (gameType)
				{
					// A game component type is first matched to another component under the same
					// root, then, outside a prefab, to any live component; engine types always get
					// a new child.
					Component existing = FindExisting(inType, inOwner, inPrefab);
					if (existing != null)
					{
						return existing;
					}
					if (inType.IsAbstract)
					{
						return null;
					}
				}
				Type concrete = ConcreteEngineType(inType);
				if (concrete == null)
				{
					return null;
				}
				int before = ioComponents.Count;
				GameObject child = NewChild(inOwner, inFieldName);
				Component added = child.AddComponent(concrete);
				if (inPrefab)
				{
					foreach (Component c in child._components)
					{
						if (!ioComponents.Contains(c))
						{
							ioComponents.Add(c);
						}
					}
				}
				foreach (Component c in child._components)
				{
					ioDepth[c] = inDepth + 1;
				}
				return added;
			}
			return NewBlankAsset(inType, inFieldName);
		}

		private static Type ConcreteEngineType(Type inType)
		{
			if (!inType.IsAbstract)
			{
				return inType;
			}
			if (inType == typeof(UI.Graphic) || inType == typeof(UI.MaskableGraphic))
			{
				return typeof(UI.Image);
			}
			if (inType == typeof(Renderer))
			{
				return typeof(SpriteRenderer);
			}
			if (inType == typeof(UI.LayoutGroup) || inType == typeof(UI.HorizontalOrVerticalLayoutGroup))
			{
				return typeof(UI.VerticalLayoutGroup);
			}
			return null;
		}

		private static GameObject NewChild(Component inOwner, string inFieldName)
		{
			GameObject child = new GameObject(inFieldName);
			child._transform._parent = inOwner._gameObject._transform;
			inOwner._gameObject._transform._children.Add(child._transform);
			if (!child._isPrefab)
			{
				child._scene = inOwner._gameObject._scene;
			}
			return child;
		}

		private static Component FindExisting(Type inType, Component inOwner, bool inPrefab)
		{
			List<Component> own = new List<Component>();
			CollectComponents(inOwner._gameObject._transform.root, own);
			foreach (Component c in own)
			{
				if (c != (object)inOwner && !c._destroyed && inType.IsInstanceOfType(c))
				{
					return c;
				}
			}
			if (inPrefab)
			{
				return null;
			}
			foreach (Component c in Live)
			{
				if (c != (object)inOwner && !c._destroyed && inType.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		// Calls an animation event's function on the components of the object, passing the event's parameter that the method takes.
		internal static void SendAnimationEvent(GameObject go, AnimationEvent inEvent)
		{
			// Each MonoBehaviour's class chain is searched from the most derived class for the
			// first method of that name with at most one parameter; a parameter other than float,
			// int, string or AnimationEvent gets the object reference. When no component has the
			// method nothing happens, where Unity logs a missing-receiver error.
			foreach (Component c in go._components.ToArray())
			{
				if (c._destroyed || !(c is MonoBehaviour))
				{
					continue;
				}
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo chosen = null;
					foreach (MethodInfo m in t.GetMethods(kInstanceAll))
					{
						if (m.Name == inEvent.functionName && m.GetParameters().Length <= 1)
						{
							chosen = m;
							break;
						}
					}
					if (chosen == null)
					{
						continue;
					}
					ParameterInfo[] ps = chosen.GetParameters();
					object[] args = null;
					if (ps.Length == 1)
					{
						Type pt = ps[0].ParameterType;
						object arg = pt == typeof(float) ? (object)inEvent.floatParameter
							: pt == typeof(int) ? (object)inEvent.intParameter
							: pt == typeof(string) ? (object)inEvent.stringParameter
							: pt == typeof(AnimationEvent) ? (object)inEvent
							: inEvent.objectReferenceParameter;
						args = new object[] { arg };
					}
					InvokeSafe(chosen, c, args);
					break;
				}
			}
		}
	}
}

// Stand-in for UnityEngine.Object: names, instantiation, destruction (a destroyed object equals null),
// DontDestroyOnLoad and the Find functions, over the live objects the PlayerLoop keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t <= 0f) PlayerLoop.pendingDestroy.Add(obj);
			else PlayerLoop.delayedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// The allowDestroyingAssets argument is ignored here, so an asset is destroyed at once
		/// like any other object; Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// This stub marks the root of whatever hierarchy the target sits in, while Unity only
			// accepts root GameObjects or components on them and logs a warning for any other
			// target.
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
		/// <summary>As in Unity, the copy stands at the position before its Awake and OnEnable run.</summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Instantiate(original, parent, worldPositionStays, null); }
		static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.Clone(go, parent, worldPositionStays, place);
			if (original is Component c)
			{
				GameObject copy = Cloner.Clone(c.gameObject, parent, worldPositionStays, place);
				int index = c.gameObject.components.IndexOf(c);
				return copy.components[index];
			}
			// Any other object is copied with MemberwiseClone, so the copy keeps the original's
			// readonly instance ID and shares its lists, arrays and referenced objects; Unity
			// gives the copy an ID of its own and copies serialized data into it.
			Object asset = (Object)original.MemberwiseClone();
			asset.destroyed = false;
			asset.name = original.name + "(Clone)";
			return asset;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return PlayerLoop.AllObjects(type, false).ToArray(); }
	}

	/// <summary>Copies a GameObject with its children and components, pointing references inside the copy at the copy.</summary>
	static class Cloner
	{
		internal static GameObject Clone(GameObject original, Transform parent, bool worldPositionStays, Action<Transform> place = null)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			copy.isPlaceholder = original.isPlaceholder;
			copy.transform.SetParent(parent, false);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			copy.transform.localScale = original.transform.localScale;
			if (worldPositionStays && parent != null) { copy.transform.position = original.transform.position; copy.transform.rotation = original.transform.rotation; }
			if (place != null) place(copy.transform);
			foreach (GameObject g in copy.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) PlayerLoop.Register(g);
			PlayerLoop.Activate(copy);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name, true);
			copy.isPlaceholder = original.isPlaceholder;
			copy.activeSelfValue = original.activeSelf;
			copy.layer = original.layer;
			copy.tag = original.tag;
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.CopyLocal(original.transform);
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children.ToArray())
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParentRaw(copy.transform);
			}
			return copy;
		}

		/// <summary>As Unity's serializer: a component of the game copies its serialized fields (public or
		/// [SerializeField]), lists, arrays and [Serializable] classes as new copies, events with only their
		/// persistent listeners; the rest keep what the new object's constructor gave them. An engine
		/// component copies its whole state.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine) f.SetValue(to, Remap(f.GetValue(from), map, false));
					else if (Placeholders.IsSerialized(f)) f.SetValue(to, Remap(f.GetValue(from), map, true));
				}
			}
			if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
		}

		static object Remap(object value, Dictionary<Object, Object> map, bool deep)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is UnityEngine.Events.UnityEventBase e) return e.Copy(t => t is Object x && map.TryGetValue(x, out Object m) ? m : t);
			if (value is Array a && (deep || typeof(Object).IsAssignableFrom(a.GetType().GetElementType())))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, deep), i);
				return copy;
			}
			Type type = value?.GetType();
			if (value is IList list && type.IsGenericType && (deep || typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0])))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(Remap(item, map, deep));
				return copy;
			}
			if (deep && type != null && type.IsClass && type.IsSerializable && !(value is string) && !(value is Delegate) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(copy, Placeholders.IsSerialized(f) ? Remap(f.GetValue(value), map, true) : f.GetValue(value));
				return copy;
			}
			return value;
		}
	}
}

// Stand-in for what a scene or prefab would wire: a component's serialized fields (public or
// [SerializeField]) of a Unity object type that are still null get a blank object of that type, on a
// child object named after the field.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Placeholders
	{
		/// <summary>How deep placeholders may nest below the object the game or the host made.</summary>
		const int MaxDepth = 3;
		static readonly Dictionary<GameObject, int> depth = new Dictionary<GameObject, int>();

		internal static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name, true);
			child.isPlaceholder = true;
			depth[child] = Depth(parent) + 1;
			child.transform.SetParentRaw(parent.transform);
			if (!parent.isAsset && !IsAsset(parent)) PlayerLoop.Register(child);
			return child;
		}

		static bool IsAsset(GameObject go) { return go.transform.root.gameObject.isAsset; }
		static int Depth(GameObject go) { return depth.TryGetValue(go, out int d) ? d : 0; }

		internal static bool IsSerialized(FieldInfo f) { return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly; }

		internal static void Fill(Component c)
		{
			GameObject go = c.gameObject;
			if (Depth(go) >= MaxDepth) return;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					Type ft = f.FieldType;
					if (!typeof(Object).IsAssignableFrom(ft)) { if (f.GetValue(c) == null) f.SetValue(c, Data(ft, 0)); continue; }
					if (ft.IsAbstract || ft.IsGenericTypeDefinition || f.GetValue(c) != null) continue;
					f.SetValue(c, Make(go, f.Name, ft));
				}
		}

		/// <summary>What Unity's serializer gives a serialized field that is not a Unity object: "" for a
		/// string, an empty array or list, a [Serializable] class with its own fields filled the same way.</summary>
		static object Data(Type type, int level)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (!type.IsClass || type.IsAbstract || !type.IsSerializable || level > 5 || typeof(Delegate).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object data = Activator.CreateInstance(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(data) == null)
					f.SetValue(data, Data(f.FieldType, level + 1));
			return data;
		}

		static Object Make(GameObject go, string name, Type type)
		{
			if (type == typeof(GameObject)) return Child(go, name);
			if (typeof(Transform).IsAssignableFrom(type)) return Child(go, name).transform;
			if (typeof(Component).IsAssignableFrom(type)) return Child(go, name).AddComponent(type);
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}

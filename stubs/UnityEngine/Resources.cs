// Stand-in for UnityEngine.Resources: loads from the Resources folder beside the program. Text files
// (json, txt, csv, bytes) give a TextAsset; a `.prefab` text file names, one a line, the component types
// of the prefab's root object; a path with no file gives a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>The Resources folder, copied beside the program.</summary>
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			if (cache.TryGetValue(key, out Object found) && found) return found;
			Object asset = LoadUncached(path, type);
			if (asset != null) cache[key] = asset;
			return asset;
		}

		static Object LoadUncached(string path, Type type)
		{
			string file = Path.Combine(root, path);
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in textExtensions)
					if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext)) { name = name };
			if (type == typeof(TextAsset)) return null;
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsObject)
			{
				GameObject prefab = new GameObject(name, true) { isAsset = true };
				if (File.Exists(file + ".prefab"))
				{
					foreach (string line in File.ReadAllLines(file + ".prefab").Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
					{
						string[] wiring = line.Split('=').Select(w => w.Trim()).ToArray();
						if (wiring.Length == 2 && wiring[1].Length == 0) { Wire(prefab, wiring[0], null); continue; }
						Type t = FindType(wiring.Last());
						if (t == null) Debug.LogError("Prefab " + path + ": no component type " + wiring.Last());
						else if (wiring.Length == 1) prefab.AddComponent(t);
						else Wire(prefab, wiring[0], t);
					}
				}
				else prefab.isPlaceholder = true;
				if (type == typeof(Object) || type == typeof(GameObject)) return prefab;
				return prefab.GetComponent(type);
			}
			if (type.IsAbstract) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}

		/// <summary>A line `field = Type` of a prefab file: the root components' serialized field of that name
		/// holds a child object with a component of that type (as the prefab wires it); an array field gets one a line.
		/// A line `field =` (no type): the prefab leaves that field empty, so its placeholder is taken away.</summary>
		static void Wire(GameObject prefab, string field, Type type)
		{
			foreach (Component c in prefab.components)
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				{
					var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
					if (f != null && f.FieldType.IsArray && f.FieldType.GetElementType().IsAssignableFrom(type))
					{
						// An array field: each line adds one element.
						var old = (Array)f.GetValue(c) ?? Array.CreateInstance(type, 0);
						var grown = Array.CreateInstance(f.FieldType.GetElementType(), old.Length + 1);
						old.CopyTo(grown, 0);
						grown.SetValue(Placeholders.Child(prefab, field + old.Length).AddComponent(type), old.Length);
						f.SetValue(c, grown);
						continue;
					}
					if (f == null || type != null && !f.FieldType.IsAssignableFrom(type)) continue;
					if (type == null) Object.DestroyImmediate(prefab.transform.Find(field)?.gameObject);
					f.SetValue(c, type == null ? null : Placeholders.Child(prefab, field).AddComponent(type));
				}
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type t)) return t;
			t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
				.FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
			return types[name] = t;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest { asset = Load(path, type) };
			request.Finish();
			return request;
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
		/// <summary>As in Unity: the live objects, inactive ones too, and the loaded assets (a loaded prefab's components).</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			IEnumerable<Object> assets = cache.Values.Where(a => a).SelectMany(a => a is GameObject g ? g.GetComponentsInChildren<Component>(true) : new[] { a });
			return PlayerLoop.AllObjects(type, true).Concat(assets.Where(type.IsInstanceOfType)).Distinct().ToArray();
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>A text or binary file from the Resources folder.</summary>
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = type.Name;
			return so;
		}
	}
}

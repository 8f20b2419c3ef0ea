// Stand-in for UnityEngine.GameObject: components, activation with Unity's messages, Find, and the
// placeholder rule (a placeholder answers GetComponent<T> with a blank T made on demand).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keptOnLoad;
		/// <summary>Stands where a scene or prefab would put something: blank parts are made on demand.</summary>
		internal bool isPlaceholder;
		/// <summary>A loaded prefab: not in the scene, gets no messages.</summary>
		internal bool isAsset;
		internal string sceneName;
		readonly Transform transformValue;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { PlayerLoop.Register(this); }
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool unregistered)
		{
			this.name = name;
			// Every object here gets a RectTransform, whereas Unity gives a plain Transform to
			// objects that are not UI elements.
			transformValue = new RectTransform();
			Attach(transformValue);
			sceneName = SceneManagement.SceneManager.loadingScene;
		}

		internal void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && !isAsset && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(sceneName); } }

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (!was && now) PlayerLoop.Activate(this);
			else if (was && !now) PlayerLoop.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in need.types)
					if (t != null && GetComponents(t).Length == 0 && !t.IsAbstract) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Placeholders.Fill(c);
			if (activeInHierarchy) PlayerLoop.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (c != null && type.IsInstanceOfType(c)) return c;
			// A placeholder object adds and returns a blank component of a missing concrete type;
			// Unity's GetComponent returns null whenever the component is absent.
			if (isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !destroyed) return AddComponent(type);
			return null;
		}
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c != null && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => c != null).OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => c != null && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			// One the objects really hold comes before a blank made on a placeholder child.
			T held = GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
			if (held != null) return held;
			T own = GetComponents<T>().FirstOrDefault();
			if (own != null && (includeInactive || activeInHierarchy)) return own;
			foreach (Transform child in transform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return isPlaceholder && !typeof(T).IsAbstract && typeof(Component).IsAssignableFrom(typeof(T)) ? GetComponent<T>() : default(T);
		}
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeSelfValue) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, type, includeInactive, found);
		}
		/// <summary>
		/// This stub walks all parents and returns components on inactive objects too; Unity's
		/// overload without includeInactive skips inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponents<T>().FirstOrDefault();
				if (found != null) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) PlayerLoop.Message(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = PlayerLoop.liveObjects.FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
				Transform t = root?.transform.Find(parts[1]);
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			return PlayerLoop.liveObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshRenderer is added; Unity's primitive also gets a MeshFilter with the mesh
			// and a matching collider.
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	public enum PrimitiveType { Sphere }
}

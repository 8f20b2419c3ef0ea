// Stand-in for UnityEngine.SceneManagement: a scene is built by the builder the host registered under its
// name; loading one destroys the objects of the scene before (not those kept with DontDestroyOnLoad).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string sceneName;
		internal Scene(string name) { sceneName = name; }
		public string name { get { return sceneName; } }
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<string> builderNames = new List<string>();
		static string active;
		internal static string loadingScene;
		static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();


		/// <summary>The host registers what each scene holds: the builder creates its root objects.</summary>
		public static void RegisterBuilder(string sceneName, Action build)
		{
			builders[sceneName] = build;
			if (!builderNames.Contains(sceneName)) builderNames.Add(sceneName);
		}

		public static Scene GetActiveScene() { return new Scene(active); }
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int index) { return LoadSceneAsync(builderNames[index]); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation { progress = 0.9f };
			pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		/// <summary>Loads the scenes asked for this frame (at the frame's end, as Unity does).</summary>
		internal static void LoadPending()
		{
			foreach (var load in pending.ToList())
			{
				if (!load.Value.allowSceneActivation) continue;
				pending.Remove(load);
				Load(load.Key);
				load.Value.Finish();
			}
		}

		static void Load(string sceneName)
		{
			if (!builders.TryGetValue(sceneName, out Action build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject go in PlayerLoop.liveObjects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList())
				PlayerLoop.DestroyNow(go);
			active = loadingScene = sceneName;
			Time.LevelLoaded();
			try { build(); }
			finally { loadingScene = null; }
		}

		internal static void Reset() { active = loadingScene = null; pending.Clear(); }
	}
}

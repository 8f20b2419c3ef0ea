using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh run of the game: no live objects, the clock at zero, an empty save folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string SaveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		PlayerLoop.Clear();
		Application.persistentDataPath = SaveDir;
		PlayerPrefs.Reload();
		Scenes.Register();
	}

	/// <summary>Boots the game as the start program does: loads the scene and runs its first frame.</summary>
	protected static void Load(string scene)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
		PlayerLoop.Tick();
	}

	public void Dispose()
	{
		PlayerLoop.Clear();
		try { Directory.Delete(SaveDir, true); } catch (IOException) { }
	}
}

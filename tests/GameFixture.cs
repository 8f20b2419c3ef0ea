using System;
using System.IO;
using System.Reflection;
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

	/// <summary>A player's command, as the start program runs it; it must not end in an error.</summary>
	protected static string Run(string command)
	{
		string result = Commands.Run(command);
		Assert.False(result.StartsWith("error"), result);
		return result;
	}

	/// <summary>A player past the tutorial and its beginner tasks opens the battle.</summary>
	protected static DataCenter StartBattle()
	{
		GameSave.GeneralTutorial = -1;
		GameSave.TaskTutorial = -1;
		Load("BattleScene");
		PlayerLoop.Run(1f);
		return DataCenter.Instance;
	}

	/// <summary>What the game and the stand-ins print while the action runs.</summary>
	protected static string Printed(Action action)
	{
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try { action(); }
		finally { Console.SetOut(console); }
		return printed.ToString();
	}

	/// <summary>A field the scene or the code sets, read as a test reads what the screen holds.</summary>
	protected static T Field<T>(object owner, string name)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}

	public void Dispose()
	{
		PlayerLoop.Clear();
		try { Directory.Delete(SaveDir, true); } catch (IOException) { }
	}
}

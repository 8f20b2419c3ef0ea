// The start program: does the Unity host's part. It registers the scene builders, loads InitScene, runs
// frames, and reads the player's commands (wait, call, show) from standard input, one a line.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
		Scenes.Register();
		SceneManager.LoadScene("InitScene");
		PlayerLoop.Tick();
		string line;
		while ((line = Console.ReadLine()) != null && !Application.quitRequested)
			Console.WriteLine(Commands.Run(line));
		PlayerLoop.Quit();
		return 0;
	}
}

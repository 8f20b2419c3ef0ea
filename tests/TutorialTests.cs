using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tutorial, the comic, sound, settings, cheats and the debug harnesses, played as the start program does.</summary>
public class TutorialTests : GameTest
{
	static string Run(string command) { string result = Commands.Run(command); Assert.DoesNotContain("error", result); return result; }

	/// <summary>A new player boots, skips the comic into the battle.</summary>
	static void NewPlayer()
	{
		Load("InitScene");
		PlayerLoop.Run(26);
		Run("call ComicController.StartGame");
		PlayerLoop.Run(5);
	}

	[Fact]
	public void Explore()
	{
		NewPlayer();
		Run("call Finger.Tap TutorialController");
		PlayerLoop.Run(1);
		Run("call ActionController.GainMainCurrency 1000");
		PlayerLoop.Run(1f);
		var tv = GameObject.Find("Menus/MainHeroMenu").GetComponentInChildren<TableViewBase>();
		var c0 = tv.TableViewScript.GetCellAtRow(0);
		System.Console.WriteLine("cell0 " + c0?.name + " " + tv.name + " " + string.Join(",", c0.GetComponentsInChildren<Component>().Select(x => x.GetType().Name + ":" + x.name)));
		var cell = Object.FindObjectOfType<MainHeroCell>();
		foreach (var b in Resources.FindObjectsOfTypeAll<MainHeroUpgradeButton>())
			System.Console.WriteLine("MHB " + ((System.Array)typeof(MultiButton).GetField("buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b)).Length + b.name + " parent " + b.transform.parent?.name + " " + (b.transform.parent?.parent?.name));
		System.Console.WriteLine("cell " + cell.name + " " + cell.transform.parent?.name);
	}
}

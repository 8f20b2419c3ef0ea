/*
 * Checks that the test harness boots InitScene and that its command runner answers, then covers
 * UIRotator's timed turns, with and without interrupting a turn.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootRunsInitSceneAndCommandsAnswer()
	{
		Load("InitScene");
		Assert.Equal("InitScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal("waited 1 s", Commands.Run("wait 1"));
		Assert.Equal(31, Time.frameCount);
		// An unknown word and a call to a missing type are told apart by their prefixes, "unknown
		// command" and "error".
		Assert.StartsWith("unknown command", Commands.Run("jump"));
		Assert.StartsWith("error", Commands.Run("call NoSuchType.Method"));
	}

	[Fact]
	public void RotatorTurnsOverItsDurationThenCallsBack()
	{
		var rotator = new GameObject("dial").AddComponent<UIRotator>();
		bool done = false;
		rotator.Rotate(new Vector3(0, 0, 1), 90f, 1f, () => done = true);
		Assert.True(rotator.IsRotating);
		// This second turn is not allowed to interrupt, so it is ignored while the first runs. The
		// final angle is 90, not 135, and the callback fires only after the full second.
		rotator.Rotate(new Vector3(0, 0, 1), 45f, 1f);
		PlayerLoop.Run(0.5f);
		Assert.False(done);
		PlayerLoop.Run(0.6f);
		Assert.True(done);
		Assert.False(rotator.IsRotating);
		Assert.Equal(90f, rotator.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void RotatorAllowedToInterruptSnapsThePreviousTurn()
	{
		var rotator = new GameObject("dial").AddComponent<UIRotator>();
		int completed = 0;
		rotator.Rotate(new Vector3(0, 0, 1), 90f, 1f, () => completed++);
		PlayerLoop.Run(0.2f);
		// The interrupting turn snaps the first turn to its end and runs its callback at once, so
		// completed is already 1. The second turn then adds 90 more degrees, for 180 in total.
		rotator.Rotate(new Vector3(0, 0, 1), 90f, 1f, () => completed++, true);
		Assert.Equal(1, completed);
		PlayerLoop.Run(1.1f);
		Assert.Equal(2, completed);
		Assert.Equal(180f, rotator.transform.eulerAngles.z, 2);
	}
}

public class PrefabTests : GameTest
{
	[Fact]
	public void HeroDetailPrefabWiresItsSkillTable()
	{
		var popup = Object.Instantiate(Resources.Load<GameObject>("Prefab/Popup/HeroDetailPopup")).GetComponent<HeroPopup>();
		// The private field is read by reflection. It must hold a HeroPassiveSkillTableView
		// parented directly under the popup's root.
		var table = typeof(HeroPopup).GetField("skillTableView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(popup);
		Assert.IsType<HeroPassiveSkillTableView>(table);
		Assert.Equal(popup.transform, ((Component)table).transform.parent);
	}
}

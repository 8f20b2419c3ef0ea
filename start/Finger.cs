// The player's finger: on a button that has no scene wiring of its own to call (a tutorial step's copy of
// a menu button), `call Finger.Tap Type` taps the topmost active button under that component's object;
// `call Finger.At x y` puts it on the screen (pixels); `call Finger.Touch` touches the screen for a frame.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Finger
{
	public static string Tap(string type)
	{
		Button button = Commands.Live(type).GetComponentsInChildren<Button>().Last(b => b.IsActive() && b.interactable);
		button.OnPointerClick(null);
		return button.name;
	}

	public static void At(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }

	public static void Touch()
	{
		Input.touches.Add(new UnityEngine.Touch { position = Input.mousePosition, phase = TouchPhase.Began, tapCount = 1 });
		PlayerLoop.Tick();
		Input.touches.Clear();
	}
}

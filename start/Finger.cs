// The player's finger: on a button that has no scene wiring of its own to call (a tutorial step's copy of
// a menu button), `call Finger.Tap Type` presses the topmost active button under that component's object
// as a finger does (down, up, click); `call Finger.At x y` puts it on the screen (pixels); `call
// Finger.Touch` touches the screen there: down on one frame, lifted on the next.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Finger
{
	public static string Tap(string type)
	{
		Button button = Commands.Live(type).GetComponentsInChildren<Button>().Last(b => b.IsActive() && b.interactable);
		(button as IPointerDownHandler)?.OnPointerDown(null);
		(button as IPointerUpHandler)?.OnPointerUp(null);
		button.OnPointerClick(null);
		return button.name;
	}

	public static void At(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }

	public static void Touch()
	{
		foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			Input.touches.Add(new UnityEngine.Touch { position = Input.mousePosition, phase = phase, tapCount = 1 });
			PlayerLoop.Tick();
			Input.touches.Clear();
		}
	}
}

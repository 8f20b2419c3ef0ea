// The player's finger on a button that has no scene wiring of its own to call (a tutorial step's copy of
// a menu button): `call Finger.Tap Type` taps the topmost active button under that component's object.
using System.Linq;
using UnityEngine.UI;

public static class Finger
{
	public static string Tap(string type)
	{
		Button button = Commands.Live(type).GetComponentsInChildren<Button>().Last(b => b.IsActive() && b.interactable);
		button.OnPointerClick(null);
		return button.name;
	}
}
public static class DebugTree
{
	public static string Of(string type) { var sb = new System.Text.StringBuilder(); Walk(Commands.Live(type).transform, "", sb); return sb.ToString(); }
	static void Walk(UnityEngine.Transform t, string ind, System.Text.StringBuilder sb)
	{
		sb.Append("\n" + ind + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<UnityEngine.Component>().Select(c => c.GetType().Name + (c is UnityEngine.UI.Selectable s ? (s.interactable ? "" : "-noninteractable") : ""))) + "]");
		foreach (UnityEngine.Transform c in t) Walk(c, ind + "  ", sb);
	}
}

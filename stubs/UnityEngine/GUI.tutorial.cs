// Stand-in for Unity's immediate-mode GUI (GUI.Button, TextField, Label): nothing is drawn; the host
// presses a button or types into the text fields by label, which sends OnGUI to the live scripts once,
// as Unity does for a click event.
using System.Linq;

namespace UnityEngine
{
	public static class GUI
	{
		static string pressed, typed;

		public static bool Button(Rect position, string text) { return text == pressed; }
		public static string TextField(Rect position, string text) { return typed ?? text; }
		public static void Label(Rect position, string text) { }

		/// <summary>The player types text into the text field; it is read at the next GUI event.</summary>
		public static void Type(string text) { typed = text; PlayerLoop.SendGUIEvent(); typed = null; }

		/// <summary>The player presses the on-screen button labelled text.</summary>
		public static void Press(string text) { pressed = text; PlayerLoop.SendGUIEvent(); pressed = null; }
	}

	public static partial class PlayerLoop
	{
		/// <summary>One GUI event: OnGUI on every started, enabled script.</summary>
		internal static void SendGUIEvent()
		{
			foreach (Behaviour b in Behaviours().ToList())
				if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Message(b, "OnGUI");
		}
	}
}

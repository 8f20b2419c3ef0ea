// Stand-in for UnityEngine.Input: what the host sets (touches, mouse, keys); nothing is pressed unless it says so.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		/// <summary>The touches of this frame, set by the host.</summary>
		public static readonly List<Touch> touches = new List<Touch>();
		/// <summary>The keys held down, set by the host.</summary>
		public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Escape = 27, Space = 32, A = 97, C = 99, Y = 121, RightArrow = 275, F12 = 293
	}
}

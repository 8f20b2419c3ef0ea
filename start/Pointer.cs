// The host's pointer: where the player's finger or mouse is (`call Pointer.At x y`, screen pixels).
using UnityEngine;

public static class Pointer
{
	public static void At(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
}

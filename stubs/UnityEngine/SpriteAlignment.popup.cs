// Stand-in for UnityEngine.SpriteAlignment: where a sprite (here, a popup button) is anchored.
namespace UnityEngine
{
	public enum SpriteAlignment
	{
		BottomLeft = 6,
		BottomCenter = 7,
		BottomRight = 8,
		Custom = 9
	}
}

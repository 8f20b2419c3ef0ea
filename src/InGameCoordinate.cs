/*
 * Scene singleton that converts screen-edge choices into world positions, with the battle centre
 * taken from its own transform.
 */
using UnityEngine;

public class InGameCoordinate : SceneInstance<InGameCoordinate> {

	private void Awake() {
		instance = this;
	}

	public Vector3 GetCoordinate(Horizontal h, Vertical v) {
		// Only the bottom-left corner is sampled. Right and Up mirror it through the origin, so
		// the camera is assumed centred on (0, 0). For example, a corner at (-4.5, -8) gives Right
		// x 4.5 and Up y 8. The z of the result stays 0.
		Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 5));
		Vector3 pos = new Vector3(0,0,0);
		switch (h) {
			case Horizontal.Left:
				pos.x = bottomLeft.x;
				break;
			case Horizontal.Right:
				pos.x = -bottomLeft.x;
				break;
			case Horizontal.Center:
				pos.x = 0;
				break;
		}
		switch (v) {
			case Vertical.Down:
				pos.y = bottomLeft.y;
				break;
			case Vertical.Up:
				pos.y = -bottomLeft.y;
				break;
			case Vertical.Center:
				pos.y = 0;
				break;
		}
		return pos;
	}

	public Vector3 BattleCenter { get { return transform.position; } }
}

/*
 * Mutable integer coordinate pair, defaulting to (0,0), with a neighbor test and debug text.
 */
using UnityEngine;

public class Point
{
	public Point () {
		X = 0;
		Y = 0;
	}

	public Point (int x, int y) {
		X = x;
		Y = y;
	}

	public int X { get; set; }
	public int Y { get; set; }

	public bool IsNeighbor (Point p) {
		// True when either axis differs by exactly one, whatever the other: (0,0) and (1,5) pass.
		return Mathf.Abs (p.X - X) == 1 || Mathf.Abs (p.Y - Y) == 1;
	}

	public override string ToString ()
	{
		return string.Format ("[Point: X={0}, Y={1}]", X, Y);
	}
}

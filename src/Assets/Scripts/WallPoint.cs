/*
 * Slot for a wall on one side of a circle, placed at the edge in one of four directions. It holds
 * the wall's position, points for attacking it from inside and from outside, and the thing built
 * there, with null meaning the slot is free.
 */
using UnityEngine;

public class WallPoint {
	public Vector2 currentPos;
	public int circleAreaToSplit;
	public Vector2 attackPointInside;
	public Vector2 attackPointOutside;
	General general;
	public Circle circle;
	public Thing thing;

	public WallPoint (Circle tcircle, int tcircleAreaToSplit) {
		float attackPointOffset = 0.3f;
		float edgeInset = 0.05f;
		general = GameObject.Find ("Manager").GetComponent<General> ();
		// For circleSizeInNodes 10 this is 4.95. With a circle at (0,0) and direction Right, the
		// point is (4.95,0), the inside point (4.35,0) and the outside point (5.25,0).
		float distanceFromCenter = general.circleSizeInNodes / 2 - edgeInset;
		circle = tcircle;
		circleAreaToSplit = tcircleAreaToSplit;
		thing = null;

		// A value outside the four directions leaves all three positions at (0,0).
		switch (circleAreaToSplit) {
		case (int)General.Direction.Right:
			currentPos = new Vector2 (circle.currentPos.x + distanceFromCenter, circle.currentPos.y);
			attackPointInside = new Vector2 (currentPos.x - 2f * attackPointOffset, currentPos.y);
			attackPointOutside = new Vector2 (currentPos.x + attackPointOffset, currentPos.y);
			break;
		case (int)General.Direction.Up:
			currentPos = new Vector2 (circle.currentPos.x, circle.currentPos.y + distanceFromCenter);
			attackPointInside = new Vector2 (currentPos.x, currentPos.y - 2f * attackPointOffset);
			attackPointOutside = new Vector2 (currentPos.x, currentPos.y + attackPointOffset);
			break;
		case (int)General.Direction.Left:
			currentPos = new Vector2 (circle.currentPos.x - distanceFromCenter, circle.currentPos.y);
			attackPointInside = new Vector2 (currentPos.x + 2f * attackPointOffset, currentPos.y);
			attackPointOutside = new Vector2 (currentPos.x - attackPointOffset, currentPos.y);
			break;
		case (int)General.Direction.Down:
			currentPos = new Vector2 (circle.currentPos.x, circle.currentPos.y - distanceFromCenter);
			attackPointInside = new Vector2 (currentPos.x, currentPos.y + 2f * attackPointOffset);
			attackPointOutside = new Vector2 (currentPos.x, currentPos.y - attackPointOffset);
			break;
		}
	}

	/// <summary>
	/// Asks the circle whether a connection leaves in this wall's direction.
	/// </summary>
	public int HasConnection () {
		return circle.ConnectionInDirectionExists (circleAreaToSplit);
	}
}

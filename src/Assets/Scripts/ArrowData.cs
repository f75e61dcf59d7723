/*
 * Serializable snapshot of one arrow for saving. Refresh looks up the arrow at index id in
 * general.arrows and copies its position, speeds and target point. It stores the target, shooter,
 * circle and player as list indices, which are -1 when the object is not in its list.
 */
using UnityEngine;

[System.Serializable]
public class ArrowData {
	public int id;
	public float x;
	public float y;
	public int thingTypeId;
	
	public float vspeed;
	public float hspeed;
	public float targetPosX;
	public float targetPosY;
	public int targetThingId;
	public int circleId;
	public int playerId;
	public int shootingThingId;

	public ArrowData(int tid) {
		id = tid;
	}

	/// <summary>
	/// The constructor sets only id, so every other field stays zero until this runs.
	/// </summary>
	public void Refresh() {
		General general = GameObject.Find ("Manager").GetComponent<General>();
		Arrow tarrow = general.arrows[id];
		if(tarrow != null) {
			x = tarrow.currentPos.x;
			y = tarrow.currentPos.y;
			thingTypeId = tarrow.thingType.id;

			vspeed = tarrow.vspeed;
			hspeed = tarrow.hspeed;
			targetPosX = tarrow.targetPos.x;
			targetPosY = tarrow.targetPos.y;
			targetThingId = general.allThings.IndexOf(tarrow.targetThing);
			circleId = general.circles.IndexOf(tarrow.circle);
			playerId = general.players.IndexOf(tarrow.player);
			shootingThingId = general.allThings.IndexOf(tarrow.shootingThing);
		}
	}
}

/*
 * Serializable snapshot of one circle, addressed by its index in general.circles. Refresh copies
 * the live circle's state into plain fields and turns object references into list indices, so the
 * data can be stored without the scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CircleData {
	public int id;
	public float x;
	public float y;
	public int isVisible;
	public int contentIsCreated;
	public float reUnDiscoverTimer;

	public List<int> connectedCirclesIds = new List<int>();
	public List<int> connectedCircleDirections = new List<int>();
	public List<int> connectionsIds = new List<int>();

	public int terrainTypeId;

	public float difficulty;
	public float richness;

	public List<int> hasBeenOwnedByPlayers = new List<int>();
	public List<int> maxThingsToSpawn = new List<int>();
	public List<float> thingsToSpawnCooldowns = new List<float>();

	public int ownerId;
	public int hasEverBeenDiscovered;


	public CircleData (int tid) {
		id = tid;
	}

	/// <summary>
	/// Looks up the Manager by name on each call, so that object must be present in the scene.
	/// </summary>
	public void Refresh () {
		General general = GameObject.Find ("Manager").GetComponent<General> ();
		Circle circle = general.circles [id];
		x = general.circles [id].currentPos.x;
		y = general.circles [id].currentPos.y;

		isVisible = circle.isVisible;
		contentIsCreated = circle.contentIsCreated;
		reUnDiscoverTimer = circle.reUnDiscoverTimer;

		connectedCirclesIds.Clear ();
		foreach (Circle connectedCircle in circle.connectedCircles) {
			// Connected circles and connections are saved as their positions in general's lists,
			// and IndexOf gives -1 for any item not found there.
			connectedCirclesIds.Add(general.circles.IndexOf(connectedCircle));
		}
		// This list and the two spawn lists below are assigned by reference, not rebuilt, so they
		// remain the circle's own List objects.
		connectedCircleDirections = circle.connectedCircleDirections;
		connectionsIds.Clear ();
		foreach (Connection connection in circle.connections) {
			connectionsIds.Add(general.connections.IndexOf(connection));
		}

		terrainTypeId = circle.terrainType.id;

		difficulty = circle.difficulty;
		richness = circle.richness;

		hasBeenOwnedByPlayers.Clear ();
		// Adds one entry per player in general.players order, read from the circle's array at that
		// player's id. The null checks only log and do not stop the loop.
		foreach (Player player in general.players) {
			if (player == null) {
				Debug.LogError ("p null");
			}
			if (circle == null) {
				Debug.LogError ("t null");
			}
			if (circle.hasBeenOwnedByPlayers == null) {
				Debug.LogError ("t.hasBeenOwnedByPlayers is null");
			}
			hasBeenOwnedByPlayers.Add (circle.hasBeenOwnedByPlayers [ player.id ]);
		}

		ownerId = circle.owner.id;
		hasEverBeenDiscovered = circle.hasEverBeenDiscovered;

		maxThingsToSpawn = circle.maxThingsToSpawn;
		thingsToSpawnCooldowns = circle.thingsToSpawnCooldowns;
	}

}

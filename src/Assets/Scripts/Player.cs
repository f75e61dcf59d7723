/*
 * Holds one faction's state for a match: identity, color, AI settings, resource totals,
 * per-thing-type counters, research flags, and the Things and Circles it owns. The constructor
 * reads General and ManageContent from the object named Manager, applies the defaults for its id,
 * and sizes every counter list to the current number of resource, thing or tech types, so those
 * lists are indexed by type id. GainResource and GainTech later update these lists in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player {

	public int id;
	public string name;
	public Color color;
	public int isVisible;
	public int canDiscover;
	public int strategyId;
	public float minSpawnDistanceFromStart;
	public float AIValueBudgetMultiplier;
	public List<int> resources = new List<int>();
	public List<int> resourcesHarvestedEver = new List<int>();
	public List<int> thingsOfType = new List<int>();
	public List<int> thingsOfTypeCreatedEver = new List<int>();
	public List<int> thingsOfTypeFraggedEver = new List<int>();
	public List<int> techTypeIsResearched = new List<int>();
	public int levelsGainedEver;
	public Circle startCircle;
	public List<Thing> things = new List<Thing>();
	public List<Circle> circles = new List<Circle>();

	// 0 Gaia, 1 the human, 2-4 monster factions, 5-7 AI opponents
	public Player (int tid) {
		General general = GameObject.Find("Manager").GetComponent<General>();
		ManageContent manageContent = general.manageContent;
		// The spacing is the circle size plus two half connections. With circleSizeInNodes 4 and
		// halfConnectionLength 1 it is 6, so Orange must spawn at least 9 from the start and
		// Purple at least 15.
		float tcircleSpacing = general.circleSizeInNodes + 2f * general.halfConnectionLength;

		id = tid;
		color = general.manageUI.playerColors[id];
		isVisible = 0;
		canDiscover = 0;
		strategyId = 0;
		minSpawnDistanceFromStart = 0f;
		AIValueBudgetMultiplier = 1f;
		levelsGainedEver = 0;
		startCircle = null;

		// Names, strategies, spawn distances and budgets of the factions are guesses
		switch (id) {
			case 0:
				name = "Nature";
				break;
			case 1:
				name = general.playerName;
				isVisible = 1;
				canDiscover = 1;
				break;
			case 2:
				name = "Red Kingdom";
				strategyId = 2;
				break;
			case 3:
				name = "Orange Kingdom";
				strategyId = 1;
				minSpawnDistanceFromStart = 1.5f * tcircleSpacing;
				AIValueBudgetMultiplier = 1.3f;
				break;
			case 4:
				name = "Purple Kingdom";
				strategyId = 1;
				minSpawnDistanceFromStart = 2.5f * tcircleSpacing;
				AIValueBudgetMultiplier = 1.6f;
				break;
			case 5:
				name = "Green Empire";
				break;
			case 6:
				name = "Dark Empire";
				break;
			default:
				name = "Brown Empire";
				break;
		}
		// This runs after the switch, so every id from 5 up, including those reaching the default
		// branch, can discover and uses strategy 3, whatever its case set.
		if (id >= 5) {
			canDiscover = 1;
			strategyId = 3;
		}

		for (int ti = 0; ti < manageContent.resourceTypes.Count; ti++) {
			resources.Add(0);
			resourcesHarvestedEver.Add(0);
		}
		// Only the human and ids from 5 up get here. It needs at least two resource types, or the
		// indexers throw.
		if (canDiscover == 1) {
			// Enough for the first Storehouse (50 wood) and a Worker (150 food): a guess
			resources[0] = 100;
			resources[1] = 150;
		}

		for (int ti = 0; ti < manageContent.thingTypes.Count; ti++) {
			thingsOfType.Add(0);
			thingsOfTypeCreatedEver.Add(0);
			thingsOfTypeFraggedEver.Add(0);
		}

		for (int ti = 0; ti < manageContent.techTypes.Count; ti++) {
			techTypeIsResearched.Add(0);
		}
	}

	public void GainResource (int resourceId, int amount) {
		// The current and lifetime totals move together, so a negative amount lowers both.
		resources[resourceId] += amount;
		resourcesHarvestedEver[resourceId] += amount;
	}

	public void GainTech (int techId) {
		ManageContent manageContent = GameObject.Find("Manager").GetComponent<ManageContent>();
		TechType ttechType = manageContent.techTypes[techId];

		// The flag is set before the unlock pass so the requirement loop counts this tech as
		// researched. Otherwise nothing that depends on it could unlock in this call.
		techTypeIsResearched[techId] = 1;

		foreach (Thing tthing in things) {
			tthing.GainTechIfApplicable(ttechType);
		}

		foreach (TechType totherTechType in manageContent.techTypes) {
			// For example, if C needs A and B, researching A leaves C locked while B is still 0,
			// and researching B later unlocks it. Requirements are looked up by their id in
			// techTypeIsResearched.
			if (totherTechType.locked == 1 && totherTechType.unlockRequirements.Contains(ttechType)) {
				int tallResearched = 1;
				foreach (TechType trequirement in totherTechType.unlockRequirements) {
					if (techTypeIsResearched[trequirement.id] == 0) {
						tallResearched = 0;
					}
				}
				if (tallResearched == 1) {
					totherTechType.locked = 0;
				}
			}
		}
	}
}

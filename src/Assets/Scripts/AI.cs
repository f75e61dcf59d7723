/*
 * Runs the computer-controlled players. StartAIs appends one entry per player to each per-player
 * list and calls a setup routine for that player's strategy. Update then ticks every player's
 * timers each unpaused frame, and once per think interval it calls that player's strategy routine.
 * Those routines buy units and buildings, pull threatened units back, and send units from owned
 * circles against neighbouring circles. The lists are indexed both by loop position and by
 * player.id, so each player's id must equal its position in general.players. CleanLastGameAI must
 * run before StartAIs is called for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{

	public General general;

	public GenerateMap generateMap;

	public ManageContent manageContent;

	public ManageUI manageUI;

	/// <summary>
	/// Per-player countdown to the next think. StartAIs seeds it with a random value in [0.1, 1),
	/// so players think on different frames.
	/// </summary>
	public List<float> aiUpdateTimers = new System.Collections.Generic.List<float>();

	/// <summary>
	/// Per-player attack countdown. It is lowered by updateTimerMax on each think, and an attack is
	/// allowed once it reaches 0 or below.
	/// </summary>
	public List<float> aiAttackTimers = new System.Collections.Generic.List<float>();

	public List<float> aiAttackTimerMaxs = new System.Collections.Generic.List<float>();

	/// <summary>
	/// Seconds between two thinks of one player. It is also the amount subtracted from the attack
	/// countdown on each think.
	/// </summary>
	private float updateTimerMax;

	/// <summary>
	/// Set to 1 by StartAIs. Update does nothing until then.
	/// </summary>
	private float startDone;

	/// <summary>
	/// Level time that must pass before basic strategies attack. It is divided by min(2,
	/// difficulty), so difficulty 1 gives 250 s and difficulty 2 or more gives 125 s.
	/// </summary>
	private float timeBeforeFirstAttack;

	private float attackFrequencyFactor;

	/// <summary>
	/// Counts recent attacks across all AI players together. It is capped by maxAttacks and decays
	/// through removeOneSentAttackTimer.
	/// </summary>
	public int sentAttacks;

	public int maxAttacks;

	/// <summary>
	/// -999 means the countdown is idle.
	/// </summary>
	public float removeOneSentAttackTimer;

	public float removeOneSentAttackTimerMax;

	public float timeOfLastAttack;

	public float timeThatConservativesWaitFromLastAttack;

	/// <summary>
	/// Keyed by player id. Holds non-owned, non-boss circles next to the player's circles, sorted
	/// by ascending ownerCombinedAIValue, so entry 0 is the weakest neighbour.
	/// </summary>
	public Dictionary<int, List<Circle>> targetCircles = new Dictionary<int, List<Circle>>();

	public List<Circle> mainGatherCircles = new System.Collections.Generic.List<Circle>();

	public List<Circle> mainSafeCircles = new System.Collections.Generic.List<Circle>();

	/// <summary>
	/// Only FairExpandingUpdate reads these timers, although Update lowers them for every player.
	/// </summary>
	public List<float> aiSlowActionTimers = new System.Collections.Generic.List<float>();

	public List<float> aiSlowActionTimerMaxs = new System.Collections.Generic.List<float>();

	private void Awake()
	{
		// Needs a General component on the same GameObject. The other managers are taken from it.
		this.general = base.GetComponent<General>();
		this.generateMap = this.general.generateMap;
		this.manageContent = this.general.manageContent;
		this.manageUI = this.general.manageUI;
		this.updateTimerMax = 1f;
		this.startDone = 0f;
		this.timeBeforeFirstAttack = 250f;
		this.attackFrequencyFactor = 2f;
		this.removeOneSentAttackTimerMax = 20f;
		this.timeThatConservativesWaitFromLastAttack = 120f;
	}

	public void CleanLastGameAI()
	{
		this.aiUpdateTimers.Clear();
		this.aiSlowActionTimers.Clear();
		this.aiSlowActionTimerMaxs.Clear();
		this.aiAttackTimers.Clear();
		this.aiAttackTimerMaxs.Clear();
		this.targetCircles.Clear();
		this.mainGatherCircles.Clear();
		this.mainSafeCircles.Clear();
	}

	public void StartAIs()
	{
		this.startDone = 1f;
		this.sentAttacks = 0;
		this.timeOfLastAttack = 0f;
		this.removeOneSentAttackTimer = -999f;
		// Example: difficulty 2 gives round(2.4) = 2 attacks. At or below
		// difficultyLevelMultipliers[1] the cap is forced to 1.
		this.maxAttacks = Mathf.RoundToInt(1.2f * this.general.difficulty);
		if (this.general.difficulty <= this.general.difficultyLevelMultipliers[1])
		{
			this.maxAttacks = 1;
		}
		// Entries are appended rather than overwritten. That is why the lists must be cleared
		// between games, or indices would point at the previous game's entries.
		foreach (Player player in this.general.players)
		{
			this.aiUpdateTimers.Add(UnityEngine.Random.Range(0.1f, this.updateTimerMax));
			this.aiAttackTimers.Add(0f);
			this.aiAttackTimerMaxs.Add(0f);
			this.aiSlowActionTimers.Add(0f);
			this.aiSlowActionTimerMaxs.Add(-1f);
			this.targetCircles.Add(player.id, new System.Collections.Generic.List<Circle>());
			this.mainGatherCircles.Add(null);
			this.mainSafeCircles.Add(null);
			// Players with a strategyId outside 0 to 3 still get list entries but no setup.
			if (player.strategyId == 0)
			{
				this.BasicPassiveAwake(player.id);
			}
			else if (player.strategyId == 1)
			{
				this.BasicAggressiveAwake(player.id);
			}
			else if (player.strategyId == 2)
			{
				this.BasicConservativeAwake(player.id);
			}
			else if (player.strategyId == 3)
			{
				this.FairExpandingAwake(player.id);
			}
		}
	}

	private void Update()
	{
		if (this.startDone != 1f)
		{
			return;
		}
		if (this.general.isPaused > 0)
		{
			return;
		}
		// Forgives one sent attack every 20 s. Example: with 3 sent, the count reaches 0 after 60
		// s and the timer returns to idle.
		if (this.removeOneSentAttackTimer != -999f)
		{
			this.removeOneSentAttackTimer -= Time.deltaTime;
			if (this.removeOneSentAttackTimer <= 0f)
			{
				this.sentAttacks--;
				if (this.sentAttacks <= 0)
				{
					this.removeOneSentAttackTimer = -999f;
					this.sentAttacks = 0;
				}
				else
				{
					this.removeOneSentAttackTimer = this.removeOneSentAttackTimerMax;
				}
			}
		}
		for (int i = 0; i < this.general.players.Count; i++)
		{
			this.aiUpdateTimers[i] -= Time.deltaTime;
			this.aiSlowActionTimers[i] -= Time.deltaTime;
			if (this.aiUpdateTimers[i] <= 0f)
			{
				this.aiUpdateTimers[i] = this.updateTimerMax;
				// The attack countdown falls by 1 per think rather than per frame, so
				// aiAttackTimerMaxs is in seconds only while updateTimerMax is 1.
				this.aiAttackTimers[i] -= this.updateTimerMax;
				int strategyId = this.general.players[i].strategyId;
				// Strategy 0 (passive) is never updated after setup.
				if (strategyId != 0)
				{
					if (strategyId != 1)
					{
						if (strategyId != 2)
						{
							if (strategyId == 3)
							{
								this.FairExpandingUpdate(i);
							}
						}
						else
						{
							this.BasicConservativeUpdate(i);
						}
					}
					else
					{
						this.BasicAggressiveUpdate(i);
					}
				}
			}
		}
	}

	private void BasicPassiveAwake(int i)
	{
		this.aiAttackTimerMaxs[i] = -1f;
		this.aiSlowActionTimerMaxs[i] = -1f;
	}

	private void BasicAggressiveAwake(int i)
	{
		// Attack interval is 45 × (1.5 to 2.0) × 2, which is 135 to 180 s. At low difficulty it is
		// multiplied by 1.5, giving 202.5 to 270 s.
		this.aiAttackTimerMaxs[i] = 45f * (1.5f + 0.5f * UnityEngine.Random.value) * this.attackFrequencyFactor;
		if (this.general.difficulty <= this.general.difficultyLevelMultipliers[1])
		{
			this.aiAttackTimerMaxs[i] *= 1.5f;
		}
		this.aiSlowActionTimerMaxs[i] = -1f;
	}

	private void BasicConservativeAwake(int i)
	{
		// Same setup as the aggressive strategy. The conservative strategy differs only in the
		// extra wait applied in BasicConservativeUpdate.
		this.aiAttackTimerMaxs[i] = 45f * (1.5f + 0.5f * UnityEngine.Random.value) * this.attackFrequencyFactor;
		if (this.general.difficulty <= this.general.difficultyLevelMultipliers[1])
		{
			this.aiAttackTimerMaxs[i] *= 1.5f;
		}
		this.aiSlowActionTimerMaxs[i] = -1f;
	}

	private void FairExpandingAwake(int i)
	{
		this.aiAttackTimerMaxs[i] = -1f;
		// Slow actions run every 5 / strength^1.4 seconds. Strength 1 gives 5 s and strength 2
		// gives about 1.9 s.
		this.aiSlowActionTimerMaxs[i] = 5f / Mathf.Pow(this.general.activeAIStrength, 1.4f);
		// Targets must be refreshed first, because the gather circle is chosen next to
		// targetCircles[0].
		this.RefreshTargetableCircles(this.general.players[i]);
		this.SelectMainGatherCircle(this.general.players[i]);
		this.SelectMainSafeCircle(this.general.players[i]);
	}

	private void BasicAggressiveUpdate(int i)
	{
		// The timer is reset whenever these checks pass, even if no circle ends up sending units.
		if (this.sentAttacks < this.maxAttacks && this.general.levelDuration > this.timeBeforeFirstAttack / Mathf.Min(2f, this.general.difficulty) && this.aiAttackTimers[i] <= 0f)
		{
			this.aiAttackTimers[i] = this.aiAttackTimerMaxs[i];
			foreach (Circle circle in this.general.circles)
			{
				// Each qualifying circle has a 50% chance to attack. It must be owned, not the
				// boss circle, free of hostiles, and must hold the player's things.
				if (UnityEngine.Random.value <= 0.5 && circle.owner == this.general.players[i] && circle != this.general.bossCircle && circle.HasNoHostiles(this.general.players[i]) == 1 && circle.HasPlayersThings(this.general.players[i]) == 1)
				{
					// Prefers a random discovered hostile neighbour. Otherwise it picks a friendly
					// discovered neighbour.
					Circle targetCircle = circle.ConnectedHostileEverDiscoveredCircleRandom();
					if (targetCircle == null)
					{
						targetCircle = circle.ConnectedFriendlyEverDiscoveredCircleRandom();
					}
					if (targetCircle != null && targetCircle != this.general.bossCircle)
					{
						this.SendCircleToAttackCircle(circle, targetCircle, this.general.players[i], 0);
						this.sentAttacks++;
						this.timeOfLastAttack = this.general.levelDuration;
						if (this.removeOneSentAttackTimer == -999f)
						{
							this.removeOneSentAttackTimer = this.removeOneSentAttackTimerMax;
						}
						// Stops at the shared cap, which can be reached partway through this loop.
						if (this.sentAttacks >= this.maxAttacks)
						{
							break;
						}
					}
				}
			}
		}
	}

	private void FairExpandingUpdate(int i)
	{
		Player player = this.general.players[i];
		// Runs on every think, even when the strength roll below skips the rest.
		this.RefreshTargetableCircles(this.general.players[i]);
		Circle gatherCircle = this.SelectMainGatherCircle(player);
		this.SelectMainSafeCircle(player);
		int maxThings = 200;
		// Weaker AIs skip some thinks. Strength 0.5 draws from [0, 2] and acts about half the
		// time; strength 0.1 draws from [0, 7] and acts about one time in seven.
		if (this.general.activeAIStrength < 1f && UnityEngine.Random.Range(0f, Mathf.Min(7f, 1f / this.general.activeAIStrength)) > 1f)
		{
			return;
		}
		this.BuildHealerInSafeCircleIfNeeded(player);
		List<Circle> circlesByFoodPotency = new System.Collections.Generic.List<Circle>(player.circles);
		// Sorted by descending aiFoodPotency, so the richest circles get storehouses, workers and
		// farms first.
		circlesByFoodPotency.Sort((Circle c1, Circle c2) => c2.terrainType.aiFoodPotency.CompareTo(c1.terrainType.aiFoodPotency));
		foreach (Circle ownCircle in circlesByFoodPotency)
		{
			// A circle counts as safe after min(5, owned circle count) seconds without battle.
			// With 2 circles that is 2 s.
			if (this.CircleIsSafe(player, ownCircle, Mathf.Min(5f, player.circles.Count)) > 0 && ownCircle.IsValidForBuyingForPlayer(player) == 1)
			{
				this.BuildStoreHouseInCircleIfNeeded(player, ownCircle);
				// Thing caps are staggered: workers are bought only below 150 things, farms below
				// 160, and combat units below 200.
				if (player.things.Count < maxThings - 50)
				{
					this.BuildWorkersInCircleIfNeeded(player, ownCircle);
				}
				if (player.things.Count < maxThings - 40)
				{
					this.BuildFarmsInCircleIfNeeded(player, ownCircle);
				}
			}
		}
		foreach (Circle ownCircle in player.circles)
		{
			// Workers in an unsafe circle are sent to a safe neighbour. Once a worker is sent it
			// is flagged, so it leaves for the first safe neighbour found.
			if (this.CircleIsSafe(player, ownCircle, Mathf.Min(5f, player.circles.Count)) <= 0)
			{
				foreach (Circle connectedCircle in ownCircle.connectedCircles)
				{
					if (this.CircleIsSafe(player, connectedCircle, Mathf.Min(5f, player.circles.Count)) > 0)
					{
						this.RetreatWorkersFromDangerousCircle(player, ownCircle, connectedCircle);
					}
				}
			}
			if (ownCircle.HasNoHostiles(player) == 0)
			{
				this.RetreatReasonableThingToClosestOurCircle(player, ownCircle);
			}
			if (this.mainSafeCircles[player.id] != null)
			{
				this.RetreatReasonableThingsToSafeCircle(player, ownCircle);
			}
		}
		// Combat units are bought when the player can afford a thingTypes[0], or when types 0 and
		// 45 together exceed 20 and make up more than 70% of all things. Example: 30 of 40 things
		// is 75%.
		if (player.things.Count < maxThings && gatherCircle != null && (this.general.HasResourcesToBuy(player, this.manageContent.thingTypes[0]) > 0 || player.thingsOfType[0] + player.thingsOfType[45] > 20 && player.thingsOfType[0] + player.thingsOfType[45] > 0.7 * player.things.Count))
		{
			ThingType thingType = this.ChooseBuildableAggressiveThingType(player, gatherCircle);
			if (thingType != null)
			{
				this.generateMap.Buy(gatherCircle.currentPos.x, gatherCircle.currentPos.y, thingType, gatherCircle, null, player);
			}
		}
		if (this.aiSlowActionTimers[i] <= 0f)
		{
			this.aiSlowActionTimers[i] = this.aiSlowActionTimerMaxs[i];
			// gatherCircle is non-null only when targetCircles has an entry, so index 0 exists
			// here.
			if (gatherCircle != null && this.targetCircles[player.id][0] != null)
			{
				foreach (Circle ownCircle in player.circles)
				{
					if (ownCircle.HasNoHostiles(this.general.players[i]) == 1 && ownCircle.HasPlayersThings(this.general.players[i]) == 1 && ownCircle != this.mainGatherCircles[player.id])
					{
						// Mode 1 leaves behind units that should retreat and domestic units, while
						// other owned circles pool their units in the gather circle.
						this.SendCircleToAttackCircle(ownCircle, this.mainGatherCircles[player.id], this.general.players[i], 1);
					}
				}
				if (gatherCircle.HasNoHostiles(this.general.players[i]) == 1 && gatherCircle.HasPlayersThings(this.general.players[i]) == 1)
				{
					Circle targetCircle = this.targetCircles[player.id][0];
					// Attacks only with clear superiority. A target valued 100 needs more than 190
					// strength in the gather circle.
					if (this.ThingListAttackCaseStrength(player, gatherCircle.things) > 1.7f * targetCircle.ownerCombinedAIValue + 20f)
					{
						this.SendCircleToAttackCircle(gatherCircle, targetCircle, this.general.players[i], 1);
					}
				}
			}
			foreach (Circle ownCircle in player.circles)
			{
				this.MoveWorkersToAnotherCircleIfNeeded(player, ownCircle);
			}
		}
	}

	private void BasicConservativeUpdate(int i)
	{
		if (this.general.levelDuration > this.timeOfLastAttack + this.timeThatConservativesWaitFromLastAttack)
		{
			this.BasicAggressiveUpdate(i);
		}
	}

	private void SendCircleToAttackCircle(Circle c, Circle goToCircle, Player tplayer, int skipUnitsSmartly)
	{
		int sentThings = 0;
		foreach (Thing thing in c.things)
		{
			// With skipUnitsSmartly 0, retreat-worthy and domestic units are sent as well. Units
			// already flagged ignoreTargetSeekingUntilStop are always left out.
			if (thing.player == tplayer && thing.thingType.isMobile > 0 && (thing.thingType.canAttack > 0 || thing.thingType.isTransporter > 0) && thing.ignoreTargetSeekingUntilStop <= 0 && (this.ThingIsReasonableToRetreat(thing) <= 0 && thing.thingType.isDomesticUnitForAI <= 0 || skipUnitsSmartly == 0))
			{
				// A unit moves only if it can walk on the target circle's terrain.
				if (thing.thingType.canWalkInWater == 1 && goToCircle.terrainType.isWater == 1 || thing.thingType.canWalkOnGround == 1 && goToCircle.terrainType.isGround == 1)
				{
					thing.ScreamCharge();
					thing.MoveToRandomPointInCircle(goToCircle);
					// Below strength 0.5, sent units are not told to seek targets in the
					// destination circle.
					if (this.general.activeAIStrength >= 0.5f)
					{
						thing.seekTargetsInConnectedCircle = goToCircle;
					}
					sentThings++;
				}
			}
		}
		// Shows a type-0 event badge when the target belongs to the active player, the camera is
		// more than 7 units away, and no badge already marks that point.
		if (sentThings > 0 && goToCircle.owner == this.general.players[(int)General.PlayerType.Active] && this.general.manageUI.cameraMoves.DistanceFromV2Point(goToCircle.currentPos) > 7f && this.general.manageUI.EventBadgeOfTypeForPointExists(0, goToCircle.currentPos) <= 0)
		{
			this.general.manageUI.CreateEventBadge(0, goToCircle.currentPos);
		}
	}

	private Circle FindTargetableCircle(Player p)
	{
		if (this.targetCircles[p.id].Count > 0)
		{
			return this.targetCircles[p.id][0];
		}
		return null;
	}

	private void RefreshTargetableCircles(Player p)
	{
		// Keeps every non-owned, non-boss circle that touches an owned circle. The break stops a
		// circle from being added once per owned neighbour.
		this.targetCircles[p.id].Clear();
		foreach (Circle circle in this.general.circles)
		{
			if (circle.owner != p && !(circle == this.general.bossCircle))
			{
				foreach (Circle connectedCircle in circle.connectedCircles)
				{
					if (connectedCircle.owner == p)
					{
						this.targetCircles[p.id].Add(circle);
						break;
					}
				}
			}
		}
		this.targetCircles[p.id].Sort((Circle c1, Circle c2) => c1.ownerCombinedAIValue.CompareTo(c2.ownerCombinedAIValue));
	}

	private Circle SelectMainGatherCircle(Player p)
	{
		// Picks the first owned neighbour of the weakest target. If none is found, null is
		// returned and the stored gather circle is left unchanged.
		if (this.targetCircles[p.id].Count > 0)
		{
			foreach (Circle connectedCircle in this.targetCircles[p.id][0].connectedCircles)
			{
				if (connectedCircle.owner == p)
				{
					this.mainGatherCircles[p.id] = connectedCircle;
					return connectedCircle;
				}
			}
		}
		return null;
	}

	private Circle SelectMainSafeCircle(Player p)
	{
		if (p.circles.Count <= 0)
		{
			return null;
		}
		Circle circle;
		if (this.mainSafeCircles[p.id] == null)
		{
			circle = p.circles[0];
		}
		else
		{
			circle = this.mainSafeCircles[p.id];
		}
		// A candidate must have been quiet for at least 1 s longer than the current choice, so the
		// current circle itself never qualifies. It is replaced only by a circle that has been
		// quiet longer and has a neighbour that has been quiet for 1 s and has no hostiles.
		float timeSinceLastBattle = this.general.levelDuration - circle.aiLastBattleEndedMoments[p.id];
		foreach (Circle ownCircle in p.circles)
		{
			if (this.CircleIsSafe(p, ownCircle, timeSinceLastBattle + 1f) > 0)
			{
				foreach (Circle connectedCircle in ownCircle.connectedCircles)
				{
					if (this.CircleIsSafe(p, connectedCircle, 1f) > 0)
					{
						this.mainSafeCircles[p.id] = ownCircle;
						return ownCircle;
					}
				}
			}
		}
		// The fallback is returned but not stored, so with no stored circle the next call starts
		// again from p.circles[0].
		return circle;
	}

	private ThingType ChooseBuildableAggressiveThingType(Player p, Circle c)
	{
		int triesLeft = 100;
		int maxGoldPrice = 0;
		// Owning any type-15 thing lifts the limit on prices[2], so costly choices from
		// buildableInitially become allowed.
		if (p.thingsOfType[15] > 0)
		{
			maxGoldPrice = 99999;
		}
		ThingType thingType;
		// When 50 or fewer things fall outside types 0, 45, 2, 114 and 3, the unit comes from
		// buildableInitially. Otherwise it comes from the elite list with a per-type cap.
		if (p.things.Count - p.thingsOfType[0] - p.thingsOfType[45] - p.thingsOfType[2] - p.thingsOfType[114] - p.thingsOfType[3] <= 50)
		{
			// Range(0, Count − 0.01) floored gives an index from 0 to Count − 1.
			thingType = this.manageContent.buildableInitially[Mathf.FloorToInt(UnityEngine.Random.Range(0f, this.manageContent.buildableInitially.Count - 0.01f))];
			while (triesLeft > 0 && (thingType.isMobile <= 0 || thingType.isWorker == 1 || thingType.healAmount > 0 || thingType.prices[2] > maxGoldPrice))
			{
				thingType = this.manageContent.buildableInitially[Mathf.FloorToInt(UnityEngine.Random.Range(0f, this.manageContent.buildableInitially.Count - 0.01f))];
				triesLeft--;
			}
		}
		else
		{
			thingType = this.manageContent.buildableInitiallyElite[Mathf.FloorToInt(UnityEngine.Random.Range(0f, this.manageContent.buildableInitiallyElite.Count - 0.01f))];
			while (triesLeft > 0 && (thingType.isMobile <= 0 || thingType.isWorker == 1 || thingType.healAmount > 0 || p.thingsOfType[thingType.id] >= thingType.activeAIRecommendedMaxNrOfThis))
			{
				thingType = this.manageContent.buildableInitiallyElite[Mathf.FloorToInt(UnityEngine.Random.Range(0f, this.manageContent.buildableInitiallyElite.Count - 0.01f))];
				triesLeft--;
			}
		}
		// Null is returned once the 100 rerolls are used up.
		if (triesLeft <= 0)
		{
			return null;
		}
		return thingType;
	}

	/// <summary>
	/// Makes sure the circle holds one drop-off thing owned by the player, buying thingTypes[2] for
	/// each one missing.
	/// </summary>
	private void BuildStoreHouseInCircleIfNeeded(Player p, Circle c)
	{
		if (c.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		int dropOffs = 0;
		int wantedDropOffs = 1;
		foreach (Thing thing in c.things)
		{
			if (thing.thingType.isDropOff == 1 && thing.player == p)
			{
				dropOffs++;
				if (dropOffs >= wantedDropOffs)
				{
					break;
				}
			}
		}
		for (int i = 0; i < wantedDropOffs - dropOffs; i++)
		{
			this.generateMap.Buy(c.currentPos.x, c.currentPos.y, this.manageContent.thingTypes[2], c, null, p);
		}
	}

	private void BuildWorkersInCircleIfNeeded(Player p, Circle c)
	{
		if (c.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		int workers = 0;
		float harvestEffort = c.totalHarvestEffort;
		if (this.CircleTerrainIsForFarming(c) > 0)
		{
			harvestEffort += 2f * this.manageContent.HarvestEffortOfThingTypeOnTerrainType(this.manageContent.thingTypes[3], c.terrainType);
		}
		// Wants one worker per 80 harvest effort, rounded up. On farm terrain the effort of two
		// thingTypes[3] is added. Example: effort 170 gives ceil(2.125) = 3.
		int wantedWorkers = Mathf.RoundToInt(Mathf.Ceil(harvestEffort / 80f));
		int hasDropOff = 0;
		foreach (Thing thing in c.things)
		{
			// Any drop-off counts here, whatever its owner.
			if (thing.thingType.isDropOff > 0)
			{
				hasDropOff = 1;
				break;
			}
		}
		if (hasDropOff == 0)
		{
			return;
		}
		foreach (Thing thing in c.things)
		{
			if (thing.thingType.isWorker == 1 && thing.player == p)
			{
				workers++;
				if (workers >= wantedWorkers)
				{
					break;
				}
			}
		}
		// Buys at most 10 workers per call and stops at the first failed purchase.
		int workersToBuy = Mathf.Min(wantedWorkers - workers, 10);
		for (int i = 0; i < workersToBuy; i++)
		{
			Thing thing = this.generateMap.Buy(c.currentPos.x, c.currentPos.y, this.manageContent.thingTypes[0], c, null, p);
			if (thing != null)
			{
				thing.preferredResource = this.manageContent.resourceTypes[1];
			}
			else
			{
				break;
			}
		}
	}

	private void BuildFarmsInCircleIfNeeded(Player p, Circle c)
	{
		if (c.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		// Skips farms when resources[1] is above 800 and exceeds resources[0], or is above 9000.
		// Non-farm terrain is also skipped once the player has more than 2 circles.
		if (p.resources[0] < p.resources[1] && p.resources[1] > 800)
		{
			return;
		}
		if (p.resources[1] > 9000)
		{
			return;
		}
		if (this.CircleTerrainIsForFarming(c) <= 0 && p.circles.Count > 2)
		{
			return;
		}
		int farms = 0;
		int wantedFarms = 2;
		// Counts harvestables of resourceTypes[1] of any owner, up to the 2 wanted.
		foreach (Thing thing in c.things)
		{
			if (thing.thingType.isHarvestable == 1 && thing.thingType.resourceType == this.manageContent.resourceTypes[1])
			{
				farms++;
				if (farms >= wantedFarms)
				{
					break;
				}
			}
		}
		for (int i = 0; i < wantedFarms - farms; i++)
		{
			this.generateMap.Buy(c.currentPos.x, c.currentPos.y, this.manageContent.thingTypes[3], c, null, p);
		}
	}

	private void BuildHealerInSafeCircleIfNeeded(Player p)
	{
		Circle circle = this.mainSafeCircles[p.id];
		if (circle == null)
		{
			return;
		}
		// Skips when the player already owns 2 or more things of types 15 and 36 combined, or when
		// any thing in the safe circle heals.
		if (p.thingsOfType[15] + p.thingsOfType[36] >= 2)
		{
			return;
		}
		if (circle.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		foreach (Thing thing in circle.things)
		{
			if (thing.thingType.healAmount > 0)
			{
				return;
			}
		}
		this.generateMap.Buy(circle.currentPos.x, circle.currentPos.y, this.manageContent.thingTypes[15], circle, null, p);
	}

	private void MoveWorkersToAnotherCircleIfNeeded(Player p, Circle c)
	{
		int workers = 0;
		int aiIdealWorkerCount = c.terrainType.aiIdealWorkerCount;
		foreach (Thing thing in c.things)
		{
			// workers is incremented only for the player's own workers. Example: with an ideal of
			// 3, the fourth worker onward can be moved if it is not already heading elsewhere.
			if (thing.thingType.isWorker == 1 && thing.player == p && ++workers > aiIdealWorkerCount && thing.IsCertainlyMovingToAnotherCircleOrCircleArea() == 0)
			{
				// The random circle may be the same circle. The move happens only if that circle
				// is safe.
				Circle otherCircle = p.circles[Mathf.FloorToInt(UnityEngine.Random.Range(0f, p.circles.Count - 0.001f))];
				if (this.CircleIsSafe(p, otherCircle, Mathf.Min(5f, p.circles.Count)) > 0)
				{
					thing.StopAllMovements();
					thing.ResetTargetThing();
					thing.MoveToRandomPointInCircle(otherCircle);
					// Flagged units are skipped by the retreat and attack routines until they
					// stop.
					thing.ignoreTargetSeekingUntilStop = 1;
				}
			}
		}
	}

	private void RetreatWorkersFromDangerousCircle(Player p, Circle c, Circle destinationCircle)
	{
		foreach (Thing thing in c.things)
		{
			if (thing.thingType.isWorker == 1 && thing.player == p && thing.ignoreTargetSeekingUntilStop == 0)
			{
				thing.StopAllMovements();
				thing.ResetTargetThing();
				thing.MoveToRandomPointInCircle(destinationCircle);
				thing.ignoreTargetSeekingUntilStop = 1;
			}
		}
	}

	private void RetreatReasonableThingsToSafeCircle(Player p, Circle c)
	{
		foreach (Thing thing in c.things)
		{
			if (thing.player == p && thing.ignoreTargetSeekingUntilStop == 0 && this.ThingIsReasonableToRetreat(thing) > 0)
			{
				thing.StopAllMovements();
				thing.ResetTargetThing();
				thing.MoveToRandomPointInCircle(this.mainSafeCircles[p.id]);
				thing.ignoreTargetSeekingUntilStop = 1;
			}
		}
	}

	private void RetreatReasonableThingToClosestOurCircle(Player p, Circle c)
	{
		foreach (Thing thing in c.things)
		{
			if (thing.player == p && thing.ignoreTargetSeekingUntilStop == 0 && this.ThingIsReasonableToRetreat(thing) > 0)
			{
				thing.StopAllMovements();
				thing.ResetTargetThing();
				// If no circle comes back, the thing is still stopped but not moved.
				Circle circle = this.general.ClosestCircleToPointFromCircleList(thing.currentPos.x, thing.currentPos.y, c.connectedCircles, p);
				if (circle != null)
				{
					thing.MoveToRandomPointInCircle(circle);
					thing.ignoreTargetSeekingUntilStop = 1;
				}
			}
		}
	}

	private int CircleIsSafe(Player p, Circle c, float minTimeSinceLastKnowBattle)
	{
		// Example: if the last battle ended at 100 and the minimum is 5, the circle is safe from
		// level time 105 on, provided it has no hostiles.
		return (c.aiLastBattleEndedMoments[p.id] + minTimeSinceLastKnowBattle <= this.general.levelDuration && c.HasNoHostiles(p) != 0) ? 1 : 0;
	}

	private int ThingIsReasonableToRetreat(Thing tthing)
	{
		if (tthing == null)
		{
			return 0;
		}
		// Non-fighters, unattackable things and workers never retreat, and neither do things
		// already in the safe circle.
		if (tthing.thingType.canAttack == 0 || tthing.thingType.canBeAttacked == 0 || tthing.thingType.isWorker == 1)
		{
			return 0;
		}
		if (tthing.circle == this.mainSafeCircles[tthing.player.id])
		{
			return 0;
		}
		if (tthing.thingType.healAmount > 0)
		{
			return 1;
		}
		// Example: at hpMax 100 and hp 40, a level-0 thing with low xp needs hp below 25 to
		// retreat, so hp 20 retreats and hp 40 stays.
		if (tthing.hp < tthing.hpMax * 0.5 || (tthing.hp < 50f && tthing.hpMax > 70f))
		{
			if (tthing.thingType.level > 0)
			{
				return 1;
			}
			if (tthing.xp > tthing.xpMax * 0.5f || tthing.xp > 50f)
			{
				return 1;
			}
			if (tthing.hp < tthing.hpMax * 0.25 || (tthing.hp < 15f && tthing.hpMax > 25f))
			{
				return 1;
			}
		}
		return 0;
	}

	private float ThingListAttackCaseStrength(Player p, List<Thing> tthings)
	{
		float strength = 0f;
		foreach (Thing thing in tthings)
		{
			if (thing != null && thing.player == p && this.UsableForAttacking(thing) > 0)
			{
				// Sums aiValue over the player's mobile attackers that are not domestic and would
				// not retreat.
				strength += thing.thingType.aiValue;
			}
		}
		return strength;
	}

	private int UsableForAttacking(Thing t)
	{
		if (t.thingType.isDomesticUnitForAI == 1)
		{
			return 0;
		}
		if (t.thingType.isMobile <= 0)
		{
			return 0;
		}
		if (t.thingType.canAttack <= 0)
		{
			return 0;
		}
		if (this.ThingIsReasonableToRetreat(t) > 0)
		{
			return 0;
		}
		return 1;
	}

	private int CircleTerrainIsForFarming(Circle c)
	{
		// Terrain with a speedFactor above 0.7 counts as farmland.
		if (c.terrainType.speedFactor > 0.7)
		{
			return 1;
		}
		return 0;
	}
}

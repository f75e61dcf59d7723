using System;
using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{

	public General general;

	public GenerateMap generateMap;

	public ManageContent manageContent;

	public ManageUI manageUI;

	public List<float> aiUpdateTimers = new System.Collections.Generic.List<float>();

	public List<float> aiAttackTimers = new System.Collections.Generic.List<float>();

	public List<float> aiAttackTimerMaxs = new System.Collections.Generic.List<float>();

	private float updateTimerMax;

	private float startDone;

	private float timeBeforeFirstAttack;

	private float attackFrequencyFactor;

	public int sentAttacks;

	public int maxAttacks;

	public float removeOneSentAttackTimer;

	public float removeOneSentAttackTimerMax;

	public float timeOfLastAttack;

	public float timeThatConservativesWaitFromLastAttack;

	public Dictionary<int, List<Circle>> targetCircles = new Dictionary<int, List<Circle>>();

	public List<Circle> mainGatherCircles = new System.Collections.Generic.List<Circle>();

	public List<Circle> mainSafeCircles = new System.Collections.Generic.List<Circle>();

	public List<float> aiSlowActionTimers = new System.Collections.Generic.List<float>();

	public List<float> aiSlowActionTimerMaxs = new System.Collections.Generic.List<float>();

	private void Awake()
	{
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
		this.maxAttacks = Mathf.RoundToInt(1.2f * this.general.difficulty);
		if (this.general.difficulty <= this.general.difficultyLevelMultipliers[1])
		{
			this.maxAttacks = 1;
		}
		foreach (Player current in this.general.players)
		{
			this.aiUpdateTimers.Add(UnityEngine.Random.Range(0.1f, this.updateTimerMax));
			this.aiAttackTimers.Add(0f);
			this.aiAttackTimerMaxs.Add(0f);
			this.aiSlowActionTimers.Add(0f);
			this.aiSlowActionTimerMaxs.Add(-1f);
			this.targetCircles.Add(current.id, new System.Collections.Generic.List<Circle>());
			this.mainGatherCircles.Add(null);
			this.mainSafeCircles.Add(null);
			if (current.strategyId == 0)
			{
				this.BasicPassiveAwake(current.id);
			}
			else if (current.strategyId == 1)
			{
				this.BasicAggressiveAwake(current.id);
			}
			else if (current.strategyId == 2)
			{
				this.BasicConservativeAwake(current.id);
			}
			else if (current.strategyId == 3)
			{
				this.FairExpandingAwake(current.id);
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
				this.aiAttackTimers[i] -= this.updateTimerMax;
				int strategyId = this.general.players[i].strategyId;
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
		this.aiAttackTimerMaxs[i] = 45f * (1.5f + 0.5f * UnityEngine.Random.value) * this.attackFrequencyFactor;
		if (this.general.difficulty <= this.general.difficultyLevelMultipliers[1])
		{
			this.aiAttackTimerMaxs[i] *= 1.5f;
		}
		this.aiSlowActionTimerMaxs[i] = -1f;
	}

	private void BasicConservativeAwake(int i)
	{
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
		this.aiSlowActionTimerMaxs[i] = 5f / Mathf.Pow(this.general.activeAIStrength, 1.4f);
		this.RefreshTargetableCircles(this.general.players[i]);
		this.SelectMainGatherCircle(this.general.players[i]);
		this.SelectMainSafeCircle(this.general.players[i]);
	}

	private void BasicAggressiveUpdate(int i)
	{
		if (this.sentAttacks < this.maxAttacks && this.general.levelDuration > this.timeBeforeFirstAttack / Mathf.Min(2f, this.general.difficulty) && this.aiAttackTimers[i] <= 0f)
		{
			this.aiAttackTimers[i] = this.aiAttackTimerMaxs[i];
			foreach (Circle current in this.general.circles)
			{
				if ((double)UnityEngine.Random.value <= 0.5 && current.owner == this.general.players[i] && current != this.general.bossCircle && current.HasNoHostiles(this.general.players[i]) == 1 && current.HasPlayersThings(this.general.players[i]) == 1)
				{
					Circle circle = current.ConnectedHostileEverDiscoveredCircleRandom();
					if (circle == null)
					{
						circle = current.ConnectedFriendlyEverDiscoveredCircleRandom();
					}
					if (circle != null && circle != this.general.bossCircle)
					{
						this.SendCircleToAttackCircle(current, circle, this.general.players[i], 0);
						this.sentAttacks++;
						this.timeOfLastAttack = this.general.levelDuration;
						if (this.removeOneSentAttackTimer == -999f)
						{
							this.removeOneSentAttackTimer = this.removeOneSentAttackTimerMax;
						}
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
		this.RefreshTargetableCircles(this.general.players[i]);
		Circle circle = this.SelectMainGatherCircle(player);
		this.SelectMainSafeCircle(player);
		int num = 200;
		if (this.general.activeAIStrength < 1f && UnityEngine.Random.Range(0f, Mathf.Min(7f, 1f / this.general.activeAIStrength)) > 1f)
		{
			return;
		}
		this.BuildHealerInSafeCircleIfNeeded(player);
		List<Circle> list = new System.Collections.Generic.List<Circle>(player.circles);
		list.Sort((Circle c1, Circle c2) => c2.terrainType.aiFoodPotency.CompareTo(c1.terrainType.aiFoodPotency));
		foreach (Circle current in list)
		{
			if (this.CircleIsSafe(player, current, Mathf.Min(5f, (float)player.circles.Count)) > 0 && current.IsValidForBuyingForPlayer(player) == 1)
			{
				this.BuildStoreHouseInCircleIfNeeded(player, current);
				if (player.things.Count < num - 50)
				{
					this.BuildWorkersInCircleIfNeeded(player, current);
				}
				if (player.things.Count < num - 40)
				{
					this.BuildFarmsInCircleIfNeeded(player, current);
				}
			}
		}
		foreach (Circle current2 in player.circles)
		{
			if (this.CircleIsSafe(player, current2, Mathf.Min(5f, (float)player.circles.Count)) <= 0)
			{
				foreach (Circle current3 in current2.connectedCircles)
				{
					if (this.CircleIsSafe(player, current3, Mathf.Min(5f, (float)player.circles.Count)) > 0)
					{
						this.RetreatWorkersFromDangerousCircle(player, current2, current3);
					}
				}
			}
			if (current2.HasNoHostiles(player) == 0)
			{
				this.RetreatReasonableThingToClosestOurCircle(player, current2);
			}
			if (this.mainSafeCircles[player.id] != null)
			{
				this.RetreatReasonableThingsToSafeCircle(player, current2);
			}
		}
		if (player.things.Count < num && circle != null && (this.general.HasResourcesToBuy(player, this.manageContent.thingTypes[0]) > 0 || player.thingsOfType[0] + player.thingsOfType[45] > 20 && player.thingsOfType[0] + player.thingsOfType[45] > 0.7 * player.things.Count))
		{
			ThingType thingType = this.ChooseBuildableAggressiveThingType(player, circle);
			if (thingType != null)
			{
				this.generateMap.Buy(circle.currentPos.x, circle.currentPos.y, thingType, circle, null, player);
			}
		}
		if (this.aiSlowActionTimers[i] <= 0f)
		{
			this.aiSlowActionTimers[i] = this.aiSlowActionTimerMaxs[i];
			if (circle != null && this.targetCircles[player.id][0] != null)
			{
				foreach (Circle current4 in player.circles)
				{
					if (current4.HasNoHostiles(this.general.players[i]) == 1 && current4.HasPlayersThings(this.general.players[i]) == 1 && current4 != this.mainGatherCircles[player.id])
					{
						Circle circle2 = this.mainGatherCircles[player.id];
						this.SendCircleToAttackCircle(current4, circle2, this.general.players[i], 1);
					}
				}
				if (circle.HasNoHostiles(this.general.players[i]) == 1 && circle.HasPlayersThings(this.general.players[i]) == 1)
				{
					Circle circle3 = this.targetCircles[player.id][0];
					if (this.ThingListAttackCaseStrength(player, circle.things) > 1.7f * circle3.ownerCombinedAIValue + 20f)
					{
						this.SendCircleToAttackCircle(circle, circle3, this.general.players[i], 1);
					}
				}
			}
			foreach (Circle current5 in player.circles)
			{
				this.MoveWorkersToAnotherCircleIfNeeded(player, current5);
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
		int num = 0;
		foreach (Thing current in c.things)
		{
			if (current.player == tplayer && current.thingType.isMobile > 0 && (current.thingType.canAttack > 0 || current.thingType.isTransporter > 0) && current.ignoreTargetSeekingUntilStop <= 0 && (this.ThingIsReasonableToRetreat(current) <= 0 && current.thingType.isDomesticUnitForAI <= 0 || skipUnitsSmartly == 0))
			{
				if (current.thingType.canWalkInWater == 1 && goToCircle.terrainType.isWater == 1 || current.thingType.canWalkOnGround == 1 && goToCircle.terrainType.isGround == 1)
				{
					current.ScreamCharge();
					current.MoveToRandomPointInCircle(goToCircle);
					if (this.general.activeAIStrength >= 0.5f)
					{
						current.seekTargetsInConnectedCircle = goToCircle;
					}
					num++;
				}
			}
		}
		if (num > 0 && goToCircle.owner == this.general.players[1] && this.general.manageUI.cameraMoves.DistanceFromV2Point(goToCircle.currentPos) > 7f && this.general.manageUI.EventBadgeOfTypeForPointExists(0, goToCircle.currentPos) <= 0)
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
		this.targetCircles[p.id].Clear();
		foreach (Circle current in this.general.circles)
		{
			if (current.owner != p && !(current == this.general.bossCircle))
			{
				foreach (Circle current2 in current.connectedCircles)
				{
					if (current2.owner == p)
					{
						this.targetCircles[p.id].Add(current);
						break;
					}
				}
			}
		}
		this.targetCircles[p.id].Sort((Circle c1, Circle c2) => c1.ownerCombinedAIValue.CompareTo(c2.ownerCombinedAIValue));
	}

	private Circle SelectMainGatherCircle(Player p)
	{
		if (this.targetCircles[p.id].Count > 0)
		{
			foreach (Circle current in this.targetCircles[p.id][0].connectedCircles)
			{
				if (current.owner == p)
				{
					this.mainGatherCircles[p.id] = current;
					return current;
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
		float num = this.general.levelDuration - circle.aiLastBattleEndedMoments[p.id];
		foreach (Circle current in p.circles)
		{
			if (this.CircleIsSafe(p, current, num + 1f) > 0)
			{
				foreach (Circle current2 in current.connectedCircles)
				{
					if (this.CircleIsSafe(p, current2, 1f) > 0)
					{
						this.mainSafeCircles[p.id] = current;
						return current;
					}
				}
			}
		}
		return circle;
	}

	private ThingType ChooseBuildableAggressiveThingType(Player p, Circle c)
	{
		int num = 100;
		int num2 = 0;
		if (p.thingsOfType[15] > 0)
		{
			num2 = 99999;
		}
		ThingType thingType;
		if (p.things.Count - p.thingsOfType[0] - p.thingsOfType[45] - p.thingsOfType[2] - p.thingsOfType[114] - p.thingsOfType[3] <= 50)
		{
			thingType = this.manageContent.buildableInitially[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)this.manageContent.buildableInitially.Count - 0.01f))];
			while (num > 0 && (thingType.isMobile <= 0 || thingType.isWorker == 1 || thingType.healAmount > 0 || thingType.prices[2] > num2))
			{
				thingType = this.manageContent.buildableInitially[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)this.manageContent.buildableInitially.Count - 0.01f))];
				num--;
			}
		}
		else
		{
			thingType = this.manageContent.buildableInitiallyElite[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)this.manageContent.buildableInitiallyElite.Count - 0.01f))];
			while (num > 0 && (thingType.isMobile <= 0 || thingType.isWorker == 1 || thingType.healAmount > 0 || p.thingsOfType[thingType.id] >= thingType.activeAIRecommendedMaxNrOfThis))
			{
				thingType = this.manageContent.buildableInitiallyElite[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)this.manageContent.buildableInitiallyElite.Count - 0.01f))];
				num--;
			}
		}
		if (num <= 0)
		{
			return null;
		}
		return thingType;
	}

	private void BuildStoreHouseInCircleIfNeeded(Player p, Circle c)
	{
		if (c.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		int num = 0;
		int num2 = 1;
		foreach (Thing current in c.things)
		{
			if (current.thingType.isDropOff == 1 && current.player == p)
			{
				num++;
				if (num >= num2)
				{
					break;
				}
			}
		}
		for (int i = 0; i < num2 - num; i++)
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
		int num = 0;
		float num2 = c.totalHarvestEffort;
		if (this.CircleTerrainIsForFarming(c) > 0)
		{
			num2 += 2f * this.manageContent.HarvestEffortOfThingTypeOnTerrainType(this.manageContent.thingTypes[3], c.terrainType);
		}
		int num3 = Mathf.RoundToInt(Mathf.Ceil(num2 / 80f));
		int num4 = 0;
		foreach (Thing current in c.things)
		{
			if (current.thingType.isDropOff > 0)
			{
				num4 = 1;
				break;
			}
		}
		if (num4 == 0)
		{
			return;
		}
		foreach (Thing current2 in c.things)
		{
			if (current2.thingType.isWorker == 1 && current2.player == p)
			{
				num++;
				if (num >= num3)
				{
					break;
				}
			}
		}
		int num5 = Mathf.Min(num3 - num, 10);
		for (int i = 0; i < num5; i++)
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
		int num = 0;
		int num2 = 2;
		foreach (Thing current in c.things)
		{
			if (current.thingType.isHarvestable == 1 && current.thingType.resourceType == this.manageContent.resourceTypes[1])
			{
				num++;
				if (num >= num2)
				{
					break;
				}
			}
		}
		for (int i = 0; i < num2 - num; i++)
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
		if (p.thingsOfType[15] + p.thingsOfType[36] >= 2)
		{
			return;
		}
		if (circle.IsValidForBuyingForPlayer(p) == 0)
		{
			return;
		}
		foreach (Thing current in circle.things)
		{
			if (current.thingType.healAmount > 0)
			{
				return;
			}
		}
		this.generateMap.Buy(circle.currentPos.x, circle.currentPos.y, this.manageContent.thingTypes[15], circle, null, p);
	}

	private void MoveWorkersToAnotherCircleIfNeeded(Player p, Circle c)
	{
		int num = 0;
		int aiIdealWorkerCount = c.terrainType.aiIdealWorkerCount;
		foreach (Thing current in c.things)
		{
			if (current.thingType.isWorker == 1 && current.player == p && ++num > aiIdealWorkerCount && current.IsCertainlyMovingToAnotherCircleOrCircleArea() == 0)
			{
				Circle circle = p.circles[Mathf.FloorToInt(UnityEngine.Random.Range(0f, (float)p.circles.Count - 0.001f))];
				if (this.CircleIsSafe(p, circle, Mathf.Min(5f, (float)p.circles.Count)) > 0)
				{
					current.StopAllMovements();
					current.ResetTargetThing();
					current.MoveToRandomPointInCircle(circle);
					current.ignoreTargetSeekingUntilStop = 1;
				}
			}
		}
	}

	private void RetreatWorkersFromDangerousCircle(Player p, Circle c, Circle destinationCircle)
	{
		foreach (Thing current in c.things)
		{
			if (current.thingType.isWorker == 1 && current.player == p && current.ignoreTargetSeekingUntilStop == 0)
			{
				current.StopAllMovements();
				current.ResetTargetThing();
				current.MoveToRandomPointInCircle(destinationCircle);
				current.ignoreTargetSeekingUntilStop = 1;
			}
		}
	}

	private void RetreatReasonableThingsToSafeCircle(Player p, Circle c)
	{
		foreach (Thing current in c.things)
		{
			if (current.player == p && current.ignoreTargetSeekingUntilStop == 0 && this.ThingIsReasonableToRetreat(current) > 0)
			{
				current.StopAllMovements();
				current.ResetTargetThing();
				current.MoveToRandomPointInCircle(this.mainSafeCircles[p.id]);
				current.ignoreTargetSeekingUntilStop = 1;
			}
		}
	}

	private void RetreatReasonableThingToClosestOurCircle(Player p, Circle c)
	{
		foreach (Thing current in c.things)
		{
			if (current.player == p && current.ignoreTargetSeekingUntilStop == 0 && this.ThingIsReasonableToRetreat(current) > 0)
			{
				current.StopAllMovements();
				current.ResetTargetThing();
				Circle circle = this.general.ClosestCircleToPointFromCircleList(current.currentPos.x, current.currentPos.y, c.connectedCircles, p);
				if (circle != null)
				{
					current.MoveToRandomPointInCircle(circle);
					current.ignoreTargetSeekingUntilStop = 1;
				}
			}
		}
	}

	private int CircleIsSafe(Player p, Circle c, float minTimeSinceLastKnowBattle)
	{
		return (c.aiLastBattleEndedMoments[p.id] + minTimeSinceLastKnowBattle <= this.general.levelDuration && c.HasNoHostiles(p) != 0) ? 1 : 0;
	}

	private int ThingIsReasonableToRetreat(Thing tthing)
	{
		if (tthing == null)
		{
			return 0;
		}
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
		if (tthing.hp < (double)tthing.hpMax * 0.5 || (tthing.hp < 50f && tthing.hpMax > 70f))
		{
			if (tthing.thingType.level > 0)
			{
				return 1;
			}
			if (tthing.xp > tthing.xpMax * 0.5f || tthing.xp > 50f)
			{
				return 1;
			}
			if (tthing.hp < (double)tthing.hpMax * 0.25 || (tthing.hp < 15f && tthing.hpMax > 25f))
			{
				return 1;
			}
		}
		return 0;
	}

	private float ThingListAttackCaseStrength(Player p, List<Thing> tthings)
	{
		float num = 0f;
		foreach (Thing current in tthings)
		{
			if (current != null && current.player == p && this.UsableForAttacking(current) > 0)
			{
				num += current.thingType.aiValue;
			}
		}
		return num;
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
		if ((double)c.terrainType.speedFactor > 0.7)
		{
			return 1;
		}
		return 0;
	}
}

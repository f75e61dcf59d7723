/*
 * A serializable snapshot of one Thing's runtime state for saving. Refresh copies fields from the
 * live Thing at general.allThings[id]. It turns object references into list indices, with -1 for
 * none, and splits vectors into separate floats, so the record holds only numbers and lists.
 * Refresh overwrites every copied field, so calling it again brings a stale snapshot up to date.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ThingData{

	/// <summary>
	/// This is the Thing's position in general.allThings, and Refresh reads the Thing from that
	/// slot.
	/// </summary>
	public int id;
	public float x;
	public float y;
	public int thingTypeId;
	public float vspeed;
	public float hspeed;
	public int targetThingId;
	public int ignoreTargetSeekingUntilStop;
	public int facingDirection;
	public float visualRotation;
	public float visualScale;
	public float targetVisualScale;
	public float hp;
	public int circleId;
	public int carringResourceTypeId;
	public int carringResourceAmount;
	public int resourceAmountTotal;
	public int playerId;
	public int wallPointCircleAreaToSplit;

	public float coolDown;
	public float nonFightActivityCoolDown;
	public float regenCoolDown;
	public int preferredResourceId;
	public int preferredTargetThingId;

	public List<float> movementListX = new List<float>();
	public List<float> movementListY = new List<float>();
	public float moveAgainToTargetTimer;

	public float xp;
	public float poisonDuration;
	public float poisonDps;
	public int lastThingThatAppliedPoisonId;

	public float burnDuration;
	public float burnDps;
	public int lastThingThatAppliedBurnId;
	
	public float freezeDuration;
	public float freezeFactor;
	public float seekTargetTimer;
	public int isBoss;
	public int extraLives;
	
	public int beingKnockedBack;
	public float knockBackTargetPosX;
	public float knockBackTargetPosY;
	public int transportingThingId;
	
	public List<int> noTargetSpawnedThingsIds = new List<int>();

	public float haveBeenStandingTime;
	public float sleepingUntil;
	
	public float passiveIncomeCoolDown;

	public float traitHpMaxFactor;
	public float traitXpMaxFactor;
	public float traitDamageFactor;
	public float traitRegenFactor;
	public float traitProfitFactor;
	public float traitFireDamageFactor;
	public float traitFreezeFactorFactor;
	public float traitPoisonDamageFactor;
	public float traitTerrainPenaltyFactor;

	/// <summary>
	/// Only id is set here. Every other field keeps its default, zero or an empty list, until
	/// Refresh runs.
	/// </summary>
	public ThingData(int tid){
		id = tid;
	}

	public void Refresh(){
		General general = GameObject.FindGameObjectWithTag("Manager").GetComponent<General>();
		Thing _thing = general.allThings[id];
		x = _thing.currentPos.x;
		y = _thing.currentPos.y;
		thingTypeId = _thing.thingType.id;
		vspeed = _thing.vspeed;
		hspeed = _thing.hspeed;
		// References to other Things are stored as their index in general.allThings. IndexOf gives
		// -1 when the object is not found there.
		targetThingId = general.allThings.IndexOf(_thing.targetThing);
		ignoreTargetSeekingUntilStop = _thing.ignoreTargetSeekingUntilStop;
		facingDirection = _thing.facingDirection;
		visualRotation = _thing.visualRotation;
		visualScale = _thing.visualScale;
		targetVisualScale = _thing.targetVisualScale;
		hp = _thing.hp;
		circleId = general.circles.IndexOf(_thing.circle);
		// The -1 is set before the null check, so it remains as the marker for carrying no
		// resource type.
		carringResourceTypeId = -1;
		if(_thing.carringResourceType != null){
			carringResourceTypeId = _thing.carringResourceType.id;
		}
		carringResourceAmount = _thing.carringResourceAmount;
		resourceAmountTotal = _thing.resourceAmountTotal;
		playerId = _thing.player.id;
		// -1 stands for a Thing without a wallPoint.
		wallPointCircleAreaToSplit = (_thing.wallPoint != null) ? _thing.wallPoint.circleAreaToSplit : -1;
		// A wall that lacks its wallPoint is only logged, and saving continues with -1 stored.
		if(_thing.thingType.isWall == 1 && _thing.wallPoint == null){
			Debug.LogError("Saving thing. Is wall but wallpoint null");
		}
		coolDown = _thing.coolDown;
		nonFightActivityCoolDown = _thing.nonFightActivityCoolDown;
		regenCoolDown = _thing.regenCoolDown;
		preferredResourceId = _thing.preferredResource.id;
		preferredTargetThingId = general.allThings.IndexOf(_thing.preferredTargetThing);
		// The lists are cleared first so that repeated Refresh calls replace the entries instead
		// of appending. Index i of both lists together gives the i-th point of movementList; for
		// example, [(1,2),(3,4)] becomes X [1,3] and Y [2,4].
		movementListX.Clear();
		movementListY.Clear();
		foreach(Vector2 _movement in _thing.movementList){
			movementListX.Add(_movement.x);
			movementListY.Add(_movement.y);
		}
		moveAgainToTargetTimer = _thing.moveAgainToTargetTimer;
		xp = _thing.xp;
		poisonDuration = _thing.poisonDuration;
		poisonDps = _thing.poisonDps;
		lastThingThatAppliedPoisonId = general.allThings.IndexOf(_thing.lastThingThatAppliedPoison);
		burnDuration = _thing.burnDuration;
		burnDps = _thing.burnDps;
		lastThingThatAppliedBurnId = general.allThings.IndexOf(_thing.lastThingThatAppliedBurn);
		freezeDuration = _thing.freezeDuration;
		freezeFactor = _thing.freezeFactor;
		seekTargetTimer = _thing.seekTargetTimer;
		isBoss = _thing.isBoss;
		extraLives = _thing.extraLives;
		beingKnockedBack = _thing.beingKnockedBack;
		// knockBackTargetPos is split into two floats, the same way as the movement points.
		knockBackTargetPosX = _thing.knockBackTargetPos.x;
		knockBackTargetPosY = _thing.knockBackTargetPos.y;
		transportingThingId = general.allThings.IndexOf(_thing.transportingThing);
		// Null entries are skipped, so this list can be shorter than noTargetSpawnedThings, and
		// its positions need not match the source's.
		noTargetSpawnedThingsIds.Clear();
		for(int i = 0; i < _thing.noTargetSpawnedThings.Count; i++){
			if(_thing.noTargetSpawnedThings[i] != null){ // Made to prevent null ref exception (will skip the null ref and continue with the next one)
				noTargetSpawnedThingsIds.Add(general.allThings.IndexOf(_thing.noTargetSpawnedThings[i]));
			}
		}
		haveBeenStandingTime = _thing.haveBeenStandingTime;
		sleepingUntil = _thing.sleepingUntil;
		passiveIncomeCoolDown = _thing.passiveIncomeCoolDown;
		traitHpMaxFactor = _thing.traitHpMaxFactor;
		traitXpMaxFactor = _thing.traitXpMaxFactor;
		traitDamageFactor = _thing.traitDamageFactor;
		traitRegenFactor = _thing.traitRegenFactor;
		traitProfitFactor = _thing.traitProfitFactor;
		traitFireDamageFactor = _thing.traitFireDamageFactor;
		traitFreezeFactorFactor = _thing.traitFreezeFactorFactor;
		traitPoisonDamageFactor = _thing.traitPoisonDamageFactor;
		traitTerrainPenaltyFactor = _thing.traitTerrainPenaltyFactor;
	}
}

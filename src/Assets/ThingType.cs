/*
 * Holds every configurable property of one kind of thing on the map. The constructor fills in
 * defaults, which content setup then overwrites. Several fields start at -1 to mean "not set", and
 * ManageContent's derived-value methods replace them: aiValue, xpForFight and xpForFrag. Other
 * fields, such as toolTip, previousLevelThingType and isDomesticUnitForAI, are derived there from
 * the rest. Yes/no properties are stored as ints.
 */
using UnityEngine;
using System.Collections.Generic; // this is needed to use lists. (Array on Steroids)

public class ThingType {
	public int 				id;
	public string 			name;
	public Sprite 			sprite;
	public Sprite			spriteWater;
	public Sprite			spriteSide;
	public Sprite			spriteBottom;
	public Sprite			spriteTop;
	public Sprite			spriteWeapon;
	public string			description;
	/// <summary>
	/// Built by CreateThingTexts from the other fields; any value set before that is replaced.
	/// </summary>
	public string			toolTip;
	/// <summary>
	/// Shown in brackets on the previous level's tooltip; empty means nothing is shown.
	/// </summary>
	public string			levelupImprovementText;
	/// <summary>
	/// Starts at -1, and SetAIValuesForCombatThingsThatDontHaveIt then fills in 0 or 1. Feeds frag
	/// xp, mystery-box rarity and the AI build order.
	/// </summary>
	public float			aiValue;
	public float 			richnessValue;
	public int				isMobile;
	public int				canWalkInWater;
	public int				canWalkOnGround;
	public float			groundSpeedFactor;
	public float			waterSpeedFactor;
	public float			speed;
	/// <summary>
	/// 1 is neutral: above 1 shows as a bonus and below 1 as waste, so 1.2 reads as a 20% bonus.
	/// </summary>
	public float			workerProfitMultiplier;
	public int				isWorker;
	public int				isDummy;
	public int				canBeAttacked;
	/// <summary>
	/// Checked as == 1 for tooltips but &gt; 0 for AI values, so a value of 2 counts as an attacker
	/// for the AI yet shows no damage line.
	/// </summary>
	public int				canAttack;
	public int				isBuilding;
	public int				isWall;
	public float			pathFindingPenalty;
	public int				isDropOff;
	public float			dropOffMultiplier;
	public int				isHarvestable;
	public ResourceType		resourceType;
	/// <summary>
	/// Must not be 0: HarvestEffortOfThingTypeOnTerrainType divides resourceAmountTotal by it as
	/// ints.
	/// </summary>
	public int				resourceAmountPerHarvest;
	public int				resourceAmountTotal;
	public List<AudioClip>	harvestSoundList = new List<AudioClip>();
	public int				isBuildable;
	public int 				multiBuild;
	public int				isMonster;
	public int 				isAutoSpawnThing;
	public int				hp;
	public float			naturalRegen;
	public float			armor;
	public int				damage;
	public float			knockBackDistance;
	public float			splashRadius;
	public float			lineAttackRadius;
	public float			coolDown;
	public float			nonFightActivityCoolDown;
	public float			noTargetWorkCooldown;
	public float			range;
	public float			accuracyLack;
	public Sprite			arrowSprite;
	public int				arrowParticles;
	public float			arrowSpeed;
	public int				healAmount;
	public int				isNecromancer;
	public ThingType		necromancyResult;
	public int				necromancyResultsNr;
	public List<ThingType>	necromancyTargets = new List<ThingType>();
	public int				iterateTimerMax;
	public int				hasBeenBuiltInThisMap;
	public int 				locked;
	public ThingType 		dropsThingType;
	public int				dropsThingAmount;
	public ThingType		fragCreateThingType;
	public int				fragCreateThingAmount;
	public int				level;
	public int				makesLevelUpSound;
	/// <summary>
	/// -1 means derive. CalculateThingXps sets fight xp to the level, and frag xp to half the AI
	/// value rounded up, with a minimum of 1.
	/// </summary>
	public int 				xpForFight;
	public int 				xpForFrag;
	public int				xpToNextLevel;
	/// <summary>
	/// The type this one turns into when it levels up; SetAdditionalAutomaticValues points that
	/// type's previousLevelThingType back here.
	/// </summary>
	public ThingType		nextLevelThingType;
	public ThingType		previousLevelThingType;
	public List<ThingType> 	unlockRequirements = new List<ThingType>();
	/// <summary>
	/// One amount per resource type, in the same order as ManageContent.resourceTypes;
	/// CreateAILists reads the first four entries of buildable types.
	/// </summary>
	public List<int>		prices = new List<int>();
	public List<int> 		loots = new List<int>();
	public List<float>		lootChances = new List<float>();
	public float			poisonDps;
	public float			poisonDuration;
	public float			burnDps;
	public float			burnDuration;
	public float			freezeFactor;
	public float			freezeDuration;
	public float			circleRegenFactor;
	public float			circleCoolDownFactor;
	public List<ThingType>	noTargetSpawnThingTypes = new List<ThingType>();
	public int				noTargetSpawnCount;
	public int				noTargetSpawnCountMaxPerCircle;
	/// <summary>
	/// -1 means the thing does not degrade. Any other value keeps it out of mystery boxes, and a
	/// positive value appears on the tooltip in seconds.
	/// </summary>
	public float			unSpawnDelay;
	public float			aiUnspawnDelayFactor;
	public int				groupId;
	public int				rallyToMeGroupId;
	public float			rallyToMeCoolDown;
	public string			nonMobileAnimation;
	public string			mobileAnimation;
	public int				bossOnly; 						// it is only in AI boss types
	public Sprite			ownerSprite;
	public float			colliderRadius;
	public int				isMysteryBox;
	public float			mysteryBoxRarity; 				// higher the number, the rarer a thing is. -1 is not a mysterybox option
	public int				noSpriteHorisontalFlip;
	public float			uiOrder; 						// the lower number, the higher the priority to be on top
	public int				isTransporter;
	public int				ownsButtonGroup;				// a number indicating ID of group represented in G buttons, -1 if non value
	public List<int>		inButtonGroups = new List<int>(); // IDs of the button groups this thing appears in
	public int				altarType;
	public int				ownerIsCircleOwner;				// if this type is the owner type itself, set to 1
	public int				extraLives;
	public int				extraLivesFromPreviousLevels;
	public int				givesExtraLivesToFragger;
	public int				canCreateDeadThing;
	public int				alwaysForOwner;
	public int				effectOnFragger;
	public List<ThingType>	effectOnFraggerThingTypes = new List<ThingType>();
	public List<float>		effectOnFraggerOddsForNotThis = new List<float>();
	public float			lifeStealFactor;					// share of its damage it gets back as health
	public int				canBeHealed;						// 1 if it can be healed
	public float			beingKnockbackedFactor;				// 0 if a thing won't be knocked back when hit
	public float			reSpawnDelay;						// -1 if value never respawns
	public int				canHaveShadow;						// if 1, it gets a shadow under itself
	public Sprite			shadowSprite;						// which sprite the shadow has
	public float			sortOrderOffSet;					// adjust sort order
	public int				isThingLauncher;
	public int				transportedThingIsLiftedOutOfWater;
	public int				isSleepingUntilAwaken;
	public float			periodicXpGain;
	public float			targetSleepDuration;
	public int				attackIsLazer;
	public int				activeAIRecommendedMaxNrOfThis;
	/// <summary>
	/// SetAdditionalAutomaticValues sets this to 1 for workers, healers and harvestables; it never
	/// clears it.
	/// </summary>
	public int				isDomesticUnitForAI;
	public float			passiveIncomeCoolDown;
	public int				isWandering;
	public List<int>		passiveIncomes = new List<int>();
	public List<TechType>	applicableTechs = new List<TechType>();
	
	

	public ThingType ( int tid) {

		// Looks up the Manager object on every construction, so ThingTypes can only be created
		// while that object exists with General and ManageContent on it.
		General general = GameObject.Find("Manager").GetComponent<General>();
		ManageContent manageContent  	= general.gameObject.GetComponent<ManageContent>();

		id							= tid;
		name						= "A thing";
		sprite						= null;
		spriteWater					= null;
		spriteWeapon				= null;
		description					= string.Empty;
		toolTip						= string.Empty;
		levelupImprovementText		= string.Empty;
		aiValue						= -1;
		richnessValue				= 0;

		isMobile					= 0;
		canWalkInWater				= 1;
		canWalkOnGround				= 1;
		groundSpeedFactor				= 1;
		waterSpeedFactor			= 1;
		speed 						= 0.03f;

		hp							= 1;
		naturalRegen				= 0.5f;
		armor						= 0;
		damage 						= 5;
		knockBackDistance			= 0.5f;
		splashRadius				= 0;
		lineAttackRadius			= 0;
		coolDown 					= 0.6f;
		nonFightActivityCoolDown 	= 2f;
		noTargetWorkCooldown		= -1;
		range 						= 1.2f;
		accuracyLack 				= 0.055f;
		arrowParticles				= 0;
		arrowSpeed					= 0.2f;
		healAmount					= 0;
		isNecromancer				= 0;
		necromancyResult			= null;
		necromancyResultsNr			= 1;

		canBeAttacked 				= 0;
		canAttack 					= 0;
		isBuilding 					= 0;
		isWall 						= 0;
		pathFindingPenalty			= 0;
		isWorker					= 0;
		workerProfitMultiplier		= 1;
		isDummy						= 0;

		isDropOff					= 0;
		dropOffMultiplier			= 1;

		isHarvestable 				= 0;
		resourceType 				= null;
		// Scales the per-harvest yield by General's multiplier at creation time; later changes to
		// that multiplier do not reach types already made.
		resourceAmountPerHarvest 	= 5*general.harvestingMultiplier;
		resourceAmountTotal 		= 150;
		// Assigns ManageSound's own chopSounds list, not a copy, so every type shares it until
		// given another list; adding to it changes all of them.
		harvestSoundList 			= general.manageSound.chopSounds;

		isBuildable 				= 0;
		multiBuild					= 1;
		isMonster					= 0;
		isAutoSpawnThing			= 0;
		iterateTimerMax				= 5;
		hasBeenBuiltInThisMap		= 0;
		locked						= 0;
		
		dropsThingType				= null;
		dropsThingAmount			= 1;
		fragCreateThingType			= null;
		fragCreateThingAmount		= 1;
		level 						= 1;
		makesLevelUpSound			= 1;
		xpToNextLevel				= 100;
		xpForFight					= -1;
		xpForFrag					= -1;
		poisonDps						= 0;
		poisonDuration				= 0;
		burnDps						= 0;
		burnDuration				= 0;
		freezeFactor				= 1;
		freezeDuration				= 0;
		circleRegenFactor 			= 1;
		circleCoolDownFactor 		= 1;
		
		noTargetSpawnCount			= 1;
		noTargetSpawnCountMaxPerCircle = 5;
		unSpawnDelay				= -1;
		aiUnspawnDelayFactor		= 1;
		
		groupId						= 0;
		rallyToMeGroupId			= -1;
		rallyToMeCoolDown			= -1;
		
		mobileAnimation				= "Moving";
		nonMobileAnimation			= "HappyHopping";
		
		bossOnly					= 0;
		// The default owner and shadow sprites come from ManageContent's fields, so those fields
		// need their values before types are built.
		ownerSprite					= manageContent.circle100;
		colliderRadius				= 0.5f;
		isMysteryBox				= 0;
		noSpriteHorisontalFlip		= 0;
		// Every type starts as a mystery-box candidate; AdjustThingTypesInMysteryBoxes later
		// removes or rescales it.
		mysteryBoxRarity			= 1;
		uiOrder						= 0;
		isTransporter				= 0;
		ownsButtonGroup				= -1;
		// Every type starts in button group 0, the group CreateAILists looks for; content that
		// should not appear there has to remove it.
		inButtonGroups.Add(0);
		altarType					= -1;
		ownerIsCircleOwner			= 0;
		extraLives					= 0;
		extraLivesFromPreviousLevels = 0;
		givesExtraLivesToFragger	= 0;
		canCreateDeadThing			= 1;
		alwaysForOwner				= -1;
		effectOnFragger				= -1;
		lifeStealFactor				= 0;
		canBeHealed					= 1;
		beingKnockbackedFactor		= 1;
		reSpawnDelay				= -1;
		canHaveShadow				= 1;
		shadowSprite				= manageContent.shadowUnit;
		sortOrderOffSet				= 0;
		isThingLauncher				= 0;
		transportedThingIsLiftedOutOfWater			= 0;

		isSleepingUntilAwaken		= 0;
		periodicXpGain				= 0;
		targetSleepDuration			= 0;
		attackIsLazer				= 0;
		activeAIRecommendedMaxNrOfThis	= 99999;
		isDomesticUnitForAI			= 0;
		passiveIncomeCoolDown		= -1;
		isWandering					= 0;
		
	}	
}

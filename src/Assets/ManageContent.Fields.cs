/*
 * Builds the game's content registry: it holds the sprites assigned in the Unity Inspector for
 * units, buildings, projectiles, terrain and their water variants, plus the lists of resource,
 * tech, thing and terrain types that are filled when the component wakes. Awake looks up the
 * object tagged "Manager", caches its GenerateMap, General and ManageUI components, then calls a
 * fixed sequence of builder methods that populate the type lists, the UI-ordered copies, texts,
 * names and AI lists. CreateResourceTypes makes five resource entries and gives names and colours
 * to the first four. The lists start empty and are only appended to here, so Awake's fixed call
 * order decides what each list contains.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ManageContent : MonoBehaviour {

	//setup
	public List<ThingType> thingTypes = new List<ThingType>();
	/// <summary>
	/// Filled by AssembleThingTypesInUiOrder, which Awake calls only after all thing-type creation
	/// and adjustment calls have run.
	/// </summary>
	public List<ThingType> thingTypesInUiOrder = new List<ThingType>();
	/// <summary>
	/// Any value set in the Inspector is replaced in Awake, which assigns 0.2 before any type is
	/// created.
	/// </summary>
	public float respawnDelayMultiplier;

	/// <summary>
	/// Filled by AssembleTechTypesInUiOrder, which Awake calls right after the thing-type UI list
	/// is assembled.
	/// </summary>
	public List<TechType> techTypesInUiOrder = new List<TechType>();

	/// <summary>
	/// Filled by CreateResourceTypes; each entry's list index equals the integer passed to its
	/// constructor, because the list is empty when that loop runs.
	/// </summary>
	public List<ResourceType> resourceTypes = new List<ResourceType>();
	/// <summary>
	/// Starts empty and is filled by CreateTechTypes, which Awake calls before CreateThingTypes.
	/// </summary>
	public List<TechType> techTypes = new List<TechType>();

	//images
	public Sprite workerSprite;
	public Sprite workerL2Sprite;
	public Sprite dustSprite;
	public Sprite knightSprite;
	public Sprite knightL2Sprite;
	public Sprite knightL3Sprite;
	public Sprite knightBossSprite;
	public Sprite guardSprite;
	public Sprite guardL2Sprite;
	public Sprite guardL3Sprite;
	public Sprite guardL4Sprite;
	public Sprite storeHouseSprite;
	public Sprite storeHouseL2Sprite;
	public Sprite storeHouseL3Sprite;
	public Sprite zombieSprite;
	public Sprite treeSprite;
    /// <summary>
    /// Several families use an L2, L3 and so on suffix for a separately assigned sprite per level,
    /// such as knight up to L3 and vampire up to L6.
    /// </summary>
    public Sprite berrieBushSprite;
    public Sprite blueBerrieBushSprite;
    public Sprite wallWoodSprite;
	public Sprite wallWoodTopSprite;
	public Sprite wallWoodSideSprite;
	public Sprite wallWoodBottomSprite;
	public Sprite wallStoneSprite;
	public Sprite wallStoneTopSprite;
	public Sprite wallStoneSideSprite;
	public Sprite wallStoneBottomSprite;
	public Sprite wallFineSprite;
	public Sprite wallFineTopSprite;
	public Sprite wallFineSideSprite;
	public Sprite wallFineBottomSprite;
	public Sprite fishSprite;
	public Sprite goldSprite;
	public Sprite mermaidSprite;
	public Sprite archerSprite;
	public Sprite archerL2Sprite;
	public Sprite archerL3Sprite;
	public Sprite arrowSprite;
	public Sprite throwingSpear;
	public Sprite healerSprite;
	public Sprite healerL2Sprite;
	public Sprite mermaidPriestSprite;
	public Sprite pumpkinSprite;
	public Sprite pumpkinL2Sprite;
	public Sprite pumpkinL3Sprite;
	public Sprite woodRubbleSprite;
	public Sprite golemSprite;
	public Sprite wizardSprite;
	public Sprite wizardL2Sprite;
	public Sprite wizardArrowSprite;
	public Sprite pureGoldSprite;
	public Sprite pumpkinManSprite;
	public Sprite pumpkinNecromancerSprite;
	public Sprite towerSprite;
	public Sprite goldFishSprite;
	public Sprite mermaidArcherSprite;
	public Sprite mermaidSpearmanSprite;
	public Sprite mermaidSpearmanArrowSprite;
	public Sprite mermaidLordSprite;
	public Sprite zombiePoisonSprite;
	public Sprite dragonSprite;
	public Sprite dragonL2Sprite;
	public Sprite dragonL3Sprite;
	public Sprite dragonArrowSprite;
	public Sprite necroMancerSprite;
	public Sprite necroMancerL2Sprite;
	public Sprite necroMancerL3Sprite;
	public Sprite necroArrowSprite;
	public Sprite dummySprite;
	public Sprite dummyL2Sprite;
	public Sprite circleRegenFactorerSprite;
	public Sprite circleCoolDownFactorerSprite;
	public Sprite diamondsSprite;
    public Sprite sharpShooterArrow;
    public Sprite boosterArrow;
    public Sprite crawlerMotherSprite;
    public Sprite crawlerMinionSprite;
    public Sprite waveMinionSprite;
    public Sprite waverSprite;
    public Sprite diamondFishSprite;
    public Sprite horseArcherSprite;
    public Sprite horseArcherL2Sprite;
    public Sprite horseArcherL3Sprite;
    public Sprite axeThrowerSprite;
    public Sprite axeThrowerL2Sprite;
    public Sprite axeThrowerL3Sprite;
    public Sprite axeSprite;
    public Sprite axeSmallSprite;
    public Sprite goblinSprite;
    public Sprite goblinL2Sprite;
    public Sprite goblinL3Sprite;
    public Sprite goblinL4Sprite;
    public Sprite goblinKingSprite;
    public Sprite goblinHugeSprite;
    /// <summary>
    /// Two differently sized circle sprites, kept apart from circleBasicSprite, which is declared
    /// further down.
    /// </summary>
    public Sprite circle100;
    public Sprite circle200;
    public Sprite mysteryBoxSprite;
    public Sprite wheelBoxSprite;
    public Sprite altarOfXpSprite;
    public Sprite altarOfGoldSprite;
    public Sprite altarOfDiamondsSprite;
    public Sprite extraLifeOnAStickSprite;
    public Sprite lifeControlSprite;
    public Sprite ghostSprite;
    public Sprite ghostL2Sprite;
    public Sprite ghostL3Sprite;
    public Sprite campSprite;
    public Sprite mushroomRedSprite;
    public Sprite mushroomPurpleOrangeSprite;
    public Sprite mushroomBlueSprite;
    public Sprite mushroomPinkSprite;
    public Sprite mushroomOrangePurpleSprite;
    public Sprite vampireSprite;
    public Sprite vampireL2Sprite;
    public Sprite vampireL3Sprite;
    public Sprite vampireL4Sprite;
    public Sprite vampireL5Sprite;
    public Sprite vampireL6Sprite;
    public Sprite barracksSprite;
    public Sprite barracksL2Sprite;
    public Sprite barracksL3Sprite;
    public Sprite archeryRangeSprite;
    public Sprite archeryRangeL2Sprite;
    public Sprite archeryRangeL3Sprite;
    public Sprite stableSprite;
    public Sprite stableL2Sprite;
    public Sprite stableL3Sprite;
    public Sprite necroTowerSprite;
    public Sprite necroTowerL2Sprite;
    public Sprite necroTowerL3Sprite;
    public Sprite goblinHoleSprite;
    public Sprite goblinHoleL2Sprite;
    public Sprite goblinHoleL3Sprite;
    public Sprite boatSprite;
    public Sprite frogManSprite;
    public Sprite frogManL2Sprite;
    public Sprite frogWitchSprite;
    public Sprite frogGrabberSprite;
    public Sprite sunkenRuinsSprite;
    public Sprite sunkenRuinsL2Sprite;
    public Sprite launcherSprite;
    public Sprite bankSprite;
    public Sprite bankL2Sprite;
    public Sprite bankL3Sprite;
    public Sprite towerPoisonSprite;
    public Sprite towerFireSprite;

    //christmas
    public Sprite santaSprite;
    public Sprite reindeerSprite;
    public Sprite presentRedSprite;
    public Sprite presentGreenSprite;
    public Sprite presentHugeSprite;

    //terrainTypes
    public Sprite terrainGrass4;
    public Sprite terrainGrass0;
    public Sprite terrainGrass1;
    public Sprite terrainGrass2;
    public Sprite terrainGrass3;
    public Sprite terrainGrassBottom;

    public Sprite terrainForest4;
    public Sprite terrainForest0;
    public Sprite terrainForest1;
    public Sprite terrainForest2;
    public Sprite terrainForest3;
    public Sprite terrainForestBottom;

    public Sprite terrainJungle4;
    public Sprite terrainJungle0;
    public Sprite terrainJungle1;
    public Sprite terrainJungle2;
    public Sprite terrainJungle3;
    public Sprite terrainJungleBottom;

    public Sprite terrainSand4;
    public Sprite terrainSand0;
    public Sprite terrainSand1;
    public Sprite terrainSand2;
    public Sprite terrainSand3;
    public Sprite terrainSandBottom;

    public Sprite terrainSnow4;
    public Sprite terrainSnow0;
    public Sprite terrainSnow1;
    public Sprite terrainSnow2;
    public Sprite terrainSnow3;
    public Sprite terrainSnowBottom;

    public Sprite terrainWasteLand4;
    public Sprite terrainWasteLand0;
    public Sprite terrainWasteLand1;
    public Sprite terrainWasteLand2;
    public Sprite terrainWasteLand3;
    /// <summary>
    /// Unlike the other Bottom fields, this name uses lowercase "land", so code that looks it up
    /// must use this exact spelling.
    /// </summary>
    public Sprite terrainWastelandBottom;

    public Sprite terrainWater4;
    public Sprite terrainWater0;
    public Sprite terrainWater1;
    public Sprite terrainWater2;
    public Sprite terrainWater3;
    public Sprite terrainWaterBottom;

	/// <summary>
	/// Base circle and three shadow sprites, each a single field with no level or water variant.
	/// </summary>
	public Sprite circleBasicSprite;
    public Sprite shadowUnit;
    public Sprite shadowLarge;
    public Sprite shadowTree;

	//more images
	public Sprite swordSprite;
	public Sprite arrowHealerSprite;
	public Sprite arrowPoisonSprite;

    //water
    public Sprite workerSpriteWater;
    public Sprite workerL2SpriteWater;
    public Sprite knightSpriteWater;
    public Sprite knightL2SpriteWater;
    public Sprite knightL3SpriteWater;
    public Sprite knightBossSpriteWater;
    public Sprite guardSpriteWater;
    public Sprite guardL2SpriteWater;
    public Sprite guardL3SpriteWater;
    public Sprite guardL4SpriteWater;
    public Sprite storeHouseSpriteWater;
    public Sprite storeHouseL2SpriteWater;
    public Sprite storeHouseL3SpriteWater;
    public Sprite zombieSpriteWater;
    public Sprite treeSpriteWater;
    public Sprite berrieBushSpriteWater;
    public Sprite blueBerrieBushSpriteWater;
    public Sprite goldSpriteWater;
    public Sprite mermaidSpriteWater;
    public Sprite archerSpriteWater;
    public Sprite archerL2SpriteWater;
    public Sprite archerL3SpriteWater;
    public Sprite healerSpriteWater;
    public Sprite healerL2SpriteWater;
    public Sprite mermaidPriestSpriteWater;
    public Sprite pumpkinSpriteWater;
    public Sprite pumpkinL2SpriteWater;
    public Sprite pumpkinL3SpriteWater;
    public Sprite woodRubbleSpriteWater;
    public Sprite golemSpriteWater;
    public Sprite wizardSpriteWater;
    public Sprite wizardL2SpriteWater;
    public Sprite pureGoldSpriteWater;
    public Sprite pumpkinManSpriteWater;
    public Sprite pumpkinNecromancerSpriteWater;
    public Sprite towerSpriteWater;
    public Sprite mermaidArcherSpriteWater;
    public Sprite mermaidSpearmanSpriteWater;
    public Sprite mermaidLordSpriteWater;
    public Sprite zombiePoisonSpriteWater;
    public Sprite dragonSpriteWater;
    public Sprite dragonL2SpriteWater;
    public Sprite dragonL3SpriteWater;
    public Sprite necroMancerSpriteWater;
    public Sprite necroMancerL2SpriteWater;
    public Sprite necroMancerL3SpriteWater;
    public Sprite dummySpriteWater;
    public Sprite dummyL2SpriteWater;
    public Sprite circleRegenFactorerSpriteWater;
    public Sprite circleCoolDownFactorerSpriteWater;
    public Sprite diamondsSpriteWater;
    public Sprite crawlerMotherSpriteWater;
    public Sprite crawlerMinionSpriteWater;
    public Sprite waveMinionSpriteWater;
    public Sprite waverSpriteWater;
    public Sprite horseArcherSpriteWater;
    public Sprite horseArcherL2SpriteWater;
    public Sprite horseArcherL3SpriteWater;
    public Sprite axeThrowerSpriteWater;
    public Sprite axeThrowerL2SpriteWater;
    public Sprite axeThrowerL3SpriteWater;
    public Sprite goblinSpriteWater;
    public Sprite goblinL2SpriteWater;
    public Sprite goblinL3SpriteWater;
    public Sprite goblinL4SpriteWater;
    public Sprite goblinKingSpriteWater;
    public Sprite goblinHugeSpriteWater;
    public Sprite mysteryBoxSpriteWater;
    public Sprite wheelBoxSpriteWater;
    public Sprite altarOfXpSpriteWater;
    public Sprite altarOfGoldSpriteWater;
    public Sprite altarOfDiamondsSpriteWater;
    public Sprite extraLifeOnAStickSpriteWater;
    public Sprite lifeControlSpriteWater;
    public Sprite ghostSpriteWater;
    public Sprite ghostL2SpriteWater;
    public Sprite ghostL3SpriteWater;
    public Sprite campSpriteWater;
    public Sprite mushroomRedSpriteWater;
    public Sprite mushroomPurpleOrangeSpriteWater;
    public Sprite mushroomBlueSpriteWater;
    public Sprite mushroomPinkSpriteWater;
    public Sprite mushroomOrangePurpleSpriteWater;
    public Sprite vampireSpriteWater;
    public Sprite vampireL2SpriteWater;
    public Sprite vampireL3SpriteWater;
    public Sprite vampireL4SpriteWater;
    public Sprite vampireL5SpriteWater;
    public Sprite vampireL6SpriteWater;
    public Sprite barracksSpriteWater;
    public Sprite barracksL2SpriteWater;
    public Sprite barracksL3SpriteWater;
    public Sprite archeryRangeSpriteWater;
    public Sprite archeryRangeL2SpriteWater;
    public Sprite archeryRangeL3SpriteWater;
    public Sprite stableSpriteWater;
    public Sprite stableL2SpriteWater;
    public Sprite stableL3SpriteWater;
    public Sprite necroTowerSpriteWater;
    public Sprite necroTowerL2SpriteWater;
    public Sprite necroTowerL3SpriteWater;
    public Sprite goblinHoleSpriteWater;
    public Sprite goblinHoleL2SpriteWater;
    public Sprite goblinHoleL3SpriteWater;
    public Sprite boatSpriteWater;
    public Sprite launcherSpriteWater;
    public Sprite frogManSpriteWater;
    public Sprite frogManL2SpriteWater;
    public Sprite frogWitchSpriteWater;
    public Sprite frogGrabberSpriteWater;
    public Sprite sunkenRuinsSpriteWater;
    public Sprite sunkenRuinsL2SpriteWater;
    public Sprite bankSpriteWater;
    public Sprite bankL2SpriteWater;
    public Sprite bankL3SpriteWater;
    public Sprite towerPoisonSpriteWater;
    public Sprite towerFireSpriteWater;

    //christmas
    public Sprite santaSpriteWater;
    public Sprite reindeerSpriteWater;
    public Sprite presentRedSpriteWater;
    public Sprite presentGreenSpriteWater;
    public Sprite presentHugeSpriteWater;

	/// <summary>
	/// Only a water version of the flag pole is declared; there is no matching field without the
	/// suffix.
	/// </summary>
	public Sprite flagPoleWater;

	/// <summary>
	/// Held as a list rather than separate fields, so its number of entries depends on what is
	/// assigned in the Inspector.
	/// </summary>
	public List<Sprite> stoneSprites;

	/// <summary>
	/// Five icon levels each for melee damage and melee armour, declared as a comma list of fields.
	/// </summary>
	public Sprite meleeDam,  meleeDamL2, meleeDamL3, meleeDamL4, meleeDamL5, 
		meleeArmor, meleeArmorL2, meleeArmorL3, meleeArmorL4, meleeArmorL5;

	/// <summary>
	/// Same five-level layout as the melee icons, for ranged damage and ranged armour.
	/// </summary>
	public Sprite rangedDam, rangedDamL2, rangedDamL3, rangedDamL4, rangedDamL5, 
		rangedArmor, rangedArmorL2, rangedArmorL3, rangedArmorL4, rangedArmorL5;

    /// <summary>
    /// Only three levels are declared for this icon family, unlike the five-level damage and armour
    /// icons.
    /// </summary>
    public Sprite offenciveMind, offenciveMindL2, offenciveMindL3;

	/// <summary>
	/// Overwritten in Awake by the tag lookup, so an Inspector value here does not survive.
	/// </summary>
	public GameObject manager;
	public GenerateMap generateMap;
	public General general;
	public ManageUI manageUI;

	/// <summary>
	/// Separate male and female name lists that start empty and are filled by CreateNames during
	/// Awake.
	/// </summary>
	public List<string> maleNames = new List<string>();
	public List<string> femaleNames = new List<string>();
	/// <summary>
	/// Filled by CreateTerrainTypes, which Awake calls after thing texts are created.
	/// </summary>
	public List<TerrainType> terrainTypes = new List<TerrainType>(); 

	/// <summary>
	/// Two starting build lists, one plain and one elite, both created empty here.
	/// </summary>
	public List<ThingType> buildableInitially = new List<ThingType>();
	public List<ThingType> buildableInitiallyElite = new List<ThingType>();

	/// <summary>
	/// Requires an active object tagged "Manager" in the scene: FindGameObjectWithTag returns null
	/// otherwise, and the GetComponent call that follows then throws before any content is created.
	/// </summary>
	private void Awake(){
		manager = GameObject.FindGameObjectWithTag("Manager");
		generateMap = manager.GetComponent<GenerateMap>();
		general = manager.GetComponent<General>();
		manageUI = manager.GetComponent<ManageUI>();

		// Set before the type builders run, so code executed during CreateThingTypes and later
		// steps reads 0.2 rather than the Inspector value.
		respawnDelayMultiplier = 0.2f;

		// Resources and techs are created before thing types, and the adjustment steps after
		// CreateThingTypes run only once the thing list has been filled.
		CreateResourceTypes();
		CreateTechTypes();
		CreateThingTypes();
		SetAIValuesForCombatThingsThatDontHaveIt();
		AddApplicableTechsToThingTypes();
		SetAdditionalAutomaticValues();
		AdjustThingTypesInMysteryBoxes();

		// The UI-ordered lists are assembled only after every thing and tech adjustment above has
		// run.
		AssembleThingTypesInUiOrder();
		AssembleTechTypesInUiOrder();



		// Runs after both UI-ordered lists are assembled and before the thing texts are created.
		CalculateThingXps();

		CreateThingTexts();


		// Terrain, names and AI lists are built last, after all thing and tech setup in this
		// method.
		CreateTerrainTypes();

		CreateNames();

		CreateAILists();

	}

	/// <summary>
	/// Creates five resource entries with ids 0 to 4, then names and colours indices 0 to 3; index
	/// 4 gets no name or colour here.
	/// </summary>
	private void CreateResourceTypes(){
		int numberOfResources = 5;
		// Appends to the existing list, so indices line up with i only because resourceTypes is
		// empty when Awake calls this method.
		for (int i = 0; i < numberOfResources; i++) {
			resourceTypes.Add(new ResourceType(i));
		}

		resourceTypes[0].name = "Wood";
		// Colours are passed as six hex digits with no leading '#', converted by
		// ManageUI.HexToColor.
		resourceTypes[0].color = ManageUI.HexToColor("77b713");
		resourceTypes[1].name = "Food";
		resourceTypes[1].color = ManageUI.HexToColor("ff8a22");
		resourceTypes[2].name = "Gold";
		resourceTypes[2].color = ManageUI.HexToColor("e8bb07");
		// The last named entry is index 3; resourceTypes[4] exists but keeps whatever name and
		// colour its constructor gives it.
		resourceTypes[3].name = "Diamonds";
		resourceTypes[3].color = ManageUI.HexToColor("7fb8c0");
	}
}

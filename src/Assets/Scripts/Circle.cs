/*
 * Runs one circle on the map: a round area with up to four connection strips. It tracks the things
 * inside it, its owner, whether it is discovered, respawn counters, per-player bonus factors and a
 * grid that reserves spots for units. Awake links manager components and child objects and fills
 * the per-player lists. Init must come after Awake; it sets terrain and Gaia ownership and hides
 * the circle. The first Discover call creates natural content, AI content and props; Update
 * handles respawns and hides the circle again when no visible player is near. AddThing and
 * RemoveThing keep the things list, bonuses, AI value and ownership in step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Circle : MonoBehaviour
{
	/// <summary>
	/// Scratch values for an A* search over circles; this class never reads or writes them.
	/// </summary>
	public float aStarF;
	public float aStarG;
	public float aStarH;
	public Circle aStarParent;

	/// <summary>
	/// Found by its "Manager" tag in Awake; every manager component reference below is taken from
	/// it.
	/// </summary>
	private GameObject manager;
	public ManageContent manageContent;
	public GenerateMap generateMap;
	public General general;
	public ManageUI manageUI;
	public ManageSound manageSound;

	/// <summary>
	/// Child objects found by name in Awake. Only the Right and Left connections have separate edge
	/// objects; Up and Down have none.
	/// </summary>
	public GameObject visualCircle;
	public GameObject visualCircleEdge;
	public GameObject visualConnectionRight;
	public GameObject visualConnectionRightEdge;
	public GameObject visualConnectionUp;
	public GameObject visualConnectionLeft;
	public GameObject visualConnectionLeftEdge;
	public GameObject visualConnectionDown;
	public GameObject notDiscoveredMark;
	public GameObject propsGroup;

	public SpriteRenderer spriteRendererCircle;
	public SpriteRenderer spriteRendererCircleEdge;
	public SpriteRenderer spriteRendererCRight;
	public SpriteRenderer spriteRendererCRightEdge;
	public SpriteRenderer spriteRendererCUp;
	public SpriteRenderer spriteRendererCLeft;
	public SpriteRenderer spriteRendererCLeftEdge;
	public SpriteRenderer spriteRendererCDown;

	/// <summary>
	/// Awake sets this to the same renderer as spriteRendererCircleEdge.
	/// </summary>
	public SpriteRenderer spriteRendererBottom;

	public Circle thisCircle;

	/// <summary>
	/// Circle centre in world units; SetCurrentPos sets both fields together.
	/// </summary>
	public Vector2 currentPos;
	public Vector2 currentPosV3;
	/// <summary>
	/// Lower-left corner of the square that covers the disc plus half a connection on every side;
	/// it is the origin of the reservation grid.
	/// </summary>
	public Vector2 lowerLeftCornerPos;

	/// <summary>
	/// Used as 0/1 flags. contentIsCreated makes Discover generate content only once.
	/// </summary>
	public int isVisible;
	public int contentIsCreated;
	/// <summary>
	/// -999 means the countdown is off; Update only counts down other values.
	/// </summary>
	public float reUnDiscoverTimer;
	/// <summary>
	/// Connection strip areas that PointIsInCircle and AreaWithPoint count as part of this circle.
	/// AreaWithPoint reads connectedCircleDirections at the same index, so both lists must stay
	/// aligned.
	/// </summary>
	public List<Rect> connectedCircleRects = new List<Rect>();
	public TerrainType terrainType;
	public float difficulty;
	public float richness;
	public Player owner;
	public CircleBadge circleBadge;
	/// <summary>
	/// Filled by RefreshAIValue from the owner's things only. The second sum leaves out things
	/// whose type follows the circle owner; AddThing and RemoveThing use it to decide when
	/// ownership moves.
	/// </summary>
	public float ownerCombinedAIValue;
	public float ownerCombinedAIValueWithoutCapturables;
	
	/// <summary>
	/// Stays 1 after UnDiscover, so the Connected*EverDiscovered lookups still see this circle.
	/// </summary>
	public int hasEverBeenDiscovered;
	/// <summary>
	/// Indexed by player id; a 1 marks a player that has owned, or been given an auto-spawn in,
	/// this circle.
	/// </summary>
	public List<int> hasBeenOwnedByPlayers;
	public List<Thing> things = new List<Thing>();
	public List<DeadThing> deadThings = new List<DeadThing>();
	public List<WallPoint> wallPoints = new List<WallPoint>();

	/// <summary>
	/// Grid coordinates, not world positions, of the reservation cells that lie inside the circle;
	/// ResetReservations rebuilds it.
	/// </summary>
	public List<Vector2> reservationsValidNodes = new List<Vector2>();
	/// <summary>
	/// These per-player lists are indexed by player id and get one entry per player in Awake.
	/// </summary>
	public List<float> realSpeedFactors = new List<float>();
	public List<float> realRegenFactors = new List<float>();
	public List<float> realCoolDownFactors = new List<float>();
	/// <summary>
	/// Parallel list to connectedCircleDirections: entry a is the neighbour reached in direction a.
	/// </summary>
	public List<Circle> connectedCircles = new List<Circle>();
	public List<int> connectedCircleDirections = new List<int>();
	public List<Connection> connections = new List<Connection>();
	/// <summary>
	/// Both lists are indexed like manageContent.thingTypes and filled in Init; ShortTimerEvent and
	/// CalculateTotalHarvestEffort rely on that length.
	/// </summary>
	public List<int> maxThingsToSpawn = new List<int>();
	public List<float> thingsToSpawnCooldowns = new List<float>();
	public List<float> aiLastBattleEndedMoments = new List<float>();
	public GameObject flagGroup;
	public GameObject flagFlagObject;
	public SpriteRenderer flagFlag;
	public GameObject flagPoleObject;
	public SpriteRenderer flagPole;
	public GameObject flagShadowObject;
	public SpriteRenderer flagBadge;
	/// <summary>
	/// Starts at half its duration in Awake, so the first ShortTimerEvent fires after 1 second and
	/// later ones every 2 seconds.
	/// </summary>
	public float shortTimer;
	public float shortTimerDuration;
	public GameObject cloudsGroup;
	public GameObject cloudObject0;
	public GameObject cloudObject1;
	public GameObject cloudObject2;
	public GameObject cloudObject3;
	
	/// <summary>
	/// Holds one time value per grid cell. FindUnReservedNode treats a cell as free once its value
	/// is below general.levelDuration; cells outside the circle hold 9999.
	/// </summary>
	public float[,] reservations;
	public Color debugColor;
	/// <summary>
	/// Uses two cells per world unit across the covered square. For example, circleSizeInNodes 10
	/// and halfConnectionLength 2 give a 14-unit square, so CeilToInt(2*14) = 28 cells per side.
	/// </summary>
	public int reservationsGridSize;
	public float totalHarvestEffort;
	public float poisonDurationMultiplier;
	public float poisonEffectMultiplier;
	public float burnDurationMultiplier;
	public float burnEffectMultiplier;
	public float freezeDurationMultiplier;
	public float freezeEffectMultiplier;

	/// <summary>
	/// Requires the Manager object and the named child objects to exist; a missing one makes Find
	/// return null and the .gameObject access throws.
	/// </summary>
	void Awake ()
	{
		manager = GameObject.FindGameObjectWithTag ("Manager");
		manageContent = manager.GetComponent<ManageContent> ();
		generateMap = manager.GetComponent<GenerateMap> ();
		general = manager.GetComponent<General> ();
		manageUI = manager.GetComponent<ManageUI> ();
		manageSound = general.manageSound;
		
		thisCircle = this.GetComponent<Circle> ();
		visualCircle = this.transform.Find("VisualCircle").gameObject;
		visualCircleEdge = this.transform.Find("VisualCircleEdge").gameObject;
		visualConnectionRight = this.transform.Find("VisualConnectionRight").gameObject;
		visualConnectionRightEdge = this.transform.Find("VisualConnectionRightEdge").gameObject;
		visualConnectionUp = this.transform.Find("VisualConnectionUp").gameObject;
		visualConnectionLeft = this.transform.Find("VisualConnectionLeft").gameObject;
		visualConnectionLeftEdge = this.transform.Find("VisualConnectionLeftEdge").gameObject;
		visualConnectionDown = this.transform.Find("VisualConnectionDown").gameObject;
		notDiscoveredMark = this.transform.Find("NotDiscoveredMark").gameObject;
		flagGroup = this.transform.FindChild ("FlagGroup").gameObject;
		cloudsGroup = this.transform.FindChild ("CloudsGroup").gameObject;
		propsGroup = this.transform.FindChild ("PropsGroup").gameObject;
		cloudObject0 = cloudsGroup.transform.FindChild ("Cloud0").gameObject;
		cloudObject1 = cloudsGroup.transform.FindChild ("Cloud1").gameObject;
		cloudObject2 = cloudsGroup.transform.FindChild ("Cloud2").gameObject;
		cloudObject3 = cloudsGroup.transform.FindChild ("Cloud3").gameObject;
		
		spriteRendererCircle = visualCircle.GetComponent<SpriteRenderer>();
		spriteRendererCircleEdge = visualCircleEdge.GetComponent<SpriteRenderer>();
		spriteRendererCRight = visualConnectionRight.GetComponent<SpriteRenderer>();
		spriteRendererCRightEdge = visualConnectionRightEdge.GetComponent<SpriteRenderer>();
		spriteRendererCUp = visualConnectionUp.GetComponent<SpriteRenderer>();
		spriteRendererCLeft = visualConnectionLeft.GetComponent<SpriteRenderer>();
		spriteRendererCLeftEdge = visualConnectionLeftEdge.GetComponent<SpriteRenderer>();
		spriteRendererCDown = visualConnectionDown.GetComponent<SpriteRenderer>();
		spriteRendererBottom = visualCircleEdge.GetComponent<SpriteRenderer>();
		flagPoleObject = flagGroup.transform.FindChild ("FlagPole").gameObject;
		flagFlagObject = flagGroup.transform.FindChild ("FlagFlag").gameObject;
		flagFlag = flagFlagObject.GetComponent<SpriteRenderer>();
		flagPole = flagPoleObject.GetComponent<SpriteRenderer>();
		flagShadowObject = flagGroup.transform.FindChild ("FlagShadow").gameObject;

		SetCurrentPos (new Vector2(transform.position.x, transform.position.y));
		// Moves from the centre by half the disc plus one half connection on each axis, matching
		// the square the reservation grid covers.
		lowerLeftCornerPos = new Vector2 (currentPos.x - 0.5f*general.circleSizeInNodes - general.halfConnectionLength, 
		                                  currentPos.y - 0.5f*general.circleSizeInNodes - general.halfConnectionLength);

		// The wall point indices mean directions: WallPointTowardsAPointOutsideOfTheInnerCircle
		// reads 0 as right, 1 as up, 2 as left and 3 as down.
		wallPoints.Add (new WallPoint(thisCircle, 0));
		wallPoints.Add (new WallPoint(thisCircle, 1));
		wallPoints.Add (new WallPoint(thisCircle, 2));
		wallPoints.Add (new WallPoint(thisCircle, 3));

		isVisible = 0;
		contentIsCreated = 0;
		reUnDiscoverTimer = -999f;
		for (int a = 0; a < general.playersNr; a++) {
			hasBeenOwnedByPlayers.Add (0);
		}
		hasEverBeenDiscovered = 0;
		circleBadge = null;
		
		debugColor = new Color (UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f));
		shortTimerDuration = 2f;
		shortTimer = 0.5f*shortTimerDuration;
		// Must be computed before ResetReservations allocates the grid.
		reservationsGridSize = Mathf.CeilToInt(2f*(general.circleSizeInNodes + 2f*general.halfConnectionLength));

		for (int a = 0; a < general.players.Count; a++) {
			realSpeedFactors.Add(1f);
			realRegenFactors.Add(1f);
			realCoolDownFactors.Add(1f);
			aiLastBattleEndedMoments.Add(0f);
		}

		// Clouds sit only on border circles, with spacing = 2*halfConnectionLength +
		// circleSizeInNodes. Cloud0 stays for circles at or right of (mapSize-1.5)*spacing, cloud2
		// for circles at or below 0.5*spacing, and cloud3 only when both hold. For example,
		// mapSize 5 and spacing 14 give thresholds x 49 and y 7. Cloud1 is never disabled here.
		if (currentPos.x < (general.mapSize - 1.5f)*(2f*general.halfConnectionLength + general.circleSizeInNodes)) {
			cloudObject0.SetActive(false);
		}
		if (currentPos.y > 0.5f*(2f*general.halfConnectionLength + general.circleSizeInNodes)) {
			cloudObject2.SetActive(false);
		}
		if (currentPos.x < (general.mapSize - 1.5f)*(2f*general.halfConnectionLength + general.circleSizeInNodes) || 
		    currentPos.y > 0.5f*(2f*general.halfConnectionLength + general.circleSizeInNodes)) {
			cloudObject3.SetActive(false);
		}
	}

	/// <summary>
	/// Call once after Awake. The spawn lists grow on each call, and RefreshOwnerAndTheAIValue
	/// needs flagFlag and manageUI, which Awake sets.
	/// </summary>
	public void Init (TerrainType tterrainType, float tdifficulty, float trichness)
	{
		terrainType = tterrainType;
		richness = trichness;
		difficulty = tdifficulty;
		// On the first call owner is still null, so this counts as an owner change for Gaia and
		// marks Gaia in hasBeenOwnedByPlayers.
		RefreshOwnerAndTheAIValue (general.players [(int)General.PlayerType.Gaia]);
		
		RefreshWithTerrainType ();
		UnDiscover ();

		// Each respawn cooldown starts at a full reSpawnDelay; the caps stay 0 until
		// CreateCircleNaturalContent counts the spawned things.
		for (int a = 0; a < manageContent.thingTypes.Count; a++) {
			maxThingsToSpawn.Add(0);
			thingsToSpawnCooldowns.Add(manageContent.thingTypes[a].reSpawnDelay);
		}
		// Sorting order is -10 times the pole's world y, rounded, so lower flags draw in front.
		// The flag sits one above its pole: at y 3.24 the pole gets -32 and the flag -31.
		flagFlag.sortingOrder = Mathf.RoundToInt(10f*(-1f)*(flagPoleObject.transform.position.y)) + 1;
		flagPole.sortingOrder = Mathf.RoundToInt(10f*(-1f)*(flagPoleObject.transform.position.y));

	}
	
	public void Update () 
	{
		// While paused, neither respawns nor the un-discover countdown advance.
		if (general.isPaused != 0)
		{
			return;
		}

		shortTimer -= Time.deltaTime;
		if (shortTimer <= 0f) {
			shortTimer = shortTimerDuration;
			ShortTimerEvent();
		}

		// While the countdown runs, expiry only hides the circle if neither it nor any neighbour
		// holds a thing of a visible player. Otherwise the countdown restarts at the full delay.
		if (reUnDiscoverTimer != -999f) {
			reUnDiscoverTimer -= Time.deltaTime;
			
			if (reUnDiscoverTimer <= 0f) {
				if (ContainsPlayerThingsThatAreVisible() > 0) {
					reUnDiscoverTimer = general.timeBeforeCircleUnDiscoversItself;
				} else {
					int theresAVisiblePlayerThingClose = 0;
					foreach (Circle tcircle in connectedCircles) {
						if (tcircle.ContainsPlayerThingsThatAreVisible() > 0) {
							theresAVisiblePlayerThingClose = 1;
							break;
						}
					}
					if (theresAVisiblePlayerThingClose > 0) {
						reUnDiscoverTimer = general.timeBeforeCircleUnDiscoversItself;
					} else {
						reUnDiscoverTimer = -999f;
						UnDiscover();
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs every shortTimerDuration seconds. A type respawns only if it has a cap, a non-negative
	/// delay and fewer living copies than the cap. Its cooldown drops only while below the cap, so
	/// with delay 10 a missing thing returns after five events, or 10 seconds. The new thing
	/// belongs to Gaia and appears at the centre.
	/// </summary>
	public void ShortTimerEvent()
	{
		for (int a = 0; a < manageContent.thingTypes.Count; a++) {
			if (maxThingsToSpawn[a] > 0) {
				if  (manageContent.thingTypes[a].reSpawnDelay >= 0f) {
					if  (ThingsOfTypeCount(manageContent.thingTypes[a]) < maxThingsToSpawn[a]) {
						thingsToSpawnCooldowns[a] -= shortTimerDuration;
						if  (thingsToSpawnCooldowns[a] <= 0f) {
							thingsToSpawnCooldowns[a] = manageContent.thingTypes[a].reSpawnDelay;
							generateMap.CreateThing (currentPos.x, currentPos.y, manageContent.thingTypes[a], thisCircle, general.players[(int)General.PlayerType.Gaia], null, 0, 0);
						}
					}
				}
			}
		}
	}

	public void SetCurrentPos (Vector2 pos)
	{
		currentPos = pos;
		currentPosV3 = new Vector3 (currentPos.x, currentPos.y, this.transform.position.z);
	}

	/// <summary>
	/// Adds cap times per-thing effort on this terrain for respawning types only. Two types with
	/// caps 3 and 1 and efforts 2 and 5 give 11.
	/// </summary>
	public void CalculateTotalHarvestEffort()
	{
		float totalEffort = 0f;
		for (int a = 0; a < manageContent.thingTypes.Count; a++) {
			if (maxThingsToSpawn[a] > 0) {
				if  (manageContent.thingTypes[a].reSpawnDelay >= 0f) {
					totalEffort += maxThingsToSpawn[a]*manageContent.HarvestEffortOfThingTypeOnTerrainType(manageContent.thingTypes[a],terrainType);
				}
			}
		}
		totalHarvestEffort = totalEffort;
	}
	
	/// <summary>
	/// Factors are multiplied into the thing owner's slot, so several bonus things stack. Things
	/// whose factors are both 1 are skipped.
	/// </summary>
	public void AddToCircleBonuses(Thing tthing)
	{
		if (tthing.thingType.circleCoolDownFactor == 1f && tthing.thingType.circleRegenFactor == 1f) {
			return;
		}
		realCoolDownFactors[tthing.player.id] *= tthing.thingType.circleCoolDownFactor;
		realRegenFactors[tthing.player.id] *= tthing.thingType.circleRegenFactor;
		RoundAndCapCircleBonuses(tthing.player.id);
	}
	
	/// <summary>
	/// Undoes AddToCircleBonuses by dividing by the same factors; a zero factor would divide by
	/// zero.
	/// </summary>
	public void RemoveFromCircleBonuses(Thing tthing)
	{
		if (tthing.thingType.circleCoolDownFactor == 1f && tthing.thingType.circleRegenFactor == 1f) {
			return;
		}
		realCoolDownFactors[tthing.player.id] /= tthing.thingType.circleCoolDownFactor;
		realRegenFactors[tthing.player.id] /= tthing.thingType.circleRegenFactor;
		RoundAndCapCircleBonuses(tthing.player.id);
	}

	/// <summary>
	/// Repeated multiply and divide pairs leave float drift such as 0.99997. Values within 0.001 of
	/// 1 are snapped back to exactly 1; nothing is capped.
	/// </summary>
	private void RoundAndCapCircleBonuses(int playerId)
	{
		if (Mathf.Abs(realCoolDownFactors[playerId] - 1f) < 0.001) {
			realCoolDownFactors[playerId] = 1;
		}
		if (Mathf.Abs(realRegenFactors[playerId] - 1f) < 0.001) {
			realRegenFactors[playerId] = 1;
		}
	}

	/// <summary>
	/// Runs after ShowVisualsOfCirclesAndCircleThings has turned every connection visual on, and
	/// turns off those with no neighbour in that direction.
	/// </summary>
	public void HideNonExistingConnectionVisuals()
	{
		if (ConnectionInDirectionExists((int)General.Direction.Right) == 0) {
			visualConnectionRight.SetActive(false);
			visualConnectionRightEdge.SetActive(false);
		}
		if (ConnectionInDirectionExists((int)General.Direction.Up) == 0) {
			visualConnectionUp.SetActive(false);
		}
		if (ConnectionInDirectionExists((int)General.Direction.Left) == 0) {
			visualConnectionLeft.SetActive(false);
			visualConnectionLeftEdge.SetActive(false);
		}
		if (ConnectionInDirectionExists((int)General.Direction.Down) == 0) {
			visualConnectionDown.SetActive(false);
		}
	}
	
	/// <summary>
	/// With no terrain sprite, the disc uses the basic sprite tinted with the terrain colour and
	/// connection sprites keep their prefab sprites; otherwise all five sprites come from the
	/// terrain, untinted. Call before things are added, because the factor reset overwrites what
	/// AddToCircleBonuses multiplied in.
	/// </summary>
	public void RefreshWithTerrainType ()
	{
		if (terrainType.sprite0 == null) {
			spriteRendererCircle.color = terrainType.color;
			spriteRendererCircle.sprite = manageContent.circleBasicSprite;
		} else {
			spriteRendererCircle.color = Color.white;
			spriteRendererCRight.sprite = terrainType.sprite0;
			spriteRendererCUp.sprite = terrainType.sprite1;
			spriteRendererCLeft.sprite = terrainType.sprite2;
			spriteRendererCDown.sprite = terrainType.sprite3;
			spriteRendererCircle.sprite = terrainType.sprite4;
		}
		if (terrainType.isWater == 1) {
			flagPole.sprite = manageContent.flagPoleWater;
			flagShadowObject.SetActive(false);
		}
		spriteRendererCircleEdge.color = terrainType.colorDarker;
		spriteRendererCRightEdge.color = terrainType.colorDarker;
		spriteRendererCLeftEdge.color = terrainType.colorDarker;

		for (int a = 0; a < general.players.Count; a++) {
			realSpeedFactors[a] = terrainType.speedFactor;
			realRegenFactors[a] = 1f;
			realCoolDownFactors[a] = 1f;
		}
	}

	/// <summary>
	/// Returns 1 if any neighbour lies in the given direction, otherwise 0.
	/// </summary>
	public int ConnectionInDirectionExists (int tdirection)
	{
		for (int a = 0; a < connectedCircles.Count; a++) {
			if (connectedCircleDirections [a] == tdirection) {
				return 1;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Asks generateMap for the connection object to the first neighbour in that direction; returns
	/// null when there is none.
	/// </summary>
	public Connection ConnectionInDirection (int tdirection)
	{
		for (int a = 0; a < connectedCircles.Count; a++) {
			if (connectedCircleDirections [a] == tdirection) {
				return generateMap.ConnectionBetweenCircles(thisCircle, connectedCircles[a]);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Padding shrinks only the disc radius; connection rectangles are tested without it. With
	/// circleSizeInNodes 10 and padding 0.5, a point counts inside the disc up to 4.5 units from
	/// the centre.
	/// </summary>
	public int PointIsInCircle(float xx, float yy, float padding)
	{
		Vector2 pointPos = new Vector2(xx, yy);

		if (Vector2.Distance(pointPos, currentPos) <= general.circleSizeInNodes/2 - padding) {
			return 1;
		}
		foreach (Rect trect in connectedCircleRects) {
			if (trect.Contains(pointPos)) {
				return 1;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Same disc test as PointIsInCircle, ignoring the connection strips.
	/// </summary>
	public int PointIsInCircleNoConnections(float xx, float yy, float padding)
	{
		Vector2 pointPos = new Vector2(xx, yy);
		
		if (Vector2.Distance(pointPos, currentPos) <= general.circleSizeInNodes/2 - padding) {
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Also tests each neighbour's disc and strips with the same padding, but not the neighbours'
	/// own neighbours.
	/// </summary>
	public int PointIsInCircleOrConnectedCircles(float xx, float yy, float padding)
	{
		if (PointIsInCircle(xx, yy, padding) == 1) {
			return 1;
		}
		foreach (Circle tcircle in connectedCircles) {
			if (tcircle.PointIsInCircle(xx, yy, padding) == 1) {
				return 1;
			}
		}
		return 0;
	}

	/// <summary>
	/// Content is generated on the first call whatever becomesVisible is, so passing 0 creates
	/// content without showing it. The circle becomes visible, and the un-discover countdown
	/// starts, only on a 0-to-1 change.
	/// </summary>
	public void Discover (int becomesVisible)
	{
		if (contentIsCreated == 0) {
			// Above the difficulty level threshold, difficulty is multiplied by 1 +
			// min(general.difficulty, levelDuration/600). For example, 100 with general.difficulty
			// 2 at 300 seconds becomes 100*(1+0.5) = 150.
			if (general.difficulty > general.difficultyLevelMultipliers[1]) {
				difficulty += difficulty*Mathf.Min(general.difficulty, general.levelDuration/600f);
			}
			CreateCircleNaturalContent ();
			// When both are far enough from the active player's start, AI content goes to player 3
			// about 33% of the time, player 4 about 33.5% and player 2 the rest. The boss circle
			// always gets player 2.
			if (UnityEngine.Random.value < 0.33f &&
			    Vector2.Distance (currentPos, general.players [(int)General.PlayerType.Active].startCircle.currentPos) >= general.players [3].minSpawnDistanceFromStart &&
			    this.thisCircle != general.bossCircle) {
				CreateCircleAIContent (3);
			} else if (UnityEngine.Random.value < 0.5f &&
				Vector2.Distance (currentPos, general.players [(int)General.PlayerType.Active].startCircle.currentPos) >= general.players [4].minSpawnDistanceFromStart &&
				this.thisCircle != general.bossCircle) {
				CreateCircleAIContent (4);
			} else {
				CreateCircleAIContent (2);
			}
			
			CreateCircleProps();
			
			contentIsCreated = 1;
		}
		if (isVisible == 0 && becomesVisible > 0) {
			isVisible = 1;
			hasEverBeenDiscovered = 1;
			reUnDiscoverTimer = general.timeBeforeCircleUnDiscoversItself;
			ShowVisualsOfCirclesAndCircleThings();
			// The badge is created only when none is stored.
			if (circleBadge == null) {
				circleBadge = general.manageUI.CreateCircleBadge (thisCircle);
			}
		}
	}

	/// <summary>
	/// Turns every visual on, then hides connections that do not exist. It also shows things held
	/// on this circle's connections, not only those inside the circle.
	/// </summary>
	public void ShowVisualsOfCirclesAndCircleThings()
	{
		visualCircle.SetActive(true);
		visualCircleEdge.SetActive(true);
		visualConnectionRight.SetActive(true);
		visualConnectionRightEdge.SetActive(true);
		visualConnectionUp.SetActive(true);
		visualConnectionLeft.SetActive(true);
		visualConnectionLeftEdge.SetActive(true);
		visualConnectionDown.SetActive(true);
		notDiscoveredMark.SetActive(false);
		flagGroup.SetActive(true);
		propsGroup.SetActive(true);
		HideNonExistingConnectionVisuals ();

		foreach (Thing tthing in things) {
			tthing.ShowVisual();
		}
		foreach (DeadThing tdeadthing in deadThings) {
			tdeadthing.ShowVisual();
		}
		foreach (Connection tconnection in connections) {
			if (tconnection.thing != null) {
				tconnection.thing.ShowVisual();
			}
		}
	}

	/// <summary>
	/// Hides the circle and everything it holds and shows the undiscovered mark. Ownership, content
	/// and hasEverBeenDiscovered are left unchanged.
	/// </summary>
	public void UnDiscover ()
	{
		isVisible = 0;
		visualCircle.SetActive(false);
		visualCircleEdge.SetActive(false);
		visualConnectionRight.SetActive(false);
		visualConnectionRightEdge.SetActive(false);
		visualConnectionUp.SetActive(false);
		visualConnectionLeft.SetActive(false);
		visualConnectionLeftEdge.SetActive(false);
		visualConnectionDown.SetActive(false);
		notDiscoveredMark.SetActive(true);
		flagGroup.SetActive(false);
		propsGroup.SetActive(false);

		foreach (Thing tthing in things) {
			tthing.HideVisual();
		}
		foreach (DeadThing tdeadthing in deadThings) {
			tdeadthing.HideVisual();
		}
		foreach (Connection tconnection in connections) {
			if (tconnection.thing != null) {
				tconnection.thing.HideVisual();
			}
		}
		if (circleBadge != null) {
			circleBadge.Destroy();
		}
	}
	
	public int HasPlayersThings (Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer) {
				return 1;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Returns the first mobile or building of any other player, Gaia included, closer than
	/// tdistance to the connection, in things-list order; null if none.
	/// </summary>
	public Thing HostileMobilesAndBuildingsNearConnection (Player myPlayer, Connection tconnection, float tdistance)
	{
		foreach (Thing tthing in things) {
			if (tthing.thingType.isMobile == 1 || tthing.thingType.isBuilding == 1) {
				if (tthing.player != myPlayer) {
					if (Vector2.Distance(tthing.currentPos, tconnection.currentPos) < tdistance) {
						return tthing;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns 0 as soon as a non-dummy thing of another player can attack or be attacked, so Gaia
	/// creatures count as hostiles. An empty circle returns 1.
	/// </summary>
	public int HasNoHostiles (Player myPlayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.thingType.isDummy == 0) {
				if (tthing.player != myPlayer) {
					if (tthing.thingType.canAttack == 1) { 
						return 0;
					}
					if (tthing.thingType.canBeAttacked == 1) { 
						return 0;
					}
				}
			}
		}
		
		return 1;
	}

	/// <summary>
	/// Returns 1 only if this circle and every direct neighbour pass HasNoHostiles.
	/// </summary>
	public int HasNoHostilesAlsoInConnectedCircles (Player myPlayer)
	{
		if (HasNoHostiles(myPlayer) == 0)
			return 0;
		
		foreach (Circle tcircle in connectedCircles) {
			if (tcircle.HasNoHostiles(myPlayer) == 0)
				return 0;
		}
		
		return 1;
	}

	public int HasThingOfPlayer (ThingType tthingType, Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType == tthingType) {
				return 1;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Spends the circle's difficulty and richness budgets on Gaia things for this terrain. Type a
	/// is considered when Random.Range(0, rarity) ≤ 1, about 1 in 4 for rarity 4. Its difficulty
	/// and richness must both cover one thing, but inside the count loop only difficulty is
	/// rechecked, so richness can go negative. Generation stops once difficulty reaches 0.
	/// </summary>
	public void CreateCircleNaturalContent ()
	{
		float difficultyRemaining = difficulty;
		float richnessRemaining = richness;

		for (int a = 0; a < terrainType.thingTypes.Count; a++) {
			if (UnityEngine.Random.Range(0f, terrainType.thingTypeRarityOnThisTerrain[a]) <= 1
			    && difficultyRemaining >= terrainType.thingTypes[a].aiValue
			    && richnessRemaining >= terrainType.thingTypes[a].richnessValue) {
				int thingCount = Mathf.RoundToInt(UnityEngine.Random.Range(terrainType.thingTypeCountMin[a], terrainType.thingTypeCountMax[a]));
				// The boss circle always gets the maximum count.
				if (this.thisCircle == general.bossCircle) {
					thingCount = Mathf.RoundToInt(terrainType.thingTypeCountMax[a]);
				}

				for (int b = 0; b < thingCount; b++) {

					if (difficultyRemaining >= terrainType.thingTypes[a].aiValue) {

						generateMap.CreateThing (currentPos.x, currentPos.y, terrainType.thingTypes[a], thisCircle, general.players[(int)General.PlayerType.Gaia], null, 0, 0);
						difficultyRemaining -= terrainType.thingTypes[a].aiValue;
						richnessRemaining -= terrainType.thingTypes[a].richnessValue;
						if (difficultyRemaining <= 0f) {
							break;
						}
					}
				}
				if (difficultyRemaining <= 0f) {
					break;
				}
			}
		}

		// Leftover difficulty is paid out as XP (90%) and extra lives (10%) to Gaia's things.
		ShareXpToCircleContent (general.players [(int)General.PlayerType.Gaia], difficultyRemaining * 0.9f);
		ShareExtraLivesToCircleContent (general.players [(int)General.PlayerType.Gaia], (difficultyRemaining * 0.1f));

		// Each thing present raises its type's respawn cap by one, so respawning refills what was
		// generated. This indexes by thingType.id, so it assumes the id equals the type's index in
		// manageContent.thingTypes.
		foreach (Thing newThing in things) {
			maxThingsToSpawn[newThing.thingType.id] = maxThingsToSpawn[newThing.thingType.id] + 1;
			CalculateTotalHarvestEffort();
		}
	}
	
	/// <summary>
	/// Runs only on terrain that allows an AI start. The budget is difficulty times the player's
	/// AIValueBudgetMultiplier. Each CreateContentThing call returns what it spent, so later calls
	/// get what earlier ones left. Factions other than 0 and 1 place no units but still receive XP
	/// and lives and still set the owner.
	/// </summary>
	public void CreateCircleAIContent (int playerId)
	{
		if (terrainType.canBeAiStart == 1) {

			float contentBudget = difficulty*general.players [playerId].AIValueBudgetMultiplier;
			
			// Half the time, when the budget is at least 200, type 92 is placed at each of the
			// four wall points. It is given budget 999 and the cost is not subtracted.
			if (UnityEngine.Random.value < 0.5f && contentBudget >= 200) {
				CreateContentThing (92, playerId, 999f, 1, 1, 1, 1, 0f, wallPoints[0]);
				CreateContentThing (92, playerId, 999f, 1, 1, 1, 1, 0f, wallPoints[1]);
				CreateContentThing (92, playerId, 999f, 1, 1, 1, 1, 0f, wallPoints[2]);
				CreateContentThing (92, playerId, 999f, 1, 1, 1, 1, 0f, wallPoints[3]);
			}
			
			switch (terrainType.aiFaction) {
			case 0:
				contentBudget -= CreateContentThing (94, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (94, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (97, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (97, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (100, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (100, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (7, playerId, contentBudget, 0, 5, 3, 5, 0.3f, null);
				contentBudget -= CreateContentThing (14, playerId, contentBudget, 0, 5, 3, 5, 0.3f, null);
				contentBudget -= CreateContentThing (9, playerId, contentBudget, 0, 5, 3, 5, 0.3f, null);
				contentBudget -= CreateContentThing (42, playerId, contentBudget, 0, 3, 0, 3, 0.3f, null);
				contentBudget -= CreateContentThing (43, playerId, contentBudget, 0, 3, 0, 3, 0.3f, null);
				break;
			case 1:
				contentBudget -= CreateContentThing (94, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (94, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (97, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (97, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (100, playerId, contentBudget, 1, 1, 0, 3, 0.2f, null);
				contentBudget -= CreateContentThing (100, playerId, contentBudget, 1, 1, 0, 3, 0.8f, null);
				contentBudget -= CreateContentThing (56, playerId, contentBudget, 0, 5, 3, 5, 0.2f, null);
				contentBudget -= CreateContentThing (53, playerId, contentBudget, 0, 8, 6, 8, 0.2f, null);
				contentBudget -= CreateContentThing (9, playerId, contentBudget, 0, 5, 3, 5, 0.3f, null);
				contentBudget -= CreateContentThing (43, playerId, contentBudget, 0, 3, 0, 3, 0.3f, null);
				break;
			}
			ShareXpToCircleContent (general.players [playerId], contentBudget*0.9f);
			ShareExtraLivesToCircleContent (general.players [playerId], 0.1f*contentBudget);
			
			// In the boss circle, one type-61 thing is created without reducing the budget. The
			// attackable thing with the highest aiValue among all things here, Gaia's included,
			// becomes the boss and gains general.difficulty*300 XP.
			if (this.thisCircle == general.bossCircle) {
				CreateContentThing (61, playerId, contentBudget, 1, 1, 1, 1, 0f, null);
				Thing bossCandidateThing = null;
				float bossCandidateValue = -1f;
				foreach (Thing tthing in thisCircle.things) {
					if (tthing.thingType.canBeAttacked == 1 && tthing.thingType.aiValue > bossCandidateValue)
					{
						bossCandidateThing = tthing;
						bossCandidateValue = bossCandidateThing.thingType.aiValue;
					}
				}
				if (bossCandidateThing == null)
				{
					Debug.Log("No boss!!!");
				}
				else
				{
					bossCandidateThing.MakeBoss();
					bossCandidateThing.GainXp(Mathf.RoundToInt(general.difficulty * 300f));
				}
			}
			// Hands the circle to the AI player even when no things could be afforded.
			RefreshOwnerAndTheAIValue(general.players[playerId]);
		} 
	}
	
	/// <summary>
	/// Four props at random spots; water circles get none.
	/// </summary>
	void CreateCircleProps ()
	{
		if (terrainType.isWater <= 0) {
			for (int a = 0; a < 4; a++) {
				generateMap.CreateProp (thisCircle, -1, RandomPosInThisCircle());
			}
		}
	}
	
	/// <summary>
	/// Uses a random offset between 0.5 and one unit short of the disc radius, so props keep clear
	/// of the rim.
	/// </summary>
	Vector3 RandomPosInThisCircle ()
	{
		return (Vector3)(currentPos + General.TranslateInRandomDirection (currentPos, UnityEngine.Random.Range(0.5f,(general.circleSizeInNodes/2f) - 1)));
	}
	
	/// <summary>
	/// Returns the budget spent, or 0 if the budget is not positive or the odds roll fails; the
	/// boss circle ignores the odds. The int overload of Random.Range excludes its maximum, so
	/// (0,5) yields 0 to 4 and (1,1) yields 1. A thing too expensive for the remaining budget is
	/// skipped, but cheaper rolls in the same loop still run.
	/// </summary>
	float CreateContentThing (int thingTypeId, int playerId, float aiValueBudget, int minNormal, int maxNormal, int minBossCircle, int maxBossCircle, float oddsToNotAppear, WallPoint w)
	{
		if (aiValueBudget <= 0) {
			return 0f;
		}
		int a;
		int amount;
		float spentBudget = 0f;
		if (UnityEngine.Random.value >= oddsToNotAppear || this.thisCircle == general.bossCircle) {
			a = thingTypeId;
			if (this.thisCircle == general.bossCircle) {
				amount = Mathf.RoundToInt(UnityEngine.Random.Range(minBossCircle, maxBossCircle));
			} else {
				amount = Mathf.RoundToInt(UnityEngine.Random.Range(minNormal, maxNormal));
			}
			for (int e = 0; e < amount; e++) {
				
				if (aiValueBudget >= manageContent.thingTypes[a].aiValue) {
					generateMap.CreateThing (currentPos.x, currentPos.y, manageContent.thingTypes[a], thisCircle, general.players [playerId], w, 0, 0);
					aiValueBudget -= manageContent.thingTypes [a].aiValue;
					spentBudget += manageContent.thingTypes [a].aiValue;
				}
			}
		}
		return spentBudget;
	}
	
	/// <summary>
	/// Each round costs 50 budget and gives 100 XP to a random eligible thing, one whose type has a
	/// next level. The loop runs while budget is above 0, so 120 buys three rounds. GainXp
	/// returning 1 drops the thing from the list. An empty list is rebuilt from things, and the
	/// loop ends when none qualify.
	/// </summary>
	public void ShareXpToCircleContent (Player tplayer, float aiValueBudget)
	{
		if (aiValueBudget <= 0) {
			return;
		}
		List<Thing> tthings = new List<Thing> ();
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType.nextLevelThingType != null) {
				tthings.Add (tthing);
			}
		}
		int index;
		Thing t;
		int dead;
		if (tthings.Count > 0) {
			while (aiValueBudget > 0) {
				aiValueBudget -= 50;
				// The int overload of Random.Range excludes Count, so the index is always valid.
				index = Mathf.RoundToInt (UnityEngine.Random.Range (0, tthings.Count));
				t = tthings [index];
				dead = t.GainXp (100);
				if (dead == 1) {
					tthings.RemoveAt (index);
				}
				if (tthings.Count <= 0) {
					foreach (Thing tthing in things) {
						if (tthing.player == tplayer && tthing.thingType.nextLevelThingType != null) {
							tthings.Add (tthing);
						}
					}
					if (tthings.Count <= 0) {
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Gives one extra life per round to a random own attackable thing with aiValue of at least 50,
	/// at a price of thingTypes[67].richnessValue. Each thing gets at most one, since it leaves the
	/// list. With price 30 and budget 100 the rounds run at 100, 70 and 40, giving three lives if
	/// three things qualify.
	/// </summary>
	public void ShareExtraLivesToCircleContent (Player tplayer, float aiValueBudget)
	{
		if (aiValueBudget <= 0) {
			return;
		}
		List<Thing> tthings = new List<Thing> ();
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType.canBeAttacked == 1 && tthing.thingType.aiValue >= 50) {
				tthings.Add (tthing);
			}
		}
		int index;
		Thing t;
		if (tthings.Count > 0) {
			while (aiValueBudget > manageContent.thingTypes[67].richnessValue) {
				aiValueBudget -= manageContent.thingTypes[67].richnessValue;
				index = Mathf.RoundToInt (UnityEngine.Random.Range (0, tthings.Count));
				t = tthings [index];
				t.GetExtraLives (1, t.currentPosV3);
				tthings.RemoveAt (index);
				if (tthings.Count <= 0) {
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Hostiles are gathered first, so no thing is destroyed inside the foreach over things.
	/// </summary>
	public void RemoveHostiles (Player p)
	{
		List<Thing> theHostiles = new List<Thing> ();
		foreach (Thing tthing in things) {
			if (tthing.thingType.isDummy == 0 && tthing.CanBeFoughtByPlayer(p) == 1) {
				theHostiles.Add(tthing);
			}
		}
		for (int a = 0; a < theHostiles.Count; a++) {
			theHostiles[a].DestroySimple(null,1);
		}
	}
	
	/// <summary>
	/// Destroys every wall thing here regardless of player, gathering them first as RemoveHostiles
	/// does.
	/// </summary>
	public void RemoveWalls()
	{
		List<Thing> theWalls = new List<Thing> ();
		foreach (Thing tthing in things) {
			if (tthing.thingType.isWall == 1) {
				theWalls.Add(tthing);
			}
		}
		for (int a = 0; a < theWalls.Count; a++) {
			theWalls[a].DestroySimple(null,1);
		}
	}

	public int ContainsPlayerThings (Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer)
				return 1;
		}

		return 0;
	}

	/// <summary>
	/// Counts a thing of any visible player, not only the owner; Update uses it to keep the circle
	/// discovered.
	/// </summary>
	public int ContainsPlayerThingsThatAreVisible ()
	{
		foreach (Thing tthing in things) {
			if (tthing.player.isVisible == 1)
				return 1;
		}
		
		return 0;
	}

	public int ContainsPlayerThingsOfType (Player tplayer, ThingType ttype)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType == ttype)
				return 1;
		}
		
		return 0;
	}

	public int ThingsOfTypeCount (ThingType ttype)
	{
		int c = 0;
		foreach (Thing tthing in things) {
			if (tthing.thingType == ttype) {
				c += 1;
			}
		}
		return c;
	}
	
	public int ContainsHostilesToPlayer (Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.thingType.isDummy == 0 && tthing.CanBeFoughtByPlayer(tplayer) == 1) {
				return 1;
			}
		}
		
		return 0;
	}
	
	public int ContainsBuilding (Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType.isBuilding == 1) {
				return 1;
			}
		}
		
		return 0;
	}
	
	public int ContainsPlayerDropOff (Player tplayer)
	{
		foreach (Thing tthing in things) {
			if (tthing.player == tplayer && tthing.thingType.isDropOff == 1) {
				return 1;
			}
		}
		return 0;
	}
	
	public void WipeOutEverything ()
	{
		for (int a = 0; a < things.Count; a++) {
			things [a].DestroySimple (null, 1);
		}
	}
	
	/// <summary>
	/// Always updates the owner, AI value and flag colour. The rest runs only on a real change:
	/// marking the owner, possibly auto-spawning, and moving things that follow the circle owner to
	/// the new player. Attackers of the new player targeting such a thing then drop that target.
	/// The capture sound and announcement need a visible owner and at least one second of level
	/// time, so map setup stays silent.
	/// </summary>
	public void RefreshOwnerAndTheAIValue (Player towner)
	{
		Player oldPlayer = owner;
		owner = towner;
		RefreshAIValue ();
		flagFlag.color = manageUI.playerColorsOpaque [owner.id];
		
		if (towner != oldPlayer) {
			hasBeenOwnedByPlayers [owner.id] = 1;
			
			if (owner.canDiscover == 1) {
				CheckToCreateAutoSpawnThing (owner);
			}
			
			foreach (Thing tthing in things) {
				if (tthing.thingType.ownerIsCircleOwner == 1) {
					tthing.player = owner;
					tthing.RefreshOwnerSprite ();
					foreach (Thing otherThing in things) {
						if (otherThing.targetThing == tthing && otherThing.player == tthing.player && otherThing.thingType.canAttack > 0) {
							otherThing.ResetTargetThing();
						}
					}
				}
			}
			
			if (owner.isVisible == 1 && general.levelDuration >= 1f) {
				manageSound.PlaySound (manageSound.circleGetSound);
				foreach (Thing tthing in things) {
					if (tthing.player == owner) {
						tthing.ScreamPowerToName ();
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each owned thing counts aiValue*(1 + 0.8*extra lives beyond those carried from earlier
	/// levels). aiValue 50 with 3 extra lives, 1 of them inherited, gives 50*(1+1.6) = 130. Things
	/// with aiValue 0 are skipped.
	/// </summary>
	public void RefreshAIValue ()
	{
		ownerCombinedAIValue = 0f;
		ownerCombinedAIValueWithoutCapturables = 0f;
		foreach (Thing tthing in things) {
			if (tthing.player == owner && tthing.thingType.aiValue != 0f) {
				ownerCombinedAIValue += (1f + 0.8f*Mathf.Max(0,tthing.extraLives-tthing.thingType.extraLivesFromPreviousLevels))*tthing.thingType.aiValue;
				if (tthing.thingType.ownerIsCircleOwner <= 0) {
					ownerCombinedAIValueWithoutCapturables += (1f + 0.8f*Mathf.Max(0,tthing.extraLives-tthing.thingType.extraLivesFromPreviousLevels))*tthing.thingType.aiValue;
				}
			}
		}
		
		if (circleBadge != null) {
			circleBadge.RefreshInfo ();
		}
	}
	
	/// <summary>
	/// A thing of another player takes the circle when the current owner has no value outside
	/// capturable things. This covers an empty circle or one held only through capturables.
	/// </summary>
	public void AddThing (Thing tthing)
	{
		things.Add (tthing);
		AddToCircleBonuses (tthing);

		if (this.owner != tthing.player && this.ownerCombinedAIValueWithoutCapturables <= 0f) {
			RefreshOwnerAndTheAIValue (tthing.player);
		}
		
		RefreshAIValue ();
	}
	
	/// <summary>
	/// If the removed thing was the owner's and the owner has no non-capturable value left,
	/// ownership passes to the first remaining thing of another player with positive aiValue. With
	/// no such thing the owner stays.
	/// </summary>
	public void RemoveThing (Thing tthing)
	{
		things.Remove (tthing);
		RemoveFromCircleBonuses (tthing);
		
		RefreshAIValue ();
		if (this.owner == tthing.player && ownerCombinedAIValueWithoutCapturables <= 0f) {
			foreach (Thing otherThing in things) {
				if (this.owner != otherThing.player && otherThing.thingType.aiValue > 0f) {
					RefreshOwnerAndTheAIValue (otherThing.player);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Skipped while a save is loading. Otherwise the receiver gets a type-23 thing. A discovering
	/// player also gets type 2, but the active player only once that type has been built in this
	/// map.
	/// </summary>
	public void CheckToCreateAutoSpawnThing (Player receivingPlayer)
	{
		if (this.general.saving.loadingIsInProgress == 1) {
			return;
		}
		hasBeenOwnedByPlayers [receivingPlayer.id] = 1;
		generateMap.CreateThing (currentPos.x, currentPos.y, manageContent.thingTypes[23], thisCircle, receivingPlayer, null, 0, 0);
		if (receivingPlayer.canDiscover == 1) {
			if (manageContent.thingTypes [2].hasBeenBuiltInThisMap == 1 || receivingPlayer != this.general.players [(int)General.PlayerType.Active]) {
				generateMap.CreateThing (currentPos.x, currentPos.y, manageContent.thingTypes[2], thisCircle, receivingPlayer, null, 0, 0);
			}
		}
	}

	public int IsValidForBuyingForPlayer (Player tplayer)
	{
		if (owner == tplayer) {
			return 1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Triggers every altar here except the destroyed thing itself, passing the destroyed thing and
	/// multiplier along.
	/// </summary>
	public void TriggerCircleAltars (Thing destroyedThing, float multiplier)
	{
		for (int a = 0; a < things.Count; a++) {
			if (things [a].thingType.altarType >= 0 && things[a] != destroyedThing) {
				things [a].TriggerAltar (destroyedThing, multiplier);
			}
		}
	}
	
	/// <summary>
	/// Linear search over the four wall points; returns null only if wallPoints is empty.
	/// </summary>
	public WallPoint WallPointClosestToPoint (float xx, float yy)
	{
		float closestDistance = 9.999999e+06f;
		float distance;
		Vector2 currentPoint = new Vector2 (xx, yy);
		WallPoint closestWallPoint = null;
		foreach (WallPoint wp in wallPoints) {
			distance = Vector2.Distance (new Vector2 (wp.currentPos.x, wp.currentPos.y), currentPoint);
			if (distance < closestDistance) {
				closestDistance = distance;
				closestWallPoint = wp;
			}
		}
		return closestWallPoint;
	}
	
	/// <summary>
	/// Connection strips are checked before the disc, so an overlapping point reports the strip's
	/// direction. The disc returns 4 and no match returns -1. With errorIfNotFound set, a miss logs
	/// warnings, including whether general.CircleWithPoint finds another circle for the point.
	/// </summary>
	public int AreaWithPoint (float xx, float yy, int errorIfNotFound)
	{
		Vector2 pointPos = new Vector2 (xx, yy);
		
		for (int a = 0; a < connectedCircleRects.Count; a++) {
			if (connectedCircleRects [a].Contains (pointPos)) {
				return connectedCircleDirections [a];
			}
		}
		if (Vector2.Distance(pointPos, currentPos) <= general.circleSizeInNodes/2) {
			return 4;
		}
		if (errorIfNotFound > 0) {
			Debug.LogWarning ("Circle area not found! Circle: " + this.thisCircle);
			Circle pointCircle = general.CircleWithPoint(xx, yy, 0f);
			if (pointCircle == null) {
				Debug.LogWarning ("Pointcircle null");
			}
			if (pointCircle != this.thisCircle)
				Debug.LogWarning("Pointcircle != this circle");
		}
		return -1;
	}
	
	/// <summary>
	/// Returns the first neighbour stored for that direction, or null.
	/// </summary>
	public Circle ConnectedCircleInDirection (int dir)
	{
		for (int a = 0; a < connectedCircleDirections.Count; a++) {
			if (connectedCircleDirections[a] == dir) {
				return connectedCircles[a];
			}
		}
		return null;
	}
	
	/// <summary>
	/// The wall point is picked by the dominant axis. An offset of (3,-1) returns wallPoints[0]
	/// (right), equal offsets go to the vertical pair, and the exact centre returns null.
	/// </summary>
	public WallPoint WallPointTowardsAPointOutsideOfTheInnerCircle(Vector2 pos)
	{
		if (Mathf.Abs(pos.x - currentPos.x) > Mathf.Abs(pos.y - currentPos.y)) {
			if (pos.x > currentPos.x) {
				return wallPoints[0];
			}
			if (pos.x < currentPos.x) {
				return wallPoints[2];
			}
		} else {
			if (pos.y > currentPos.y) {
				return wallPoints[1];
			}
			if (pos.y < currentPos.y) {
				return wallPoints[3];
			}
		}
		return null;
	}
	
	/// <summary>
	/// "Hostile" here means any owner other than this circle's owner, Gaia included. Returns the
	/// first such discovered neighbour in list order.
	/// </summary>
	public Circle ConnectedHostileEverDiscoveredCircle ()
	{
		foreach (Circle tcircle in connectedCircles) {
			if (tcircle.hasEverBeenDiscovered == 1 && tcircle.owner != owner) {
				return tcircle;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Shuffles a copy, so connectedCircles keeps its order and aligned direction list.
	/// </summary>
	public Circle ConnectedHostileEverDiscoveredCircleRandom ()
	{
		List<Circle> shuffledCircles = new List<Circle> (connectedCircles);
		shuffledCircles = general.ListCircleShuffled (shuffledCircles);
		foreach (Circle tcircle in shuffledCircles) {
			if (tcircle.hasEverBeenDiscovered == 1 && tcircle.owner != owner) {
				return tcircle;
			}
		}
		return null;
	}

	public Circle ConnectedFriendlyEverDiscoveredCircle ()
	{
		foreach (Circle tcircle in connectedCircles) {
			if (tcircle.hasEverBeenDiscovered == 1 && tcircle.owner == owner) {
				return tcircle;
			}
		}
		return null;
	}
	
	public Circle ConnectedFriendlyEverDiscoveredCircleRandom ()
	{
		List<Circle> shuffledCircles = new List<Circle> (connectedCircles);
		shuffledCircles = general.ListCircleShuffled (shuffledCircles);
		foreach (Circle tcircle in shuffledCircles) {
			if (tcircle.hasEverBeenDiscovered == 1 && tcircle.owner == owner) {
				return tcircle;
			}
		}
		return null;
	}

	/// <summary>
	/// Allocates a fresh grid and must run before FindUnReservedNode. Cell (x,y) is sampled at the
	/// corner plus 0.5 per cell plus 0.3. Cells inside with padding 0.5 are set free (0) and
	/// recorded; the rest are blocked with 9999.
	/// </summary>
	public void ResetReservations ()
	{
		reservations = new float[reservationsGridSize, reservationsGridSize];
		reservationsValidNodes.Clear ();
		float offset = 0.3f;
		for (int x = 0; x < reservationsGridSize; x++) {
			for (int y = 0; y < reservationsGridSize; y++) {
				if (PointIsInCircle (offset + lowerLeftCornerPos.x + (0.5f*x), offset + lowerLeftCornerPos.y + (0.5f*y), 0.5f) <= 0) {
					reservations [x, y] = 9999f;
				} else {
					reservations [x, y] = 0f;
					reservationsValidNodes.Add (new Vector2 (x, y));
				}
			}
		}
	}
	
	/// <summary>
	/// Works in grid coordinates: world position (1.3, 2.6) from the corner maps to cell (2, 5),
	/// clamped to the grid. If that cell is reserved, square rings of growing size are searched in
	/// the order top row, left column, bottom row, right column, up to 0.7 of the grid size. The
	/// result is a cell index, not a world position. Vector2.zero is returned when nothing is free,
	/// the same value as cell (0,0).
	/// </summary>
	public Vector2 FindUnReservedNode (Vector2 tpos)
	{
		int tx = Mathf.FloorToInt (2f * (tpos.x - lowerLeftCornerPos.x));
		int ty = Mathf.FloorToInt (2f * (tpos.y - lowerLeftCornerPos.y));
		tx = Mathf.Clamp (tx, 0, reservationsGridSize - 1);
		ty = Mathf.Clamp (ty, 0, reservationsGridSize - 1);
		if (reservations [tx, ty] < general.levelDuration) {
			return new Vector2 (tx, ty);
		}
		
		for (int dist = 1; dist < reservationsGridSize*0.7f; dist++) {
			int xx;
			int yy = ty + dist;
			if (yy >= 0 && yy < reservationsGridSize) {
				for (xx = tx - dist; xx <= tx + dist; xx++) {
					if (xx >= 0 && xx < reservationsGridSize && reservations [xx, yy] < general.levelDuration) {
						return new Vector2 (xx, yy);
					}
				}
			}
			xx = tx - dist;
			if (xx >= 0 && xx < reservationsGridSize) {
				for (yy = ty - dist; yy <= ty + dist; yy++) {
					if (yy >= 0 && yy < reservationsGridSize && reservations [xx, yy] < general.levelDuration) {
						return new Vector2 (xx, yy);
					}
				}
			}
			yy = ty - dist;
			if (yy >= 0 && yy < reservationsGridSize) {
				for (xx = tx - dist; xx <= tx + dist; xx++) {
					if (xx >= 0 && xx < reservationsGridSize && reservations [xx, yy] < general.levelDuration) {
						return new Vector2 (xx, yy);
					}
				}
			}
			xx = tx + dist;
			if (xx >= 0 && xx < reservationsGridSize) {
				for (yy = ty - dist; yy <= ty + dist; yy++) {
					if (yy >= 0 && yy < reservationsGridSize && reservations [xx, yy] < general.levelDuration) {
						return new Vector2 (xx, yy);
					}
				}
			}
		}
		return Vector2.zero;
	}
	
	/// <summary>
	/// Tests only the centre point against the camera's visible world rectangle.
	/// </summary>
	public int IsVisibleToCamera ()
	{
		if (manageUI.cameraMoves.visibleRectWorld.Contains (this.currentPos)) {
			return 1;
		}
		return 0;
	}
}

/*
 * Runs the match from the Manager object: Awake caches the sibling manager components and sizes
 * circlesGrid, and every frame Update rebuilds each player's list of circles, completes a pending
 * delayed load, and while a level runs checks the timed victory, full conquest and the loss
 * condition. StartGame resets the shared lists and regenerates the map until pathing validates,
 * then starts the AIs and the UI; LoadSavedGame restores through Saving while keeping the AI
 * timers read from the save. The players list is indexed by PlayerType, on/off state is stored as
 * ints 0/1, and certainVictoryDelay uses -999 to mean it is not counting. The remaining methods
 * are tuning values, difficulty stepping, and list and geometry helpers for other scripts.
 */
using UnityEngine;
using System.Collections.Generic;

public class General : MonoBehaviour {

	/// <summary>
	/// The values double as indexes into players: Gaia is 0 and Active is 1.
	/// </summary>
	public enum PlayerType { Gaia, Active }
	/// <summary>
	/// The order makes opposite directions two steps apart, which OppositeDirection relies on.
	/// </summary>
	public enum Direction { Right, Up, Left, Down }
	public enum Particles { Sparkles, Dust, Blood, Fireworks, Resurrect }

	public ManageUI manageUI;
	public ManageSound manageSound;
	public ManageContent manageContent;
	public GenerateMap generateMap;
	public AI ai;
	public AStar aStar;
	public Saving saving;
	public ManageAnalytics manageAnalytics;
	public DateManager dateManager;

	public List<Player> players = new List<Player>();
	public List<Circle> circles = new List<Circle>();
	/// <summary>
	/// Sized once in Awake and only cleared afterwards, never resized.
	/// </summary>
	public Circle[,] circlesGrid;
	public List<Thing> allThings = new List<Thing>();
	public List<Arrow> arrows = new List<Arrow>();
	public List<DeadThing> deadThings = new List<DeadThing>();
	public List<Connection> connections = new List<Connection>();
	public List<Vector2> startPositions = new List<Vector2>();
	public Circle bossCircle;

	// Defaults, multipliers, level names and tuning values are guesses that keep the callers' rules
	public int playersNr;
	public int activeAIPlayersNr = 0;
	public int defaultActiveAIPlayersNr = 1;
	public float activeAIStrength = 1f;
	/// <summary>
	/// The order matches AIDifficultyNameFromMultiplier: Easy, Normal, Strong.
	/// </summary>
	public List<float> aiDifficultyLevelMultipliers = new List<float> { 0.6f, 1f, 1.5f };
	public float difficulty = 1f;
	/// <summary>
	/// Six levels, in the order of the names in DifficultyNameFromMultiplier.
	/// </summary>
	public List<float> difficultyLevelMultipliers = new List<float> { 0.5f, 0.75f, 1f, 1.5f, 2f, 3f };
	// 2*halfConnectionLength*(mapSize-1) < circleSizeInNodes must hold for every size, or circlesGrid indexes break
	public int mapSize = 4;
	/// <summary>
	/// The largest entry, 6, sets circlesGrid to 6x6 in Awake.
	/// </summary>
	public List<int> mapSizeSizes = new List<int> { 2, 3, 4, 5, 6 };
	public int victoryCondition = 0;
	public string playerName = "You";
	public string version = "1.0";
	public int soundSetting = 1;
	public int qualitySetting = 1;

	/// <summary>
	/// Both start at 1, so Update does nothing past its early returns until StartGame or
	/// RestartLevel runs.
	/// </summary>
	public int isPaused = 1;
	public int isInMainMenu = 1;
	public float levelDuration = 0f;
	public int levelIsFinished = 0;
	public int levelFinishResult = 0;
	/// <summary>
	/// -999 means no victory countdown is running, and it is compared exactly.
	/// </summary>
	public float certainVictoryDelay = -999f;
	public int noMoreIntro = 0;
	public float loadingDelay = 0f;
	public int ignoreToggleActions = 0;
	public int ignoreLossCondition = 0;
	public float cameraDistance = 7f;

	public float circleSizeInNodes = 12f;
	public float halfConnectionLength = 1f;
	public float circleBaseDifficultyMin = 20f;
	public float circleBaseRichnessMin = 150f;
	public float bossDifficultyMultiplierMax = 6f;
	public float timeBeforeCircleUnDiscoversItself = 10f;
	public int harvestingMultiplier = 1;
	public float knockBackMultiplier = 1f;
	public float meleeRange = 1.5f;
	public float speedMax = 0.3f;
	public float workDistance = 1.5f;
	public float moveAgainToTargetTimer = 1f;
	public float deconstructRefundFactor = 0.5f;
	public int layerNrMobiles = 8;

	/// <summary>
	/// Parallel to manageContent.thingTypes and techTypes, filled once on the first
	/// ResetContentForNewMap.
	/// </summary>
	List<int> thingTypesLockedOriginally = new List<int>();
	List<int> techTypesLockedOriginally = new List<int>();

	void Awake () {
		// Every lookup reads the object General sits on, so all these components must share it.
		manageUI = GetComponent<ManageUI>();
		manageSound = GetComponent<ManageSound>();
		manageContent = GetComponent<ManageContent>();
		generateMap = GetComponent<GenerateMap>();
		ai = GetComponent<AI>();
		aStar = GetComponent<AStar>();
		saving = GetComponent<Saving>();
		manageAnalytics = GetComponent<ManageAnalytics>();
		dateManager = GetComponent<DateManager>();

		// With {2, 3, 4, 5, 6} the grid becomes 6x6, so any map size chosen from the list fits.
		int tmaxSize = 0;
		foreach (int tsize in mapSizeSizes) {
			tmaxSize = Mathf.Max(tmaxSize, tsize);
		}
		circlesGrid = new Circle[tmaxSize, tmaxSize];

		RefreshPlayersNr();
	}

	void Start () {
		// Raised around the two assignments, because setting isOn can invoke the toggles'
		// listeners.
		ignoreToggleActions = 1;
		manageUI.soundToggle.isOn = soundSetting == 1;
		// The quality toggle is on when qualitySetting is 0, so the default of 1 leaves it off.
		manageUI.qualityToggle.isOn = qualitySetting == 0;
		ignoreToggleActions = 0;
	}

	void Update () {
		// Runs before every early return, so players' circle lists stay current while paused or in
		// menus.
		RefreshPlayersCircles();

		// Counts down to the load; with 0.02 s frames, the 0.1 s from StartLoading loads on the
		// fifth frame, and every counting frame skips the rest of Update.
		if (loadingDelay > 0f) {
			loadingDelay -= Time.deltaTime;
			if (loadingDelay <= 0f) {
				loadingDelay = 0f;
				LoadSavedGame();
			}
			return;
		}

		if (isPaused != 0 || isInMainMenu != 0) {
			return;
		}

		// Counts only unpaused, in-game time; FinishLevel pauses, so the count stops when a level
		// ends.
		levelDuration += Time.deltaTime;

		// players.Count <= 1 means there is no player at the Active index yet.
		if (levelIsFinished != 0 || players.Count <= (int)PlayerType.Active || circles.Count <= 0) {
			return;
		}

		Player tactive = players[(int)PlayerType.Active];

		// Only DeclareVictoryWithDelay starts this countdown, from 3 seconds.
		if (certainVictoryDelay != -999f) {
			certainVictoryDelay -= Time.deltaTime;
			if (certainVictoryDelay <= 0f) {
				certainVictoryDelay = -999f;
				FinishLevel(1);
				return;
			}
		}

		// Condition 1 requires every circle to be owned by the active player; an empty circles
		// list never reaches this point.
		if (victoryCondition == 1) {
			int tallOwned = 1;
			foreach (Circle tcircle in circles) {
				if (tcircle.owner != tactive) {
					tallOwned = 0;
					break;
				}
			}
			if (tallOwned == 1) {
				FinishLevel(1);
				return;
			}
		}

		// The active player loses when none of its things has a type with ownerIsCircleOwner <= 0;
		// any ignoreLossCondition above 0 turns the check off.
		if (ignoreLossCondition <= 0) {
			int tstillAlive = 0;
			foreach (Thing tthing in tactive.things) {
				if (tthing.player == tactive && tthing.thingType.ownerIsCircleOwner <= 0) {
					tstillAlive = 1;
					break;
				}
			}
			if (tstillAlive == 0) {
				FinishLevel(0);
			}
		}
	}

	void FinishLevel (int tresult) {
		// The flags are set before the pause and ShowFinished, which can then read the result.
		levelIsFinished = 1;
		levelFinishResult = tresult;
		if (tresult == 1) {
			manageAnalytics.LevelWon();
			manageSound.PlaySound(manageSound.levelWinSound);
		} else {
			manageAnalytics.LevelLost();
		}
		Pause();
		manageUI.ShowFinished();
	}

	void RefreshPlayersCircles () {
		foreach (Player tplayer in players) {
			// Cleared first, so a circle that changed owner drops out of its old owner's list.
			tplayer.circles.Clear();
		}
		foreach (Circle tcircle in circles) {
			if (tcircle.owner != null) {
				tcircle.owner.circles.Add(tcircle);
			}
		}
	}

	public void ResetContentForNewMap () {
		// The snapshot is taken only on the first call; later calls restore it by index, so the
		// content lists must keep their length and order.
		if (thingTypesLockedOriginally.Count == 0) {
			foreach (ThingType tthingType in manageContent.thingTypes) {
				thingTypesLockedOriginally.Add(tthingType.locked);
			}
			foreach (TechType ttechType in manageContent.techTypes) {
				techTypesLockedOriginally.Add(ttechType.locked);
			}
		}
		for (int ti = 0; ti < manageContent.thingTypes.Count; ti++) {
			manageContent.thingTypes[ti].hasBeenBuiltInThisMap = 0;
			manageContent.thingTypes[ti].locked = thingTypesLockedOriginally[ti];
		}
		for (int ti = 0; ti < manageContent.techTypes.Count; ti++) {
			manageContent.techTypes[ti].locked = techTypesLockedOriginally[ti];
		}
	}

	public void StartGame () {
		manageUI.HideAllMenus();
		manageUI.inGameUI.SetActive(true);
		manageUI.RemoveAllCreatedUI();
		manageUI.SelectRemoveAll();

		levelDuration = 0f;
		levelIsFinished = 0;
		levelFinishResult = 0;
		certainVictoryDelay = -999f;
		// Any computer players force full conquest, and the value is saved so every retry below
		// starts with the same condition.
		if (activeAIPlayersNr > 0) {
			victoryCondition = 1;
		}
		int tvictoryCondition = victoryCondition;

		ai.CleanLastGameAI();

		// At most 10 maps are generated; if all 10 fail ValidatePathing, the last one is kept.
		int ttries = 0;
		do {
			generateMap.RemoveAllGameObjects();
			arrows.Clear();
			deadThings.Clear();
			players.Clear();
			startPositions.Clear();
			// Array.Clear empties the grid but keeps its size.
			System.Array.Clear(circlesGrid, 0, circlesGrid.Length);
			bossCircle = null;
			victoryCondition = tvictoryCondition;
			ResetContentForNewMap();

			RefreshPlayersNr();
			// For example, 2 computers give 7 players with indexes 0..6, and one start position
			// per player keeps startPositions parallel to players.
			for (int ti = 0; ti < playersNr; ti++) {
				players.Add(new Player(ti));
				startPositions.Add(Vector2.zero);
			}

			generateMap.GenerationProcess();
			ttries++;
		} while (generateMap.ValidatePathing() == 0 && ttries < 10);

		RefreshPlayersCircles();
		ai.StartAIs();

		manageUI.UpdateDifficultyName();
		manageUI.UpdateIntroText();
		manageUI.CameraDistanceReset();
		manageUI.SwitchToButtonsGroup(0, null);

		manageAnalytics.LevelStart();

		// The intro pauses the game until it is dismissed; with noMoreIntro set or no introText,
		// the game starts unpaused.
		if (noMoreIntro == 0 && manageUI.introText) {
			manageUI.introText.SetActive(true);
			Pause();
		} else {
			UnPause();
		}
	}

	public void RestartLevel () {
		isInMainMenu = 0;
		StartGame();
	}

	public void StartLoading () {
		// Long enough for the loading cover to be drawn before the heavy load
		loadingDelay = 0.1f;
	}

	void LoadSavedGame () {
		// Without a Saves folder Saving.Load warns and loads nothing: the running game stays as it is
		if (System.IO.Directory.Exists("Saves") == false) {
			saving.Load();
			return;
		}

		// Selection, dead things, the grid and the finish flags are reset before Saving.Load fills
		// the state again.
		manageUI.SelectRemoveAll();
		foreach (DeadThing tdeadThing in deadThings) {
			if (tdeadThing != null) {
				Destroy(tdeadThing.gameObject);
			}
		}
		deadThings.Clear();
		System.Array.Clear(circlesGrid, 0, circlesGrid.Length);
		levelIsFinished = 0;
		levelFinishResult = 0;

		saving.Load();

		RefreshPlayersCircles();

		// Copies are taken, so whatever CleanLastGameAI and StartAIs do to these lists, the timer
		// values present after Load are put back.
		List<float> tupdateTimers = new List<float>(ai.aiUpdateTimers);
		List<float> tattackTimers = new List<float>(ai.aiAttackTimers);
		List<float> tattackTimerMaxs = new List<float>(ai.aiAttackTimerMaxs);
		List<float> tslowActionTimers = new List<float>(ai.aiSlowActionTimers);
		List<float> tslowActionTimerMaxs = new List<float>(ai.aiSlowActionTimerMaxs);
		ai.CleanLastGameAI();
		ai.StartAIs();
		ai.aiUpdateTimers = tupdateTimers;
		ai.aiAttackTimers = tattackTimers;
		ai.aiAttackTimerMaxs = tattackTimerMaxs;
		ai.aiSlowActionTimers = tslowActionTimers;
		ai.aiSlowActionTimerMaxs = tslowActionTimerMaxs;

		manageUI.SwitchToButtonsGroup(0, null);
	}

	public void Pause () {
		isPaused = 1;
	}

	public void UnPause () {
		isPaused = 0;
	}

	public void RefreshPlayersNr () {
		// For example, 3 computers give 8 players.
		playersNr = 5 + activeAIPlayersNr;
	}

	public void DeclareVictoryWithDelay () {
		// Starts the countdown only when none is running and the level is not finished, so
		// repeated calls do not restart it.
		if (certainVictoryDelay == -999f && levelIsFinished == 0) {
			certainVictoryDelay = 3f;
		}
	}

	public float EasierDifficulty () {
		// From 1 (index 2) this gives 0.75; from 0.5 it stays at 0.5 because the index is clamped.
		return LevelStepAway(difficultyLevelMultipliers, difficulty, -1);
	}

	public float HarderDifficulty () {
		return LevelStepAway(difficultyLevelMultipliers, difficulty, 1);
	}

	public float EasierAIDifficulty () {
		return LevelStepAway(aiDifficultyLevelMultipliers, activeAIStrength, -1);
	}

	public float HarderAIDifficulty () {
		return LevelStepAway(aiDifficultyLevelMultipliers, activeAIStrength, 1);
	}

	// The level a step away in the list, kept within it; a value not in the list counts as the middle level
	float LevelStepAway (List<float> tlevels, float tcurrent, int tstep) {
		// IndexOf compares exactly, so 1.2 is not found and counts as index 2 (value 1) of the
		// six; a step of +1 then gives 1.5.
		int ti = tlevels.IndexOf(tcurrent);
		if (ti < 0) {
			ti = (tlevels.Count - 1) / 2;
		}
		return tlevels[Mathf.Clamp(ti + tstep, 0, tlevels.Count - 1)];
	}

	public string DifficultyNameFromMultiplier (float tmultiplier) {
		// A multiplier not in the list, including one that differs only by a rounding error, is
		// named "Custom".
		switch (difficultyLevelMultipliers.IndexOf(tmultiplier)) {
			case 0: return "Very Easy";
			case 1: return "Easy";
			case 2: return "Normal";
			case 3: return "Hard";
			case 4: return "Very Hard";
			case 5: return "Insane";
		}
		return "Custom";
	}

	public string AIDifficultyNameFromMultiplier (float tmultiplier) {
		switch (aiDifficultyLevelMultipliers.IndexOf(tmultiplier)) {
			case 0: return "Easy";
			case 1: return "Normal";
			case 2: return "Strong";
		}
		return "Custom";
	}

	public void SetSound (int ton) {
		soundSetting = ton;
	}

	public void SetQuality (int tquality) {
		qualitySetting = tquality;
	}

	/// <summary>
	/// Returns the first match in the order of circles, or null when none contains the point.
	/// </summary>
	public Circle CircleWithPoint (float xx, float yy, float padding) {
		foreach (Circle tcircle in circles) {
			if (tcircle.PointIsInCircle(xx, yy, padding) == 1) {
				return tcircle;
			}
		}
		return null;
	}

	public Circle ClosestCircleToPoint (float xx, float yy) {
		return ClosestCircleToPointFromCircleList(xx, yy, circles, null);
	}

	/// <summary>
	/// A null tplayer accepts circles of any owner; on equal distances the earlier circle is kept,
	/// and an empty or fully filtered list returns null.
	/// </summary>
	public Circle ClosestCircleToPointFromCircleList (float xx, float yy, List<Circle> tcircles, Player tplayer) {
		Circle tclosest = null;
		float tminDist = 0f;
		Vector2 tpoint = new Vector2(xx, yy);
		foreach (Circle tcircle in tcircles) {
			if (tplayer != null && tcircle.owner != tplayer) {
				continue;
			}
			float tdist = Vector2.Distance(tcircle.currentPos, tpoint);
			if (tclosest == null || tdist < tminDist) {
				tclosest = tcircle;
				tminDist = tdist;
			}
		}
		return tclosest;
	}

	public int IsAPlayersStartCircle (Circle tcircle) {
		foreach (Player tplayer in players) {
			if (tplayer.startCircle != null && tplayer.startCircle == tcircle) {
				return 1;
			}
		}
		return 0;
	}

	public float ToGrid (float tvalue) {
		// Snaps to the nearest half: 1.3 becomes 2.6, rounded to 3, which gives 1.5.
		return Mathf.Round(tvalue * 2f) / 2f;
	}

	public int OppositeDirection (int tdirection) {
		// For example, Up (1) gives Down (3), and Left (2) gives Right (0).
		return (tdirection + 2) % 4;
	}

	public List<Vector2> DoAstar (Vector2 tfrom, Vector2 tto, Player tplayer) {
		return aStar.Search(tfrom, tto, tplayer);
	}

	public int CountDiscoveredCircles () {
		int tcount = 0;
		foreach (Circle tcircle in circles) {
			if (tcircle.hasEverBeenDiscovered == 1) {
				tcount++;
			}
		}
		return tcount;
	}

	public List<Circle> ListCircleShuffled (List<Circle> tlist) {
		return ListShuffled(tlist);
	}

	public List<Thing> ListThingShuffled (List<Thing> tlist) {
		return ListShuffled(tlist);
	}

	public List<int> ListIntShuffled (List<int> tlist) {
		return ListShuffled(tlist);
	}

	public List<ThingType> ListThingTypeShuffled (List<ThingType> tlist) {
		return ListShuffled(tlist);
	}

	// A shuffled copy: the list passed stays as it is (callers pass lists parallel to others)
	List<T> ListShuffled<T> (List<T> tlist) {
		// A Fisher–Yates shuffle on a copy; Random.Range with ints excludes its upper bound, so ti
		// + 1 lets an item stay in place.
		List<T> tshuffled = new List<T>(tlist);
		for (int ti = tshuffled.Count - 1; ti > 0; ti--) {
			int tj = UnityEngine.Random.Range(0, ti + 1);
			T ttemp = tshuffled[ti];
			tshuffled[ti] = tshuffled[tj];
			tshuffled[tj] = ttemp;
		}
		return tshuffled;
	}

	public int UnEvenlySplitZeroOrOne () {
		// 60 % wood, 40 % food: a guess
		if (UnityEngine.Random.value < 0.6f) {
			return 0;
		}
		return 1;
	}

	public int HasResourcesToBuy (Player tplayer, ThingType tthingType) {
		// Only the first prices.Count resources are compared, and empty prices always give 1.
		for (int ti = 0; ti < tthingType.prices.Count; ti++) {
			if (tplayer.resources[ti] < tthingType.prices[ti]) {
				return 0;
			}
		}
		return 1;
	}

	public void RemoveResourcesForBuying (Player tplayer, ThingType tthingType) {
		SpendResourcesList(tplayer, tthingType.prices);
	}

	public void SpendResourcesList (Player tplayer, List<int> tprices) {
		for (int ti = 0; ti < tprices.Count; ti++) {
			// No check is made here, so callers test HasResourcesToBuy first or resources can go
			// negative.
			tplayer.resources[ti] -= tprices[ti];
		}
	}

	public float CalcDamageTakeFactor (float tarmor) {
		// Armor 20 halves damage (20 / 40 = 0.5); negative armor counts as 0, giving a factor of
		// 1.
		return 20f / (20f + Mathf.Max(0f, tarmor));
	}

	public void UnLockThingsFromNewThing (ThingType tnewThingType) {
		int tunlocked = 0;
		foreach (ThingType tthingType in manageContent.thingTypes) {
			// Only types still locked that list the new type as a requirement are checked, and
			// each needs every requirement built in this map.
			if (tthingType.locked == 1 && tthingType.unlockRequirements.Contains(tnewThingType)) {
				int tallBuilt = 1;
				foreach (ThingType trequirement in tthingType.unlockRequirements) {
					if (trequirement.hasBeenBuiltInThisMap == 0) {
						tallBuilt = 0;
					}
				}
				if (tallBuilt == 1) {
					tthingType.locked = 0;
					tunlocked = 1;
				}
			}
		}
		// The buttons are refreshed once, however many types were unlocked.
		if (tunlocked == 1) {
			manageUI.RefreshButtonsGroupWithSelected(1);
		}
	}

	public int PlayerTotalCreatedUnits (Player tplayer) {
		int tsum = 0;
		foreach (int tcount in tplayer.thingsOfTypeCreatedEver) {
			tsum += tcount;
		}
		return tsum;
	}

	public int PlayerTotalFraggedUnits (Player tplayer) {
		int tsum = 0;
		foreach (int tcount in tplayer.thingsOfTypeFraggedEver) {
			tsum += tcount;
		}
		return tsum;
	}

	public static int PointDirection (float x1, float y1, float x2, float y2) {
		float tdx = x2 - x1;
		float tdy = y2 - y1;
		// When |dx| equals |dy| the vertical case wins, and equal points give Down.
		if (Mathf.Abs(tdx) > Mathf.Abs(tdy)) {
			if (tdx > 0) {
				return (int)Direction.Right;
			}
			return (int)Direction.Left;
		}
		if (tdy > 0) {
			return (int)Direction.Up;
		}
		return (int)Direction.Down;
	}

	public static Vector2 TranslateTowardsPoint (Vector2 tfrom, Vector2 tto, float tdistance) {
		// Returns an offset, not a position: from (0,0) towards (3,4) with distance 2 it gives
		// (1.2, 1.6).
		Vector2 tdelta = tto - tfrom;
		if (tdelta.magnitude == 0f) {
			return Vector2.zero;
		}
		return tdelta * (tdistance / tdelta.magnitude);
	}

	public static Vector3 TranslateTowardsPointV3 (Vector3 tfrom, Vector3 tto, float tdistance) {
		Vector2 toffset = TranslateTowardsPoint(tfrom, tto, tdistance);
		// The z difference is dropped, and the result has z 0.
		return new Vector3(toffset.x, toffset.y, 0f);
	}

	public static Vector2 TranslateInRandomDirection (Vector2 tpos, float tdistance) {
		Vector2 tdirection = Vector2.zero;
		// Samples the square until the point lies inside the unit disk and is not near zero, then
		// scales it to length tdistance, so every direction is equally likely.
		while (tdirection.magnitude < 0.01f || tdirection.magnitude > 1f) {
			tdirection = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
		}
		return tdirection * (tdistance / tdirection.magnitude);
	}
}

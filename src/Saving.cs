/*
 * Writes the running game to Saves/savegame.sav with BinaryFormatter and rebuilds the game from
 * that file. Saving turns each circle, thing, arrow, connection and player into a data object
 * built from its list index. Every cross-reference is stored as such an index, with -1 meaning
 * none. Loading reads the file first, then clears the world and recreates players, circles,
 * connections and things in that order, so the indices resolve against lists that fill in the
 * saved order. Things are created in one pass and linked in a later pass, because a thing may
 * point at one listed after it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Saving : MonoBehaviour {

	General general;
	GenerateMap generateMap;
	ManageContent manageContent;

	/// <summary>
	/// Set to 1 only while the saved world is being recreated. The finally block in Load puts it
	/// back to 0 even if recreation throws.
	/// </summary>
	public int loadingIsInProgress;
	public int debugLastAction;

	/// <summary>
	/// RefreshAllDatas fills these lists, and Save hands them to the GameState by reference. They
	/// are cleared again whenever the world is torn down.
	/// </summary>
	public List<ThingData> thingDatas = new List<ThingData>();
	public List<CircleData> circleDatas = new List<CircleData>();
	public List<ArrowData> arrowDatas = new List<ArrowData>();
	public List<ConnectionData> connectionDatas = new List<ConnectionData>();
	public List<PlayerData> playerDatas = new List<PlayerData>();

	public List<string> lastSaveThingStrings = new List<string>();
	public List<string> loadedThingStrings = new List<string>();

	// Use this for initialization
	void Awake () {

		general = GetComponent<General>();
		generateMap = GetComponent<GenerateMap>();
		manageContent = GetComponent<ManageContent>();

		loadingIsInProgress = 0;
		debugLastAction = 0;
	}
	
	public void Save(){
		Debug.Log ("Saving...");

		// Create Saves directory
		if (!System.IO.Directory.Exists ("Saves")) {
			System.IO.Directory.CreateDirectory ("Saves");
		}
		
		// Serialize game state
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
		
		var gameState = new GameState();

		// The data lists must be rebuilt before the transfer, because the transfer copies the list
		// references rather than their items.
		RefreshAllDatas ();
		TransferDataToGameState (gameState);

		// File.Create overwrites any earlier save, so there is a single save slot.
		using (System.IO.FileStream file = System.IO.File.Create ("Saves/savegame.sav")) {
			bf.Serialize(file, gameState);
		}

		Debug.Log ("Successfully saved");

		general.manageAnalytics.LevelSaved ();
	
	}
		
	public void Load(){
		// Only the directory is checked. If the directory exists without savegame.sav, File.Open
		// throws FileNotFoundException out of Load before anything has changed.
		if (!System.IO.Directory.Exists ("Saves")) {
			Debug.LogWarning ("Saves directory not existing");
			return;
		}
		Debug.Log ("Loading..");

		// Dererialize game state, of the save's own types only, before the running game is destroyed
		System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
		bf.Binder = new SaveTypesBinder ();
		GameState gameState;
		using (System.IO.FileStream file = System.IO.File.Open ("Saves/savegame.sav", System.IO.FileMode.Open)) {
			// A type outside the binder's set throws SerializationException here, still before
			// noMoreIntro or loadingIsInProgress change.
			gameState = (GameState) bf.Deserialize (file);
		}

		general.noMoreIntro = 1;
		loadingIsInProgress = 1;


		// From this point the old world is gone, so an exception during recreation leaves a partly
		// built map rather than the previous one.
		DestroyEverythingSavable ();
		

		try {
			ReCreateEverythingFromLoad (gameState);
		}
		finally {
			loadingIsInProgress = 0;
		}

		// LevelLoaded and the success log run only when recreation finishes without throwing.
		general.manageAnalytics.LevelLoaded ();


		Debug.Log ("Successfully loaded");


	}

	void ClearListsOfDatas(){
		thingDatas.Clear ();
		circleDatas.Clear ();
		arrowDatas.Clear ();
		connectionDatas.Clear ();
		playerDatas.Clear ();
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the old objects still exist while
	/// ReCreateEverythingFromLoad runs. Clearing general's lists is what makes the new objects
	/// start again at index 0.
	/// </summary>
	void DestroyEverythingSavable(){
		general.manageUI.RemoveAllCreatedUI ();
		general.manageUI.creatingThing.thingType = null;

		ClearListsOfDatas ();
		general.ResetContentForNewMap ();
		// Destroy all the things!!

		List<GameObject> tobeDestroyeds = new List<GameObject>(GameObject.FindGameObjectsWithTag ("Thing"));
		if (tobeDestroyeds.Count <= 0)
			Debug.Log ("Destroying things. Things count: "+tobeDestroyeds.Count);
		for (int i = 0; i < tobeDestroyeds.Count; i++) {
			Destroy (tobeDestroyeds [i]);
		}
		general.allThings.Clear ();

		tobeDestroyeds = new List<GameObject>(GameObject.FindGameObjectsWithTag ("Circle"));
		for (int i = 0; i < tobeDestroyeds.Count; i++) {
			Destroy (tobeDestroyeds [i]);
		}
		general.circles.Clear ();

		tobeDestroyeds = new List<GameObject>(GameObject.FindGameObjectsWithTag ("Arrow"));
		for (int i = 0; i < tobeDestroyeds.Count; i++) {
			Destroy (tobeDestroyeds [i]);
		}
		general.arrows.Clear ();


		// Connections and players are only dropped from the lists; no tagged objects are destroyed
		// for them here.
		general.connections.Clear ();
		general.players.Clear ();

	}

	void RefreshAllDatas(){
		ClearListsOfDatas ();

		// Each data object is built from its position in general's list, so index i in the save is
		// the thing, circle, arrow, connection or player at position i now.
		for (int i = 0; i < general.allThings.Count; i++) {
			thingDatas.Add (new ThingData (i));
		}



		for (int i = 0; i < general.circles.Count; i++) {
			circleDatas.Add (new CircleData (i));
		}


		for (int i = 0; i < general.arrows.Count; i++) {
			arrowDatas.Add (new ArrowData (i));
		}

		for (int i = 0; i < general.connections.Count; i++) {
			connectionDatas.Add (new ConnectionData (i));
		}

		for (int i = 0; i < general.players.Count; i++) {
			playerDatas.Add (new PlayerData (i));
		}

		// Refresh runs only after every data object of every kind has been created.
		foreach (ThingData tdata in thingDatas) {
			tdata.Refresh ();
		}
		foreach (CircleData tdata in circleDatas) {
			tdata.Refresh ();
		}
		foreach (ArrowData tdata in arrowDatas) {
			tdata.Refresh ();
		}
		foreach (ConnectionData tdata in connectionDatas) {
			tdata.Refresh ();
		}
		foreach (PlayerData tdata in playerDatas) {
			tdata.Refresh ();
		}
	}



	void TransferDataToGameState(GameState tgameState){

		tgameState.levelDuration = general.levelDuration;
		tgameState.difficulty = general.difficulty;
		tgameState.mapSize = general.mapSize;


		// Only the first playersNr start positions are stored, as two parallel coordinate lists.
		// Load reads back as many as playersNr holds after RefreshPlayersNr.
		for (int i = 0; i < general.playersNr; i++) {
			tgameState.startPositionsX.Add(general.startPositions[i].x);
			tgameState.startPositionsY.Add(general.startPositions[i].y);
		}

		// IndexOf gives -1 when bossCircle is not in the list, and Load turns -1 back into null.
		tgameState.bossCircleId = general.circles.IndexOf (general.bossCircle);


		tgameState.cameraDistance = general.cameraDistance;
		tgameState.cameraX = Camera.main.transform.position.x;
		tgameState.cameraY = Camera.main.transform.position.y;
		tgameState.cameraZ = Camera.main.transform.position.z;



		tgameState.playerName = general.playerName;

		tgameState.victoryCondition = general.victoryCondition;
		tgameState.activeAIPlayersNr = general.activeAIPlayersNr;
		tgameState.activeAIStrength = general.activeAIStrength;

		tgameState.thingDatas = thingDatas;
		tgameState.circleDatas = circleDatas;
		tgameState.arrowDatas = arrowDatas;
		tgameState.connectionDatas = connectionDatas;
		tgameState.playerDatas = playerDatas;

		tgameState.levelDuration = general.levelDuration;
		tgameState.difficulty = general.difficulty;
		tgameState.mapSize = general.mapSize;
		tgameState.certainVictoryDelay = general.certainVictoryDelay;


		// These AI lists are stored by reference; Load copies them into new lists.
		tgameState.aiUpdateTimers = general.ai.aiUpdateTimers;
		tgameState.aiAttackTimers = general.ai.aiAttackTimers;
		tgameState.aiAttackTimerMaxs = general.ai.aiAttackTimerMaxs;
		tgameState.aiSlowActionTimers = general.ai.aiSlowActionTimers;
		tgameState.aiSlowActionTimerMaxs = general.ai.aiSlowActionTimerMaxs;

		int id;

		// Each of the ten control groups is saved as indices into allThings. A member no longer in
		// allThings gives -1 and is dropped.
		for(int k = 0; k < general.manageUI.controlGroup0.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup0[k]);
			if (id >= 0) {
				tgameState.controlGroup0Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup1.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup1[k]);
			if (id >= 0) {
				tgameState.controlGroup1Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup2.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup2[k]);
			if (id >= 0) {
				tgameState.controlGroup2Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup3.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup3[k]);
			if (id >= 0) {
				tgameState.controlGroup3Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup4.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup4[k]);
			if (id >= 0) {
				tgameState.controlGroup4Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup5.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup5[k]);
			if (id >= 0) {
				tgameState.controlGroup5Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup6.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup6[k]);
			if (id >= 0) {
				tgameState.controlGroup6Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup7.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup7[k]);
			if (id >= 0) {
				tgameState.controlGroup7Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup8.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup8[k]);
			if (id >= 0) {
				tgameState.controlGroup8Ids.Add (id);
			}
		}
		for(int k = 0; k < general.manageUI.controlGroup9.Count; k++){
			id = general.allThings.IndexOf (general.manageUI.controlGroup9[k]);
			if (id >= 0) {
				tgameState.controlGroup9Ids.Add (id);
			}
		}

	}

	void ReCreateEverythingFromLoad(GameState d){


		// The map is square, so one saved size sets both width and height.
		generateMap.mapWidth = d.mapSize;
		generateMap.mapHeight = d.mapSize;
		general.mapSize = d.mapSize;

		general.activeAIPlayersNr = d.activeAIPlayersNr;

		// activeAIPlayersNr must be set before RefreshPlayersNr. The loop below then reads
		// playersNr and expects the saved coordinate lists to be at least that long.
		general.RefreshPlayersNr ();

		general.startPositions.Clear ();
		for (int i = 0; i < general.playersNr; i++) {
			general.startPositions.Add (new Vector2 (d.startPositionsX [i], d.startPositionsY [i]));
		}

		general.difficulty = d.difficulty;
		general.levelDuration = d.levelDuration;



		general.cameraDistance = d.cameraDistance;

		general.certainVictoryDelay = d.certainVictoryDelay;

		Camera.main.transform.position = new Vector3 (d.cameraX, d.cameraY, d.cameraZ);
		general.playerName = d.playerName;

		general.victoryCondition = d.victoryCondition;
		general.activeAIStrength = d.activeAIStrength;


		// Copies, so the AI does not share lists with the deserialized GameState.
		general.ai.aiUpdateTimers = new List<float> (d.aiUpdateTimers);
		general.ai.aiAttackTimers = new List<float> (d.aiAttackTimers);
		general.ai.aiAttackTimerMaxs = new List<float> (d.aiAttackTimerMaxs);
		general.ai.aiSlowActionTimers = new List<float> (d.aiSlowActionTimers);
		general.ai.aiSlowActionTimerMaxs = new List<float> (d.aiSlowActionTimerMaxs);

		general.manageUI.UpdateDifficultyName ();

		for (int i = 0; i < d.playerDatas.Count; i++) {

			// Each player sits in general.players at the index it was built with, which is what
			// saved owner ids and thing player ids point into.
			general.players.Add (new Player (i));

			Player tplayer = general.players [i];

			tplayer.levelsGainedEver = d.playerDatas [i].levelsGainedEver;
			tplayer.resources = d.playerDatas [i].resources;
			tplayer.resourcesHarvestedEver = d.playerDatas [i].resourcesHarvestedEver;
			tplayer.thingsOfTypeCreatedEver = d.playerDatas [i].thingsOfTypeCreatedEver;
			tplayer.thingsOfTypeFraggedEver = d.playerDatas [i].thingsOfTypeFraggedEver;



			// Techs are replayed through GainTech for each saved flag above zero. The loop runs
			// over the current number of tech types, so the saved flag array must be at least that
			// long.
			for (int k = 0; k < manageContent.techTypes.Count; k++) {
				if (d.playerDatas [i].techTypeIsResearched [k] > 0) {
					tplayer.GainTech (k);
				}
			}
		}





		for (int i = 0; i < d.circleDatas.Count; i++) {
			// Circles are first created from position, terrain, difficulty and richness only.
			// Their saved state is applied in a later pass, after start circles and the boss
			// circle are linked.
			generateMap.CreateCircle (d.circleDatas [i].x, d.circleDatas [i].y, manageContent.terrainTypes [d.circleDatas [i].terrainTypeId], d.circleDatas [i].difficulty, d.circleDatas [i].richness, dontUnDiscover:1);

		}

		for (int i = 0; i < d.playerDatas.Count; i++) {
			// A start circle id of -1 leaves startCircle untouched by this loop.
			if (d.playerDatas [i].startCircleId >= 0)
				general.players [i].startCircle = general.circles [d.playerDatas [i].startCircleId];
		}


		if (d.bossCircleId >= 0) {
			general.bossCircle = general.circles [d.bossCircleId];

		} else {
			general.bossCircle = null;
		}

		for (int i = 0; i < d.circleDatas.Count; i++) {

			Circle tcircle = general.circles [i];

			tcircle.isVisible = d.circleDatas [i].isVisible;
			tcircle.contentIsCreated = d.circleDatas [i].contentIsCreated;
			tcircle.reUnDiscoverTimer = d.circleDatas [i].reUnDiscoverTimer;

			tcircle.terrainType = manageContent.terrainTypes [d.circleDatas [i].terrainTypeId];
			tcircle.difficulty = d.circleDatas [i].difficulty;
			tcircle.richness = d.circleDatas [i].richness;

			foreach (Player tplayer in general.players) {
				// hasBeenOwnedByPlayers is indexed by player id, so one entry is copied per loaded
				// player.
				tcircle.hasBeenOwnedByPlayers[tplayer.id] = d.circleDatas[i].hasBeenOwnedByPlayers[tplayer.id];
			}

			tcircle.owner = general.players [d.circleDatas [i].ownerId];


			// A badge is made only for a visible circle that has none yet; a circle that already
			// has a badge keeps it.
			if (tcircle.circleBadge == null && tcircle.isVisible == 1) {
				tcircle.circleBadge = general.manageUI.CreateCircleBadge (tcircle);
			}

			tcircle.hasEverBeenDiscovered = d.circleDatas [i].hasEverBeenDiscovered;

			tcircle.maxThingsToSpawn = new List<int>(d.circleDatas[i].maxThingsToSpawn);
			tcircle.thingsToSpawnCooldowns = new List<float>(d.circleDatas[i].thingsToSpawnCooldowns);


			// Runs after difficulty, richness and the spawn lists are restored.
			tcircle.CalculateTotalHarvestEffort ();

		}


		for (int i = 0; i < d.connectionDatas.Count; i++) {
			// Connections are rebuilt from their two circle ids. The per-circle connection lists
			// and the A* state are refreshed only after all connections exist.
			generateMap.CreateConnection (general.circles [d.connectionDatas [i].circle1Id], general.circles [d.connectionDatas [i].circle2Id], null, null);
		}
		generateMap.ListConnectionsForCircles ();

		general.aStar.Reset ();

		// This first pass only creates things, so every thing exists before the next pass resolves
		// target, transport, poison, burn and spawn ids that may point further down the list. A
		// wall point is looked up only when the thing has a circle.
		for (int i = 0; i < d.thingDatas.Count; i++) {
			Circle tc = null;
			WallPoint twp = null;
			if (d.thingDatas [i].circleId >= 0) {
				tc = general.circles [d.thingDatas [i].circleId];
				if (d.thingDatas [i].wallPointCircleAreaToSplit >= 0) {
					twp = tc.wallPoints [d.thingDatas [i].wallPointCircleAreaToSplit];
				}

			}
			generateMap.CreateThing (d.thingDatas [i].x, d.thingDatas [i].y, manageContent.thingTypes [d.thingDatas [i].thingTypeId], tc, general.players [d.thingDatas [i].playerId], twp, ignoreFreePlaceFinding:1, wasBought:0);
		}

		for (int i = 0; i < d.thingDatas.Count; i++) {
			// Indexing by i assumes CreateThing appended the things to allThings in saved order,
			// so allThings[i] is the thing made from thingDatas[i].
			Thing tthing = general.allThings [i];

			tthing.vspeed = d.thingDatas [i].vspeed;
			tthing.hspeed = d.thingDatas [i].hspeed;
			if (d.thingDatas [i].targetThingId >= 0) {
				tthing.targetThing = general.allThings [d.thingDatas [i].targetThingId];
			}
			tthing.ignoreTargetSeekingUntilStop = d.thingDatas [i].ignoreTargetSeekingUntilStop;

			tthing.facingDirection = d.thingDatas [i].facingDirection;
			tthing.visualRotation = d.thingDatas [i].visualRotation;
			tthing.visualScale = d.thingDatas [i].visualScale;
			tthing.targetVisualScale = d.thingDatas [i].targetVisualScale;

			if (d.thingDatas [i].carringResourceTypeId >= 0) {
				tthing.carringResourceType = manageContent.resourceTypes [d.thingDatas [i].carringResourceTypeId];
			}
			tthing.carringResourceAmount = d.thingDatas [i].carringResourceAmount;

			tthing.resourceAmountTotal = d.thingDatas [i].resourceAmountTotal;

			tthing.coolDown = d.thingDatas [i].coolDown;
			tthing.nonFightActivityCoolDown = d.thingDatas [i].nonFightActivityCoolDown;
			tthing.regenCoolDown = d.thingDatas [i].regenCoolDown;
			if (d.thingDatas [i].preferredResourceId >= 0) {
				tthing.preferredResource = manageContent.resourceTypes [d.thingDatas [i].preferredResourceId];
			}
			if (d.thingDatas [i].preferredTargetThingId >= 0) {
				tthing.preferredTargetThing = general.allThings [d.thingDatas [i].preferredTargetThingId];
			}
			// The path is stored as two parallel coordinate lists; the X list sets the count.
			for (int k = 0; k < d.thingDatas [i].movementListX.Count; k++) {
				tthing.movementList.Add (new Vector2 (d.thingDatas [i].movementListX [k], d.thingDatas [i].movementListY [k]));
			}
			tthing.moveAgainToTargetTimer = d.thingDatas [i].moveAgainToTargetTimer;

			tthing.xp = d.thingDatas [i].xp;


			tthing.poisonDuration = d.thingDatas [i].poisonDuration;
			tthing.poisonDps = d.thingDatas [i].poisonDps;
			if (d.thingDatas [i].lastThingThatAppliedPoisonId >= 0) {
				tthing.lastThingThatAppliedPoison = general.allThings [d.thingDatas [i].lastThingThatAppliedPoisonId];
			}

			tthing.burnDuration = d.thingDatas [i].burnDuration;
			tthing.burnDps = d.thingDatas [i].burnDps;
			if (d.thingDatas [i].lastThingThatAppliedBurnId >= 0) {
				tthing.lastThingThatAppliedBurn = general.allThings [d.thingDatas [i].lastThingThatAppliedBurnId];
			}

			tthing.freezeDuration = d.thingDatas [i].freezeDuration;
			tthing.freezeFactor = d.thingDatas [i].freezeFactor;

			tthing.seekTargetTimer = d.thingDatas [i].seekTargetTimer;
			// MakeBoss and GetExtraLives run before UpdateVisualsByFreezeEtc, and that call runs
			// after the freeze, burn and poison fields above are set.
			if (d.thingDatas[i].isBoss == 1) {
				tthing.MakeBoss ();
			}
			tthing.GetExtraLives (d.thingDatas [i].extraLives, tthing.currentPosV3);

			tthing.UpdateVisualsByFreezeEtc ();

			tthing.beingKnockedBack = d.thingDatas [i].beingKnockedBack;
			tthing.knockBackTargetPos = new Vector2 (d.thingDatas [i].knockBackTargetPosX, d.thingDatas [i].knockBackTargetPosY);

			if (d.thingDatas [i].transportingThingId >= 0) {
				tthing.SetTransportingThing (general.allThings [d.thingDatas [i].transportingThingId]);
			}

			for (int k = 0; k < d.thingDatas [i].noTargetSpawnedThingsIds.Count; k++) {
				int spawnedThingId = d.thingDatas [i].noTargetSpawnedThingsIds [k];
				if (spawnedThingId >= 0) {
					tthing.noTargetSpawnedThings.Add (general.allThings [d.thingDatas [i].noTargetSpawnedThingsIds [k]]);
				} else {
					Debug.LogWarning("noTargetSpawnedThingsIds [k] < 0, meaning we saved a reference to a thing that existed before saving but doesn't exist after loading");
				}

			}



			tthing.haveBeenStandingTime = d.thingDatas [i].haveBeenStandingTime;
			tthing.sleepingUntil = d.thingDatas [i].sleepingUntil;
			tthing.passiveIncomeCoolDown = d.thingDatas [i].passiveIncomeCoolDown;

		
			// The order here matters: ResetTraits first, then the saved factors, then
			// ApplyTraitEffects, and only then hp.
			tthing.ResetTraits ();

			tthing.traitHpMaxFactor = d.thingDatas [i].traitHpMaxFactor;
			tthing.traitXpMaxFactor = d.thingDatas [i].traitXpMaxFactor;
			tthing.traitDamageFactor = d.thingDatas [i].traitDamageFactor;
			tthing.traitRegenFactor = d.thingDatas [i].traitRegenFactor;
			tthing.traitProfitFactor = d.thingDatas [i].traitProfitFactor;
			tthing.traitFireDamageFactor = d.thingDatas [i].traitFireDamageFactor;
			tthing.traitFreezeFactorFactor = d.thingDatas [i].traitFreezeFactorFactor;
			tthing.traitPoisonDamageFactor = d.thingDatas [i].traitPoisonDamageFactor;
			tthing.traitTerrainPenaltyFactor = d.thingDatas [i].traitTerrainPenaltyFactor;
			tthing.ApplyTraitEffects ();
			// The saved hp is of the max hp with traits: set after the traits, or their hp-ratio keeping raises it
			tthing.hp = d.thingDatas [i].hp;
			tthing.UpdateHealthBar ();
		}

		// Owners are set again and refreshed only now, after all things exist, so
		// RefreshOwnerAndTheAIValue sees the fully loaded world.
		for (int i = 0; i < d.circleDatas.Count; i++) {

			Circle tcircle = general.circles [i];

			tcircle.owner = general.players [d.circleDatas [i].ownerId];



			tcircle.RefreshOwnerAndTheAIValue (tcircle.owner);
		}


		// Visuals are shown last, and only for visible circles.
		foreach (Circle tcircle in general.circles) {
			if (tcircle.isVisible == 1) {
				tcircle.ShowVisualsOfCirclesAndCircleThings ();
			}
		}







		int thingId;
		// Each of the ten control groups is rebuilt from its saved indices in the same way, and -1
		// entries are skipped.
		for (int i = 0; i < d.controlGroup0Ids.Count; i++) {
			thingId = d.controlGroup0Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup0.Add (general.allThings [thingId]);
			}


		}
		for (int i = 0; i < d.controlGroup1Ids.Count; i++) {
			thingId = d.controlGroup1Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup1.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup2Ids.Count; i++) {
			thingId = d.controlGroup2Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup2.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup3Ids.Count; i++) {
			thingId = d.controlGroup3Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup3.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup4Ids.Count; i++) {
			thingId = d.controlGroup4Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup4.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup5Ids.Count; i++) {
			thingId = d.controlGroup5Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup5.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup6Ids.Count; i++) {
			thingId = d.controlGroup6Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup6.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup7Ids.Count; i++) {
			thingId = d.controlGroup7Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup7.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup8Ids.Count; i++) {
			thingId = d.controlGroup8Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup8.Add (general.allThings [thingId]);
			}

		}
		for (int i = 0; i < d.controlGroup9Ids.Count; i++) {
			thingId = d.controlGroup9Ids [i];
			if (thingId >= 0 && general.allThings [thingId] != null) {
				general.manageUI.controlGroup9.Add (general.allThings [thingId]);
			}

		}
	}


}

// Reads back only the types that a save holds, so that a save file can make no other object
class SaveTypesBinder : System.Runtime.Serialization.SerializationBinder {

	/// <summary>
	/// Every type that a save's fields hold must be listed here, including each List&lt;T&gt; used.
	/// A type left out makes every Load of such a file throw.
	/// </summary>
	static List<System.Type> saveTypes = new List<System.Type> { typeof(GameState), typeof(ThingData), typeof(CircleData), typeof(ArrowData), typeof(ConnectionData), typeof(PlayerData),
		typeof(List<ThingData>), typeof(List<CircleData>), typeof(List<ArrowData>), typeof(List<ConnectionData>), typeof(List<PlayerData>), typeof(List<int>), typeof(List<float>) };

	public override System.Type BindToType (string assemblyName, string typeName) {
		// Type.GetType returns null for a name it cannot resolve, and null is not in the list, so
		// unknown names are rejected as well.
		System.Type ttype = System.Type.GetType (typeName + ", " + assemblyName);
		if (saveTypes.Contains (ttype) == false) {
			throw new System.Runtime.Serialization.SerializationException ("A save holds no " + typeName);
		}
		return ttype;
	}
}

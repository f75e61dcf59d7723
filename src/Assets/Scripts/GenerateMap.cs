/*
 * Builds and tears down the game map: GenerationProcess lays out a mapSize by mapSize grid of
 * circles, picks corner start circles for the active player and for each discovering AI player,
 * optionally places a boss circle, gives every other circle distance-based difficulty, richness
 * and terrain, links neighbours with connections and then spawns each player's starting things.
 * The Create helpers instantiate prefabs under thingsGroup and register the results in the shared
 * lists held by the General component on the Manager object. Connection holds the midpoint and hit
 * rectangles of a link between two circles, and ConnectionData stores one as list indices. Awake
 * must run before any other method, because they all use the components it caches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GenerateMap : MonoBehaviour {

	/// <summary>
	/// Parent transform for the circles, things, effects, orbs and particles created here; props
	/// are the one kind parented elsewhere, under their circle's propsGroup.
	/// </summary>
	public GameObject thingsGroup;
	public GameObject prefThing;
	public GameObject prefCircle;
	public GameObject prefSplashEffect;
	public GameObject prefDead;

	public GameObject prefParticlesSparkles;
	public GameObject prefParticlesDust;
	public GameObject prefParticlesBlood;
	public GameObject prefParticlesFireWorks;
	public GameObject prefParticlesResurrect;
	public GameObject prefOrb;
	public GameObject prefProp;
	
	/// <summary>
	/// Both are overwritten with general.mapSize at the start of each GenerationProcess, so values
	/// set in the inspector do not last.
	/// </summary>
	public int mapWidth;
    public int mapHeight;

    private GameObject manager;
	private General general;
	private ManageContent manageContent;
	private ManageUI manageUI;

	/// <summary>
	/// Caches the General, ManageContent and ManageUI components of the object named "Manager"; if
	/// that object is missing, Find returns null and the GetComponent calls fail.
	/// </summary>
	void Awake()
	{	
		manager = GameObject.Find("Manager");
		general = manager.GetComponent<General>();
		manageContent = manager.GetComponent<ManageContent>();
		manageUI = manager.GetComponent<ManageUI>();
	}


	/// <summary>
	/// The order of steps matters: circles and circlesGrid must be filled before corners are read,
	/// every start circle must be set before GetDifficulty measures to it, and connections must
	/// exist before anything reads connectedCircles.
	/// </summary>
	public void GenerationProcess()
	{	
		mapWidth = general.mapSize;
        mapHeight = general.mapSize;

		float difficulty;
       	float richness;
       	TerrainType terrainType;

		for(int gridX = 0; gridX < mapWidth; gridX++)
		{
			for(int gridY = 0; gridY < mapHeight; gridY++)
			{
				// Grid cells are spaced by one circle plus two half connections; with S =
				// circleSizeInNodes + 2 * halfConnectionLength, cell (2, 1) is placed at (2S, S).
				Vector2 cpos = new Vector2(gridX * (general.circleSizeInNodes + 2 * general.halfConnectionLength), gridY * (general.circleSizeInNodes + 2 * general.halfConnectionLength));
				// Every circle starts as terrainTypes[0] with minimum richness and zero
				// dont-undiscover; real stats are assigned further down.
				CreateCircle(cpos.x, 
                 	cpos.y, 
                 	manageContent.terrainTypes[0], 
                 	general.circleBaseRichnessMin,
                 	general.circleBaseRichnessMin, 0);
    		}
		}
	
		int max = 100 * general.mapSize * general.mapSize;
		// Inset of the player's start corner from the map edge: 0 for sizes 2 and 3, 1 for sizes 4
		// and 5, and the default 2 for any other size.
		int padding = 2;
		int padding2 = 0;

		Circle startCircle = general.circles[0];
		switch(general.mapSize)
		{
			case 2:
				padding = 0;
				break;
			case 3:
				padding = 0;
				break;
			case 4:
				padding = 1;
				break;
			case 5:
				padding = 1;
				break;
		}
		
		List<Circle> possibleStarts = new List<Circle>();
		List<Circle> possibleStartsAI = new List<Circle>();
		// The four candidates are, in order, low-low, high-low, low-high and high-high corners;
		// for mapSize 6 with padding 2 they are cells (2,2), (3,2), (2,3) and (3,3).
		possibleStarts.Add(general.circlesGrid[padding, padding]);
		possibleStarts.Add(general.circlesGrid[general.mapSize - 1 - padding, padding]);
		possibleStarts.Add(general.circlesGrid[padding, general.mapSize - 1 - padding]);
		possibleStarts.Add(general.circlesGrid[general.mapSize - 1 - padding, general.mapSize - 1 - padding]);
		
		// Floor of a value in [0, 3.99] yields 0 to 3, an index into the four candidates above.
		int chosenSide = Mathf.RoundToInt(Mathf.Floor(Random.Range(0f, 3.99f)));

		startCircle = possibleStarts[chosenSide];
		general.players[(int)General.PlayerType.Active].startCircle = startCircle;
		startCircle.terrainType = manageContent.terrainTypes[0];
		// Start circles get a fixed richness of 1000 instead of the distance-based value, and the
		// loop at the end skips them.
		startCircle.richness = 1000f;
		startCircle.RefreshWithTerrainType();
		
		general.startPositions[(int)General.PlayerType.Active] = startCircle.currentPos;

		
		// AI candidates are the outer corners (padding2 is 0) other than the one matching
		// chosenSide, so exactly three remain, then shuffled.
		switch(chosenSide)
		{
			case 0:
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[padding2, general.mapSize - 1 - padding2]);
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, general.mapSize - 1 - padding2]);
			break;
			case 1:
				possibleStartsAI.Add(general.circlesGrid[padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[padding2, general.mapSize - 1 - padding2]);
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, general.mapSize - 1 - padding2]);
			break;
			case 2:
				possibleStartsAI.Add(general.circlesGrid[padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, general.mapSize - 1 - padding2]);
			break;
			case 3:
				possibleStartsAI.Add(general.circlesGrid[padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[general.mapSize - 1 - padding2, padding2]);
				possibleStartsAI.Add(general.circlesGrid[padding2, general.mapSize - 1 - padding2]);
			break;
		}
		possibleStartsAI = general.ListCircleShuffled(possibleStartsAI);

			
		//Assign AI player startcircles
		foreach(Player p in general.players)
		{
			// Only players with canDiscover set take part; each takes the first shuffled corner
			// that is not yet someone's start circle.
			if(p.canDiscover == 1 && p != general.players[(int)General.PlayerType.Active])
			{
				foreach(Circle c in possibleStartsAI)
				{
					if(general.IsAPlayersStartCircle(c) == 0)
					{
						general.players[p.id].startCircle = c;
						general.startPositions[p.id] = c.currentPos;
						
						c.terrainType = manageContent.terrainTypes[0];
						c.richness = 1000f;
						c.RefreshWithTerrainType();
					
						break;
					}
				}
				// With three AI corners, a fourth discovering AI player finds no free corner and
				// this branch logs the error.
				if(p.startCircle == null)
				{
					Debug.LogError("AI player didnt find suitable start cirlce!");
				}
			}
		}
		
		
		// A boss is placed only when no AI players are active.
		if(general.activeAIPlayersNr <= 0)
		{
			//Structure boss
			float boss_minDistFromPlayer = (general.circleSizeInNodes + 2 * general.halfConnectionLength) * 0.5f * general.mapSize;

			if(general.mapSize <= 3)
			{
				boss_minDistFromPlayer = 2.1f * (general.circleSizeInNodes + 2 * general.halfConnectionLength);
			}
			if(general.mapSize <= 2)
			{
				//In case of all one for AI, the boss shall be placed on the other side of the map
				boss_minDistFromPlayer = -1;
			}

			// Random picks are retried at most 100 * mapSize^2 times; on a 3x3 map that is 900
			// tries before giving up.
			max = 100 * general.mapSize * general.mapSize;
			general.bossCircle = general.circles[UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Floor(UnityEngine.Random.Range(0, general.circles.Count - 0.001f)))];
			while(general.IsAPlayersStartCircle(general.bossCircle) == 1 || Vector2.Distance(general.bossCircle.currentPos, general.players[(int)General.PlayerType.Active].startCircle.currentPos) < boss_minDistFromPlayer)
			{
				general.bossCircle = general.circles[UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Floor(UnityEngine.Random.Range(0, general.circles.Count - 0.001f)))];
				
				max--;
				if(max <= 0)
				{
					Debug.Log("Failed to find circle for boss. Victory: total cleanup");
		
					// When no circle qualifies, the last random pick stays the boss circle and
					// victoryCondition is set to 1.
					general.victoryCondition = 1;
		
					break;
				}
			}

			// The boss difficulty uses a fixed distance of 0.4 map widths instead of its real
			// distance, scaled by mapSize * 2 capped at bossDifficultyMultiplierMax.
			float distance = (general.circleSizeInNodes + 2 * general.halfConnectionLength) * 0.4f * general.mapSize;
			general.bossCircle.difficulty = Mathf.Min(general.bossDifficultyMultiplierMax, general.mapSize * 2f) * GetDifficulty(general.bossCircle, distance);
		}
		else
		{
			general.bossCircle = null;
		}
		
		foreach(Circle tCircle in general.circles)
		{
			if(general.IsAPlayersStartCircle(tCircle) == 0 && tCircle != general.bossCircle)
			{
                // Passing 0 makes GetDifficulty measure the distance to the nearest discovering
                // player's start circle.
                difficulty = GetDifficulty(tCircle, 0);
                // Richness never falls below circleBaseRichnessMin but otherwise equals the
                // difficulty.
                richness = Mathf.Max(difficulty, general.circleBaseRichnessMin);
                terrainType = GetRandomTerrainType(difficulty);
				
				tCircle.difficulty = difficulty;
				tCircle.richness = richness;
				tCircle.terrainType = terrainType;
				tCircle.RefreshWithTerrainType();
			}
		}

		// This must run after terrain is set and before the spawning below, because the branch
		// that follows reads startCircle.connectedCircles, which this call fills.
		CreateInitialConnections();

		CreateActivePlayersStartingThings(general.players[(int)General.PlayerType.Active], general.players[(int)General.PlayerType.Active].startCircle);
		// When the month comparison with 12 is positive, one thing of type 129 owned by Gaia is
		// spawned on the first neighbour of the player's start circle, or on the start circle
		// itself if it has no neighbours.
		if(general.dateManager.CurrentMonthCompare(12) > 0)
		{
			UnityEngine.Debug.LogWarning("Christmas");
			Circle santaCircle = null;
			if(general.players[(int)General.PlayerType.Active].startCircle.connectedCircles.Count > 0)
			{
				santaCircle = general.players[(int)General.PlayerType.Active].startCircle.connectedCircles[0];
			}
			else
			{
				santaCircle = general.players[(int)General.PlayerType.Active].startCircle;
			}

			if(santaCircle != null)
			{
				Debug.Log("Spawning santa");
				CreateThing(santaCircle.currentPos.x, santaCircle.currentPos.y, manageContent.thingTypes[129], santaCircle, general.players[(int)General.PlayerType.Gaia],
				            null, 0, 0);
			}
		}
		foreach(Player p in general.players)
		{
			if(p != general.players[(int)General.PlayerType.Active] && p.canDiscover == 1)
			{
				CreateActivePlayersStartingThings(p, p.startCircle);
			}
		}
		
		// Pathfinding state is reset only after the map and its connections are complete.
		general.aStar.Reset();
		
		manageUI.CameraToCircle(general.players[(int)General.PlayerType.Active].startCircle);
	}

	/// <summary>
	/// Spawns two things of type 0, sets ownership, clears hostiles and walls, then puts a type 92
	/// thing on each of wall points 0 to 3; the circle needs at least four wall points.
	/// </summary>
	void CreateActivePlayersStartingThings(Player p, Circle pc)
	{
		for(int i = 0; i < 2; i++)
		{
			CreateThing(pc.currentPos.x, pc.currentPos.y, manageContent.thingTypes[0], pc, p, null, 0, 0);
		}

		p.startCircle.RefreshOwnerAndTheAIValue(p);
		p.startCircle.RemoveHostiles(p);
		pc.RemoveWalls();

		CreateThing(pc.currentPos.x, pc.currentPos.y, manageContent.thingTypes[92], pc, p, pc.wallPoints[0],
		            0, 0);
		CreateThing(pc.currentPos.x, pc.currentPos.y, manageContent.thingTypes[92], pc, p, pc.wallPoints[1],
		            0, 0);
		CreateThing(pc.currentPos.x, pc.currentPos.y, manageContent.thingTypes[92], pc, p, pc.wallPoints[2],
		            0, 0);
		CreateThing(pc.currentPos.x, pc.currentPos.y, manageContent.thingTypes[92], pc, p, pc.wallPoints[3],
		            0, 0);
	}

	TerrainType GetRandomTerrainType(float tdifficulty)
	{
		// Works on a copy so that removing rejected types leaves manageContent.terrainTypes
		// intact.
		List<TerrainType> possibleTerrains = new List<TerrainType>(manageContent.terrainTypes);
		
		while(possibleTerrains.Count > 0)
		{
			int index = Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0, possibleTerrains.Count - 0.01f)));
			
			// A type with rarity 4 passes this roll about one time in four, and it also needs a
			// minCircleDifficultyToSpawnIn no higher than the circle's difficulty.
			if(UnityEngine.Random.Range(0f, possibleTerrains[index].rarity) < 1f
			   && possibleTerrains[index].minCircleDifficultyToSpawnIn <= tdifficulty)
			{
				return possibleTerrains[index];
			}
			else
			{
				// Each rejected type is dropped, so each is tried at most once and the loop ends
				// after no more than Count tries.
				possibleTerrains.RemoveAt(index);
			}
		}
		
		Debug.Log("Failed to find terrain type");
		// Callers receive null when every type was rejected.
		return null;
	}

	/// <summary>
	/// A nonzero OverWriteDistance is used as the distance directly; 0 means measure to the nearest
	/// discovering player's start circle, which must already be assigned.
	/// </summary>
	public float GetDifficulty(Circle tcircle, float OverWriteDistance)
	{
		float difficulty;
		float minDistance = 999999;

		if(OverWriteDistance == 0)
		{
			for(int i = 0; i < general.playersNr; i++)
			{
				if(general.players[i].canDiscover == 1)
				{
					minDistance = Mathf.Min(minDistance, Vector2.Distance(tcircle.currentPos, general.players[i].startCircle.currentPos));
				}
			}
			// If no player could discover, the sentinel stays and is treated as distance 0.
			if(minDistance == 999999) minDistance = 0;
		}
		else
		{
			minDistance = OverWriteDistance;
		}
		
		
		// Difficulty grows with the square of distance, 0.36 * d^2: at distance 10, 9 * 2^2 = 36,
		// before the minimum, the global multiplier and rounding are applied.
		difficulty = 9f * Mathf.Pow(0.2f * minDistance, 2);
		difficulty = Mathf.Max(general.circleBaseDifficultyMin, difficulty);
		difficulty *= general.difficulty;
		difficulty = Mathf.Round(difficulty);
		return difficulty;
	}

	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, but the lists are cleared at once, so
	/// nothing here still refers to the destroyed objects afterwards.
	/// </summary>
	public void RemoveAllGameObjects()
	{
		List<GameObject> arrowsToRemove = new List<GameObject>(GameObject.FindGameObjectsWithTag("Arrow"));
		for(int n = 0; n < arrowsToRemove.Count; n++)
		{
			Destroy(arrowsToRemove[n].gameObject);
		}
		List<GameObject> deadThingsToRemove = new List<GameObject>(GameObject.FindGameObjectsWithTag("DeadThing"));
		for(int n = 0; n < deadThingsToRemove.Count; n++)
		{
			Destroy(deadThingsToRemove[n].gameObject);
		}
		
		for(int i = 0; i < general.allThings.Count; i++)
		{
			Destroy(general.allThings[i].gameObject);
		}
		general.allThings.Clear();
		
		for(int cir = 0; cir < general.circles.Count; cir++)
		{
			Destroy(general.circles[cir].gameObject);
		}
		general.circles.Clear();
		
		List<ThingButton> thingButtonsToRemove = new List<ThingButton>(manageUI.thingButtonsGroup.GetComponentsInChildren<ThingButton>());
		for(int n = 0; n < thingButtonsToRemove.Count; n++)
		{
			Destroy(thingButtonsToRemove[n].gameObject);
		}
		
		general.connections.Clear();
	}

	/// <summary>
	/// With a wall point the thing is placed at that point and xx, yy are ignored; after Init it is
	/// added to the circle's list and to allThings, skipping either list if it already holds the
	/// thing.
	/// </summary>
	public Thing CreateThing(float xx, float yy, 
	                         ThingType tthingType, Circle tcircle, Player tplayer, 
	                         WallPoint wallPoint, int ignoreFreePlaceFinding, int wasBought)
	{
		Vector3 tpos = UnityEngine.Vector3.zero;

		if(wallPoint == null)
		{
			tpos = new Vector3(xx, yy, 0);
		}
		else
		{
            tpos = new Vector3(wallPoint.currentPos.x, wallPoint.currentPos.y, 0);
		}
		
		
		GameObject thingObject = Instantiate(prefThing, tpos, Quaternion.identity) as GameObject;
		thingObject.transform.SetParent(thingsGroup.transform);
		Thing thing = thingObject.GetComponent<Thing>();
		
		// The lifetime counter is raised only outside save loading, while thingsOfType below is
		// raised every time.
		if(general.saving.loadingIsInProgress == 0) tplayer.thingsOfTypeCreatedEver[tthingType.id]++;

		thing.Init(tthingType, tcircle, tplayer, wallPoint, ignoreFreePlaceFinding, wasBought);
		
		if(tcircle.things.Contains(thing) == false)
		{
			tcircle.AddThing(thing);
		}
		if(general.allThings.Contains(thing) == false)
		{
			general.allThings.Add(thing);
		}
		tplayer.things.Add(thing);
		
		tplayer.thingsOfType[tthingType.id]++;


        return thing;
	}

	public Circle CreateCircle(float xx, float yy, 
	                           TerrainType tterrainType, float tdifficulty, float trichness, int dontUnDiscover)
	{
		// The position is snapped with general.ToGrid, and circlesGrid is indexed by the snapped
		// position divided by circleSizeInNodes.
		Vector3 tpos = new Vector3(general.ToGrid(xx), general.ToGrid(yy), 0);
		
		
		GameObject circleObject = Instantiate(prefCircle, tpos, Quaternion.identity) as GameObject;
		circleObject.transform.SetParent(thingsGroup.transform);
		Circle circle = circleObject.GetComponent<Circle>();
		
		general.circles.Add(circle);	
		
		int _x = Mathf.RoundToInt(Mathf.Floor(tpos.x / (general.circleSizeInNodes)));
		int _y = Mathf.RoundToInt(Mathf.Floor(tpos.y / (general.circleSizeInNodes)));
		general.circlesGrid[_x, _y] = circle;

		circle.Init(tterrainType, tdifficulty, trichness);
		
		return circle;
		
	}
	
	public SplashEffect CreateSplashEffect(float xx, float yy, ThingType tthingType)
	{
		Vector3 tpos = new Vector3(xx, yy, 0);
		
		
		GameObject splashEffectObject = Instantiate(prefSplashEffect, tpos, Quaternion.identity) as GameObject;
		splashEffectObject.transform.SetParent(thingsGroup.transform);
		SplashEffect splashEffect = splashEffectObject.GetComponent<SplashEffect>();
		
		splashEffect.Init(tthingType);
		
		return splashEffect;
	}

	/// <summary>
	/// Creates a thing with wasBought set to 1 and takes the resources only after it exists;
	/// returns null, creating nothing, when the player cannot afford it.
	/// </summary>
	public Thing Buy(float xx, float yy, 
	                 ThingType tthingType, Circle tcircle, WallPoint wallPoint, Player tplayer)
	{
		if(general.HasResourcesToBuy(tplayer, tthingType) == 1)
		{
			Thing thing = CreateThing(xx, yy, tthingType, tcircle, tplayer, wallPoint, 0, 1);
			general.RemoveResourcesForBuying(tplayer, tthingType);
			return thing;
		}
		return null;
	}

	public DeadThing CreateDeadThing(float xx, float yy, Circle tcircle, ThingType tthingType, Thing killingThing)
	{
		Vector3 tpos = new Vector3(xx, yy, 0);
		
		
		GameObject deadThingObject = Instantiate(prefDead, tpos, Quaternion.identity) as GameObject;
		deadThingObject.transform.SetParent(thingsGroup.transform);
		DeadThing deadThing = deadThingObject.GetComponent<DeadThing>();

		deadThing.Init(tcircle, tthingType, killingThing);
		
		// Both lists are checked so the dead thing appears at most once in each.
		if(general.deadThings.Contains(deadThing) == false) general.deadThings.Add(deadThing);
		if(tcircle.deadThings.Contains(deadThing) == false) tcircle.deadThings.Add(deadThing);
		
		return deadThing;
	}
	public ParticlesInWorld CreateParticlesInWorld(Vector2 currentPos, int ttype)
	{
		Vector3 tpos = new Vector3(currentPos.x, currentPos.y, 0);
		
		
		GameObject pref = null;
		
		// The int is cast to General.Particles; any value outside the five handled cases leaves
		// pref null and the method returns null without instantiating anything.
		switch((General.Particles)ttype)
		{
			case General.Particles.Sparkles:
				pref = prefParticlesSparkles;
				break;
			case General.Particles.Dust:
				pref = prefParticlesDust;
				break;
			case General.Particles.Blood:
				pref = prefParticlesBlood;
				break;
			case General.Particles.Fireworks:
				pref = prefParticlesFireWorks;
				break;
			case General.Particles.Resurrect:
				pref = prefParticlesResurrect;
				break;
		}
		
		if(pref != null)
		{
		
			GameObject particlesObject = Instantiate(pref, tpos, Quaternion.identity) as GameObject;
			particlesObject.transform.SetParent(thingsGroup.transform);
			ParticlesInWorld pInWorld = particlesObject.GetComponent<ParticlesInWorld>();
			
			return pInWorld;
			
		}
		else
		{
			return null;
		}
		
		

	}

	public Orb CreateOrb(Thing targetThing, int ttype, Vector3 pos)
	{
		
		GameObject orbObject = Instantiate(prefOrb, pos, Quaternion.identity) as GameObject;
		orbObject.transform.SetParent(thingsGroup.transform);
		Orb orb = orbObject.GetComponent<Orb>();
		
		orb.Init(targetThing, ttype);
		
		return orb;
	}

	public Prop CreateProp(Circle targetCircle, int ttype, Vector3 pos)
	{
		
		GameObject propObject = Instantiate(prefProp, pos, Quaternion.identity) as GameObject;
		// Unlike the other spawned objects, props are parented to the target circle's propsGroup.
		propObject.transform.SetParent(targetCircle.propsGroup.transform);
		Prop prop = propObject.GetComponent<Prop>();
		
		prop.Init(targetCircle, ttype);
		
		return prop;
	}

	//vector2 is a direction
	public Vector2 WallLocationFromCircleAndPoint(Circle tcircle, float xx, float yy)
	{
		// Returns an offset of half a circle from the centre toward the side facing the point; a
		// direction outside the four handled cases gives (0, 0).
		int direction = General.PointDirection(tcircle.currentPos.x, tcircle.currentPos.y, xx, yy);
		float xPos = 0;
		float yPos = 0;
		
		switch((General.Direction)direction)
		{
			case General.Direction.Left:
				xPos = -general.circleSizeInNodes / 2;
				break;
			case General.Direction.Right:
				xPos = general.circleSizeInNodes / 2;
				break;
			case General.Direction.Up:
				yPos = general.circleSizeInNodes / 2;
				break;
			case General.Direction.Down:
				yPos = -general.circleSizeInNodes / 2;
				break;
			
		
		}
		return new Vector2(xPos, yPos);
	}


	/// <summary>
	/// Returns 1 only for two different circles within 1.2 circle sizes of each other that have no
	/// connection yet in either order; the duplicate check scans every connection.
	/// </summary>
	public int ValidForNewConnection(Circle c1, Circle c2)
	{
		//Other circle ou of range
		if(c1 == c2)
		{
			return 0;
		}
		
		if(Vector2.Distance(c1.currentPos, c2.currentPos) > 1.2f * general.circleSizeInNodes)
		{
			return 0;
		}
		
		foreach(Connection n in general.connections)
		{
			if((n.circle1 == c1 && n.circle2 == c2) || (n.circle2 == c1 && n.circle1 == c2))
			{
				return 0;
			}
		}
		
		return 1;
	}
	
	public void CreateInitialConnections()
	{
		List<Circle> nearCircles = new List<Circle>();
		foreach(Circle c1 in general.circles)
		{
			nearCircles.Clear();
			foreach(Circle c2 in general.circles)
			{
				if(c1 != c2)
				{
					if(Vector2.Distance(c1.currentPos, c2.currentPos) <= 1.2f * general.circleSizeInNodes)
					{
						nearCircles.Add(c2);
					}
				}
				if(nearCircles.Count >= 4)
				{
					break;
				}
			}
			
			// This counts connections already made from earlier circles, so later circles start
			// with a nonzero count.
			int connectionCount = ConnectionsWithCircle(c1);
			
			for(int i = 0; i < 4; i++)
			{
				if(nearCircles.Count > 0)
				{
					// Random.Range with int arguments returns 0 to connectionCount - 1, so the
					// loop stops with chance (count - 1) / count: never at count 1, half the time
					// at count 2; start circles are never stopped this way.
					if(connectionCount > 0 && UnityEngine.Random.Range(0, connectionCount) > 0.1f && general.IsAPlayersStartCircle(c1) == 0)
					{
						break;
					}
					int index = Mathf.RoundToInt(Mathf.Floor(UnityEngine.Random.Range(0, nearCircles.Count - 0.01f)));
					// An invalid pick stays in the list and still uses one of the four attempts.
					if(ValidForNewConnection(c1, nearCircles[index]) == 1)
					{
						CreateConnection(c1, nearCircles[index], null, general.players[2]);
						nearCircles.RemoveAt(index);
						connectionCount++;
					}
				}
				
			}
		}
		// The adjacency lists are appended to, not rebuilt, so this runs once per generated map.
		ListConnectionsForCircles();
	}
	
	/// <summary>
	/// The thing type and player arguments are not used by the body; the hit box is a 2 by 2 square
	/// centred on the midpoint.
	/// </summary>
	public Connection CreateConnection(Circle c1, Circle c2, ThingType tthingType, Player tplayer)
	{
		Connection connection = new Connection(c1, c2);
		general.connections.Add(connection);
		c1.connections.Add(connection);
		c2.connections.Add(connection);
		
		
		int dir = General.PointDirection(c1.currentPos.x, c1.currentPos.y, c2.currentPos.x, c2.currentPos.y);
		if(dir == (int)General.Direction.Left || dir == (int)General.Direction.Right)
		{
			connection.isHorisontal = 1;
		}
		
		float hitBoxSize = 2f;
		
		connection.rectEntire = new Rect(new Vector2(connection.x - 1f, connection.y - 1f), new Vector2(hitBoxSize, hitBoxSize));
		
		if(connection.isHorisontal == 1)
		{
			if(c1.currentPos.x < c2.currentPos.x)
			{
				// Each circle gets the half of the box on its own side; with c1 left of c2 and
				// midpoint x = 10, rectC1 spans 9 to 10 and rectC2 spans 10 to 11.
				connection.rectC1 = new Rect(new Vector2(connection.x - 1f, connection.y - 1f), new Vector2(0.5f * hitBoxSize, hitBoxSize));
				connection.rectC2 = new Rect(new Vector2(connection.x, connection.y - 1f), new Vector2(0.5f * hitBoxSize, hitBoxSize));
			}
			else
			{
				connection.rectC1 = new Rect(new Vector2(connection.x, connection.y - 1f), new Vector2(0.5f * hitBoxSize, hitBoxSize));
				connection.rectC2 = new Rect(new Vector2(connection.x - 1f, connection.y - 1f), new Vector2(0.5f * hitBoxSize, hitBoxSize));
			}
		}
		else
		{
			// Vertical links split the box the same way along y, giving the lower half to the
			// circle with the smaller y.
			if(c1.currentPos.y < c2.currentPos.y)
			{
				connection.rectC1 = new Rect(new Vector2(connection.x - 1f, connection.y - 1f), new Vector2(hitBoxSize, 0.5f * hitBoxSize));
				connection.rectC2 = new Rect(new Vector2(connection.x - 1f, connection.y), new Vector2(hitBoxSize, 0.5f * hitBoxSize));
			}
			else
			{
				connection.rectC1 = new Rect(new Vector2(connection.x - 1f, connection.y), new Vector2(hitBoxSize, 0.5f * hitBoxSize));
				connection.rectC2 = new Rect(new Vector2(connection.x - 1f, connection.y - 1f), new Vector2(hitBoxSize, 0.5f * hitBoxSize));
			}
		}
		
		return connection;
	}
	
	public int ConnectionsWithCircle(Circle tcircle)
	{
		int counter = 0;
		
		foreach(Connection connection in general.connections)
		{
			if(ConnectionHasCircle(connection, tcircle) == 1)
			{
				counter++;
			}
		}
		
		return counter;
	}

	/// <summary>
	/// Each connection adds the other circle, the direction toward it and that circle's half
	/// rectangle to both ends, so the three lists on a circle stay index-aligned.
	/// </summary>
	public void ListConnectionsForCircles()
	{
		int dir1, dir2;
		foreach(Connection connection in general.connections)
		{
			dir1 = General.PointDirection(connection.circle1.currentPos.x, connection.circle1.currentPos.y, connection.circle2.currentPos.x, connection.circle2.currentPos.y);
			dir2 = General.PointDirection(connection.circle2.currentPos.x, connection.circle2.currentPos.y, connection.circle1.currentPos.x, connection.circle1.currentPos.y);

			connection.circle1.connectedCircles.Add(connection.circle2);	
			connection.circle1.connectedCircleDirections.Add(dir1);
			connection.circle1.connectedCircleRects.Add(connection.rectC1);	
			
			connection.circle2.connectedCircles.Add(connection.circle1);	
			connection.circle2.connectedCircleDirections.Add(dir2);
			connection.circle2.connectedCircleRects.Add(connection.rectC2);	
		}
		
		foreach(Circle circle in general.circles)
		{
			circle.HideNonExistingConnectionVisuals();
			circle.ResetReservations();
		}
	}
	
	public int ConnectionHasCircle(Connection tconnection, Circle tcircle)
	{
		if(tconnection.circle1 == tcircle) 
		{
			return 1;
		}
		if(tconnection.circle2 == tcircle)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Only c1's own connection list is scanned; null or identical arguments are logged and return
	/// null.
	/// </summary>
	public Connection ConnectionBetweenCircles(Circle c1, Circle c2)
	{
		if(c1 == null || c2 == null)
		{
			Debug.Log("Connection Between Circles, c1: " + c1 + " c2: " + c2);
			return null;
		}
		if(c1 == c2)
		{
			Debug.Log("c1 = c2");
			return null;
		}
	
		foreach(Connection c in c1.connections)
		{
			if(ConnectionHasCircle(c, c2) == 1)
			{
				return c;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the connection whose midpoint is nearest to the point, but only if closer than half
	/// a circle size; the limit shrinks to each closer hit, otherwise null.
	/// </summary>
	public Connection ConnectionCloseToPoint(float xx, float yy)
	{
		Connection cOut = null;
		
		Vector2 point = new Vector2(xx, yy);
		float dist;
		float limitDist = general.circleSizeInNodes / 2;
		
		
		foreach(Connection c in general.connections)
		{ 
			dist = Vector2.Distance(point, c.currentPos);
			
			if(dist < limitDist)
			{
				limitDist = dist;
				cOut = c;
			}
		}
		
		
		return cOut;
	}

	/// <summary>
	/// Returns 1 only if A* run for the active player finds a path of at least two points from
	/// circles[0] to every other circle.
	/// </summary>
	public int ValidatePathing()
	{
		Circle currentCircle = general.circles[0];
		List<Vector2> path;
		foreach(Circle tCircle in general.circles)
		{
			if(currentCircle != tCircle)
			{
				path = general.aStar.Search(currentCircle.currentPos, tCircle.currentPos, general.players[(int)General.PlayerType.Active]);
				if(path == null) 
				{
					return 0;
				}
				if(path.Count < 2) 
				{
					return 0;
				}
			}
		}
		return 1;
	}
}

/// <summary>
/// A link between two circles, placed at their midpoint; CreateConnection fills in the orientation
/// and hit rectangles after construction.
/// </summary>
public class Connection 
{
	public int isHorisontal;
	public float x;
	public float y;
	public Vector2 currentPos;
	public Rect rectEntire;
	public Rect rectC1;
	public Rect rectC2;
	public Vector2 circle1Point;
	public Vector2 circle2Point;
	public Circle circle1;
	public Circle circle2;
	public Thing thing;

	//Constructor
	public Connection(Circle tcircle1, Circle tcircle2)
	{
		circle1 = tcircle1;
		circle2 = tcircle2;
		thing = null;
		isHorisontal = 0;
		
		x = (tcircle1.currentPos.x + tcircle2.currentPos.x) / 2;
		y = (tcircle1.currentPos.y + tcircle2.currentPos.y) / 2;
        currentPos = new Vector2(x, y);
		
        // Each end point is the midpoint plus the offset General.TranslateTowardsPoint returns for
        // the two circle centres with step 1, with the arguments swapped for the other end.
        circle1Point = currentPos + General.TranslateTowardsPoint(circle2.currentPos, circle1.currentPos, 1);
		circle2Point = currentPos + General.TranslateTowardsPoint(circle1.currentPos, circle2.currentPos, 1);
    }
}

[System.Serializable]
public class ConnectionData
{
	public int id;
	public float x;
	public float y;
	public int circle1Id;
	public int circle2Id;
	public int thingId;
	
	public ConnectionData(int tid)
	{
		id = tid;
	}
	
	/// <summary>
	/// Copies the connection at index id, which must be valid, and stores its circles and thing as
	/// indices into general's lists; IndexOf gives -1 when an item is not found.
	/// </summary>
	public void Refresh()
	{
		General general = GameObject.Find("Manager").GetComponent<General>();
		Connection connection = general.connections[id];
		
		x = general.connections[id].x;
		y = general.connections[id].y;
		circle1Id = general.circles.IndexOf(connection.circle1);
		circle2Id = general.circles.IndexOf(connection.circle2);
		thingId = general.allThings.IndexOf(connection.thing);
	}
}

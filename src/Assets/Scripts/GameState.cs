/*
 * Holds a saved game as plain public fields and lists. It covers things, circles, arrows,
 * connections and players as data records, plus map settings, camera position, AI timers and ten
 * control groups of ids. Marked serializable so the whole object can be written out and read back
 * as one unit.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable()]
public class GameState {
	public List<ThingData> thingDatas;
	public List<CircleData> circleDatas;
	public List<ArrowData> arrowDatas;
	public List<ConnectionData> connectionDatas;
	public List<PlayerData> playerDatas;

	public float levelDuration;
	public float difficulty;
	public int mapSize;
	public int bossCircleId;

	public float cameraDistance;
	public float cameraX;
	public float cameraY;
	public float cameraZ;
	
	public float certainVictoryDelay;

	public string playerName;

	/// <summary>
	/// Start positions are kept as two separate float lists for X and Y rather than one list of
	/// vectors.
	/// </summary>
	public List<float> startPositionsX;
	public List<float> startPositionsY;

	public int victoryCondition;

	public int activeAIPlayersNr;
	public float activeAIStrength;
	public List<float> aiUpdateTimers;
	public List<float> aiAttackTimers;
	public List<float> aiAttackTimerMaxs;
	public List<float> aiSlowActionTimers;
	public List<float> aiSlowActionTimerMaxs;

	/// <summary>
	/// Ten fixed control groups, numbered 0 to 9, each a list of ids.
	/// </summary>
	public List<int> controlGroup0Ids;
	public List<int> controlGroup1Ids;
	public List<int> controlGroup2Ids;
	public List<int> controlGroup3Ids;
	public List<int> controlGroup4Ids;
	public List<int> controlGroup5Ids;
	public List<int> controlGroup6Ids;
	public List<int> controlGroup7Ids;
	public List<int> controlGroup8Ids;
	public List<int> controlGroup9Ids;

	/// <summary>
	/// Every list starts empty rather than null, so code that fills a state can add to any list
	/// straight away. playerName is not set here and stays null, and bossCircleId stays zero.
	/// </summary>
	public GameState() {
		thingDatas = new List<ThingData>();
		circleDatas = new List<CircleData>();
		arrowDatas = new List<ArrowData>();
		connectionDatas = new List<ConnectionData>();
		playerDatas = new List<PlayerData>();
		levelDuration = 0;
		difficulty = 0;
		mapSize = 0;
		cameraDistance = 0;
		cameraX = 0;
		cameraY = 0;
		cameraZ = 0;
		certainVictoryDelay = 0;
		startPositionsX = new List<float>();
		startPositionsY = new List<float>();
		victoryCondition = 0;
		activeAIPlayersNr = 0;
		activeAIStrength = 0;
		aiUpdateTimers = new List<float>();
		aiAttackTimers = new List<float>();
		aiAttackTimerMaxs = new List<float>();
		aiSlowActionTimers = new List<float>();
		aiSlowActionTimerMaxs = new List<float>();
		controlGroup0Ids = new List<int>();
		controlGroup1Ids = new List<int>();
		controlGroup2Ids = new List<int>();
		controlGroup3Ids = new List<int>();
		controlGroup4Ids = new List<int>();
		controlGroup5Ids = new List<int>();
		controlGroup6Ids = new List<int>();
		controlGroup7Ids = new List<int>();
		controlGroup8Ids = new List<int>();
		controlGroup9Ids = new List<int>();
	}
}

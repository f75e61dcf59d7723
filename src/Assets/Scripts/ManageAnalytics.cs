/*
 * Sends Unity Analytics custom events about the session and about each level. Awake takes General
 * from the same GameObject and registers the device's unique identifier as the analytics user, and
 * Start sends the application-start event. Every event is built the same way: values are read from
 * General at the moment of the call, put under fixed keys in a new dictionary, and sent with
 * Analytics.CustomEvent. Game code calls the public methods when a level starts, ends, is saved or
 * loaded, or when a unit is trained or a tech researched. The quit event is sent from Unity's
 * OnApplicationQuit.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.Analytics;

public class ManageAnalytics : MonoBehaviour	
{
	private General general;
	/// <summary>
	/// Read once in Awake. Later events attach it as the user id parameter, except the won, lost
	/// and quit events.
	/// </summary>
	private string deviceId;

	private void Awake    () 
	{
		// General must be on the same GameObject, because every event reads its values from it.
		general = GetComponent<General> ();
		deviceId = SystemInfo.deviceUniqueIdentifier;
		Analytics.SetUserId (deviceId);
	}

	private void Start ()
	{
		StartApplication ();
	}

    private void StartApplication()
    {
        // The start event carries only the user id.
        string name = "applicationStart";

        var parameters = new Dictionary<string, object> ();
        parameters.Add ("user id", deviceId);

        Analytics.CustomEvent( name, parameters);
    }

    /// <summary>
    /// Unity calls this when the application quits. It reports whatever difficulty, map size,
    /// duration and AI settings General holds at that moment.
    /// </summary>
    private void OnApplicationQuit()
    {
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
		// Mathf.Round gives a whole number that is still a float; for example, 125.7 becomes 126.
		// Halves round to the even neighbour, so 42.5 becomes 42.
		float levelduration = Mathf.Round(general.levelDuration);
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;

		string name = "applicationQuit";
        var parameters = new Dictionary<string, object> ();
        // These keys carry a last prefix, while the level events use the plain names difficulty,
        // mapSize and levelDuration.
        parameters.Add ("user id", deviceId);
        parameters.Add ("lastDifficulty",  levelDifficulty);
	    parameters.Add ("lastMapSize",  levelMapSize);
        parameters.Add ("lastLevelDuration", levelduration);	
       	parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

        Analytics.CustomEvent( name, parameters);

    }

	/// <summary>
	/// At level start only the settings are known, so no duration or resources are sent: six
	/// parameters in all.
	/// </summary>
	public void LevelStart()
	{
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
        string lastVersion = general.version;

		string name = "levelStart";

        var parameters = new Dictionary<string, object> ();
        parameters.Add ("user id", deviceId);
        parameters.Add ("difficulty",  levelDifficulty);
        parameters.Add ("mapSize",  levelMapSize);
        parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

        Analytics.CustomEvent( name, parameters);
	}

    public void LevelLost()
    {
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
        float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;

        // The end-of-level events read the resources of players[1]. Slots 0 to 3 are sent under
        // the wood, food, gold and diamonds keys, so players and resources must have at least that
        // many entries.
        int endWood = general.players[1].resources[0];
        int endFood = general.players[1].resources[1];
        int endGold = general.players[1].resources[2];
        int endDiamonds = general.players[1].resources[3];


		string name = "levelLost";
        var parameters = new Dictionary<string, object> ();
        // No "user id" here: SetUserId in Awake sends it with every event, and an event takes 10 parameters at most
        parameters.Add ("difficulty",  levelDifficulty);
        parameters.Add ("mapSize",  levelMapSize);
        parameters.Add ("levelDuration", levelduration );	
		parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);
        // Six settings plus these four resource values make up exactly ten parameters.
        parameters.Add ("endWood", endWood);
        parameters.Add ("endFood", endFood);	
        parameters.Add ("endGold", endGold);	
        parameters.Add ("endDiamonds", endDiamonds);	

        Analytics.CustomEvent( name, parameters);
    }

    /// <summary>
    /// Sends the same payload as LevelLost; only the event name tells the two apart.
    /// </summary>
    public void LevelWon()
    {
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
        float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;

        int endWood = general.players[1].resources[0];
        int endFood = general.players[1].resources[1];
        int endGold = general.players[1].resources[2];
        int endDiamonds = general.players[1].resources[3];


		string name = "levelWon";
        var parameters = new Dictionary<string, object> ();
        // No "user id" here: SetUserId in Awake sends it with every event, and an event takes 10 parameters at most
        parameters.Add ("difficulty",  levelDifficulty);
        parameters.Add ("mapSize",  levelMapSize);
        parameters.Add ("levelDuration", levelduration );		
        parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);
        parameters.Add ("endWood", endWood);
        parameters.Add ("endFood", endFood);	
        parameters.Add ("endGold", endGold);	
        parameters.Add ("endDiamonds", endDiamonds);	

        Analytics.CustomEvent( name, parameters);
    }

    /// <summary>
    /// Called from MainMenuButtons.QuitAndShowFinish when a level is left before it has a result.
    /// The payload is the same as for the won and lost events.
    /// </summary>
    public void LevelQuitted()
    {
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
        float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;

        int endWood = general.players[1].resources[0];
        int endFood = general.players[1].resources[1];
        int endGold = general.players[1].resources[2];
        int endDiamonds = general.players[1].resources[3];


		string name = "levelQuitted";
        var parameters = new Dictionary<string, object> ();
        // No "user id" here: SetUserId in Awake sends it with every event, and an event takes 10 parameters at most
        parameters.Add ("difficulty",  levelDifficulty);
        parameters.Add ("mapSize",  levelMapSize);
        parameters.Add ("levelDuration", levelduration );		
        parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);
        parameters.Add ("endWood", endWood);
        parameters.Add ("endFood", endFood);	
        parameters.Add ("endGold", endGold);	
        parameters.Add ("endDiamonds", endDiamonds);	

        Analytics.CustomEvent( name, parameters);
    }

    /// <summary>
    /// Save and load events carry the user id and the settings but no resources, seven parameters
    /// in all.
    /// </summary>
    public void LevelSaved()
    {
        float levelDifficulty = general.difficulty;
        int levelMapSize = general.mapSize;
        float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;


		string name = "levelSaved";
        var parameters = new Dictionary<string, object> ();
        parameters.Add ("user id", deviceId);
        parameters.Add ("difficulty",  levelDifficulty);
        parameters.Add ("mapSize",  levelMapSize);
        parameters.Add ("levelDuration", levelduration );		
        parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

        Analytics.CustomEvent( name, parameters);
    }

	public void LevelLoaded()
	{
		float levelDifficulty = general.difficulty;
		int levelMapSize = general.mapSize;
		float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;


		string name = "levelLoaded";
		var parameters = new Dictionary<string, object> ();
		parameters.Add ("user id", deviceId);
		parameters.Add ("difficulty",  levelDifficulty);
		parameters.Add ("mapSize",  levelMapSize);
		parameters.Add ("levelDuration", levelduration );		
		parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

		Analytics.CustomEvent( name, parameters);
	}

	/// <summary>
	/// xx and yy are passed on unchanged as the x and y parameters. With them this event reaches
	/// exactly ten parameters, user id included.
	/// </summary>
	public void ThingTrained(ThingType thingType, float xx, float yy)
	{
		float levelDifficulty = general.difficulty;
		int levelMapSize = general.mapSize;
		string thingTypeName = thingType.name;
		// This is the level time at the moment of training, rounded the same way as in the other
		// events.
		float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;


		string name = "thingTrained";
		var parameters = new Dictionary<string, object> ();
		parameters.Add ("user id", deviceId);
		parameters.Add ("difficulty",  levelDifficulty);
		parameters.Add ("mapSize",  levelMapSize);
		parameters.Add ("thingType", thingTypeName );
		parameters.Add ("x", xx);
		parameters.Add ("y", yy);
		parameters.Add ("levelDurationAtm", levelduration );	
		parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

		Analytics.CustomEvent( name, parameters);
	}

	/// <summary>
	/// Works like ThingTrained but without a position: it sends the tech's name and eight
	/// parameters in all.
	/// </summary>
	public void TechResearched(TechType techType )
	{
		float levelDifficulty = general.difficulty;
		int levelMapSize = general.mapSize;
		string techName = techType.name;
		float levelduration = Mathf.Round(general.levelDuration);	
		int lastAiNumber = general.activeAIPlayersNr;
		float lastAiDifficulty = general.activeAIStrength;
		string lastVersion = general.version;


		string name = "techResearched";
		var parameters = new Dictionary<string, object> ();
		parameters.Add ("user id", deviceId);
		parameters.Add ("difficulty",  levelDifficulty);
		parameters.Add ("mapSize",  levelMapSize);
		parameters.Add ("techName", techName );
		parameters.Add ("levelDurationAtm", levelduration );	
		parameters.Add ("lastAiNumber", lastAiNumber);	
		parameters.Add ("lastAiDifficulty", lastAiDifficulty);
		parameters.Add ("version", lastVersion);

		Analytics.CustomEvent( name, parameters);
	}
}

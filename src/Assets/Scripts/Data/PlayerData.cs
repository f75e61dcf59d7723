/*
 * Serializable snapshot of one player's counters, filled by Refresh from the live Player that
 * General holds at index id.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData
{
	public int id;
	public int levelsGainedEver;
	public int startCircleId;
	public List<int> resources = new List<int>();
	public List<int> resourcesHarvestedEver = new List<int>();
	public List<int> thingsOfTypeCreatedEver = new List<int>();
	public List<int> thingsOfTypeFraggedEver = new List<int>();
	public List<int> techTypeIsResearched = new List<int>();
	public PlayerData(int tid)
	{
        id = tid;
    }
    public void Refresh()
    {
        // Looks up the object named Manager on every call, so Refresh needs that object present in
        // the scene.
        General general = GameObject.Find("Manager").GetComponent<General>();
        Player player = general.players[id];
        this.levelsGainedEver = player.levelsGainedEver;
        // Stores the start circle as its position in general.circles; IndexOf gives -1 when it is
        // absent.
        this.startCircleId = general.circles.IndexOf(player.startCircle);
        this.resources = player.resources;
        this.resourcesHarvestedEver = player.resourcesHarvestedEver;
        this.thingsOfTypeCreatedEver = player.thingsOfTypeCreatedEver;
        this.thingsOfTypeFraggedEver = player.thingsOfTypeFraggedEver;
        this.techTypeIsResearched = player.techTypeIsResearched;
    }
}

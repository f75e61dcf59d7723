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
        General g = GameObject.Find("Manager").GetComponent<General>();
        Player p = g.players[id];
        this.levelsGainedEver = p.levelsGainedEver;
        this.startCircleId = g.circles.IndexOf(p.startCircle);
        this.resources = p.resources;
        this.resourcesHarvestedEver = p.resourcesHarvestedEver;
        this.thingsOfTypeCreatedEver = p.thingsOfTypeCreatedEver;
        this.thingsOfTypeFraggedEver = p.thingsOfTypeFraggedEver;
        this.techTypeIsResearched = p.techTypeIsResearched;
    }
}

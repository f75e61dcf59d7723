/*
 * Describes one tech upgrade: the group it applies to, its price and unlock prerequisites, and the
 * factors it applies to armor, damage, regen, cooldown, profit, speed and terrain penalty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TechType {

	public int				id;
	public string			name;
	public string			description;
	public Sprite			sprite;
	public int				appliesToGroup;
	public List<TechType> 	unlockRequirements = new List<TechType>();
	public List<int>		prices = new List<int>(); 
	public int				locked;
	public float			armorBonus;
	public float			damageFactor;
	public float			regenFactor;
	public float			coolDownFactor;
	public float			profitFactor;
	public float			speedFactor;
	public float			terrainPenaltyFactor;
	public float			uiOrder; //	the lower number, the higher the priority to be on top
	public List<int>		inButtonGroups = new List<int>();

	/// <summary>
	/// Starts unlocked, with locked set to 0. prices, unlockRequirements and inButtonGroups stay
	/// empty and must be filled afterwards. uiOrder drives AssembleTechTypesInUiOrder.
	/// </summary>
	public TechType ( int tid, string tname, string tdescription, Sprite tsprite, int tappliesToGroup, float tarmorBonus, float tdamageFactor, float tregenFactor, float tcoolDownFactor, float tprofitFactor, float tspeedFactor, float tterrainPenaltyFactor, float tuiOrder) {
		id						= tid;
		name					= tname;
		description				= tdescription;
		sprite					= tsprite;
		appliesToGroup			= tappliesToGroup;
		locked					= 0;
		armorBonus				= tarmorBonus;
		damageFactor			= tdamageFactor;
		regenFactor				= tregenFactor;
		coolDownFactor			= tcoolDownFactor;
		profitFactor			= tprofitFactor;
		speedFactor				= tspeedFactor;
		terrainPenaltyFactor	= tterrainPenaltyFactor;
		uiOrder					= tuiOrder;
	}	
}

using UnityEngine;
using System.Collections.Generic; // needed to use lists

public class TerrainType {
	public int 				id;
	public string 			name;
	public Color			color;			// terrain color
	public Color			colorDarker;	// darker terrain color
	public float			speedFactor;		// Speed multiplier: A creature walks slower and some weapons are less effective
	public float			regenFactor;	// Makes health bar regenerate faster
	public float			coolDownFactor;	// Makes attacks faster
	/// <summary>
	/// isWater and isGround are set separately and nothing here keeps them opposite. The defaults
	/// are 0 and 1, which means ground.
	/// </summary>
	public int				isWater;		// Is this block water?  If not it is ground
	public int				isGround;		// Is this block ground?  If not it is water
	public int				canBeAiStart;	// says if it has sufficient ground to be an ai start
	public int				aiFaction; 
	public int				minCircleDifficultyToSpawnIn;
	public float			rarity;
	public int				aiIdealWorkerCount;
	public float			aiFoodPotency;
	public Sprite			sprite0;		// Sprite variation
	public Sprite			sprite1;		// Sprite variation
	public Sprite			sprite2;		// Sprite variation
	public Sprite			sprite3;		// Sprite variation
	public Sprite			sprite4;		// Sprite variation
	public Sprite			spriteBottom;
	
	/// <summary>
	/// Read the four thing lists together by index, so entry i of each count and rarity list
	/// belongs to thingTypes[i]. Add to all four at once to keep them aligned.
	/// </summary>
	public List<ThingType>	thingTypes = new List<ThingType>(); 	// What things can live on this terrain type
	public List<float>		thingTypeCountMin = new List<float>(); 	// Minimum amount of this thing spawned on this terrain type
	public List<float>		thingTypeCountMax = new List<float>(); 	// Maximum amount of this thing spawned on this terrain type
	public List<float>		thingTypeRarityOnThisTerrain = new List<float>();

	/// <summary>
	/// The defaults describe plain gray ground. Every factor is 1 and has no effect, rarity is 0,
	/// and aiIdealWorkerCount is 7.
	/// </summary>
	public TerrainType ( int tid, Sprite tsprite0, Sprite tsprite1, Sprite tsprite2, Sprite tsprite3, Sprite tsprite4, Sprite tspriteBottom) {
		id 						= tid;
		sprite0					= tsprite0;
		sprite1					= tsprite1;
		sprite2					= tsprite2;
		sprite3					= tsprite3;
		sprite4					= tsprite4;
		spriteBottom			= tspriteBottom;
		name					= "A terrain";
		color					= Color.gray;
		colorDarker				= Color.black;
		speedFactor					= 1;
		regenFactor				= 1;
		coolDownFactor			= 1;
		isWater					= 0;
		isGround				= 1;
		canBeAiStart			= 1;
		aiFaction				= 0;
		minCircleDifficultyToSpawnIn = 0;
		rarity					= 0;
		aiIdealWorkerCount		= 7;
		aiFoodPotency			= 1;
		
	}	
}

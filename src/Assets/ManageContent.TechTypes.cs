/*
 * Builds the game's research catalogue and links it to the thing-type and terrain tables held
 * elsewhere in ManageContent. CreateTechTypes first fills techTypes with 25 identical entries. It
 * then reconfigures indices 0 to 22 as melee and ranged damage and armor lines of five levels
 * each, plus a three-level attack line, with each later level locked behind the one before it.
 * AddApplicableTechsToThingTypes must run after both techTypes and thingTypes are filled, because
 * it checks every pair and records on each thing type which techs affect it.
 * AddThingTypeSetToTerrain appends one spawn entry to a terrain's parallel lists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public partial class ManageContent : MonoBehaviour {

/// <summary>
/// Setup writes by fixed index, so it lands on the new entries only when techTypes is empty on
/// entry; otherwise indices 0 to 24 still address older entries and the new ones sit after them
/// untouched.
/// </summary>
void CreateTechTypes()
{

		// All 25 entries exist before any is configured, so a later level can reference an earlier
		// one through unlockRequirements by index. Indices 23 and 24 are not touched below and
		// keep exactly the values passed here.
		for(int i = 0; i < 25; i++){		
			techTypes.Add(new TechType(i, "Secret Technology",string.Empty, null, -1, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 0f));
				
				// One zero price per resource type gives prices the same length and order as
				// resourceTypes. The writes to prices[0], prices[1] and prices[2] below need at
				// least three resource types, otherwise they throw ArgumentOutOfRangeException.
				for(int j = 0; j < resourceTypes.Count; j++){
					techTypes[i].prices.Add(0);
				}
		}		

		//MELEE
		techTypes[0].name = "Sharper Swords";
		techTypes[0].sprite = meleeDam;


		// Group 2 is matched in AddApplicableTechsToThingTypes against thing types that can attack
		// and whose range is at most general.meleeRange.
		techTypes[0].appliesToGroup = 2;
		// Cost in the first two resource types; every other resource keeps the zero from the loop,
		// so it adds nothing to the price.
		techTypes[0].prices[0] = 300;
		techTypes[0].prices[1] = 300;
		// A multiplier rather than an addition: 1.1f stands for +10% damage in the description
		// below.
		techTypes[0].damageFactor = 1.1f;

		// Clearing first leaves group 7 as the only entry, whatever the constructor put in the
		// list. Every configured tech repeats this, so all of them share button group 7.
		techTypes[0].inButtonGroups.Clear();
		techTypes[0].inButtonGroups.Add(7);
		// Every level of a line shares one uiOrder value: 5 melee damage, 6 melee armor, 7 ranged
		// damage, 8 ranged armor, 9 attack mindset.
		techTypes[0].uiOrder = 5f;

		// The text is derived from damageFactor, so changing the factor changes the text too. Here
		// (1.1f - 1) * 100 comes out just above 10 in float arithmetic, and Mathf.Round turns it
		// into 10, giving "+10% damage ...".
		techTypes[0].description = "+" + Mathf.Round((techTypes[0].damageFactor-1)*100) + "% damage to all your melee units, like guards, knights, vampires etc.";


		//#2 dam (sharp swords 2 - dam)
		techTypes[1].name = "Sharper Swords 2";
		techTypes[1].sprite = meleeDamL2;
		
		

		techTypes[1].appliesToGroup = 2;
		techTypes[1].prices[1] = 500;
		techTypes[1].prices[2] = 300;
		techTypes[1].damageFactor = 1.15f;

		// locked = 1 together with the previous level in unlockRequirements forms the chain 0 → 1
		// → 2 → 3 → 4. The requirement is the same TechType object that sits in techTypes,
		// referenced rather than rebuilt.
		techTypes[1].locked = 1;
		techTypes[1].unlockRequirements.Add(techTypes[0]);

		techTypes[1].inButtonGroups.Clear();
		techTypes[1].inButtonGroups.Add(7);
		techTypes[1].uiOrder = 5f;

		techTypes[1].description = "+" + Mathf.Round((techTypes[1].damageFactor-1)*100) + "% damage to all your melee units, like guards, knights, vampires etc.";


		techTypes[2].name = "Sharper Swords 3";
		techTypes[2].sprite = meleeDamL3;
		
		

		techTypes[2].appliesToGroup = 2;
		techTypes[2].prices[1] = 1000;
		techTypes[2].prices[2] = 800;
		// Each level's description reads only its own factor, so this level's 1.10f shows as +10%,
		// while level 2's 1.15f shows as +15%.
		techTypes[2].damageFactor = 1.10f;

		techTypes[2].locked = 1;
		techTypes[2].unlockRequirements.Add(techTypes[1]);

		techTypes[2].inButtonGroups.Clear();
		techTypes[2].inButtonGroups.Add(7);
		techTypes[2].uiOrder = 5f;

		techTypes[2].description = "+" + Mathf.Round((techTypes[2].damageFactor-1)*100) + "% damage to all your melee units, like guards, knights, vampires etc.";

		techTypes[3].name = "Sharper Swords 4";
		techTypes[3].sprite = meleeDamL4;
		
		

		techTypes[3].appliesToGroup = 2;
		techTypes[3].prices[1] = 3000;
		techTypes[3].prices[2] = 3000;
		techTypes[3].damageFactor = 1.15f;

		techTypes[3].locked = 1;
		techTypes[3].unlockRequirements.Add(techTypes[2]);

		techTypes[3].inButtonGroups.Clear();
		techTypes[3].inButtonGroups.Add(7);
		techTypes[3].uiOrder = 5f;

		techTypes[3].description = "+" + Mathf.Round((techTypes[3].damageFactor-1)*100) + "% damage to all your melee units, like guards, knights, vampires etc.";

		techTypes[4].name = "Sharper Swords 5";
		techTypes[4].sprite = meleeDamL5;
		
		

		techTypes[4].appliesToGroup = 2;
		techTypes[4].prices[1] = 8000;
		techTypes[4].prices[2] = 8000;
		techTypes[4].damageFactor = 1.20f;

		techTypes[4].locked = 1;
		techTypes[4].unlockRequirements.Add(techTypes[3]);

		techTypes[4].inButtonGroups.Clear();
		techTypes[4].inButtonGroups.Add(7);
		techTypes[4].uiOrder = 5f;

		techTypes[4].description = "+" + Mathf.Round((techTypes[4].damageFactor-1)*100) + "% damage to all your melee units, like guards, knights, vampires etc.";


		//RANGED
		techTypes[5].name = "Improved Shooting";
		techTypes[5].sprite = rangedDam;
		
		

		// Group 3 covers attackers whose range is strictly greater than general.meleeRange, the
		// complement of group 2.
		techTypes[5].appliesToGroup = 3;
		techTypes[5].prices[0] = 400;
		techTypes[5].prices[1] = 400;
		techTypes[5].damageFactor = 1.1f;

		techTypes[5].inButtonGroups.Clear();
		techTypes[5].inButtonGroups.Add(7);
		techTypes[5].uiOrder = 7f;

		techTypes[5].description = "+" + Mathf.Round((techTypes[5].damageFactor-1)*100) + "% damage to all your ranged units, like archers, wizards, towers etc.";


		techTypes[6].name = "Improve Shooting 2";
		techTypes[6].sprite = rangedDamL2;
		
		

		techTypes[6].appliesToGroup = 3;
		techTypes[6].prices[1] = 500;
		techTypes[6].prices[2] = 600;
		techTypes[6].damageFactor = 1.15f;

		techTypes[6].locked = 1;
		techTypes[6].unlockRequirements.Add(techTypes[5]);

		techTypes[6].inButtonGroups.Clear();
		techTypes[6].inButtonGroups.Add(7);
		techTypes[6].uiOrder = 7f;

		techTypes[6].description = "+" + Mathf.Round((techTypes[6].damageFactor-1)*100) + "% damage to all your ranged units, like archers, wizards, towers etc.";


		techTypes[7].name = "Improve Shooting 3";
		techTypes[7].sprite = rangedDamL3;
		
		

		techTypes[7].appliesToGroup = 3;
		techTypes[7].prices[1] = 1500;
		techTypes[7].prices[2] = 1200;
		techTypes[7].damageFactor = 1.10f;

		techTypes[7].locked = 1;
		techTypes[7].unlockRequirements.Add(techTypes[6]);

		techTypes[7].inButtonGroups.Clear();
		techTypes[7].inButtonGroups.Add(7);
		techTypes[7].uiOrder = 7f;

		techTypes[7].description = "+" + Mathf.Round((techTypes[7].damageFactor-1)*100) + "% damage to all your ranged units, like archers, wizards, towers etc.";

		techTypes[8].name = "Improve Shooting 4";
		techTypes[8].sprite = rangedDamL4;
		
		

		techTypes[8].appliesToGroup = 3;
		techTypes[8].prices[1] = 4000;
		techTypes[8].prices[2] = 4000;
		techTypes[8].damageFactor = 1.20f;

		techTypes[8].locked = 1;
		techTypes[8].unlockRequirements.Add(techTypes[7]);

		techTypes[8].inButtonGroups.Clear();
		techTypes[8].inButtonGroups.Add(7);
		techTypes[8].uiOrder = 7f;

		techTypes[8].description = "+" + Mathf.Round((techTypes[8].damageFactor-1)*100) + "% damage to all your ranged units, like archers, wizards, towers etc.";

		techTypes[9].name = "Improve Shooting 5";
		techTypes[9].sprite = rangedDamL5;
		
		

		techTypes[9].appliesToGroup = 3;
		techTypes[9].prices[1] = 9000;
		techTypes[9].prices[2] = 9000;
		techTypes[9].damageFactor = 1.20f;

		techTypes[9].locked = 1;
		techTypes[9].unlockRequirements.Add(techTypes[8]);

		techTypes[9].inButtonGroups.Clear();
		techTypes[9].inButtonGroups.Add(7);
		techTypes[9].uiOrder = 7f;

		techTypes[9].description = "+" + Mathf.Round((techTypes[9].damageFactor-1)*100) + "% damage to all your ranged units, like archers, wizards, towers etc.";




		//--------------
		//ALL ATTACKERS
		//---------------
		techTypes[10].name = "Offensive Mindset";
		techTypes[10].sprite = offenciveMind;
		
		

		// Group 4 matches every thing type with canAttack above zero, melee or ranged alike. These
		// multipliers therefore reach the same units as the melee and ranged damage lines as well.
		techTypes[10].appliesToGroup = 4;
		techTypes[10].prices[0] = 1000;
		techTypes[10].prices[1] = 1000;
		techTypes[10].damageFactor = 1.10f;

		techTypes[10].inButtonGroups.Clear();
		techTypes[10].inButtonGroups.Add(7);
		techTypes[10].uiOrder = 9f;

		techTypes[10].description = "+" + Mathf.Round((techTypes[10].damageFactor-1)*100) + "% damage to all your creatures and buildings that can attack.";


		techTypes[11].name = "Offensive Mindset 2";
		techTypes[11].sprite = offenciveMindL2;
		
		

		techTypes[11].appliesToGroup = 4;
		techTypes[11].prices[0] = 3000;
		techTypes[11].prices[1] = 4000;
		techTypes[11].damageFactor = 1.15f;

		techTypes[11].locked = 1;
		techTypes[11].unlockRequirements.Add(techTypes[10]);

		techTypes[11].inButtonGroups.Clear();
		techTypes[11].inButtonGroups.Add(7);
		techTypes[11].uiOrder = 9f;

		techTypes[11].description = "+" + Mathf.Round((techTypes[11].damageFactor-1)*100) + "% damage to all your creatures and buildings that can attack.";


		techTypes[12].name = "Offensive Mindset 3";
		techTypes[12].sprite = offenciveMindL3;
		
		

		techTypes[12].appliesToGroup = 4;
		techTypes[12].prices[0] = 5000;
		techTypes[12].prices[1] = 8000;
		techTypes[12].damageFactor = 1.15f;

		techTypes[12].locked = 1;
		techTypes[12].unlockRequirements.Add(techTypes[11]);

		techTypes[12].inButtonGroups.Clear();
		techTypes[12].inButtonGroups.Add(7);
		techTypes[12].uiOrder = 9f;

		techTypes[12].description = "+" + Mathf.Round((techTypes[12].damageFactor-1)*100) + "% damage to all your creatures and buildings that can attack.";


		//+armor (reinforced armor)
		techTypes[13].name = "Melee Armor";
		techTypes[13].sprite = meleeArmor;
		
		

		// The armor lines set armorBonus rather than damageFactor; their targeting by group 2 and
		// 3 works exactly as for the damage lines.
		techTypes[13].appliesToGroup = 2;
		// Only the second resource type is priced for this first armor level; prices[0] and
		// prices[2] stay zero.
		techTypes[13].prices[1] = 300;
		// An additive bonus. The description concatenates the float directly, and 2f prints as
		// "2", giving "+2 armor ...".
		techTypes[13].armorBonus = 2f;

		techTypes[13].inButtonGroups.Clear();
		techTypes[13].inButtonGroups.Add(7);
		techTypes[13].uiOrder = 6f;

		techTypes[13].description = "+" + techTypes[13].armorBonus + " armor to all your melee units, like guards, knights, vampires etc.";

		//#2 armor (reinforced armor 2)
		techTypes[14].name = "Melee Armor 2";
		techTypes[14].sprite = meleeArmorL2;
		
		

		techTypes[14].appliesToGroup = 2;
		techTypes[14].prices[1] = 600;
		techTypes[14].prices[2] = 200;
		techTypes[14].armorBonus = 3f;

		techTypes[14].locked = 1;
		techTypes[14].unlockRequirements.Add(techTypes[13]);

		techTypes[14].inButtonGroups.Clear();
		techTypes[14].inButtonGroups.Add(7);
		techTypes[14].uiOrder = 6f;

		techTypes[14].description = "+" + techTypes[14].armorBonus+ " armor to all your melee units, like guards, knights, vampires etc.";

		//#3 armor
		techTypes[15].name = "Melee Armor 3";
		techTypes[15].sprite = meleeArmorL3;
		
		

		techTypes[15].appliesToGroup = 2;
		techTypes[15].prices[1] = 1000;
		techTypes[15].prices[2] = 500;
		techTypes[15].armorBonus = 4f;

		techTypes[15].locked = 1;
		techTypes[15].unlockRequirements.Add(techTypes[14]);

		techTypes[15].inButtonGroups.Clear();
		techTypes[15].inButtonGroups.Add(7);
		techTypes[15].uiOrder = 6f;

		techTypes[15].description = "+" + techTypes[15].armorBonus+ " armor to all your melee units, like guards, knights, vampires etc.";

		techTypes[16].name = "Melee Armor 4";
		techTypes[16].sprite = meleeArmorL4;
		
		

		techTypes[16].appliesToGroup = 2;
		techTypes[16].prices[1] = 4000;
		techTypes[16].prices[2] = 1200;
		techTypes[16].armorBonus = 6f;

		techTypes[16].locked = 1;
		techTypes[16].unlockRequirements.Add(techTypes[15]);

		techTypes[16].inButtonGroups.Clear();
		techTypes[16].inButtonGroups.Add(7);
		techTypes[16].uiOrder = 6f;

		techTypes[16].description = "+" + techTypes[16].armorBonus+ " armor to all your melee units, like guards, knights, vampires etc.";

		techTypes[17].name = "Melee Armor 5";
		techTypes[17].sprite = meleeArmorL5;
		
		

		techTypes[17].appliesToGroup = 2;
		techTypes[17].prices[1] = 8000;
		techTypes[17].prices[2] = 3500;
		techTypes[17].armorBonus = 10f;

		techTypes[17].locked = 1;
		techTypes[17].unlockRequirements.Add(techTypes[16]);

		techTypes[17].inButtonGroups.Clear();
		techTypes[17].inButtonGroups.Add(7);
		techTypes[17].uiOrder = 6f;

		techTypes[17].description = "+" + techTypes[17].armorBonus+ " armor to all your melee units, like guards, knights, vampires etc.";


		//+armor (reinforced armor)
		techTypes[18].name = "Ranged Armor";
		techTypes[18].sprite = rangedArmor;
		
		

		techTypes[18].appliesToGroup = 3;
		techTypes[18].prices[1] = 500;
		techTypes[18].armorBonus = 2f;

		techTypes[18].inButtonGroups.Clear();
		techTypes[18].inButtonGroups.Add(7);
		techTypes[18].uiOrder = 8f;

		techTypes[18].description = "+" + techTypes[18].armorBonus + " armor to all your ranged units, like archers, wizards, towers etc.";

		//#2 armor (reinforced armor 2)
		techTypes[19].name = "Ranged Armor 2";
		techTypes[19].sprite = rangedArmorL2;
		
		

		techTypes[19].appliesToGroup = 3;
		techTypes[19].prices[1] = 1000;
		techTypes[19].prices[2] = 200;
		techTypes[19].armorBonus = 3f;

		techTypes[19].locked = 1;
		techTypes[19].unlockRequirements.Add(techTypes[18]);

		techTypes[19].inButtonGroups.Clear();
		techTypes[19].inButtonGroups.Add(7);
		techTypes[19].uiOrder = 8f;

		techTypes[19].description = "+" + techTypes[19].armorBonus+ " armor to all your ranged units, like archers, wizards, towers etc.";

		//#3 armor
		techTypes[20].name = "Ranged Armor 3";
		techTypes[20].sprite = rangedArmorL3;
		
		

		techTypes[20].appliesToGroup = 3;
		techTypes[20].prices[1] = 2000;
		techTypes[20].prices[2] = 500;
		techTypes[20].armorBonus = 4f;

		techTypes[20].locked = 1;
		techTypes[20].unlockRequirements.Add(techTypes[19]);

		techTypes[20].inButtonGroups.Clear();
		techTypes[20].inButtonGroups.Add(7);
		techTypes[20].uiOrder = 8f;

		techTypes[20].description = "+" + techTypes[20].armorBonus+ " armor to all your ranged units, like archers, wizards, towers etc.";

		techTypes[21].name = "Ranged Armor 4";
		techTypes[21].sprite = rangedArmorL4;
		
		

		techTypes[21].appliesToGroup = 3;
		techTypes[21].prices[1] = 5000;
		techTypes[21].prices[2] = 2000;
		techTypes[21].armorBonus = 6f;

		techTypes[21].locked = 1;
		techTypes[21].unlockRequirements.Add(techTypes[20]);

		techTypes[21].inButtonGroups.Clear();
		techTypes[21].inButtonGroups.Add(7);
		techTypes[21].uiOrder = 8f;

		techTypes[21].description = "+" + techTypes[21].armorBonus+ " armor to all your ranged units, like archers, wizards, towers etc.";

		// This is the last configured entry; indices 23 and 24 after it keep their loop values.
		techTypes[22].name = "Ranged Armor 5";
		techTypes[22].sprite = rangedArmorL5;
		
		

		techTypes[22].appliesToGroup = 3;
		techTypes[22].prices[1] = 9000;
		techTypes[22].prices[2] = 4000;
		techTypes[22].armorBonus = 10f;

		techTypes[22].locked = 1;
		techTypes[22].unlockRequirements.Add(techTypes[21]);

		techTypes[22].inButtonGroups.Clear();
		techTypes[22].inButtonGroups.Add(7);
		techTypes[22].uiOrder = 8f;

		techTypes[22].description = "+" + techTypes[22].armorBonus+ " armor to all your ranged units, like archers, wizards, towers etc.";

    }

/// <summary>
/// For each thing type, appends every tech whose appliesToGroup matches it. It runs over every pair
/// of thingTypes and techTypes, so both lists must be filled first, and general.meleeRange must
/// already hold its value for the melee and ranged tests.
/// </summary>
void AddApplicableTechsToThingTypes(){

	foreach(ThingType tt in thingTypes){

		foreach(TechType techType in techTypes){

		        // A group value outside 0 to 4 matches no case, so that tech is attached to no
		        // thing type at all.
		        switch (techType.appliesToGroup) {

		            case 0: //ALL

					 	// The Contains check keeps applicableTechs free of duplicates, so a second
					 	// call of this method adds nothing already present.
					 	if (!tt.applicableTechs.Contains (techType))
			                tt.applicableTechs.Add (techType);

		                break;

		            case 1: //BUILDINGS

						// isBuilding is tested as a number: any value above zero counts as a
						// building, zero or below does not.
						if (tt.isBuilding > 0){
							
							if (!tt.applicableTechs.Contains (techType))
				               	 tt.applicableTechs.Add (techType);

						}

		                break;

		            case 2: //MELEE

						// Both tests must pass: a thing type with canAttack at zero is skipped
						// whatever its range. The boundary is inclusive. With meleeRange 2, range
						// 2 counts as melee and range 2.5 as ranged, so each attacker falls in
						// exactly one of groups 2 and 3.
						if (tt.canAttack > 0)                   
							if (tt.range <= general.meleeRange){ //if unit is close
							
								if (!tt.applicableTechs.Contains (techType))
				                	tt.applicableTechs.Add (techType);

							}	

		                break;

		            case 3: //RANGED

						// Strictly greater than meleeRange, so a range exactly equal to it never
						// gets ranged techs.
						if (tt.canAttack > 0)                   
							if (tt.range > general.meleeRange){
							
								if (!tt.applicableTechs.Contains (techType))
				               	 		tt.applicableTechs.Add (techType);

							}	

		                break;

		            case 4: //ATTACK

						// No range test here, so melee and ranged attackers both qualify.
						if (tt.canAttack > 0)                   

							
								if (!tt.applicableTechs.Contains (techType))
				               	 		tt.applicableTechs.Add (techType);

		                break;

		        }

		}		
	}
}

/// <summary>
/// Adds one spawn set to a terrain by appending to four parallel lists, where the same index in
/// each list describes one set. Any code that adds to one of these lists must add to the other
/// three to keep them aligned. Both ids index directly and throw if out of range.
/// </summary>
void AddThingTypeSetToTerrain(int terrainId, int thingTypeId, float countMin, float countMax, float rarityOfThisSet){

	terrainTypes[terrainId].thingTypes.Add(thingTypes[thingTypeId]);
	terrainTypes[terrainId].thingTypeCountMin.Add(countMin);
	terrainTypes[terrainId].thingTypeCountMax.Add(countMax);
	terrainTypes[terrainId].thingTypeRarityOnThisTerrain.Add(rarityOfThisSet);

}

}

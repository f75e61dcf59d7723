/*
 * Derives secondary ThingType values after content is loaded: AI values, fight and frag xp,
 * mystery-box rarity, domestic flags and level back-links, then tooltips, UI-sorted copies of the
 * thing and tech lists, and the AI build lists. Several steps read what another writes. Tooltips
 * use previousLevelThingType, which SetAdditionalAutomaticValues sets. Frag xp, mystery-box rarity
 * and the AI list order use aiValue, which SetAIValuesForCombatThingsThatDontHaveIt fills. Each
 * producer must therefore run before its readers. All methods change the shared thingTypes objects
 * in place.
 */
using UnityEngine;
using System.Collections.Generic; // So that we can use List

public partial class ManageContent : MonoBehaviour {

	void CreateThingTexts () {
		// The defaults first: a tooltip names the improvement of its next level, which may come later in the list
		foreach (ThingType t in thingTypes) {
			// A type gets the "new recipes" default when it owns a button group and is either a
			// first level or owns a different group than its previous level. Walls and types that
			// already have text are left alone. Until SetAdditionalAutomaticValues has run, every
			// type counts as a first level here.
			if (t.ownsButtonGroup > -1) {
				if (t.previousLevelThingType == null || t.ownsButtonGroup != t.previousLevelThingType.ownsButtonGroup) {
					if (t.levelupImprovementText == string.Empty && t.isWall == 0) {
						t.levelupImprovementText = "new recipes";
					}
				}
			}
		}
		foreach (ThingType t in thingTypes) {
			// The tooltip is rebuilt from the name on every call, so running this again replaces
			// the text instead of appending to it.
			t.toolTip = t.name;
			if (t.description != string.Empty) {
				t.toolTip = t.toolTip + "\n" + t.description ;
			}
			t.toolTip = t.toolTip + "\n" + PricesString(t.prices);


			if (t.level != 1) {
				t.toolTip += 	"\nLevel: " + 				t.level;
			}
			if (t.isWorker == 1) {
			  	if (t.workerProfitMultiplier > 1) {
					// The multiplier is shown as a signed percentage: 1.25 prints "Bonus
					// resources: 25%", and 0.8 takes the waste branch below and prints -20%.
					t.toolTip = t.toolTip + " <color=#7fcf20>Bonus resources: " + 	Mathf.RoundToInt(100f*(t.workerProfitMultiplier-1)) 	+ "%</color>";
			    }
			  	if (t.workerProfitMultiplier < 1) {
					t.toolTip = t.toolTip + " <color=#ec4916>Resource waste: " + 	Mathf.RoundToInt(100f*(t.workerProfitMultiplier-1)) 	+ "%</color>";
			    }
			}

			if (t.circleRegenFactor != 1) {
				// 1 is neutral: a factor of 1.5 prints 50% faster.
				t.toolTip = t.toolTip + ". <color=#7fcf20>Friends in the circle regenerate health " + 	Mathf.Round((t.circleRegenFactor - 1)*100f) 	+ "% faster</color>";
			}
			if (t.circleCoolDownFactor != 1) {
				// A smaller cooldown factor means quicker attacks, so 0.8 prints 20% faster.
				t.toolTip = t.toolTip + ". <color=#7fcf20>Friends in the circle attack " + 	Mathf.Round((1f-t.circleCoolDownFactor)*100f) 	+ "% faster</color>";
			}
			if (t.canBeAttacked == 1) {
				t.toolTip += 	"\nHealth: " + 	t.hp;
				if (t.armor != 0) {
				  // Protection is 100 times one minus the damage-take factor that General derives
				  // from armor; a factor of 0.75 prints 25% protection.
				  t.toolTip = t.toolTip + ", Armor: " + 	t.armor + " <color=#cccccc>(" + Mathf.Round(100f*(1f-general.CalcDamageTakeFactor(t.armor))) + "% protection)</color>";
				}
				if (t.extraLives > 0) {
				  t.toolTip = t.toolTip + ", <color=#55ffc6>Extra Lives: " + 	t.extraLives + "</color>";
				}
				// Walls never get the can't-be-healed note, even when canBeHealed is 0.
				if (t.canBeHealed <= 0 && t.isWall == 0) {
				  t.toolTip = t.toolTip + "<color=#ec4916>, can't be healed</color>";
				}
				// The constructor default of -1 means the thing does not degrade, so only positive
				// delays print.
				if (t.unSpawnDelay > 0) {
					t.toolTip = t.toolTip + "<color=#ec4916>, degrades in " + Mathf.RoundToInt(t.unSpawnDelay) + " seconds</color>";
				}

			}
			if (t.canAttack == 1) {
				t.toolTip += 	"\nDamage: " + 	Mathf.Ceil(t.damage);
			}
			if (t.canAttack == 1 && t.poisonDuration > 0) {
				t.toolTip = t.toolTip + "<color=#7fcf20> +" + t.poisonDps + " poison damage (" + t.poisonDuration + " s)</color>";
			}
			if (t.canAttack == 1 && t.burnDuration > 0) {
				t.toolTip = t.toolTip + "<color=#7fcf20> +Burning damage: " + t.burnDps + " (for " + t.burnDuration + " s)</color>";
			}
			if (t.canAttack == 1 && t.freezeDuration > 0) {
				// freezeFactor is the share of speed kept while frozen: 0.7 prints a 30% slow
				// down.
				t.toolTip = t.toolTip + "<color=#6bbeee> +Freezing: " + Mathf.Round((1f-t.freezeFactor)*100f) + "% slow down (for " + t.freezeDuration + " s)</color>";
			}
			if (t.canAttack == 1 && t.lifeStealFactor > 0) {
				t.toolTip = t.toolTip + "<color=#7fcf20> +Lifesteal: " + Mathf.Round(t.lifeStealFactor*100f) + "%</color>";
			}


			if (t.isHarvestable == 1) {
				t.toolTip = t.toolTip + "\n" + t.resourceAmountTotal + " " + t.resourceType.name;
			}
			if (t.nextLevelThingType != null) {
				// The xp needed for the next level appears only for things that fight or can be
				// hit.
				if (t.canAttack == 1 || t.canBeAttacked == 1) {
					t.toolTip = t.toolTip + "\nXp required: " + t.xpToNextLevel;
				}
			}
			if (t.isDropOff == 1) {
			  	if (t.dropOffMultiplier > 1) {
					t.toolTip = t.toolTip + " <color=#7fcf20>Bonus resources: " + 	Mathf.RoundToInt(100f*(t.dropOffMultiplier-1)) 	+ "%</color>";
			    }
			  	if (t.dropOffMultiplier < 1) {
					t.toolTip = t.toolTip + " <color=#ec4916>Resource waste: " + 	Mathf.RoundToInt(100f*(t.dropOffMultiplier-1)) 	+ "%</color>";
			    }
			}
			if (t.nextLevelThingType != null) {
				t.toolTip = t.toolTip + " Next level: " + t.nextLevelThingType.name;
				if (t.nextLevelThingType.levelupImprovementText != string.Empty) {
					t.toolTip = t.toolTip + " <color=#7fcf20>(" + t.nextLevelThingType.levelupImprovementText + ")</color>";
				}
			}
		}
	}

	/// <summary>
	/// Lists each nonzero price next to the name of the resource type at the same index. For
	/// example, prices {10, 0, 5} give "Price: 10 &lt;type 0 name&gt; 5 &lt;type 2 name&gt; " with
	/// a trailing space. All zeros or an empty list give an empty string. prices must be no longer
	/// than resourceTypes, or the name lookup goes out of range.
	/// </summary>
	public string PricesString (List<int> prices) {
		string pricesString = string.Empty;
		for (int i=0; i<prices.Count; i++) {
			if (prices[i] != 0) {
				pricesString = pricesString + prices[i] + " " + resourceTypes[i].name + " ";
			}
		}
		if (pricesString != string.Empty) {
			pricesString = "Price: " + pricesString;
		}
		return pricesString;
	}

	/// <summary>
	/// Only types still offered (rarity other than -1) are touched. A type is dropped if it is
	/// boss-only, a building or a non-walker, has an AI value over 150 or richness over 300, still
	/// has the constructor's default name, or degrades. Every other type gets floor(max(aiValue,
	/// richnessValue, 1) / 25): aiValue 60 with richness 40 gives 2, and anything under 25 gives 0.
	/// </summary>
	void AdjustThingTypesInMysteryBoxes () {
		foreach (ThingType t in thingTypes) {
			if (t.mysteryBoxRarity != -1) {
				if (
					t.bossOnly == 1 
					|| t.isBuilding == 1 
					|| t.canWalkOnGround == 0 
					|| t.aiValue > 150 
					|| t.richnessValue > 3f*100f 
					|| t.name == "A thing" 
					|| t.unSpawnDelay != -1
				) {
					t.mysteryBoxRarity = -1;
				} else {
					float moreRare = Mathf.Max(t.aiValue, t.richnessValue, 1);
					t.mysteryBoxRarity = Mathf.Round(Mathf.Floor(moreRare/25f));
				}
			}
		}
	}

	/// <summary>
	/// Fills only the -1 defaults. Fight xp becomes the level. Frag xp is half the AI value rounded
	/// up, with a minimum of 1, so aiValue 7 gives 4 and aiValue 0 gives 1.
	/// </summary>
	void CalculateThingXps () {
		foreach (ThingType t in thingTypes) {
			if (t.xpForFight == -1) {
				t.xpForFight = Mathf.RoundToInt(t.level);
			}
			if (t.xpForFrag == -1) {
				t.xpForFrag = Mathf.RoundToInt(Mathf.Max(1, Mathf.Ceil(t.aiValue/2f)));
			}
		}
	}

	/// <summary>
	/// Works on a new list so thingTypes keeps its order. Lower uiOrder comes first, but List.Sort
	/// is not stable, so types with equal uiOrder may come out in any order.
	/// </summary>
	void AssembleThingTypesInUiOrder () {
		thingTypesInUiOrder = new List<ThingType>(thingTypes);
		if (thingTypesInUiOrder.Count > 0) {
			thingTypesInUiOrder.Sort(
				delegate(ThingType a, ThingType b) {
					return a.uiOrder.CompareTo(b.uiOrder);
				}
			);
		}
	}

	/// <summary>
	/// Same as for things: a sorted copy, unstable for equal uiOrder values.
	/// </summary>
	void AssembleTechTypesInUiOrder () {
		techTypesInUiOrder = new List<TechType>(techTypes);
		if (techTypesInUiOrder.Count > 0) {
			techTypesInUiOrder.Sort(
				delegate(TechType a, TechType b) {
					return a.uiOrder.CompareTo(b.uiOrder);
				}
			);
		}
	}

	/// <summary>
	/// Replaces the -1 default. The circle owner type gets 0, attackers and buildings get 1, and
	/// everything else gets 0. The owner check comes first, so an owner that can attack still gets
	/// 0.
	/// </summary>
	void SetAIValuesForCombatThingsThatDontHaveIt () {
		foreach (ThingType t in thingTypes) {
			if (t.aiValue == -1) {
				if (t.ownerIsCircleOwner == 1) {
					t.aiValue = 0;
				} else if (t.canAttack > 0) {
					t.aiValue = 1;
				} else if (t.isBuilding == 1) {
					t.aiValue = 1;
				} else {
					t.aiValue = 0;
				}
			}
		}
	}

	/// <summary>
	/// Marks workers, healers and harvestables as domestic for the AI, and points each next level
	/// back at this type. If two types name the same next level, the later one in the list wins.
	/// </summary>
	void SetAdditionalAutomaticValues () {
		foreach (ThingType t in thingTypes) {
			if (t.isWorker > 0 || t.healAmount > 0 || t.isHarvestable > 0) {
				t.isDomesticUnitForAI = 1;
			}
			if (t.nextLevelThingType != null) {
				t.nextLevelThingType.previousLevelThingType = t;
			}
		}
	}

	/// <summary>
	/// Appends fixed first names to maleNames and femaleNames; each call adds them again, so a
	/// second call leaves duplicates.
	/// </summary>
	void CreateNames () {

		maleNames.Add("John"); 
		maleNames.Add("Peter");
		maleNames.Add("Clyde");
		maleNames.Add("Tony");
		maleNames.Add("Robert");
		maleNames.Add("Martin");
		maleNames.Add("Jack");
		maleNames.Add("Bob");
		maleNames.Add("Steve");
		maleNames.Add("Carl");
		maleNames.Add("Cris");
		maleNames.Add("Edwin");
		maleNames.Add("Rob");
		maleNames.Add("Wilson");
		maleNames.Add("Wallace");
		maleNames.Add("David");
		maleNames.Add("Hugo");
		maleNames.Add("Samuel");


		femaleNames.Add("Kaia");
		femaleNames.Add("Kate");
		femaleNames.Add("Mary");
		femaleNames.Add("Stacy");
		femaleNames.Add("Donna");
		femaleNames.Add("Jacky");
		femaleNames.Add("Janet");
		femaleNames.Add("Wendy");
		femaleNames.Add("Susy");
		femaleNames.Add("Emma");
		femaleNames.Add("Hillary");
		femaleNames.Add("Margaret");
		femaleNames.Add("Lisa");
		femaleNames.Add("Monica");
		femaleNames.Add("Sophia");
		femaleNames.Add("Olivia");
		femaleNames.Add("Zoe");
		femaleNames.Add("Chloe");
		femaleNames.Add("Deja");
	}

	/// <summary>
	/// Collects buildable types that are in button group 0, which the ThingType constructor gives
	/// every type, and sorts them by ascending aiValue. Types whose first four prices sum to over
	/// 1000 also go into the elite list, in the same order. Each buildable type needs at least four
	/// price entries, and neither list is cleared first.
	/// </summary>
	void CreateAILists () {
		foreach (ThingType t in thingTypes) {
			if (t.isBuildable > 0) {
				if (t.inButtonGroups.Contains(0) == true) {
					buildableInitially.Add(t);
				}
			}
		}
		buildableInitially.Sort(
			delegate(ThingType t1, ThingType t2) {
				return t1.aiValue.CompareTo(t2.aiValue);
			}
		);

		foreach (ThingType t in buildableInitially) {
			if (t.prices[0] + t.prices[1] + t.prices[2] + t.prices[3] > 1000) {
				buildableInitiallyElite.Add(t);
			}
		}

	}

	/// <summary>
	/// Effort grows with the total amount and shrinks with the yield per harvest, terrain speed and
	/// respawn delay. The first division is between ints and truncates: total 150, per harvest 20,
	/// speed 1 and respawn 50 give 7 / 1 / 50 * 100 = 14, not 15.
	/// </summary>
	public float HarvestEffortOfThingTypeOnTerrainType (ThingType tthingType, TerrainType tterrainType) {
		return tthingType.resourceAmountTotal / tthingType.resourceAmountPerHarvest / tterrainType.speedFactor / tthingType.reSpawnDelay * 100f;
	}

}

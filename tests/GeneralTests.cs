/*
 * Each test starts a fresh game with Play.Run(Play.NewGame) and then calls General and Player
 * directly instead of driving the UI. The three tests cover paying a build price, gaining a
 * resource and gaining a tech.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GeneralTests {

	[Fact]
	public void APriceIsPaidOnlyWhenEveryResourceCoversIt () {
		Play.Run(Play.NewGame);
		General general = Play.general;
		Player human = Play.human;
		ThingType storehouse = general.manageContent.thingTypes[2];
		// Each resource is set to exactly its price, which is the boundary case. HasResourcesToBuy
		// must accept equality and return 1, and paying then leaves every resource at 0, so the
		// next check returns 0.
		for (int i = 0; i < human.resources.Count; i++) {
			human.resources[i] = storehouse.prices[i];
		}
		Assert.Equal(1, general.HasResourcesToBuy(human, storehouse));
		general.RemoveResourcesForBuying(human, storehouse);
		Assert.All(human.resources, r => Assert.Equal(0, r));
		Assert.Equal(0, general.HasResourcesToBuy(human, storehouse));
	}

	[Fact]
	public void GainResourceCountsTheHarvestToo () {
		Play.Run(Play.NewGame);
		Player human = Play.human;
		int wood = human.resources[0];
		// For example, wood at 100 becomes 130, while the lifetime tally reads 30 and not 130.
		human.GainResource(0, 30);
		Assert.Equal(wood + 30, human.resources[0]);
		Assert.Equal(30, human.resourcesHarvestedEver[0]);
	}

	[Fact]
	public void GainTechMarksItAndRaisesTheDamageOfTheThingsItAppliesTo () {
		Play.Run(Play.NewGame);
		General general = Play.general;
		Player human = Play.human;
		TechType tech = general.manageContent.techTypes.Find(t => t.damageFactor > 1);
		ThingType fighter = general.manageContent.thingTypes.Find(t => t.applicableTechs.Contains(tech) && t.damage >= 10 && t.isMobile == 1);
		Thing thing = general.generateMap.CreateThing(human.startCircle.currentPos.x, human.startCircle.currentPos.y, fighter, human.startCircle, human, null, 0, 0);
		int damage = thing.damage;
		human.GainTech(tech.id);
		Assert.Equal(1, human.techTypeIsResearched[tech.id]);
		Assert.True(thing.damage > damage);
		Assert.Equal(0, general.manageContent.techTypes.Find(t => t.unlockRequirements.Contains(tech)).locked);
	}
}

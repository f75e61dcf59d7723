using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Save and load, building, the in-game action buttons, and what runs by itself over time
public class EconomyJobs {

	static General g {
		get { return Play.general; }
	}

	static string Num (float v) {
		return v.ToString(CultureInfo.InvariantCulture);
	}

	static string At (Thing t) {
		return "mouse " + Num(t.currentPos.x) + " " + Num(t.currentPos.y);
	}

	// The pointer onto the part of a thing that its neighbours cover least, as a person aims at what the screen shows
	static string Aim (Thing t) {
		Vector2 tbest = t.currentPos;
		// This is below any room a sample can have, so the first sample is always taken.
		float tbestRoom = float.MinValue;
		// There are 64 samples: 16 directions a step of π/8 apart, on each of four rings.
		for (int ti = 0; ti < 64; ti++) {
			double tangle = ti * Math.PI / 8;
			// ti / 16 is integer division, giving rings at 1/5 to 4/5 of the radius. For a radius
			// of 1 they are at 0.2, 0.4, 0.6 and 0.8.
			float tr = t.thingType.colliderRadius * (ti / 16 + 1) / 5f;
			Vector2 tpoint = t.currentPos + new Vector2((float)Math.Cos(tangle) * tr, (float)Math.Sin(tangle) * tr);
			float troom = float.MaxValue;
			foreach (Thing tother in g.allThings) {
				if (tother != t) {
					// Room is the gap to the nearest other thing's edge; with no other thing it
					// stays float.MaxValue.
					troom = Mathf.Min(troom, Vector2.Distance(tpoint, tother.currentPos) - tother.thingType.colliderRadius);
				}
			}
			// Strictly greater, so on a tie the earlier sample stays. With no neighbours that is
			// the first sample, 0.2 of the radius to the right.
			if (troom > tbestRoom) {
				tbest = tpoint;
				tbestRoom = troom;
			}
		}
		return "mouse " + Num(tbest.x) + " " + Num(tbest.y);
	}

	// The pointer onto a thing where it is now, then a click of that mouse button
	static string Press (Thing t, int button) {
		return Play.Do(Aim(t), "press " + button);
	}

	static Thing Find (string tname, int tplayer) {
		foreach (Thing t in g.allThings) {
			if (t.thingType.name == tname && t.player.id == tplayer) {
				return t;
			}
		}
		return null;
	}

	static int Count (string tname, int tplayer) {
		int tcount = 0;
		foreach (Thing t in g.allThings) {
			if (t.thingType.name == tname && t.player.id == tplayer) {
				tcount++;
			}
		}
		return tcount;
	}

	static Circle CircleAt (float x, float y) {
		return g.CircleWithPoint(x, y, 0);
	}

	// Resources a person hands the human (setup only); the frame after, the buttons show them
	static void Give (int wood, int food, int gold, int diamonds) {
		Player human = Play.human;
		// Indexes 0 to 3 hold Wood, Food, Gold and Diamonds. All four are set, so any amount not
		// passed back is overwritten.
		human.resources[0] = wood;
		human.resources[1] = food;
		human.resources[2] = gold;
		human.resources[3] = diamonds;
		Play.Do("wait 0.04");
	}

	// What a save keeps, without positions (units move): circles, players and things by type, owner and circle
	static string World () {
		List<string> tlines = new List<string>();
		foreach (Circle c in g.circles) {
			tlines.Add("circle " + c.currentPos + " " + c.terrainType.name + " owner " + c.owner.id + " visible " + c.isVisible + " discovered " + c.hasEverBeenDiscovered);
		}
		foreach (Player p in g.players) {
			tlines.Add("player " + p.id + " " + p.name + " resources " + string.Join(",", p.resources));
		}
		List<string> tthings = new List<string>();
		foreach (Thing t in g.allThings) {
			// Health is rounded, so values less than half a point apart compare equal.
			tthings.Add(t.thingType.name + " of " + t.player.id + " in " + g.circles.IndexOf(t.circle) + " hp " + Mathf.Round(t.hp));
		}
		// Ordinal sorting keeps the text independent of the order of allThings and of the culture.
		tthings.Sort(StringComparer.Ordinal);
		tlines.AddRange(tthings);
		return string.Join("\n", tlines);
	}

	// Saving uses the current directory: each save test runs in a fresh one, removed after
	static void InTempDir (Action run) {
		string told = Directory.GetCurrentDirectory();
		string tdir = Directory.CreateTempSubdirectory("economyjobs").FullName;
		Directory.SetCurrentDirectory(tdir);
		try {
			run();
		}
		finally {
			// The old directory comes back before the delete, so the removed folder is never the
			// current one.
			Directory.SetCurrentDirectory(told);
			Directory.Delete(tdir, true);
		}
	}

	// Frames until the pending load has run
	static string UntilLoaded () {
		string output = "";
		// This takes at most 50 frames, 1 s of game time. If loadingDelay never drops to 0, it
		// returns anyway and the caller's asserts fail.
		for (int i = 0; i < 50 && g.loadingDelay > 0f; i++) {
			output += Play.Do("wait 0.02");
		}
		return output;
	}

	// A classic XXS game whose first Storehouse stands at (2, 16) in the human's start circle (0, 14)
	static string NewGameWithStorehouse () {
		return Play.Run(Play.With(Play.NewGame, "click Storehouse", "mouse 2 16", "press 0", "wait 0.1"));
	}

	// ---- Save, load

	[Fact]
	public void SaveWritesTheFileAndLoadInGameBringsTheSavedWorldBack () {
		InTempDir(() => {
			string output = NewGameWithStorehouse();
			// A thing with more health by its trait, half of it lost (as a fight would leave it)
			Thing thurt = g.allThings.Find(t => t.traitHpMaxFactor > 1f);
			thurt.hp = Mathf.Round(thurt.hpMax / 2);
			output += Play.Do("wait 1", "click ShowIngameMenu");
			string saved = World();
			float tsavedTime = g.levelDuration;
			output += Play.Do("click SaveGame");
			Assert.True(File.Exists("Saves/savegame.sav"));
			Assert.Contains("Log: Successfully saved", output);
			Assert.Equal(0, g.isPaused);
			Assert.False(g.manageUI.inGameMenu.activeSelf);

			// The world moves on: time passes, a Worker is bought
			output += Play.Do("wait 3", "click Worker", "mouse 3 13", "press 0", "press 1", "wait 0.2");
			Assert.Equal(3, Count("Worker", 1));
			// This proves the world changed, so the equality after loading is not trivially true.
			Assert.NotEqual(saved, World());

			output += Play.Do("click ShowIngameMenu", "click LoadGame");
			output += UntilLoaded();
			Assert.Contains("Log: Successfully loaded", output);
			Assert.DoesNotContain("Exception", output);
			Assert.Equal(saved, World());
			Assert.True(Vector2.Distance(new Vector2(2, 16), Find("Storehouse", 1).currentPos) < 0.01f);
			Assert.Contains("Text: Worker", Play.Do("screen"));
			// The load restores the saved play time; the 0.2 s margin covers the frames spent
			// while loading.
			Assert.InRange(g.levelDuration, tsavedTime, tsavedTime + 0.2f);
			Assert.Equal(0, g.isPaused);
			Assert.Equal(0, g.saving.loadingIsInProgress);
		});
	}

	[Fact]
	public void LoadFromTheMainMenuReplacesTheNewMapWithTheSavedOne () {
		InTempDir(() => {
			NewGameWithStorehouse();
			Play.Do("wait 1", "click ShowIngameMenu");
			string saved = World();
			Play.Do("click SaveGame");

			// A fresh start: the main menu's Load makes a 3-computer map first, then loads the save over it
			string output = Play.Run("click LoadFromMainMenu");
			// This is checked before UntilLoaded, while the interim 3-computer map still stands.
			Assert.Equal(8, g.players.Count);
			output += UntilLoaded();
			Assert.Contains("Log: Successfully loaded", output);
			Assert.DoesNotContain("Exception", output);
			Assert.Equal(saved, World());
			// Five start slots, and only the human's holds a position after loading.
			Assert.Equal(new List<Vector2> { Vector2.zero, Play.human.startCircle.currentPos, Vector2.zero, Vector2.zero, Vector2.zero }, g.startPositions);
			Assert.Equal(0, g.activeAIPlayersNr);
			Assert.False(g.manageUI.introText.activeSelf);
			float tloadedTime = g.levelDuration;
			Play.Do("wait 1");
			// Time runs on, so the loaded game is not left paused.
			Assert.True(g.levelDuration > tloadedTime);
		});
	}

	[Fact]
	public void LoadWithoutASavesFolderOrOfACutSaveLeavesTheGameAndWarns () {
		InTempDir(() => {
			string output = Play.Run("click LoadFromMainMenu", "wait 1");
			Assert.Contains("Warning: Saves directory not existing", output);
			Assert.DoesNotContain("Exception", output);
			Assert.False(Directory.Exists("Saves"));
			Assert.Equal(8, g.players.Count);
			// The map stays a full square grid of mapSize × mapSize circles.
			Assert.Equal(g.mapSize * g.mapSize, g.circles.Count);
			Assert.Equal(0, g.isPaused);
			Assert.InRange(g.levelDuration, 0.5f, 1.5f);

			// A save cut short (a copy broken off) fails to load: the running game stays, and saves again
			NewGameWithStorehouse();
			Play.Do("click ShowIngameMenu", "click SaveGame");
			byte[] tbytes = File.ReadAllBytes("Saves/savegame.sav");
			// Keeps the first half of the file, rounded down: 1001 bytes keep 500.
			File.WriteAllBytes("Saves/savegame.sav", tbytes[..(tbytes.Length / 2)]);
			string running = World();
			output = Play.Do("click ShowIngameMenu", "click LoadGame");
			output += UntilLoaded();
			Assert.Contains("Exception: SerializationException", output);
			Assert.DoesNotContain("Log: Successfully loaded", output);
			Assert.Equal(running, World());
			// A failed load must leave Worker unlocked, as it was in the running game.
			Assert.Equal(0, g.manageContent.thingTypes.Find(t => t.name == "Worker").locked);
			Assert.Equal(0, g.saving.loadingIsInProgress);
			// Saving again shows the failed load cleared its in-progress flag.
			Assert.Contains("Log: Successfully saved", Play.Do("click ShowIngameMenu", "click SaveGame"));
		});
	}

	// ---- Build or train

	[Fact]
	public void AThingButtonThenAClickInAnOwnedCircleBuysTheThing () {
		string output = Play.Run(Play.With(Play.NewGame, "screen"));
		Assert.Contains("Text: Storehouse", output);
		Assert.DoesNotContain("Text: Worker", output);
		Player human = Play.human;
		Circle tstart = CircleAt(0, 14);

		// Placed outside the human's circles: nothing is bought, the build stays pending
		output = Play.Do("click Storehouse", "mouse 14 16", "press 0");
		// Still 100 Wood: a placement outside owned circles costs nothing.
		Assert.Equal(100, human.resources[0]);
		Assert.Null(Find("Storehouse", 1));
		Assert.Equal(g.manageUI.colorCantHere, g.manageUI.creatingThing.image.color);

		output = Play.Do("mouse 2 16", "press 0", "wait 0.1", "screen");
		Thing tstore = Find("Storehouse", 1);
		Assert.NotNull(tstore);
		// The Storehouse took 50 of the 100 Wood.
		Assert.Equal(50, human.resources[0]);
		Assert.Contains(tstore, tstart.things);
		Assert.Contains(tstore, human.things);
		Assert.Equal(1, human.thingsOfType[2]);
		Assert.Equal(1, human.thingsOfTypeCreatedEver[2]);
		Assert.Null(g.manageUI.creatingThing.thingType);
		Assert.Contains("Text: Click me for more build options!", output);
		Assert.Contains("Text: Worker", output);
		Assert.Contains("Text: Farm", output);

		// A Worker for all 150 Food; then nothing is left for another, and the Farm (200 Wood) is out of reach too
		output = Play.Do("click Worker", "mouse 3 13", "press 0", "wait 0.1");
		Assert.Equal(3, Count("Worker", 1));
		Assert.Equal(0, human.resources[1]);
		Assert.Null(g.manageUI.creatingThing.thingType);
		output = Play.Do("click Worker", "click Farm", "mouse 3 12", "press 0", "wait 0.1");
		Assert.Contains("click: Worker is not interactable", output);
		Assert.Contains("click: Farm is not interactable", output);
		Assert.Equal(3, Count("Worker", 1));
		Assert.Equal(0, Count("Farm", 1));
		Assert.Equal(50, human.resources[0]);

		// Paused, a build button does nothing
		Give(1000, 1000, 0, 0);
		// The Worker button is clicked while paused. After ContinueGame the press buys nothing and
		// no button reports a click.
		output = Play.Do("click ShowIngameMenu", "click Worker", "click ContinueGame", "mouse 3 12", "press 0", "wait 0.1");
		Assert.DoesNotContain("click:", output);
		Assert.Equal(3, Count("Worker", 1));
		Assert.Equal(1000, human.resources[1]);
	}

	[Fact]
	public void AWallIsBuiltOnlyOnAFreeWallPointOfAnOwnedCircle () {
		Play.Run(Play.NewGame);
		Thing twall = Find("Wood Wall", 1);
		WallPoint tpoint = twall.wallPoint;
		Give(2000, 0, 0, 0);

		// All four wall points of the start hold walls: a second wall finds no place; nor on a free point of a circle not owned
		Play.Do("click Wood Wall", At(twall), "press 0", "mouse 8.3 14", "press 0", "wait 0.1");
		Assert.Equal(4, Count("Wood Wall", 1));
		Assert.Null(CircleAt(14, 14).WallPointClosestToPoint(8.3f, 14).thing);
		Assert.Equal(2000, Play.human.resources[0]);

		// Un-built, its point is free: the next wall goes onto the point nearest the pointer
		Play.Do("press 1");
		Press(twall, 0);
		Play.Do("click Un-Build", "wait 0.1");
		Assert.Null(tpoint.thing);
		int twood = Play.human.resources[0];
		// The pointer is about 0.86 off the point; the wall still lands exactly on it.
		Play.Do("click Wood Wall", "mouse " + Num(tpoint.currentPos.x - 0.7f) + " " + Num(tpoint.currentPos.y + 0.5f), "press 0", "wait 0.1");
		Assert.NotNull(tpoint.thing);
		Assert.Equal("Wood Wall", tpoint.thing.thingType.name);
		Assert.Equal(tpoint.currentPos, tpoint.thing.currentPos);
		// A Wood Wall costs 800 Wood.
		Assert.Equal(twood - 800, Play.human.resources[0]);
	}

	// ---- The in-game action buttons

	[Fact]
	public void ResearchAtAStorehouseSpendsItsPriceAndStrengthensTheUnits () {
		NewGameWithStorehouse();
		Give(0, 600, 180, 0);
		Play.Do("click Knight", "mouse 3 13", "press 0", "wait 0.1");
		Thing tknight = Find("Knight", 1);
		int tdamage = tknight.damage;
		Player human = Play.human;

		// Not enough: the tech button is grey and does nothing
		Press(Find("Storehouse", 1), 0);
		string output = Play.Do("wait 0.1", "click Sharper Swords");
		Assert.Contains("click: Sharper Swords is not interactable", output);
		Assert.Equal(0, human.techTypeIsResearched[0]);

		Give(1000, 1000, 0, 0);
		output = Play.Do("click Sharper Swords", "wait 0.1", "screen");
		Assert.Contains("Analytics: techResearched", output);
		Assert.Equal(1, human.techTypeIsResearched[0]);
		// 1000 - 700: Sharper Swords costs 300 Wood and 300 Food.
		Assert.Equal(700, human.resources[0]);
		Assert.Equal(700, human.resources[1]);
		Assert.True(tknight.damage > tdamage);
		// With the newline, only a button named just Sharper Swords matches; its next level,
		// Sharper Swords 2, takes its place.
		Assert.DoesNotContain("Text: Sharper Swords\n", output);
		Assert.Contains("Text: Sharper Swords 2", output);
	}

	[Fact]
	public void AWallIsUpgradedRepairedAndUnBuiltWithItsButtons () {
		string output = Play.Run(Play.NewGame);
		Player human = Play.human;
		Give(999, 0, 0, 0);
		Thing twall = Find("Wood Wall", 1);
		WallPoint tpoint = twall.wallPoint;
		Press(twall, 0);
		output = Play.Do("wait 0.1", "screen", "click Upgrade", "click Repair");
		Assert.Contains("Text: Un-Build", output);
		Assert.Contains("click: Upgrade is not interactable", output);
		Assert.Contains("click: Repair is not interactable", output);

		// Upgrade: 1000 Wood, the Wood Wall becomes a Stone Wall on the same point, still selected
		Give(5000, 0, 0, 0);
		output = Play.Do("click Upgrade", "wait 0.1");
		Assert.Equal(4000, human.resources[0]);
		Thing tstone = tpoint.thing;
		Assert.Equal("Stone Wall", tstone.thingType.name);
		Assert.Equal(3, Count("Wood Wall", 1));
		Assert.Contains(tstone, g.manageUI.selectedThings);

		// Repair: half the price for the missing part of the health
		tstone.hp = tstone.hpMax / 2;
		// The price is missing fraction × price × 0.5, rounded up. For a price of 1001, 0.5 × 1001
		// × 0.5 = 250.25, so 251.
		int tprice = Mathf.CeilToInt(0.5f * tstone.thingType.prices[0] * 0.5f);
		Play.Do("wait 0.1", "click Repair", "wait 0.1");
		Assert.Equal(tstone.hpMax, tstone.hp);
		Assert.Equal(4000 - tprice, human.resources[0]);

		// Un-Build: a part of the price comes back, the wall and its point are gone and free
		int trefund = Mathf.CeilToInt(tstone.thingType.prices[0] * g.deconstructRefundFactor / 10f) * 10;
		output = Play.Do("click Un-Build", "wait 0.1");
		Assert.Equal(4000 - tprice + trefund, human.resources[0]);
		// This uses == and not Assert.Null because the reference is never cleared. It holds only
		// where a destroyed thing compares equal to null.
		Assert.True(tstone == null);
		Assert.Null(tpoint.thing);
		Assert.Equal(0, Count("Stone Wall", 1));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void ACartCarriesAUnitAndLifeControlDropsExtraLives () {
		Play.Run(Play.With(Play.NewGame, "wait 0.2"));
		Give(5000, 9000, 5000, 0);
		Player human = Play.human;
		// A Worker grown to a Master Worker (as harvesting would make it) opens the recipes for carts and Life Control
		Find("Worker", 1).GainXp(1000);
		Press(Find("Master Worker", 1), 0);
		Play.Do("click Cart", "mouse 2 16", "press 0", "press 1");
		Press(Find("Master Worker", 1), 0);
		Play.Do("click Life Control", "mouse -2 12", "press 0", "wait 1.5");
		Thing tcart = Find("Cart", 1);
		Thing tlife = Find("Life Control", 1);
		Assert.Equal(4500 - 1000, human.resources[0]);

		// Empty, the cart's Unload and Select Cargo are grey; ordered onto a Worker, it picks it up
		Press(tcart, 0);
		string output = Play.Do("wait 0.1", "click Unload", "click Select Cargo");
		Assert.Contains("click: Unload is not interactable", output);
		Assert.Contains("click: Select Cargo is not interactable", output);
		Thing tworker = Find("Worker", 1);
		Press(tworker, 1);
		// Allows up to 5 s for the cart to reach the Worker and load it.
		for (int i = 0; i < 10 && tcart.transportingThing == null; i++) {
			Play.Do("wait 0.5");
		}
		Assert.Equal(tworker, tcart.transportingThing);
		Assert.Equal(tcart, tworker.transportedBy);
		Play.Do("click Select Cargo");
		Assert.Equal(new List<Thing> { tworker }, g.manageUI.selectedThings);
		Press(tcart, 0);
		Play.Do("click Unload", "wait 0.1");
		Assert.Null(tcart.transportingThing);
		Assert.Null(tworker.transportedBy);
		// Ordered onto it again at once, the cart waits out its pick-up pause and then takes it
		Press(tworker, 1);
		Assert.True(tcart.nonFightActivityCoolDown > 0);
		for (int i = 0; i < 10 && tcart.transportingThing == null; i++) {
			Play.Do("wait 0.5");
		}
		Assert.Equal(tworker, tcart.transportingThing);
		Press(tcart, 0);
		Play.Do("click Unload", "wait 0.1");
		Assert.Null(tcart.transportingThing);

		// Life Control sells an Extra Life; the Master Worker that breaks it carries that life
		Press(tlife, 0);
		Play.Do("wait 0.1", "click Extra Life", "mouse 1 13", "press 0", "press 1");
		// 5000 - 4000: the Extra Life costs 1000 Gold.
		Assert.Equal(4000, human.resources[2]);
		Thing tmaster = Find("Master Worker", 1);
		Press(tmaster, 0);
		// The Extra Life belongs to player 0, not the human.
		Press(Find("Extra Life", 0), 1);
		for (int i = 0; i < 30 && tmaster.extraLives == 0; i++) {
			Play.Do("wait 1");
		}
		Assert.Equal(1, tmaster.extraLives);

		// Drop Lives (5000 Food): every life in the circle falls to the ground as an Extra Life
		human.resources[1] = 4999;
		Press(tlife, 0);
		output = Play.Do("wait 0.1", "click Drop Lives");
		Assert.Contains("click: Drop Lives is not interactable", output);
		// Wood and Gold are passed back, as Give sets all four.
		Give(human.resources[0], 6000, human.resources[2], 0);
		Play.Do("click Drop Lives", "wait 0.1");
		Assert.Equal(0, tmaster.extraLives);
		// 6000 less the 5000 price.
		Assert.Equal(1000, human.resources[1]);
		Assert.Equal(1, Count("Extra Life", 0));
	}

	// ---- What runs by itself as time passes

	static int TypeId (string tname) {
		return g.manageContent.thingTypes.Find(t => t.name == tname).id;
	}

	[Fact]
	public void WorkersHarvestBanksPayAndNatureRegrowsOverTime () {
		NewGameWithStorehouse();
		Player human = Play.human;
		Player tgaia = g.players[0];
		Give(200, 650, 0, 0);
		Press(Find("Storehouse", 1), 0);
		Play.Do("wait 0.1", "click Bank", "mouse -2 16", "press 0", "press 1");
		// One Worker is sent to a Tree (wood); the first Workers go for food by themselves
		Thing tworker = Find("Worker", 1);
		Press(tworker, 0);
		Press(Play.human.startCircle.things.FindLast(t => t.thingType.name == "Tree"), 1);
		// Counted before time passes, so regrowth shows as a rise.
		int tbushes = tgaia.thingsOfTypeCreatedEver[TypeId("Berrie Bush")];
		// The Bank took 500 of the 650 Food given.
		Assert.Equal(150, human.resources[1]);

		// Paused, nothing is earned
		Play.Do("click ShowIngameMenu", "wait 10");
		Assert.Equal(150, human.resources[1]);
		Assert.Equal(0, human.resources[2]);
		Play.Do("click ContinueGame", "wait 250");

		// Wood equals the harvest total only because the Bank took all 200 Wood given.
		Assert.True(human.resourcesHarvestedEver[0] > 0 && human.resources[0] == human.resourcesHarvestedEver[0]);
		Assert.True(human.resourcesHarvestedEver[1] > 0 && human.resources[1] == 150 + human.resourcesHarvestedEver[1]);
		// The Bank pays 4 Gold every 4 s and, through its steady XP, has levelled up by now
		Assert.InRange(human.resources[2], 240, 400);
		Assert.Equal(human.resourcesHarvestedEver[2], human.resources[2]);
		// No Bank is left: it turned into its next-level type, counted on the next line.
		Assert.Equal(0, Count("Bank", 1));
		Assert.Equal(1, human.thingsOfType[g.manageContent.thingTypes[TypeId("Bank")].nextLevelThingType.id]);
		Assert.True(human.levelsGainedEver >= 1);
		Assert.True(Find("Storehouse", 1).xp > 0);
		// Harvested bushes grow back
		Assert.True(tgaia.thingsOfTypeCreatedEver[TypeId("Berrie Bush")] > tbushes);
	}

	[Fact]
	public void UnitsFightTakeEffectsDieLeaveLootAndCaptureCircles () {
		NewGameWithStorehouse();
		Player human = Play.human;
		Give(5000, 9000, 5000, 0);
		Play.Do("click Knight", "mouse 3 13", "press 0", "press 1", "click Guard");
		for (int i = 0; i < 10; i++) {
			// Ten Guards on a 5 × 2 grid: x from 2 to 4 by 0.5, y at 10 and 11.
			Play.Do("mouse " + Num(2 + 0.5f * (i % 5)) + " " + (10 + i / 5), "press 0");
		}
		Play.Do("press 1", "wait 1");
		Assert.Equal(10, Count("Guard", 1));

		// A Knight breaks a Pink Mushroom: Diamonds for the human, a heavy hit and a burn for the Knight
		Thing tknight = Find("Knight", 1);
		Thing tmushroom = Find("Pink Mushroom", 0);
		Press(tknight, 0);
		Press(tmushroom, 1);
		for (int i = 0; i < 40 && tmushroom != null; i++) {
			Play.Do("wait 0.25");
		}
		Assert.True(tmushroom == null);
		// Diamonds are the Knight's hpMax / 20, rounded up: hpMax 150 gives 8.
		Assert.Equal(Mathf.CeilToInt(tknight.hpMax / 20f), human.resources[3]);
		Assert.True(tknight.burnDuration > 0f);
		Assert.True(tknight.hp < tknight.hpMax / 2);
		Assert.Equal(1, human.thingsOfTypeFraggedEver[TypeId("Pink Mushroom")]);
		int tdead = g.deadThings.Count;

		// The burn finishes the Knight: a corpse lies where it died
		for (int i = 0; i < 60 && tknight != null; i++) {
			Play.Do("wait 0.25");
		}
		Assert.True(tknight == null);
		Assert.True(g.deadThings.Count > tdead);

		// The Guards march into the neutral circle: the Pumpkin-Men fight and die, the Guards gain XP, the circle is taken
		Circle tfarms = CircleAt(14, 14);
		Circle tbeyond = CircleAt(14, 0);
		Assert.Equal(0, tbeyond.hasEverBeenDiscovered);
		Thing tguard = Find("Guard", 1);
		Press(tguard, 0);
		// The second click on the same Guard selects all ten, as the next line checks.
		Press(tguard, 0);
		Assert.Equal(10, g.manageUI.selectedThings.Count);
		string output = Play.Do("mouse 14 15", "press 1");
		for (int i = 0; i < 30 && tfarms.owner != human; i++) {
			output += Play.Do("wait 2");
		}
		Assert.Equal(human, tfarms.owner);
		Assert.Equal(3, human.thingsOfTypeFraggedEver[TypeId("Pumpkin-Man")]);
		Assert.Contains(g.manageUI.selectedThings, t => t.xp > 0);
		// The new owner gets a Tower, and a Storehouse as the human has built one
		Assert.Single(tfarms.things.FindAll(t => t.thingType.name == "Tower" && t.player == human));
		Assert.Single(tfarms.things.FindAll(t => t.thingType.name == "Storehouse" && t.player == human));
		Assert.Equal(1, tbeyond.hasEverBeenDiscovered);
		Assert.Equal(1, tbeyond.contentIsCreated);

		// On into the Red Kingdom: its dead leave loot to the killer and half of it to their owner (nobody else gives them Wood)
		Player tred = g.players[2];
		output += Play.Do("mouse 2 -3", "press 1");
		// Waits up to 60 s, ending early once Wood rises or the level ends.
		for (int i = 0; i < 60 && human.resources[0] == 5000 && g.levelIsFinished == 0; i++) {
			output += Play.Do("wait 1");
		}
		Assert.True(human.resources[0] > 5000);
		Assert.True(tred.resources[0] > 0);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void FogLiftsAroundTheHumansUnitsAndReturnsWhenTheyAreGone () {
		Play.Run(Play.With(Play.NewGame, "wait 0.2"));
		Circle tbeyond = CircleAt(14, 0);
		Assert.Equal(0, tbeyond.isVisible);
		Assert.Equal(0, tbeyond.contentIsCreated);
		Assert.Empty(tbeyond.things);

		// A Worker walks into the circle next to it: that circle's content is made and shown
		Thing tworker = Find("Worker", 1);
		Press(tworker, 0);
		Play.Do("mouse 14 15", "press 1");
		for (int i = 0; i < 20 && tbeyond.isVisible == 0; i++) {
			Play.Do("wait 1");
		}
		Assert.Equal(1, tbeyond.isVisible);
		Assert.Equal(1, tbeyond.contentIsCreated);
		Assert.NotEmpty(tbeyond.things);

		// The Pumpkin-Men kill it; some seconds later the fog is back
		for (int i = 0; i < 60 && tbeyond.isVisible == 1; i++) {
			Play.Do("wait 1");
		}
		Assert.True(tworker == null);
		Assert.Equal(0, tbeyond.isVisible);
		Assert.Equal(1, tbeyond.hasEverBeenDiscovered);
	}

	[Fact]
	public void ComputersExpandAndAttackInASkirmish () {
		string output = Play.Run("click NewGameStep1", "click NewGameComputers", "click Ais3", "click SizeXS", "click NewGameActualStart", "click IntroText", "wait 0.1");
		// Ids 5 and up are the computers.
		List<Player> tais = g.players.FindAll(p => p.id >= 5);
		Assert.Equal(3, tais.Count);
		Dictionary<Circle, Player> towners = new Dictionary<Circle, Player>();
		foreach (Circle c in g.circles) {
			towners[c] = c.owner;
		}
		foreach (Player p in tais) {
			Assert.Single(p.circles);
		}

		output += Play.Do("wait 240");
		Assert.DoesNotContain("Exception", output);
		Assert.Equal(0, g.levelIsFinished);
		foreach (Player p in tais) {
			Assert.True(p.resourcesHarvestedEver[1] > 0);
			Assert.True(g.PlayerTotalCreatedUnits(p) > 8);
		}
		// Expanding: a computer holds more circles than it started with
		Assert.Contains(tais, p => p.circles.Count > 1);
		// Attacking: a circle that a kingdom or computer held is now another's
		Assert.Contains(g.circles, c => towners[c].id >= 2 && c.owner != towners[c]);
		Assert.Contains(tais, p => g.PlayerTotalFraggedUnits(p) > 0);

		// A retry: the computers know only the new map's circles, one entry a player
		output += Play.Do("click Menu", "click Quit Game", "click Retry", "click IntroText", "wait 3");
		Assert.DoesNotContain("Exception", output);
		foreach (List<Circle> tlist in new[] { g.ai.mainGatherCircles, g.ai.mainSafeCircles }) {
			Assert.Equal(g.players.Count, tlist.Count);
			// Cast to object so null is tested by reference, past any == overload on Circle.
			Assert.All(tlist, c => Assert.True((object)c == null || g.circles.Contains(c)));
		}
		Assert.Equal(g.players.Count, g.ai.aiSlowActionTimerMaxs.Count);
	}

	[Fact]
	public void SantaComesOnlyInDecember () {
		string output = Play.Run(Play.With(Play.NewGame, "wait 0.1"));
		Thing tsanta = Find("Santa", 0);
		// This depends on the system clock: outside December only the absence of Santa is checked.
		if (DateTime.Now.Month != 12) {
			Assert.Null(tsanta);
			Assert.DoesNotContain("Spawning santa", output);
			return;
		}
		Assert.Contains("Warning: Christmas", output);
		Assert.NotNull(tsanta);
		Assert.Contains(tsanta.circle, Play.human.startCircle.connectedCircles);
		Vector2 tfrom = tsanta.currentPos;
		Play.Do("wait 10");
		// Moving more than 1 unit in 10 s shows that Santa walks.
		Assert.True(Vector2.Distance(tfrom, tsanta.currentPos) > 1f);
		Assert.True(Count("Red Present", 0) + Count("Green Present", 0) > 0);
	}
}

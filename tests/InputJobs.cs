using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

// Jobs driven by the pointer and keys: start a game, select, box select, control groups, move, order on a target, camera, inspect.
public class InputJobs {

	static ManageUI ui {
		get { return Play.general.manageUI; }
	}

	/// <summary>
	/// Invariant culture writes '.' as the decimal point on every machine, so a coordinate is never
	/// written with a comma inside the command string.
	/// </summary>
	static string Num (float v) {
		return v.ToString(CultureInfo.InvariantCulture);
	}

	// The pointer onto a thing, as a person aims at what the screen shows
	static string At (Thing t) {
		return "mouse " + Num(t.currentPos.x) + " " + Num(t.currentPos.y);
	}

	static List<Thing> Human (string tname) {
		List<Thing> tfound = new List<Thing>();
		foreach (Thing t in Play.human.things) {
			if (t.thingType.name == tname) {
				tfound.Add(t);
			}
		}
		return tfound;
	}

	// A thing of nature in the human's start circle, the one farthest from its middle (where the workers stand)
	static Thing Gaia (string tname) {
		Circle tstart = Play.human.startCircle;
		Thing tfound = null;
		foreach (Thing t in tstart.things) {
			// players[0] owns nature's things. The farthest one is taken so the pointer lands on
			// it and not on a worker near the middle.
			if (t.thingType.name == tname && t.player == Play.general.players[0]
				&& (tfound == null || Vector2.Distance(t.currentPos, tstart.currentPos) > Vector2.Distance(tfound.currentPos, tstart.currentPos))) {
				tfound = t;
			}
		}
		return tfound;
	}

	static Circle CircleAt (float x, float y) {
		return Play.general.CircleWithPoint(x, y, 0);
	}

	// A unit for the human where a person would have trained one (the training itself is tested in EconomyJobs)
	static Thing Make (string tname, float x, float y, int tplayer = 1) {
		General g = Play.general;
		ThingType ttype = g.manageContent.thingTypes.Find(t => t.name == tname);
		// Dummy passes 0 here to make the thing nature's rather than the human's.
		return g.generateMap.CreateThing(x, y, ttype, CircleAt(x, y), g.players[tplayer], null, 0, 0);
	}

	// A training dummy of nature in the start circle (whether the map has one depends on its luck)
	static Thing Dummy () {
		Vector2 tstart = Play.human.startCircle.currentPos;
		// 2.5 along each axis puts the dummy about 3.5 from the middle: inside the start circle,
		// clear of the workers.
		return Make("Training dummy", tstart.x + 2.5f, tstart.y - 2.5f, 0);
	}

	[Fact]
	public void NewClassicGameHasTheMapTheStartAndTheIntro () {
		string output = Play.Run("click NewGameStep1", "click NewGameClassic", "click SizeXXS", "click NewGameActualStart", "screen");
		General g = Play.general;
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("IntroTextTitle: Find and Defeat the Boss", output);
		Assert.Contains("PlayerInfo: Workers: 2", output);
		Assert.Contains("sprite workerSprite at", output);
		// One circle per cell of a mapSize by mapSize grid; a size of 3 gives 9.
		Assert.Equal(g.mapSize * g.mapSize, g.circles.Count);
		Circle tstart = Play.human.startCircle;
		Assert.Equal(Play.human, tstart.owner);
		Assert.Contains(tstart, Play.human.circles);
		Assert.Equal(2, Human("Worker").FindAll(t => t.circle == tstart).Count);
		Assert.Equal(4, Human("Wood Wall").FindAll(t => t.circle == tstart).Count);
		Assert.NotNull(g.bossCircle);
		// The game waits paused behind the intro until it is dismissed.
		Assert.Equal(1, g.isPaused);

		Play.Do("click IntroText", "wait 0.1");
		Assert.Equal(0, g.isPaused);
		Assert.Equal(1, g.noMoreIntro);
		// "== null" and not Assert.Null: a destroyed Unity object only equals null through Unity's
		// overloaded ==.
		Assert.True(ui.introText == null);
	}

	[Fact]
	public void SkirmishGameGivesEachComputerAStartAndEscapeDismissesTheIntro () {
		string output = Play.Run("click NewGameStep1", "click NewGameComputers", "click Ais2", "click SizeXXS", "click NewGameActualStart", "key Escape", "wait 0.5", "screen");
		General g = Play.general;
		Assert.DoesNotContain("Exception", output);
		Assert.Equal(1, g.victoryCondition);
		int tcomputers = 0;
		foreach (Player p in g.players) {
			if (p.canDiscover == 1 && p != Play.human) {
				tcomputers++;
				Assert.Equal(p, p.startCircle.owner);
				Assert.Equal(2, p.things.FindAll(t => t.thingType.isWorker == 1).Count);
				Assert.Equal(4, p.things.FindAll(t => t.thingType.isWall == 1).Count);
			}
		}
		Assert.Equal(2, tcomputers);
		// The computers play the strategy the AI reads for their ids; the human can pay for a first Storehouse
		Assert.Equal(3, g.players[5].strategyId);
		Assert.True(g.ai.aiSlowActionTimerMaxs[5] > 0);
		// -1 here: the AI runs no slow actions for the human.
		Assert.Equal(-1f, g.ai.aiSlowActionTimerMaxs[1]);
		Assert.Equal(1, g.HasResourcesToBuy(Play.human, g.manageContent.thingTypes[2]));
		// Escape took the intro away and did not also open the in-game menu
		Assert.True(ui.introText == null);
		Assert.Equal(0, g.isPaused);
		Assert.DoesNotContain("Title: Paused", output);
	}

	[Fact]
	public void ClickShiftClickDoubleClickAndEscapeSelect () {
		// The two workers start on one spot: a moment later they stand apart
		Play.Run(Play.With(Play.NewGame, "wait 0.3"));
		Thing tworker = Human("Worker")[0];
		Thing tother = Human("Worker")[1];
		string output = Play.Do(At(tworker), "press 0", "screen");
		Assert.Equal(new List<Thing> { tworker }, ui.selectedThings);
		Assert.Contains("LeftText: Selected things: 1", output);
		Assert.Contains("MainText: Worker. Gathers resources.", output);

		// Shift-click adds, and again removes
		Play.Do(At(tother), "key LeftShift Mouse0");
		Assert.Equal(new List<Thing> { tworker, tother }, ui.selectedThings);
		Play.Do(At(tother), "key LeftShift Mouse0");
		Assert.Equal(new List<Thing> { tworker }, ui.selectedThings);

		// A second click within 0.5 s: all the workers of that circle; Escape: none
		Play.Do(At(tother), "press 0", "press 0");
		// Both start workers stand in this circle, so the double click takes the two.
		Assert.Equal(2, ui.selectedThings.Count);
		Play.Do("key Escape");
		Assert.Empty(ui.selectedThings);

		// Clicks 0.5 s apart are single clicks
		Play.Do("wait 0.6");
		Play.Do(At(tother), "press 0", "wait 0.6");
		Play.Do(At(tother), "press 0");
		Assert.Equal(new List<Thing> { tother }, ui.selectedThings);
		// The last click started the timer again, rather than leaving it to run out from the click
		// before.
		Assert.True(tother.doubleClickTimer > 0.4f);

		// Shift-click takes off a wall (its own buttons) while a Storehouse stays selected: the Storehouse's buttons come back, for it
		Vector2 tstart = Play.human.startCircle.currentPos;
		Thing tstore = Make("Storehouse", tstart.x + 2, tstart.y + 2);
		Thing twall = Human("Wood Wall")[0];
		// The first wait keeps the Storehouse click from pairing with the earlier clicks as a
		// double click.
		Play.Do("wait 0.6", At(tstore), "press 0", At(twall), "key LeftShift Mouse0");
		Assert.Equal(new List<Thing> { tstore, twall }, ui.selectedThings);
		Assert.Equal(6, ui.activeButtonsGroup);
		output = Play.Do(At(twall), "key LeftShift Mouse0", "screen");
		Assert.Equal(new List<Thing> { tstore }, ui.selectedThings);
		Assert.Equal(7, ui.activeButtonsGroup);
		Assert.Contains("Text: Sharper Swords\n", output);
		Assert.DoesNotContain("Text: Un-Build", output);
		// No button may stay bound to the wall, which is no longer selected.
		Assert.All(GameObject.FindGameObjectsWithTag("InGameActionButton"), b => Assert.Equal(tstore, b.GetComponent<InGameActionButton>().owningThing));
	}

	[Fact]
	public void ClicksSelectNothingThatIsNotYoursOrWhilePaused () {
		Play.Run(Play.NewGame);
		Play.Do("wait 0.1", At(Dummy()), "press 0");
		// The dummy is nature's, so a click on it selects nothing.
		Assert.Empty(ui.selectedThings);

		Play.Do("key Escape");
		Assert.Equal(1, Play.general.isPaused);
		// Even a double click selects nothing while paused.
		Play.Do(At(Human("Worker")[1]), "press 0", "press 0");
		Assert.Empty(ui.selectedThings);
	}

	[Fact]
	public void DraggingABoxSelectsYourWorkersBeforeBuildings () {
		Play.Run(Play.NewGame);
		Circle tstart = Play.human.startCircle;
		float x = tstart.currentPos.x, y = tstart.currentPos.y;
		// The box holds the two workers, the Tower and the Camp: workers come first
		string output = Play.Do($"mouse {Num(x - 4)} {Num(y + 4)}", $"press 0 {Num(x + 4)} {Num(y - 4)}");
		Assert.DoesNotContain("Exception", output);
		Assert.Equal(2, ui.selectedThings.Count);
		Assert.All(ui.selectedThings, t => Assert.Equal(1, t.thingType.isWorker));

		// A box over nothing of yours keeps the selection
		Play.Do($"mouse {Num(x + 8)} {Num(y + 8)}", $"press 0 {Num(x + 9)} {Num(y + 9)}");
		Assert.Equal(2, ui.selectedThings.Count);
	}

	[Fact]
	public void ControlGroupsSaveRecallAndCentreTheCameraOnADoublePress () {
		Play.Run(Play.NewGame);
		Thing tworker = Human("Worker")[1];
		// The double click picks both workers and Ctrl+1 saves them; Escape then clears the
		// selection, so a later recall can be seen to bring them back.
		Play.Do(At(tworker), "press 0", "press 0", "key LeftControl Alpha1", "key Escape");
		Assert.Equal(2, ui.controlGroup1.Count);
		Assert.Empty(ui.selectedThings);

		// Saving with nothing selected keeps the group as it was
		string output = Play.Do("key LeftControl Alpha1");
		Assert.Contains("Log: Selected things <= 0", output);
		Assert.Equal(2, ui.controlGroup1.Count);

		// Panning away first lets a later centring show as a change of position.
		Play.Do("key D", "key D", "key D", "key D");
		Vector3 tcamera = Camera.main.transform.position;
		// After 0.5 s this press counts as a first press: it only selects, and the camera stays
		// put.
		Play.Do("wait 0.5", "key Alpha1");
		Assert.Equal(2, ui.selectedThings.Count);
		Assert.Equal(tcamera, Camera.main.transform.position);
		// A second press in quick succession centres on the group's last thing.
		Play.Do("key Alpha1");
		Thing tlast = ui.selectedThings[1];
		// The third argument is the number of decimal places compared.
		Assert.Equal(tlast.currentPos.x, Camera.main.transform.position.x, 3);
		Assert.Equal(tlast.currentPos.y, Camera.main.transform.position.y, 3);

		// An empty group recalls nothing; G works as Ctrl does
		Play.Do("key Alpha2");
		Assert.Equal(2, ui.selectedThings.Count);
		// The wait keeps this click from pairing with the earlier ones on the same worker.
		Play.Do("wait 0.6");
		Play.Do(At(tworker), "press 0", "key G Alpha3");
		Assert.Equal(new List<Thing> { tworker }, ui.controlGroup3);
	}

	[Fact]
	public void RightClickOnTheGroundWalksThePathToAnotherCircle () {
		Play.Run(Play.NewGame);
		Circle tstart = Play.human.startCircle;
		// Circles stand 14 apart: tnext is 14 to the right, tbeyond 14 below tnext.
		Circle tnext = CircleAt(tstart.currentPos.x + 14, tstart.currentPos.y);
		Circle tbeyond = CircleAt(tnext.currentPos.x, tnext.currentPos.y - 14);
		Assert.Equal(0, tbeyond.hasEverBeenDiscovered);
		Thing tworker = Human("Worker")[1];
		Play.Do(At(tworker), "press 0");
		Assert.Equal(new List<Thing> { tworker }, ui.selectedThings);

		// A point outside every circle is no place to go
		Play.Do($"mouse {Num(tstart.currentPos.x + 7)} {Num(tstart.currentPos.y - 7)}", "press 1");
		Assert.Null(GameObject.Find("MovingHere"));
		Assert.Equal(0, tworker.ignoreTargetSeekingUntilStop);

		Play.Do($"mouse {Num(tnext.currentPos.x - 4)} {Num(tnext.currentPos.y)}", "press 1");
		Assert.NotNull(GameObject.Find("MovingHere"));
		Assert.True(tworker.movementList.Count > 1);
		// Only a move that found a path sets this; the point outside every circle left it at 0.
		Assert.Equal(1, tworker.ignoreTargetSeekingUntilStop);
		// The path's own target is unlinked again with its distances, so the next search reads the right ones
		foreach (WallPoint w in tnext.wallPoints) {
			APoint tpoint = Play.general.aStar.FindAPointWithPos(w.attackPointInside);
			Assert.Equal(tpoint.neighbours.Count, tpoint.neighbourDistancesOurSide.Count);
		}
		Play.Do("wait 8");
		Assert.Equal(tnext, tworker.circle);
		// Reaching tnext is what must reveal tbeyond, which was undiscovered before.
		Assert.Equal(1, tbeyond.hasEverBeenDiscovered);
	}

	[Fact]
	public void RightClickOnAThingHarvestsOrAttacksIt () {
		Play.Run(Play.NewGame);
		Thing tworker = Human("Worker")[1];
		Thing ttree = Gaia("Tree");
		Play.Do(At(tworker), "press 0", At(ttree), "press 1");
		Assert.Equal(ttree, tworker.preferredTargetThing);
		// Three seconds lets the worker reach the tree and pick up wood.
		Play.Do("wait 3");
		Assert.Equal("Wood", tworker.carringResourceType.name);

		Thing tdummy = Dummy();
		// The order switches the worker from the tree to the dummy.
		Play.Do("wait 0.1", At(tdummy), "press 1");
		Assert.Equal(tdummy, tworker.targetThing);
		Assert.True(tworker.movementList.Count > 0);

		// An Archer's arrow hits its dummy once: one arrow's damage, one fight's XP
		Vector2 tstart = Play.human.startCircle.currentPos;
		Thing tarcher = Make("Archer", tstart.x - 3, tstart.y + 2);
		Thing tfar = Make("Training dummy", tstart.x + 3, tstart.y + 3, 0);
		Play.Do("wait 0.1", At(tarcher), "press 0", At(tfar), "press 1");
		Assert.Equal(tfar, tarcher.targetThing);
		// Steps of 0.02 s, at most 200 (4 s), ending at the first damage, so exactly one arrow has
		// landed at the check.
		for (int i = 0; i < 200 && tfar.hp == tfar.hpMax; i++) {
			Play.Do("wait 0.02");
		}
		// One arrow: the archer's damage scaled by the dummy's damageTakeFactor, to 3 decimals.
		Assert.Equal(tarcher.damage * tfar.damageTakeFactor, tfar.hpMax - tfar.hp, 3);
		Assert.Equal(tfar.thingType.xpForFight, tarcher.xp);

		// A Goblin King rallies its Goblin away from the dummy, and itself keeps fighting
		Thing tking = Make("Goblin King", tstart.x - 2, tstart.y - 3);
		Thing tgoblin = Make("Goblin", tstart.x - 4, tstart.y - 1);
		Play.Do("wait 0.1", At(tgoblin), "press 0", At(tdummy), "press 1", At(tking), "press 0", At(tdummy), "press 1");
		Assert.Equal(tdummy, tgoblin.targetThing);
		Assert.Equal(tdummy, tking.targetThing);
		Play.Do("wait 1.2");
		Assert.Null(tgoblin.targetThing);
		Assert.Equal(1, tgoblin.ignoreTargetSeekingUntilStop);
		Assert.Equal(tdummy, tking.targetThing);
	}

	[Fact]
	public void RightClickOnAThingHealsPicksUpAndLaunches () {
		Play.Run(Play.NewGame);
		Circle tstart = Play.human.startCircle;
		float x = tstart.currentPos.x, y = tstart.currentPos.y;
		Thing thealer = Make("Healer", x + 2, y - 2);
		Thing tcart = Make("Cart", x + 3, y - 2);
		Thing tlauncher = Make("Launcher", x - 3, y - 3);
		Thing tcargo = Make("Worker", x + 4, y + 3);
		// At half health the worker is something the healer can take as a target.
		tcargo.hp = tcargo.hpMax / 2;

		Play.Do(At(thealer), "press 0");
		// Selecting the healer alone gives it no target.
		Assert.Null(thealer.targetThing);
		Play.Do(At(tcargo), "press 1");
		Assert.Equal(tcargo, thealer.targetThing);

		// Three seconds lets the cart reach the worker and load it.
		Play.Do(At(tcart), "press 0", At(tcargo), "press 1", "wait 3");
		Assert.Equal(tcargo, tcart.transportingThing);
		Assert.Equal(tcart, tcargo.transportedBy);

		Thing tworker = Human("Worker")[0];
		Play.Do(At(tlauncher), "press 0", At(tworker), "press 1", "wait 3");
		Assert.Equal(tworker, tlauncher.transportingThing);
		// The cargo goes at a bush far across the circle
		Thing ttree = null;
		foreach (Thing t in tstart.things) {
			if (t.player == Play.general.players[0] && (ttree == null || Vector2.Distance(t.currentPos, tlauncher.currentPos) > Vector2.Distance(ttree.currentPos, tlauncher.currentPos))) {
				ttree = t;
			}
		}
		Play.Do(At(ttree), "press 1", "wait 2");
		Assert.Null(tlauncher.transportingThing);
		Assert.Null(tworker.transportedBy);
		// Landing nearer the bush than the launcher stands shows the worker was thrown toward it.
		Assert.True(Vector2.Distance(tworker.currentPos, ttree.currentPos) < Vector2.Distance(tlauncher.currentPos, ttree.currentPos));
	}

	[Fact]
	public void CameraPansZoomsAndIsDraggedWithTheMiddleButton () {
		string output = Play.Run("key W", "wait 0.1");
		// Before any game, keys leave the camera at the origin.
		Assert.Equal(Vector2.zero, (Vector2)Camera.main.transform.position);

		Play.Do(Play.NewGame);
		General g = Play.general;
		Vector3 tstart = Camera.main.transform.position;
		Play.Do("key D", "key D");
		// Each D press moves cameraDistance * 5 * deltaTime; with a distance of 10 and a deltaTime
		// of 0.02 that is 1 per press, 2 in all.
		Assert.Equal(tstart.x + 2 * g.cameraDistance * 5 * Time.deltaTime, Camera.main.transform.position.x, 3);

		float tdistance = g.cameraDistance;
		Play.Do("key LeftControl Mouse0");
		Assert.True(g.cameraDistance < tdistance);
		// The orthographic size follows cameraDistance.
		Assert.Equal(g.cameraDistance, Camera.main.orthographicSize);
		tdistance = g.cameraDistance;
		Play.Do("key LeftControl Mouse1");
		Assert.True(g.cameraDistance > tdistance);
		tdistance = g.cameraDistance;
		Play.Do("scroll 0.5");
		Assert.True(g.cameraDistance < tdistance);
		tdistance = g.cameraDistance;
		Play.Do("click ZoomPlus");
		Assert.True(g.cameraDistance < tdistance);
		tdistance = g.cameraDistance;
		Play.Do("click ZoomMinus");
		Assert.True(g.cameraDistance > tdistance);

		// Middle drag: the point grabbed stays under the pointer
		Vector3 tcamera = Camera.main.transform.position;
		// Dragging the pointer by (+2, +1) moves the camera by (-2, -1), so the grabbed point
		// stays under it.
		Play.Do($"mouse {Num(tcamera.x)} {Num(tcamera.y)}", $"press 2 {Num(tcamera.x + 2)} {Num(tcamera.y + 1)}");
		Assert.Equal(tcamera.x - 2, Camera.main.transform.position.x, 3);
		Assert.Equal(tcamera.y - 1, Camera.main.transform.position.y, 3);

		// An event badge (a computer's attack on your circle) takes the camera there
		ui.CreateEventBadge(0, new Vector2(14, 0));
		output = Play.Do("click !", "wait 0.1");
		// The badge is clicked by its "!" label; this line shows a button was found.
		Assert.DoesNotContain("click: no active button", output);
		Assert.Equal(14, Camera.main.transform.position.x, 3);
		Assert.Equal(0, Camera.main.transform.position.y, 3);
		Assert.Empty(ui.eventBadges);
		// What counts as in view is centred on the camera, wherever it stands
		Rect tview = ui.cameraMoves.visibleRectWorld;
		// The midpoint of each view rect must equal the camera's position.
		Assert.Equal(14, (tview.x + tview.xMax) / 2, 3);
		Assert.Equal(0, (tview.y + tview.yMax) / 2, 3);
		tview = ui.cameraMoves.visibleRectWorldSmall;
		Assert.Equal(14, (tview.x + tview.xMax) / 2, 3);
		Assert.Equal(0, (tview.y + tview.yMax) / 2, 3);
	}

	[Fact]
	public void TooltipsPanelBadgesAndFlagsShowWhatIsThere () {
		string output = Play.Run(Play.With(Play.NewGame, "screen"));
		Assert.Contains("PlayerInfo: Workers: 2", output);
		Circle tstart = Play.human.startCircle;
		Circle tenemy = CircleAt(tstart.currentPos.x + 14, tstart.currentPos.y);
		Assert.Equal(Play.general.players[0], tenemy.owner);
		Assert.Equal("Nature", tenemy.circleBadge.title.text);
		Assert.Equal("Strength: " + Mathf.Ceil(tenemy.ownerCombinedAIValue), tenemy.circleBadge.text.text);
		// The human's own start circle shows no badge.
		Assert.False(tstart.circleBadge.visualObject.activeSelf);

		// Holding the left button on a thing not yours shows its details
		Thing ttree = Gaia("Tree");
		// The press ends where it began, so it is a hold and not a box drag.
		Play.Do(At(ttree), $"press 0 {Num(ttree.currentPos.x)} {Num(ttree.currentPos.y)}");
		Assert.True(ui.toolTipGroup.activeSelf);
		Assert.StartsWith("Tree", ui.toolTipTextComponent.text);
		Play.Do("wait 0.1");
		Assert.False(ui.toolTipGroup.activeSelf);

		// Hovering a build button shows what it builds
		ThingButton tbutton = GameObject.FindGameObjectWithTag("ThingButton").GetComponent<ThingButton>();
		Vector3 tpoint = Camera.main.ScreenToWorldPoint(tbutton.transform.position);
		// The tooltip appears only once the pointer has rested on the button a moment.
		Play.Do($"mouse {Num(tpoint.x)} {Num(tpoint.y)}", "wait 0.06");
		Assert.True(ui.toolTipGroup.activeSelf);
		// The text is the type's tooltip wrapped to tooltipMaxLineLength.
		Assert.Equal(ui.StringMaxWidth(tbutton.thingType.toolTip, ui.tooltipMaxLineLength), ui.toolTipTextComponent.text);

		// The badge: a right click over it closes it; the flag (black on hover) brings it back; a left click closes it
		Play.Do($"mouse {Num(tenemy.currentPos.x)} {Num(tenemy.currentPos.y)}", "press 1");
		Assert.True(tenemy.circleBadge == null);
		Vector3 tflag = tenemy.flagFlag.transform.position;
		Play.Do($"mouse {Num(tflag.x)} {Num(tflag.y)}");
		Assert.Equal(Color.black, tenemy.flagFlag.color);
		Play.Do("press 0");
		Assert.Single(GameObject.FindGameObjectsWithTag("CircleBadge"), b => b.GetComponent<CircleBadge>().circle == tenemy);
		// The badge brought back is the circle's own: it follows the circle's strength
		CircleBadge tbadge = tenemy.circleBadge;
		string tstrength = tbadge.text.text;
		// The circle must hold a Pumpkin-Man; losing it has to change the strength shown.
		tenemy.things.Find(t => t.thingType.name == "Pumpkin-Man").DestroyDetailed(null, null, 0, 1);
		Play.Do("wait 0.1");
		Assert.NotEqual(tstrength, tbadge.text.text);
		Assert.Equal("Strength: " + Mathf.Ceil(tenemy.ownerCombinedAIValue), tbadge.text.text);
		Play.Do($"mouse {Num(tenemy.currentPos.x)} {Num(tenemy.currentPos.y)}");
		// The pointer is now off the flag, so the hover colour is gone.
		Assert.NotEqual(Color.black, tenemy.flagFlag.color);
		Play.Do("press 0");
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("CircleBadge"), b => b.GetComponent<CircleBadge>().circle == tenemy);
	}
}

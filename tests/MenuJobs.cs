/*
 * Tests drive the menus and the finished screen as a player would. Play.Run starts from launch
 * with a list of commands (clicks on named buttons, keys, waits), and Play.Do continues the same
 * run. Both return the text they logged, which holds analytics lines and, after "screen", the
 * labels shown. Each test checks that text along with panel visibility, button colours and fields
 * of General. Several tests read setting tables by index, so a button's place in its group is the
 * index it sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Menus, game setup, pause, settings, quitting, the finished screen, sound, analytics and sharing
public class MenuJobs {

	static ManageUI ui {
		get { return Play.general.manageUI; }
	}

	/// <summary>
	/// The button is found by its object name. If no object has that name, GameObject.Find returns
	/// null and GetComponent then throws, which fails the test.
	/// </summary>
	static Color ColorOf (string button) {
		return GameObject.Find(button).GetComponent<Image>().color;
	}

	// Exactly the named button of the group shows as the active one
	static void OnlyGreen (string active, params string[] group) {
		// The active button must be exactly colorHappyGreen and every other button exactly white,
		// so a button left in any third tint also fails.
		foreach (string button in group) {
			Assert.Equal(button == active ? ui.colorHappyGreen : Color.white, ColorOf(button));
		}
	}

	[Fact]
	public void MenuButtonsShowAndHideTheirPanels () {
		Play.Run("click NewGameStep1");
		Assert.True(ui.newGameStep1Menu.activeSelf);
		Assert.False(ui.startMenu.activeSelf);
		Play.Do("click NewGameComputers");
		Assert.True(ui.newGameSkirmishMenu.activeSelf);
		Assert.False(ui.newGameStep1Menu.activeSelf);
		Play.Do("click BackToMainMenuStart", "click SettingsFromMainOrIngameMenu");
		Assert.False(ui.newGameSkirmishMenu.activeSelf);
		Assert.True(ui.settingsMenu.activeSelf);
		Assert.False(ui.startMenu.activeSelf);
		Play.Do("click BackToMainOrIngameMenu");
		Assert.True(ui.startMenu.activeSelf);
		Assert.False(ui.settingsMenu.activeSelf);
		Assert.Equal(1, Play.general.isInMainMenu);

		// In game: the settings open from the in-game menu and go back to it, over the darkened game
		Play.Do("click NewGameStep1", "click NewGameClassic", "click SizeXXS", "click NewGameActualStart", "click IntroText",
			"click Menu", "click SettingsFromMainOrIngameMenu");
		Assert.True(ui.settingsMenu.activeSelf);
		Assert.False(ui.inGameMenu.activeSelf);
		Play.Do("click BackToMainOrIngameMenu");
		Assert.True(ui.inGameMenu.activeSelf);
		Assert.True(ui.menuBackDarken.activeSelf);
		Assert.False(ui.menuBackImage.activeSelf);

		// From the finished screen to a new game's first step
		Play.Do("click Quit Game", "click NewGameStep1FromLevelFinishedScreen");
		// Quit Game on the in-game menu opens the finished screen, and that screen's own new-game
		// button goes to step one.
		Assert.True(ui.newGameStep1Menu.activeSelf);
		Assert.False(ui.levelFinishedMenu.activeSelf);
	}

	[Fact]
	public void ClassicSetupShowsEachChoiceAsTheActiveButton () {
		// Each list is in index order: button i sets general.difficultyLevelMultipliers[i] or
		// general.mapSizeSizes[i], as the loops below check.
		string[] difficulties = { "DifficultyA", "DifficultyB", "DifficultyC", "DifficultyD", "DifficultyE", "DifficultyF" };
		string[] sizes = { "SizeXXS", "SizeXS", "SizeS", "SizeM", "SizeL" };
		string[] victories = { "VictoryBoss", "VictoryConquest" };
		Play.Run("click NewGameStep1", "click NewGameClassic");
		General general = Play.general;
		Assert.Equal(0, general.activeAIPlayersNr);
		// The current settings show when the panel opens
		OnlyGreen("DifficultyC", difficulties);
		// Normal (DifficultyC), size S and defeat-the-boss are the choices shown before any click.
		OnlyGreen("SizeS", sizes);
		OnlyGreen("VictoryBoss", victories);
		for (int i = 0; i < difficulties.Length; i++) {
			Play.Do("click " + difficulties[i]);
			Assert.Equal(general.difficultyLevelMultipliers[i], general.difficulty);
			OnlyGreen(difficulties[i], difficulties);
		}
		for (int i = 0; i < sizes.Length; i++) {
			Play.Do("click " + sizes[i]);
			Assert.Equal(general.mapSizeSizes[i], general.mapSize);
			OnlyGreen(sizes[i], sizes);
		}
		Play.Do("click VictoryConquest");
		Assert.Equal(1, general.victoryCondition);
		OnlyGreen("VictoryConquest", victories);
		Play.Do("click VictoryBoss");
		Assert.Equal(0, general.victoryCondition);
		OnlyGreen("VictoryBoss", victories);

		// The choices make the game: Insane, XS, full conquest
		string output = Play.Do("click DifficultyF", "click SizeXS", "click VictoryConquest", "click NewGameActualStart", "screen");
		Assert.DoesNotContain("Exception", output);
		// DifficultyF and SizeXS log as difficulty 3 and map size 3, so the map is 3 by 3, which
		// gives the 9 circles below.
		Assert.Contains("Analytics: levelStart user id=stand-in-device, difficulty=3, mapSize=3,", output);
		Assert.Contains("IntroTextTitle: Conquer All the Circles", output);
		Assert.Equal(9, general.circles.Count);
		Assert.Equal(5, general.players.Count);
	}

	[Fact]
	public void SkirmishSetupPicksComputersTheirStrengthAndTheMapSize () {
		string[] ais = { "Ais0", "Ais1", "Ais2", "Ais3" };
		string[] strengths = { "AisEasy", "AisNormal", "AisStrong" };
		// A DifficultyF chosen in the classic panel does not carry over, because opening the
		// skirmish panel puts the difficulty back to entry 1.
		Play.Run("click NewGameStep1", "click NewGameClassic", "click DifficultyF", "click Back", "click NewGameStep1", "click NewGameComputers");
		General general = Play.general;
		Assert.Equal(general.difficultyLevelMultipliers[1], general.difficulty);
		Assert.Equal(general.defaultActiveAIPlayersNr, general.activeAIPlayersNr);
		OnlyGreen(ais[general.defaultActiveAIPlayersNr], ais);
		OnlyGreen("AisNormal", strengths);
		OnlyGreen("SizeS", "SizeXXS", "SizeXS", "SizeS", "SizeM", "SizeL");
		for (int i = 0; i < ais.Length; i++) {
			Play.Do("click " + ais[i]);
			Assert.Equal(i, general.activeAIPlayersNr);
			// playersNr is 5 plus the number of computers chosen. For example, Ais2 gives 7, the
			// player count of the game built below.
			Assert.Equal(5 + i, general.playersNr);
			OnlyGreen(ais[i], ais);
		}
		for (int i = 0; i < strengths.Length; i++) {
			Play.Do("click " + strengths[i]);
			// Strengths map by index into aiDifficultyLevelMultipliers; the log below shows
			// AisEasy as 0.6.
			Assert.Equal(general.aiDifficultyLevelMultipliers[i], general.activeAIStrength);
			OnlyGreen(strengths[i], strengths);
		}

		string output = Play.Do("click Ais2", "click AisEasy", "click SizeXS", "click Start", "click IntroText", "wait 1");
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("lastAiNumber=2, lastAiDifficulty=0.6,", output);
		Assert.Equal(9, general.circles.Count);
		Assert.Equal(7, general.players.Count);
		// The game is set to conquest here, though no victory button was clicked.
		Assert.Equal(1, general.victoryCondition);
		Assert.NotEmpty(general.players[5].things);
		Assert.NotEmpty(general.players[6].things);
	}

	[Fact]
	public void FinishedScreenRetriesEasierOrHarder () {
		Play.Run(Play.With(Play.NewGame, "click Menu", "click Quit Game"));
		General general = Play.general;
		// Quitting sets levelFinishResult to 2, while the other tests show 1 for a win and 0 for a
		// loss.
		Assert.Equal(2, general.levelFinishResult);
		List<Circle> oldCircles = new List<Circle>(general.circles);
		// Easier moves the difficulty one entry down, from the starting entry 2 to entry 1, which
		// is logged as 0.75. It also starts a new, unpaused level at once.
		string output = Play.Do("click Easier", "wait 0.1");
		Assert.Contains("Analytics: levelStart user id=stand-in-device, difficulty=0.75,", output);
		Assert.Equal(general.difficultyLevelMultipliers[1], general.difficulty);
		Assert.False(ui.levelFinishedMenu.activeSelf);
		Assert.Equal(0, general.isPaused);
		Assert.Equal(0, general.levelFinishResult);
		Assert.DoesNotContain(general.circles[0], oldCircles);
		// The map size is unchanged at 2 by 2, so the new map has 4 circles.
		Assert.Equal(4, general.circles.Count);

		// Two rounds of Quit Game and Harder take the difficulty from entry 1 to entry 3.
		Play.Do("click Menu", "click Quit Game", "click Harder", "click Menu", "click Quit Game", "click Harder");
		Assert.Equal(general.difficultyLevelMultipliers[3], general.difficulty);
		oldCircles = new List<Circle>(general.circles);
		Play.Do("click Menu", "click Quit Game", "click Retry");
		Assert.Equal(general.difficultyLevelMultipliers[3], general.difficulty);
		Assert.DoesNotContain(general.circles[0], oldCircles);
		Assert.Equal(0, general.isPaused);

		// The hardest stays the hardest
		Play.Do("click Menu", "click Quit Game", "click Harder", "click Menu", "click Quit Game", "click Harder",
			"click Menu", "click Quit Game", "click Harder");
		// Three more Harder clicks from entry 3 would reach entry 6, but the difficulty stops at
		// entry 5, the last of the six.
		Assert.Equal(general.difficultyLevelMultipliers[5], general.difficulty);
	}

	[Fact]
	public void AgainstComputersEasierAndHarderMoveTheComputersStrength () {
		Play.Run("click NewGameStep1", "click NewGameComputers", "click SizeXXS", "click Start", "click IntroText",
			"click Menu", "click Quit Game", "click Harder");
		General general = Play.general;
		// Against computers, Harder raises the computers' strength from AisNormal (entry 1) to
		// entry 2 and leaves the difficulty at entry 1.
		Assert.Equal(general.aiDifficultyLevelMultipliers[2], general.activeAIStrength);
		Assert.Equal(general.difficultyLevelMultipliers[1], general.difficulty);
		Play.Do("click Menu");
		Assert.Equal("Difficulty is Strong (Full Conquest)", GameObject.Find("UnderTitleText").GetComponent<Text>().text);
		Play.Do("click Quit Game", "click Easier", "click Menu", "click Quit Game", "click Easier");
		Assert.Equal(general.aiDifficultyLevelMultipliers[0], general.activeAIStrength);
	}

	[Fact]
	public void PauseStopsTheLevelClock () {
		Play.Run(Play.With(Play.NewGame, "wait 1"));
		General general = Play.general;
		float before = general.levelDuration;
		Assert.True(before > 0.9f);

		// Each of the four ways to pause must open the in-game menu and freeze levelDuration. The
		// second argument to Assert.True names the way that failed.
		foreach (string pause in new string[] { "key P", "key F2", "key Escape", "click Menu" }) {
			Play.Do(pause);
			Assert.Equal(1, general.isPaused);
			Assert.True(ui.inGameMenu.activeSelf, pause);
			Assert.Equal("Difficulty is Normal (Defeat the Boss)", GameObject.Find("UnderTitleText").GetComponent<Text>().text);
			float paused = general.levelDuration;
			Play.Do("wait 1");
			Assert.Equal(paused, general.levelDuration);
			// P does not unpause; Escape and Continue do
			Play.Do("key P");
			Assert.Equal(1, general.isPaused);
			// Escape closes the menu it opened, while the other three ways leave through the
			// Continue button.
			Play.Do(pause == "key Escape" ? "key Escape" : "click Continue");
			Assert.Equal(0, general.isPaused);
			Assert.False(ui.inGameMenu.activeSelf);
			Play.Do("wait 0.5");
			// At least 0.45 of the 0.5 s waited must be counted once play resumes.
			Assert.True(general.levelDuration > paused + 0.45f);
		}

		// Escape held: debounced, the menu does not flicker open and shut
		Play.Do("key Escape", "key Escape");
		Assert.Equal(1, general.isPaused);
	}

	[Fact]
	public void SoundAndQualityToggles () {
		// The output of later steps is appended with +=, so one check at the end covers every
		// step.
		string output = Play.Run(Play.With(Play.NewGame, "click Menu", "click Settings"));
		General general = Play.general;
		AudioSource source = general.manageSound.audioSource;
		Assert.True(ui.soundToggle.isOn);
		Assert.False(ui.qualityToggle.isOn);
		output += Play.Do("click QualityToggle");
		Assert.Equal(0, general.qualitySetting);
		output += Play.Do("click QualityToggle");
		Assert.Equal(1, general.qualitySetting);
		Assert.DoesNotContain("Exception", output);

		// Sound off: neither the buttons nor selecting a worker play a sound
		Play.Do("click SoundToggle", "wait 1.1");
		Assert.Equal(0, general.soundSetting);
		Play.Do("click Back", "click Continue");
		Assert.False(source.isPlaying);
		// A worker, pointed at on its side away from the circle's middle (where a tree may stand over it)
		Thing worker = Play.human.things.Find(t => t.thingType.id == 0);
		Vector2 away = worker.currentPos - worker.circle.currentPos;
		// The pointer goes 0.4 units beyond the worker, along the line out from the circle's
		// middle. For example, a worker at 3,4 from the middle gives a vector of length 5 and a
		// point at 3.24,4.32.
		Vector2 point = worker.currentPos + away * (0.4f / away.magnitude);
		Play.Do($"mouse {point.x} {point.y}", "press 0");
		Assert.Contains(worker, ui.selectedThings);
		Assert.False(source.isPlaying);

		// Sound on again: the click sound, then the select sound
		Play.Do("key Escape", "click Menu", "click Settings", "click SoundToggle", "click Back");
		Assert.Equal(1, general.soundSetting);
		Assert.True(source.isPlaying);
		// With sound on, the Back click plays clickSound on the one audio source.
		Assert.Equal(general.manageSound.clickSound, source.clip);
		away = worker.currentPos - worker.circle.currentPos;
		point = worker.currentPos + away * (0.4f / away.magnitude);
		Play.Do("click Continue", $"mouse {point.x} {point.y}", "press 0");
		Assert.Contains(worker, ui.selectedThings);
		Assert.True(source.isPlaying);
		// Selecting the worker replaces the clip on that same source with selectSound.
		Assert.Equal(general.manageSound.selectSound, source.clip);
	}

	[Fact]
	public void QuitToMainMenuGiveUpAndQuitTheApplication () {
		string output = Play.Run(Play.With(Play.NewGame, "wait 1", "click Menu", "click Quit Game"));
		General general = Play.general;
		Assert.StartsWith("Analytics: SetUserId stand-in-device\nAnalytics: applicationStart user id=stand-in-device\n", output);
		// A one-second game logs levelDuration=1, and the end resources may be any counts.
		Assert.Matches("Analytics: levelQuitted difficulty=1, mapSize=2, levelDuration=1, lastAiNumber=0, lastAiDifficulty=1, version=1\\.0, endWood=\\d+, endFood=\\d+, endGold=\\d+, endDiamonds=\\d+\n", output);
		Assert.Equal(2, general.levelFinishResult);
		Assert.Equal(1, general.isPaused);
		Assert.True(ui.levelFinishedMenu.activeSelf);
		output = Play.Do("screen");
		Assert.Contains("FinishedTitle: Done", output);
		Assert.Contains("FinishedStatsGeneral: This game stats:\nDifficulty: Normal\nCircles discovered:", output);
		// The created stats count what the start gave the player, 7 things beginning with the 2
		// workers, and nothing has been cleared.
		Assert.Contains("FinishedStatsCreated: You created: (7)\nWorker: 2\n", output);
		Assert.Contains("FinishedStatsDestroyed: You cleared: (0)", output);

		// The finished screen's Main Menu: the world stays, paused
		int things = general.allThings.Count;
		Play.Do("click Main Menu", "wait 0.5");
		Assert.True(ui.startMenu.activeSelf);
		Assert.False(ui.levelFinishedMenu.activeSelf);
		Assert.Equal(1, general.isInMainMenu);
		Assert.Equal(things, general.allThings.Count);

		// Quit from the start menu logs applicationQuit with the last level's settings, and the
		// quit shows up through Engine.quitRequested.
		output = Play.Do("click Quit", "wait 1");
		Assert.Contains("Analytics: applicationQuit user id=stand-in-device, lastDifficulty=1, lastMapSize=2, lastLevelDuration=1,", output);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void KillingTheBossWins () {
		Play.Run(Play.NewGame);
		General general = Play.general;
		Thing boss = general.allThings.Find(t => t.isBoss == 1);
		// The boss is found by its isBoss flag and destroyed directly, with the human passed as
		// the first argument.
		boss.DestroyDetailed(Play.human, null, 1, 0);
		string output = Play.Do("wait 2.5");
		// The finished screen is not shown 2.5 s after the kill but is shown 1 s later, so it
		// appears after a delay between those two times.
		Assert.False(ui.levelFinishedMenu.activeSelf);
		output += Play.Do("wait 1", "screen");
		Assert.Matches("Analytics: levelWon difficulty=1, mapSize=2, levelDuration=\\d+, lastAiNumber=0, lastAiDifficulty=1, version=1\\.0, endWood=\\d+, endFood=\\d+, endGold=\\d+, endDiamonds=\\d+\n", output);
		Assert.Contains("FinishedTitle: Victory!", output);
		Assert.Equal(1, general.levelIsFinished);
		Assert.Equal(1, general.isPaused);
		// The win also leaves levelWinSound as the audio source's clip.
		Assert.Equal(general.manageSound.levelWinSound, general.manageSound.audioSource.clip);
		// After the finish, P shows the finished screen again, not the in-game menu
		Play.Do("click Continue", "key P");
		Assert.True(ui.levelFinishedMenu.activeSelf);
		Assert.False(ui.inGameMenu.activeSelf);
	}

	[Fact]
	public void ConqueringAllCirclesWins () {
		Play.Run("click NewGameStep1", "click NewGameClassic", "click SizeXXS", "click VictoryConquest", "click Start", "click IntroText");
		General general = Play.general;
		// Every circle except the last is given to the human, so the win must wait for the last
		// one.
		foreach (Circle circle in general.circles.GetRange(0, general.circles.Count - 1)) {
			circle.RefreshOwnerAndTheAIValue(Play.human);
		}
		Play.Do("wait 0.1");
		Assert.Equal(0, general.levelIsFinished);
		general.circles[general.circles.Count - 1].RefreshOwnerAndTheAIValue(Play.human);
		string output = Play.Do("wait 0.1", "screen");
		Assert.Contains("FinishedTitle: Victory!", output);
		Assert.Equal(1, general.levelFinishResult);
	}

	[Fact]
	public void LosingEverythingIsDefeat () {
		Play.Run(Play.NewGame);
		General general = Play.general;
		// With ignoreLossCondition at 1, the human can lose every thing without the level ending.
		// The loop walks a copy so that the human's own list can change while things are
		// destroyed.
		general.ignoreLossCondition = 1;
		foreach (Thing thing in new List<Thing>(Play.human.things)) {
			thing.DestroyDetailed(null, null, 1, 1);
		}
		Play.Do("wait 0.5");
		Assert.Equal(0, general.levelIsFinished);
		general.ignoreLossCondition = 0;
		string output = Play.Do("wait 0.1", "screen");
		Assert.Matches("Analytics: levelLost difficulty=1, mapSize=2, levelDuration=\\d+, lastAiNumber=0, lastAiDifficulty=1, version=1\\.0, endWood=\\d+, endFood=\\d+, endGold=\\d+, endDiamonds=\\d+\n", output);
		Assert.Contains("FinishedTitle: You died", output);
		// The defeat screen leaves out the circles-discovered stat that the quit screen shows.
		Assert.DoesNotContain("Circles discovered", output);
		Assert.Equal(1, general.levelIsFinished);
		Assert.Equal(0, general.levelFinishResult);
	}

	[Fact]
	public void ShareButtonsOpenTheirAddresses () {
		string output = Play.Run(Play.With(Play.NewGame, "click Menu", "click Quit Game", "click ShareFB", "click Tweet", "click ShareGooglePlus"));
		// Each of the three share buttons logs an OpenURL line: its service's share address
		// followed by the same game link.
		Assert.Contains("OpenURL: https://www.facebook.com/sharer/sharer.php?u=games.example/circle-empires/100001", output);
		Assert.Contains("OpenURL: https://twitter.com/home?status=games.example/circle-empires/100001", output);
		Assert.Contains("OpenURL: https://plus.google.com/share?url=games.example/circle-empires/100001", output);
	}
}

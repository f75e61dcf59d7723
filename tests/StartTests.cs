using UnityEngine;
using Xunit;

public class StartTests {

	[Fact]
	public void TheMenusStartAGameOnASmallMap () {
		string output = Play.Run("click NewGameStep1", "click NewGameClassic", "click SizeXXS", "click NewGameActualStart", "wait 2", "screen");
		Assert.DoesNotContain("Exception", output);
		Assert.Contains("IntroTextTitle: Find and Defeat the Boss", output);
		Assert.Contains("PlayerInfo: Workers: 2", output);
		Assert.Contains("sprite workerSprite at", output);
		General general = Play.general;
		Assert.Equal(general.mapSize * general.mapSize, general.circles.Count);
		Assert.Equal(1, general.isPaused);
	}
}

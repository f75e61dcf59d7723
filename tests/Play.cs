using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as a person would: the host builds the scene and takes the input lines.
public static class Play {

	// Runs the host on the input lines; returns all it printed (the host's and the engine's lines)
	public static string Run (params string[] lines) {
		// Console.Out is read after Capture swaps it, so the host writes into the capture.
		return Capture(() => Host.Program.Run(new StringReader(string.Join("\n", lines)), Console.Out));
	}

	// More input lines for the game that is running (no new start)
	public static string Do (params string[] lines) {
		return Capture(() => {
			foreach (string line in lines) {
				Host.Program.Do(line, Console.Out);
			}
		});
	}

	static string Capture (Action run) {
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// Console.Out is process-wide, so test parallelization is off; engine lines printed to the
		// console land here too.
		Console.SetOut(output);
		try {
			run();
		}
		finally {
			// Restored even when run throws, so later tests don't print into a dead writer.
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// A new classic game on the smallest map, the intro dismissed
	public static readonly string[] NewGame = { "click NewGameStep1", "click NewGameClassic", "click SizeXXS", "click NewGameActualStart", "click IntroText", "wait 0.1" };

	/// <summary>
	/// Order is kept: With(NewGame, "wait 1") gives the six NewGame lines, then "wait 1".
	/// </summary>
	public static string[] With (string[] first, params string[] more) {
		string[] all = new string[first.Length + more.Length];
		first.CopyTo(all, 0);
		more.CopyTo(all, first.Length);
		return all;
	}

	public static General general {
		get { return GameObject.Find("Manager").GetComponent<General>(); }
	}

	public static Player human {
		get { return general.players[(int)General.PlayerType.Active]; }
	}
}

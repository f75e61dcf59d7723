using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Host {

// The start: loads the scene as Unity would, then runs frames driven by input lines.
public static class Program {

	/// <summary>
	/// Reads commands from standard input and writes replies to standard output until the input
	/// ends or the game quits.
	/// </summary>
	public static void Main () {
		Run(System.Console.In, System.Console.Out);
	}

	public static void Run (TextReader input, TextWriter output) {
		Start();
		string line;
		// The quit check comes first, so no line after the one that quit is read, even if input
		// remains.
		while (!Engine.quitRequested && (line = input.ReadLine()) != null) {
			Do(line, output);
		}
		// Output may be buffered, so this flush keeps the last replies from being lost.
		output.Flush();
	}

	// Unity's part at start: the scene is built and loaded, the first frame runs
	public static void Start () {
		// The engine is reset before the scene is built, so a second Start begins from an empty
		// world.
		Engine.Reset();
		Scene.Build();
		Engine.LoadScene();
		Engine.Frame();
	}

	// One input line
	public static void Do (string line, TextWriter output) {
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		// The text after the command word keeps its inner spaces, so `click New Game` can match a
		// label with a space in it.
		string rest = line.Trim().Substring(words[0].Length).Trim();
		try {
			switch (words[0]) {
			case "click": Click(rest, output); break;
			case "mouse": Mouse(Number(words, 1), Number(words, 2)); break;
			case "press": Press((int)Number(words, 1), words); break;
			case "key": Keys(words, output); break;
			case "scroll": Input.scroll = Number(words, 1); Engine.Frame(); break;
			case "wait": Wait(Number(words, 1)); break;
			case "screen": ShowScreen(output); break;
			case "quit": Application.Quit(); break;
			default: output.WriteLine("unknown command: " + line.Trim()); break;
			}
		} catch (System.FormatException) {
			output.WriteLine("not a number in: " + line.Trim());
		}
	}

	static float Number (string[] words, int i) {
		// A missing word counts as 0. InvariantCulture makes "0.5" parse the same under every
		// system locale.
		return words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0;
	}

	// The active Button or Toggle on the object named NAME, or whose child Text shows NAME, clicked as the event system would
	static void Click (string name, TextWriter output) {
		// Every object name is tried before any label, so an object named NAME wins over a label
		// showing NAME elsewhere.
		Selectable target = Find(name, false) ?? Find(name, true);
		if (target == null) {
			output.WriteLine("click: no active button " + name);
			return;
		}
		if (!target.interactable) {
			output.WriteLine("click: " + name + " is not interactable");
			// A refused click still takes one frame, so the time between commands stays the same.
			Engine.Frame();
			return;
		}
		// The click happens inside the frame, where the event system would deliver it.
		Engine.Frame(() => {
			if (target is Toggle) {
				((Toggle)target).isOn = !((Toggle)target).isOn;
			} else {
				((Button)target).onClick.Invoke();
			}
		});
	}

	static Selectable Find (string name, bool byLabel) {
		foreach (GameObject go in Engine.liveObjects) {
			if (!go.activeInHierarchy) {
				continue;
			}
			// A Button wins over a Toggle on the same object.
			Selectable selectable = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
			if (selectable == null) {
				continue;
			}
			if (!byLabel && go.name == name) {
				return selectable;
			}
			if (byLabel) {
				foreach (Text text in go.GetComponentsInChildren<Text>()) {
					// Only Texts that are direct children count, so a label deeper down does not
					// make its ancestor clickable.
					if (text.transform.parent == go.transform && text.text == name) {
						return selectable;
					}
				}
			}
		}
		return null;
	}

	static void Mouse (float x, float y) {
		// X and Y are world coordinates. The input holds screen pixels, as Unity's mouse position
		// does.
		Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
		Engine.Frame();
	}

	// `press N X Y` drags: the button goes down here, the pointer moves with it held to world point X, Y, and it goes up there
	static void Press (int button, string[] words) {
		Input.SetMouseButton(button, true);
		Engine.Frame();
		// Without X and Y the button goes down and up in place: a click spread over two frames.
		if (words.Length > 3) {
			Mouse(Number(words, 2), Number(words, 3));
		}
		Input.SetMouseButton(button, false);
		Engine.Frame();
	}

	static void Keys (string[] words, TextWriter output) {
		List<KeyCode> keys = new List<KeyCode>();
		for (int i = 1; i < words.Length; i++) {
			KeyCode key;
			// All keys are parsed before any is pressed, so one unknown key cancels the whole
			// command without a frame.
			if (!System.Enum.TryParse(words[i], true, out key)) {
				output.WriteLine("key: unknown key " + words[i]);
				return;
			}
			keys.Add(key);
		}
		foreach (KeyCode key in keys) {
			Input.PressKey(key);
		}
		Engine.Frame();
		foreach (KeyCode key in keys) {
			// The keys stay down for exactly one frame.
			Input.SetKey(key, false);
		}
		// A mouse button among the keys (Mouse0-2) goes up the next frame, as with `press`
		if (keys.Exists(k => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2)) {
			Engine.Frame();
		}
	}

	static void Wait (float seconds) {
		// Runs round(seconds / deltaTime) frames. With a deltaTime of 0.02, `wait 1` runs 50
		// frames, and zero or negative seconds run none.
		int frames = Mathf.RoundToInt(seconds / Time.deltaTime);
		// A quit during the wait stops the remaining frames.
		for (int i = 0; i < frames && !Engine.quitRequested; i++) {
			Engine.Frame();
		}
	}

	// What the screen shows: the active Texts, then the active sprites in the world
	static void ShowScreen (TextWriter output) {
		foreach (GameObject go in Engine.liveObjects) {
			if (!go.activeInHierarchy) {
				continue;
			}
			foreach (Text text in go.GetComponents<Text>()) {
				if (text.enabled && !string.IsNullOrWhiteSpace(text.text)) {
					output.WriteLine(go.name + ": " + text.text.TrimEnd());
				}
			}
		}
		// This is a second pass, so every Text is listed before any sprite.
		foreach (GameObject go in Engine.liveObjects) {
			if (!go.activeInHierarchy) {
				continue;
			}
			foreach (SpriteRenderer sr in go.GetComponents<SpriteRenderer>()) {
				if (sr.enabled && sr.sprite != null) {
					Vector3 p = go.transform.position;
					// Positions print with at most two decimals and a dot, whatever the locale.
					output.WriteLine(string.Format(CultureInfo.InvariantCulture, "sprite {0} at ({1:0.##}, {2:0.##})", sr.sprite.name, p.x, p.y));
				}
			}
		}
	}
}

}

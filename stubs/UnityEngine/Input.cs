// Stand-in for the Unity engine: Input (answers from state the host sets for the current frame), KeyCode, Screen and Time. Not the real engine; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		Escape = 27,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, D = 100, G = 103, P = 112, S = 115, W = 119,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F2 = 283,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightCommand = 309, LeftCommand = 310,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly bool[] buttonHeld = new bool[3];
		static readonly bool[] buttonDown = new bool[3];
		static readonly bool[] buttonUp = new bool[3];
		// Unity's key names that the game asks for
		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode> {
			{ "escape", KeyCode.Escape },
		};

		// Host side (stand-in only).
		public static Vector3 mousePosition { get; set; }
		public static float scroll;

		// KeyCode.Mouse0-2 are the mouse buttons, as in Unity
		public static void SetKey (KeyCode k, bool isHeld) {
			if (isHeld) held.Add(k);
			else held.Remove(k);
			if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2) SetMouseButton(k - KeyCode.Mouse0, isHeld);
		}

		public static void PressKey (KeyCode k) {
			held.Add(k);
			down.Add(k);
			if (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2) SetMouseButton(k - KeyCode.Mouse0, true);
		}

		public static void SetMouseButton (int b, bool isHeld) {
			if (isHeld && !buttonHeld[b]) buttonDown[b] = true;
			if (!isHeld && buttonHeld[b]) buttonUp[b] = true;
			buttonHeld[b] = isHeld;
		}

		internal static void EndFrame () {
			down.Clear();
			Array.Clear(buttonDown, 0, 3);
			Array.Clear(buttonUp, 0, 3);
			scroll = 0;
		}

		internal static void Reset () {
			EndFrame();
			held.Clear();
			Array.Clear(buttonHeld, 0, 3);
			mousePosition = Vector3.zero;
		}

		// Game side (Unity's members).
		public static bool GetKey (KeyCode key) {
			return held.Contains(key);
		}

		public static bool GetKey (string name) {
			KeyCode k;
			// Only "escape" is mapped here, so any other name throws, unlike Unity, which also
			// accepts names such as "a" or "left shift".
			if (!names.TryGetValue(name, out k)) throw new ArgumentException("Input Key named: " + name + " is unknown");
			return held.Contains(k);
		}

		public static bool GetKeyDown (KeyCode key) {
			return down.Contains(key);
		}

		public static bool GetMouseButton (int button) {
			return buttonHeld[button];
		}

		public static bool GetMouseButtonDown (int button) {
			return buttonDown[button];
		}

		public static bool GetMouseButtonUp (int button) {
			return buttonUp[button];
		}

		public static float GetAxis (string axisName) {
			if (axisName == "Mouse ScrollWheel") return scroll;
			return 0;
		}
	}

	public static class Screen {
		public static int width {
			// Fixed at 1280 by 720 in this stub, unlike Unity, which reports the size of the
			// current window.
			get { return 1280; }
		}

		public static int height {
			get { return 720; }
		}
	}

	public static class Time {
		public static float deltaTime {
			get { return Engine.step; }
		}
	}
}

// Stand-in for the Unity engine: Application, SystemInfo, Debug and Analytics (one line to standard output each). Not the real engine; see README.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
	public static class Application {
		public static void OpenURL (string url) {
			// Only prints the address; Unity opens it.
			Console.WriteLine("OpenURL: " + url);
		}

		// OnApplicationQuit to the live components, then the host ends its loop.
		public static void Quit () {
			Engine.SendQuit();
			Engine.quitRequested = true;
		}
	}

	public static class SystemInfo {
		public static string deviceUniqueIdentifier {
			// One fixed string on every machine, where Unity gives one per device.
			get { return "stand-in-device"; }
		}
	}

	public static class Debug {
		public static bool isDebugBuild {
			get { return false; }
		}

		public static void Log (object message) {
			Console.WriteLine("Log: " + Text(message));
		}

		public static void LogWarning (object message) {
			Console.WriteLine("Warning: " + Text(message));
		}

		public static void LogError (object message) {
			Console.WriteLine("Error: " + Text(message));
		}

		internal static string Text (object o) {
			return o == null ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture);
		}
	}
}

namespace UnityEngine.Analytics {
	public enum AnalyticsResult {
		Ok,
		TooManyItems,
	}

	public static class Analytics {
		// As the engine: an event of more than 10 parameters is refused and not recorded
		public static AnalyticsResult CustomEvent (string customEventName, IDictionary<string, object> eventData) {
			if (eventData != null && eventData.Count > 10) return AnalyticsResult.TooManyItems;
			List<string> parts = new List<string>();
			if (eventData != null)
				foreach (KeyValuePair<string, object> kv in eventData) parts.Add(kv.Key + "=" + Debug.Text(kv.Value));
			Console.WriteLine("Analytics: " + customEventName + (parts.Count > 0 ? " " + string.Join(", ", parts) : ""));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SetUserId (string userId) {
			Console.WriteLine("Analytics: SetUserId " + userId);
			return AnalyticsResult.Ok;
		}
	}
}

// Namespaces the game names in `using` lines but takes nothing from.
namespace UnityEngine.SceneManagement {
	internal static class Unused {
	}
}

namespace UnityEngine.SocialPlatforms {
	internal static class Unused {
	}
}

// Stand-in for the Unity engine, which is not rebuilt here: the input the host feeds for the next
// frame, and the screen it sets.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<int> buttons = new HashSet<int>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static Touch[] touchList = new Touch[0];
		internal static Vector2 click;
		internal static bool clicked;

		// Holds until the host changes it.
		public static Vector3 acceleration { get; internal set; }

		public static Touch[] touches {
			get { return touchList; }
		}

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		public static bool GetMouseButtonDown(int button) {
			return buttons.Contains(button);
		}

		public static bool GetKeyDown(KeyCode key) {
			return keys.Contains(key);
		}

		internal static void Clear() {
			axes.Clear();
			buttons.Clear();
			keys.Clear();
			touchList = new Touch[0];
			clicked = false;
		}
	}

	public struct Touch {
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum TouchPhase {
		Began
	}

	public enum KeyCode {
		P = 112
	}

	public static class Screen {
		public static int width;
		public static int height;
		public static ScreenOrientation orientation;
		public static int sleepTimeout;
	}

	public enum ScreenOrientation {
		Portrait = 1,
		LandscapeLeft = 3
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}
}
